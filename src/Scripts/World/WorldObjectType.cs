using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// A kind of world object: an asset under Resources/World/WorldObjects. Its asset name is its Name.
/// </summary>
public class WorldObjectType : ScriptableObject
{
    public string Description;
    public string InteractiveDescription;
    public WorldObjectBaseType BaseType;

    /// <summary>
    /// Animation names in the world atlas, one per icon state (WorldObject.Icon).
    /// </summary>
    public string[] IconNames;

    /// <summary>
    /// IconNames as animation indices, set by BindToTileset.
    /// </summary>
    public int[] IconAnimations;

    /// <summary>
    /// The interaction UI prefab (a TabbedWorldUI) of interactive objects.
    /// </summary>
    public Transform UI;

    public string Name
    {
        get { return name; }
    }

    private static WorldObjectType[] Types
    {
        get { return Array.ConvertAll(Resources.LoadAll("World/WorldObjects", typeof(WorldObjectType)), o => (WorldObjectType)o); }
    }

    public static WorldObjectType FindType(string name)
    {
        return Types.FirstOrDefault(t => t.name == name);
    }

    public static void BindToTileset(AnimatedTextureAtlas atlas)
    {
        foreach (WorldObjectType type in Types)
        {
            type.IconAnimations = Array.ConvertAll(type.IconNames ?? new string[0], atlas.FindAnimationIndex);
        }
    }
}
