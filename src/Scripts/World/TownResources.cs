using System;

/// <summary>
/// Gold and crystal: the world's treasury, and costs and rewards.
/// </summary>
[Serializable]
public struct TownResources
{
    public int Gold;
    public int Crystal;

    public static TownResources operator +(TownResources a, TownResources b)
    {
        return new TownResources { Gold = a.Gold + b.Gold, Crystal = a.Crystal + b.Crystal };
    }

    public static TownResources operator -(TownResources a, TownResources b)
    {
        return new TownResources { Gold = a.Gold - b.Gold, Crystal = a.Crystal - b.Crystal };
    }

    /// <summary>
    /// True when a has at least b of each resource (a can pay b).
    /// </summary>
    public static bool operator >=(TownResources a, TownResources b)
    {
        return a.Gold >= b.Gold && a.Crystal >= b.Crystal;
    }

    public static bool operator <=(TownResources a, TownResources b)
    {
        return b >= a;
    }
}
