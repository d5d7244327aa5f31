/*
 * Holds plain serializable settings for dungeon layout, room sizes, floor and tower counts, boss
 * and treasure missions and floor exits; Serializable lets Unity store them and show them in the
 * inspector. The shown code only declares these fields and reads none of them.
 */
using DungeonGenerator;
using UnityEngine;
using System;

[Serializable]
public class DungeonRoomGeneration {
    public int minRooms;
    public int maxRooms;
    public int minSize;
    public int maxSize;
    public float squareness;
}

[Serializable]
public class DungeonGenerationSettings {
    public float twistiness;
	public int sparseness;
	public float loopiness;
	public DungeonRoomGeneration rooms; 

	public float archwayPercent;
	public float hallwayDoorPercent;
	public float teleportPercent;

	public int minWidth;
	public int maxWidth;
	public int minHeight;
	public int maxHeight;
	public int floors;
	public int maxFloors;
	public int towers;
	public int maxTowers;
	public bool floorsGoDown;
}

[Serializable]
public class DungeonMissionSettings {
    public bool bossFloor;
    public bool treasureFloor;
    public SpecialCellType bossType;
    public Transform Artifact;
}

[Serializable]
public class DungeonFloorSettings {
    public bool singleExit;
    public bool entranceIsDoor;
    public int baseTriggerId;
}
