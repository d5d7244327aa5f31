using System;

/// <summary>
/// A building on a lot of a town (Town.Buildings).
/// </summary>
public class Building
{
    public BuildingType Type;
    public int Level;

    private Town m_town;

    public static Building Create(BuildingType type, Town town)
    {
        Building building = string.IsNullOrEmpty(type.Class) ? new Building() : (Building)Activator.CreateInstance(System.Type.GetType(type.Class));
        building.Type = type;
        building.m_town = town;
        return building;
    }

    public Town GetTown()
    {
        return m_town;
    }

    /// <summary>
    /// Called at the end of each world turn for each party, while its town is owned.
    /// </summary>
    public virtual void NextWorldTurn(WorldParty party)
    {
    }
}
