using UnityEngine;

/// <summary>
/// A kind of armour (Light, Heavy), found by its asset name.
/// </summary>
public class ArmorClass : ScriptableObject
{
}
