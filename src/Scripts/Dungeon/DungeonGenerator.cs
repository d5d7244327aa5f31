/*
 * Declares the plain value types that describe a dungeon layout: compass directions, kinds of
 * special cell, and structs for special cells, corner walls, walls and locked doors. The structs
 * hold only public fields and have no methods.
 */
using System;
namespace DungeonGenerator
{
    /// <summary>
    /// The values run from 0 to 3 in clockwise compass order, starting at North.
    /// </summary>
    public enum Direction
    {
        North,
        East,
        South,
        West
    }

    public enum SpecialCellType
    {
        Entrance,
        Exit,
        Treasure,
        Trap,
        Monster,
        Boss,
        Misc,
        Archway,
        Artifact,
        Teleporter
    }

    public struct SpecialCell
    {
        public Point Location;
        public Point Location2;
        public Direction Orientation;
        public int Quality;
        public SpecialCellType Type;
    }

    public struct CornerWall
    {
        public Point Location;
        public int Corner;
    }

    public struct Wall
    {
        public Point Location;
        public Direction Orientation;
        public bool Door;
    }

    public struct LockedDoor
    {
        public Point P0;
        public Point P1;
        public Point Key;
        public int Trigger;
        public bool WallSwitch;
        public Direction WallOrientation;

    }
}
