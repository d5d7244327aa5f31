/*
 * Builds an exception message holding the current RNG seed, the note and the stack trace at
 * construction.
 */
using System;
namespace DungeonGenerator
{
    public class GenerationException : Exception
    {
        public GenerationException(string note) :
            base(String.Format("Dungeon generation error ({0}): {1}\n{2}\n", 
                    RNG.Seed, 
                    note, 
                    Environment.StackTrace))
        {
        }
    }
}
