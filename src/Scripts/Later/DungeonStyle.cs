using UnityEngine;

/// <summary>
/// A kind of dungeon: how its floors are generated and its usual mission.
/// </summary>
public class DungeonStyle : ScriptableObject
{
    public DungeonGenerationSettings Settings;
    public DungeonMission DefaultMission;
}
