/*
 * Keeps one shared Random and its seed; CreateInstance replaces both, so a given seed restarts the
 * same number sequence. SelectOne picks a uniform element; on empty input Next(0, 0) returns 0 and
 * reading element 0 throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DungeonGenerator {
   public class RNG {
        public static Random Instance = new Random(RNG.Seed);
        public static int Seed = 0;

        public static void CreateInstance(int seed)
        {
            RNG.Seed = seed;
            RNG.Instance = new Random(seed);
        }

        public static T SelectOne<T>(T[] array)
        {
            return array[Instance.Next(0, array.Length)];
        }
        public static T SelectOne<T>(List<T> list)
        {
            return list[Instance.Next(0, list.Count)];
        }

        public static T SelectOne<T>(IEnumerable<T> set)
        {
            return set.ElementAt(Instance.Next(0, set.Count()));
        }
    }
}
