using UnityEngine;

/// <summary>
/// A wall switch; State is on or off. On, it unlocks Door. Dir is its wall on the global grid (North is +Y).
/// </summary>
public class Switch : MonoBehaviour
{
    public DungeonGenerator.Direction Dir;
    public bool State;
    public MovingDoor Door;
}
