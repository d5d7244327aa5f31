using UnityEngine;

/// <summary>
/// Hides the automap within Range cells while enabled.
/// </summary>
public class Jammer : MonoBehaviour
{
    public int Range;
}
