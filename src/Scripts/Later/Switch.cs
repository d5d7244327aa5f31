using UnityEngine;

/// <summary>
/// A wall switch; State is on or off. On, it unlocks Door.
/// </summary>
public class Switch : MonoBehaviour
{
    public GridDirection Dir;
    public bool State;
    public MovingDoor Door;
}
