/// <summary>
/// The game's random numbers: the engine's (seeded with the world), or with Game.FixedRandom the sequence restarts from the world's seed
/// and turn (and for each new or loaded World), so reloading a turn gives the same results.
/// </summary>
public static class MyRandom
{
    private static System.Random s_fixed;
    private static long s_fixedKey;
    private static World s_fixedWorld;

    private static System.Random Source
    {
        get
        {
            World world = Game.World;
            if (!Game.FixedRandom || null == world || null == world.GenerationSettings)
            {
                return null;
            }
            long key = world.GenerationSettings.Id * 7919L + world.Turn;
            if (null == s_fixed || key != s_fixedKey || world != s_fixedWorld)
            {
                s_fixedKey = key;
                s_fixedWorld = world;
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
        if (max <= min)
        {
            return min;
        }
        System.Random source = Source;
        return null == source ? UnityEngine.Random.Range(min, max) : source.Next(min, max);
    }

    /// <summary>
    /// A number from 0 up to but not including 1.
    /// </summary>
    public static float Value
    {
        get
        {
            System.Random source = Source;
            return null == source ? UnityEngine.Random.value : (float)source.NextDouble();
        }
    }
}
