using UnityEngine;

/// <summary>
/// An inventory item. ItemGenerator makes items from the template assets in Resources/Items.
/// </summary>
public class Item : ScriptableObject
{
    public string Name;                 // Shown name (with the magic bonus)
    public string BaseName;             // Name of the template
    public int Price;
    public int Level = 1;               // Lowest level that the generator draws it at
    public int Quality;                 // Magic bonus (+N)
    public bool Stackable;
    public int StackCount;              // Extra copies: 0 = one item
    public string Icon = "icon_potion";

    public virtual string GetToolTip()
    {
        return Name;
    }

    public virtual string GetIconType()
    {
        return Icon;
    }
}
