/*
 * Keeps lifetime play statistics in PlayerPrefs. Write sets a Stats flag key and stores play time
 * as separate hours, minutes and seconds. Read loads only when that flag exists and otherwise
 * leaves the fields unchanged.
 */
using System;
using UnityEngine; // For PlayerPrefs ops... :/

public class GameStats
{
    public double TimePlayed;
    public int HeroesRecruited;
    public int HeroesKilled;
    public int QuestsCompleted;
    public int TreasureFound;
    public int MonstersKilled;

    public void Read()
    {
        if (PlayerPrefs.HasKey("Stats"))
        {
            // Rebuilds total seconds from the three parts, and TimeSpan accepts hours above 23.
            TimePlayed = new TimeSpan(PlayerPrefs.GetInt("HoursPlayed"), PlayerPrefs.GetInt("MinutesPlayed"), PlayerPrefs.GetInt("SecondsPlayed")).TotalSeconds;
            HeroesRecruited = PlayerPrefs.GetInt("NumHeroesRecruited");
            HeroesKilled = PlayerPrefs.GetInt("NumHeroDeaths");
            QuestsCompleted = PlayerPrefs.GetInt("NumQuestsCompleted");
            TreasureFound = PlayerPrefs.GetInt("NumTreasuresFound");
            MonstersKilled = PlayerPrefs.GetInt("NumMonstersKilled");
        }
    }

    public void Write()
    {
        PlayerPrefs.SetInt("Stats", 1);

        TimeSpan timePlayed = TimeSpan.FromSeconds(TimePlayed);

        // Stores whole hours, so days fold into hours and fractions of a second are dropped:
        // 90061.7 s is stored as 25 h, 1 min, 1 s and reads back as 90061.
        PlayerPrefs.SetInt("HoursPlayed", (int)timePlayed.TotalHours);
        PlayerPrefs.SetInt("MinutesPlayed", timePlayed.Minutes);
        PlayerPrefs.SetInt("SecondsPlayed", timePlayed.Seconds);
        PlayerPrefs.SetInt("NumHeroesRecruited", HeroesRecruited);
        PlayerPrefs.SetInt("NumHeroDeaths", HeroesKilled);
        PlayerPrefs.SetInt("NumQuestsCompleted", QuestsCompleted);
        PlayerPrefs.SetInt("NumTreasuresFound", TreasureFound);
        PlayerPrefs.SetInt("NumMonstersKilled", MonstersKilled);
    }
}
