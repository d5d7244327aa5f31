/// <summary>
/// A town: the terrain around it and the building its lots start with.
/// </summary>
public class WorldTownType : WorldObjectType
{
    public TerrainType BaseTerrain;
    public BuildingType EmptyLotType;
}
