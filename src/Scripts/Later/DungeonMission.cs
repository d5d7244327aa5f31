/*
 * Serializable holder for the mission type that a dungeon style gives as its default.
 */
using System;

[Serializable]
public class DungeonMission
{
    public MissionType Mission;
}
