using UnityEngine;

/// <summary>
/// A kind of weapon (Sword, Axe...), found by its asset name.
/// </summary>
public class WeaponClass : ScriptableObject
{
}
