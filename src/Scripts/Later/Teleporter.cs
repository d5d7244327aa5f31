using UnityEngine;

/// <summary>
/// A marker component: it holds data only and has no behaviour of its own.
/// </summary>
public class Teleporter : MonoBehaviour
{
    /// <summary>
    /// Where it sends the party: x = global X, z = global Y.
    /// </summary>
    public Vector3 Destination;
}
