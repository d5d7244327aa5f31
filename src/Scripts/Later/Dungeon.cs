using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// The dungeon being played: its floors (one map per tower and floor), players, doors and objects.
/// Global grid cell of local cell (x, y) of a tower and floor: (tower * (Width + 1) + x, floor * (Height + 1) + Height - 1 - y).
/// </summary>
public class Dungeon : MonoBehaviour
{
    public class MessageHistory
    {
        public List<LogMessage> Messages = new List<LogMessage>();
    }

    /// <summary>
    /// What the dungeon gives when its mission is done.
    /// </summary>
    public class Loot
    {
        public TownResources Resources;
        public List<Item> Items = new List<Item>();
    }

    public static Dungeon Instance { get; private set; }

    public int Seed;
    public int Level;
    public DungeonStyle Style;
    public DungeonMission Mission;
    public Point WorldPosition = new Point(-1, -1);

    public int Width;
    public int Height;
    public int NumTowers = 1;
    public int NumFloors = 1;

    /// <summary>
    /// The floor maps, indexed by GetTowerFloorIndex.
    /// </summary>
    public IList<DungeonGenerator.Map> Floors = new List<DungeonGenerator.Map>();

    /// <summary>
    /// Per tower-floor index: the floor's node, its switches and other dynamic objects, its monsters.
    /// </summary>
    public List<Transform> FloorTransforms = new List<Transform>();
    public List<Transform> DynamicObjects = new List<Transform>();
    public List<Transform> Monsters = new List<Transform>();

    public List<Transform> Players = new List<Transform>();
    public List<GridTransform> Doors = new List<GridTransform>();
    public List<Jammer> Jammers = new List<Jammer>();
    public Loot Treasure = new Loot();
    public MessageHistory History = new MessageHistory();

    private void Awake()
    {
        Instance = this;
    }

    public int GetTowerIndex(Point global)
    {
        return global.X / (Width + 1);
    }

    public int GetFloorIndex(Point global)
    {
        return global.Y / (Height + 1);
    }

    public int GetTowerFloorIndex(int tower, int floor)
    {
        return floor * NumTowers + tower;
    }

    public int GetTowerFloorIndex(Point global)
    {
        return GetTowerFloorIndex(GetTowerIndex(global), GetFloorIndex(global));
    }

    public int GetTowerFloorIndex(Vector3 position)
    {
        return GetTowerFloorIndex(new Point((int)position.x, (int)position.z));
    }

    public int WrapTower(int tower, int floor)
    {
        return (tower % NumTowers + NumTowers) % NumTowers;
    }

    public DungeonGenerator.Map GetFloor(int tower, int floor)
    {
        return Floors[GetTowerFloorIndex(tower, floor)];
    }

    public DungeonGenerator.Map GetFloor(Point global)
    {
        return Floors[GetTowerFloorIndex(global)];
    }

    public Transform GetFloorTransform(int tower, int floor)
    {
        return FloorTransforms[GetTowerFloorIndex(tower, floor)];
    }

    public Transform GetDynamicObjects(int towerFloorIndex)
    {
        return DynamicObjects[towerFloorIndex];
    }

    public Transform GetMonsters(int towerFloorIndex)
    {
        return Monsters[towerFloorIndex];
    }

    /// <summary>
    /// The local cell of a global grid cell.
    /// </summary>
    public Point WorldToFloor(Point global)
    {
        return new Point(global.X % (Width + 1), Height - 1 - global.Y % (Height + 1));
    }

    public void BuildDungeon(int numTowers)
    {
        throw new NotImplementedException("Dungeons");
    }

    public bool LoadDungeon(XmlReader reader)
    {
        throw new NotImplementedException("Dungeons");
    }

    public void SaveDungeon(XmlWriter writer, bool saveStateOnly)
    {
        throw new NotImplementedException("Dungeons");
    }

    public void DestroyDungeon()
    {
        throw new NotImplementedException("Dungeons");
    }
}
