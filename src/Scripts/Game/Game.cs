/*
 * Static state shared by the whole running game: world, party inventory, difficulty, fame, karma,
 * stats and current mode. NewGame builds a fresh world, inventory and quest log and zeroes fame
 * and karma; it creates difficulty settings only when none are set yet. LoadGame first leaves a
 * dungeon if the game is in Adventure mode, then copies fame, karma and stats from the save; it
 * doesn't set the world. SetMode records the mode, turns the world screen on only in World mode
 * and tells every scene object through "GameModeChanged".
 */
using UnityEngine;

/// <summary>
/// Global game state: the world, the party inventory, difficulty, fame and the current mode.
/// </summary>
public static class Game
{
    public static World World { get; set; }
    public static PartyInventory Inventory { get; set; }
    public static DifficultySetting Difficulty { get; set; }
    public static DifficultyPreset DifficultyPresets { get; set; }
    public static GameMode CurrentMode { get; private set; }
    public static GameStats Stats = new GameStats();

    public static int Fame { get; set; }
    public static int FameLv { get; set; }
    public static int Karma { get; set; }
    public static int Wizard { get; set; }
    public static bool FixedRandom { get; set; }

    public static WizardType CurrentWizard
    {
        // Wizard is an index into GetWizards(); any index other than 0 is out of range there.
        get { return WizardType.GetWizards()[Wizard]; }
    }

    public static void NewGame()
    {
        // Presets and difficulty persist across new games once set, and only missing ones are
        // created.
        if (null == DifficultyPresets)
        {
            DifficultyPresets = DifficultyPreset.GetDefaultPreset().Clone();
        }
        if (null == Difficulty)
        {
            Difficulty = DifficultyPresets.CreateDifficulty();
        }
        World = new World();
        Inventory = new PartyInventory();
        QuestManager.Instance = new QuestManager();
        Fame = 0;
        FameLv = 0;
        Karma = 0;
        Stats = new GameStats();
        Stats.Read();
    }

    public static void LoadGame(SaveData data)
    {
        // Loaded in a dungeon: leave it as TurnManager.EndAdventure does, with no result.
        if (CurrentMode == GameMode.Adventure)
        {
            MissionManager mission = TurnManager.Instance.GetComponent<MissionManager>();
            mission.CurrentMission = MissionType.Clear;
            mission.m_missionComplete = false;
            Dungeon.Instance.DestroyDungeon();
        }
        Fame = data.Fame;
        FameLv = data.FameLv;
        Karma = data.Karma;
        if (null != data.GameStats)
        {
            Stats = data.GameStats;
        }
    }

    // Each fame level needs 100 more fame than the last.
    public static void AddFame(int fame)
    {
        Fame += fame;
        // Reaching level n takes 50*n*(n+1) fame in total. From 0, adding 350 passes 100 and 300
        // but not 600, so FameLv ends at 2; the loop lets one call gain several levels.
        while (Fame >= 50 * (FameLv + 1) * (FameLv + 2))
        {
            FameLv++;
        }
    }

    public static void HeroRecruited()
    {
        Stats.HeroesRecruited++;
    }

    public static void PromoteClass(CharacterClass cls)
    {
        SteamStats.UnlockAchievement(SteamStats.Achievement.PromoteClass);
    }

    public static void TimeElapsed(float seconds)
    {
        Stats.TimePlayed += seconds;
    }

    public static void SetMode(GameMode mode)
    {
        CurrentMode = mode;
        if (null != WorldUI.Instance)
        {
            WorldUI.Instance.enabled = mode == GameMode.World;
        }
        // In Adventure mode, if no player's HUD is enabled, the first player's HUD is switched on
        // so that one HUD shows.
        if (mode == GameMode.Adventure && null != Dungeon.Instance && Dungeon.Instance.Players.Count > 0
            && !Dungeon.Instance.Players.Exists(p => p.GetComponent<PlayerHud>().enabled))
        {
            Dungeon.Instance.Players[0].GetComponent<PlayerHud>().enabled = true;
        }
        // The broadcast goes out after the mode and UI are updated, so receivers read the new
        // CurrentMode.
        BroadcastMessage("GameModeChanged");
    }

    /// <summary>
    /// Sends a message to every root object of the scene and to their children.
    /// </summary>
    public static void BroadcastMessage(string message)
    {
        foreach (GameObject go in Object.FindObjectsOfType(typeof(GameObject)))
        {
            // Only root objects are sent the message, because BroadcastMessage already reaches
            // their children; sending to every object would deliver it more than once.
            if (null == go.transform.parent)
            {
                go.BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
