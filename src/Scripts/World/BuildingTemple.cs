/// <summary>
/// A temple: each one heals parties faster.
/// </summary>
public class BuildingTemple : Building
{
}
