/// <summary>
/// An empty lot.
/// </summary>
public class BuildingEmpty : Building
{
}
