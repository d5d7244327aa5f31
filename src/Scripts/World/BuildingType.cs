using UnityEngine;

/// <summary>
/// A kind of town building: an asset whose name is its Name.
/// </summary>
public class BuildingType : ScriptableObject
{
    /// <summary>
    /// The Building subclass it makes (e.g. "BuildingStables"); empty for Building.
    /// </summary>
    public string Class;

    /// <summary>
    /// Animation of its lot in the world atlas.
    /// </summary>
    public string WorldIconName;

    public string Description;

    /// <summary>
    /// To build it, and to raise each level up to MaxLevel.
    /// </summary>
    public TownResources Cost;
    public int MaxLevel;

    /// <summary>
    /// The dialog its town screen opens.
    /// </summary>
    public BuildingDialogUI Dialog;

    public string Name
    {
        get { return name; }
    }

    /// <summary>
    /// The type named name, from Resources/World/Buildings.
    /// </summary>
    public static BuildingType Find(string name)
    {
        return Resources.Load("World/Buildings/" + name, typeof(BuildingType)) as BuildingType;
    }
}
