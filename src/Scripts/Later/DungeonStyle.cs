using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A kind of dungeon: how its floors are generated, its usual mission, its monsters and boss.
/// </summary>
public class DungeonStyle : ScriptableObject
{
    public DungeonGenerationSettings Settings;
    public DungeonMission DefaultMission;
    public List<MonsterType> Monsters;
    public MonsterType Boss;
}
