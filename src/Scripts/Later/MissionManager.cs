using System;
using UnityEngine;

/// <summary>
/// Tracks the dungeon's mission and ends the adventure when it is done.
/// </summary>
public class MissionManager : MonoBehaviour
{
    public MissionType CurrentMission;
    public bool ExitOnCompletion;
    public bool m_missionComplete;

    public string GetMissionText()
    {
        throw new NotImplementedException("Dungeons");
    }

    public void ExitDungeon()
    {
        throw new NotImplementedException("Dungeons");
    }
}
