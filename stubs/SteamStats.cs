// Stand-in for the game's Steam stats and achievements (Steamworks): they are kept in PlayerPrefs.
using UnityEngine;

public static class SteamStats
{
    public enum Stat
    {
        ClearMonster
    }

    public enum Achievement
    {
        PromoteClass,
        PromoteGolem
    }

    public static void IncrementStat(Stat stat)
    {
        string key = "Stat." + stat;
        PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) + 1);
    }

    public static void UnlockAchievement(Achievement achievement)
    {
        PlayerPrefs.SetInt("Achievement." + achievement, 1);
    }
}
