using UnityEngine;

/// <summary>
/// A door between two cells: Position is one cell, the other is one step along its Direction turned (North-East, East-North...).
/// </summary>
public class MovingDoor : MonoBehaviour
{
    public bool IsSecret;
    public bool IsOpen;
    public bool IsLocked;
}
