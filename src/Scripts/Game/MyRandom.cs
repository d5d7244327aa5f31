/// <summary>
/// The game's random numbers. With Game.FixedRandom the sequence restarts from the world's seed
/// and turn, so reloading a turn gives the same results.
/// </summary>
public static class MyRandom
{
    private static System.Random s_random = new System.Random();
    private static System.Random s_fixed;
    private static long s_fixedKey;

    private static System.Random Source
    {
        get
        {
            World world = Game.World;
            if (!Game.FixedRandom || null == world || null == world.GenerationSettings)
            {
                return s_random;
            }
            long key = world.GenerationSettings.Id * 7919L + world.Turn;
            if (null == s_fixed || key != s_fixedKey)
            {
                s_fixedKey = key;
                s_fixed = new System.Random((int)(key ^ (key >> 32)));
            }
            return s_fixed;
        }
    }

    /// <summary>
    /// A number from min up to but not including max (min when max is not above it).
    /// </summary>
    public static int Range(int min, int max)
    {
        return max <= min ? min : Source.Next(min, max);
    }

    /// <summary>
    /// A number from 0 up to but not including 1.
    /// </summary>
    public static float Value
    {
        get { return (float)Source.NextDouble(); }
    }
}
