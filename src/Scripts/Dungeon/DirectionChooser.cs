/*
 * Picks a walking direction: with chance randomness a random one, otherwise the previous one, and
 * then hands out untried directions at random, recording tried ones in m_visited.
 */
using UnityEngine;

namespace DungeonGenerator
{
    public class DirectionChooser
    {
        public Direction Direction { get; private set; }
        private int m_visited;

        public DirectionChooser(Direction prevDir, double randomness)
        {
            if (RNG.Instance.NextDouble() <= randomness) {
                GetNextDirection();
            } else {
                Direction = prevDir;
            }
            m_visited |= ( 1 << (int)Direction );
        }

        public bool GetNextDirection()
        {
            // All four bits set means every direction was tried, so it reports false instead of
            // looping forever.
            if (m_visited == 15) {
                return false;
            }

            do {
                Direction = (Direction)RNG.Instance.Next(0, 4);
            } while( ( m_visited & ( 1 << (int)Direction )  ) != 0 );
            m_visited |= ( 1 << (int)Direction );
            return true;
        }
    }
}
