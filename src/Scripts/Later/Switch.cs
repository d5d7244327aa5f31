using UnityEngine;

/// <summary>
/// A wall switch; State is on or off.
/// </summary>
public class Switch : MonoBehaviour
{
    public GridDirection Dir;
    public bool State;
}
