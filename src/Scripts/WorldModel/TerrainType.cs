// World terrain, the byte stored in World.Terrain; also an index into the 8-entry cost tables.
public enum TerrainType
{
    /// <summary>
    /// Declaration order fixes the byte values. Reordering changes stored terrain and cost-table
    /// lookups.
    /// </summary>
    Water,
    Grass,
    Sand,
    Swamp,
    Forest,
    Hills,
    Mountains,
    Void
}
