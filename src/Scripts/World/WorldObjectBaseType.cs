/*
 * Declares the kinds of world-map object and three visibility states for world tiles; only the
 * first enum is serializable.
 */
using System;

[Serializable]
public enum WorldObjectBaseType
{
    Default,
    Town,
    Dungeon,
    Mine,
    Treasure,
    Quest,
    TownProxy,
    Void,
    ThievesGuild,
    Trainer,
    Outpost,
    CrystalTower,
    Monster,
    Interactive,
    Store,
    Inn
}

public enum WorldTileState
{
    Hidden,
    Shrouded,
    Visible
}
