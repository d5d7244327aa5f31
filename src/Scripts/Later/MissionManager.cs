using System.Linq;
using UnityEngine;

/// <summary>
/// Tracks the dungeon's mission and ends the adventure when it is done.
/// Clear: find the treasure on the last floor; KillCreature: defeat the boss; ClearMini: defeat every monster.
/// </summary>
public class MissionManager : MonoBehaviour
{
    public MissionType CurrentMission;
    public bool ExitOnCompletion;
    public bool m_missionComplete;

    private int MonstersLeft(string name)
    {
        return Dungeon.Instance.Monsters.Sum(m => m.Cast<Transform>().Count(c => null == name || c.name == name));
    }

    public string GetMissionText()
    {
        string text = CurrentMission == MissionType.Clear ? "Find the treasure on the last floor"
            : CurrentMission == MissionType.KillCreature ? "Defeat the boss on the last floor"
            : "Defeat the monsters: " + MonstersLeft(null) + " left";
        return m_missionComplete ? "Mission complete!\n" + text : text;
    }

    /// <summary>
    /// After each turn.
    /// </summary>
    public void UpdateMission()
    {
        if (m_missionComplete)
        {
            return;
        }
        m_missionComplete = CurrentMission == MissionType.Clear ? Dungeon.Instance.TreasureFound
            : MonstersLeft(CurrentMission == MissionType.KillCreature ? "Boss" : null) == 0;
        if (m_missionComplete)
        {
            MessageLog.AddMessage("Mission complete!", Color.green);
            if (ExitOnCompletion)
            {
                ExitDungeon();
            }
        }
    }

    private void GameModeChanged()
    {
        if (Game.CurrentMode == GameMode.World)
        {
            m_missionComplete = false;
            ExitOnCompletion = false;
        }
    }

    public void ExitDungeon()
    {
        TurnManager.Instance.EndAdventure(AdventureResult.Completed);
    }
}
