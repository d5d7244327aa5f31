/// <summary>
/// A guard tower: sieges of its town last longer and do less harm.
/// </summary>
public class BuildingGuardTower : Building
{
}
