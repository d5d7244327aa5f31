using System;
using UnityEngine;

/// <summary>
/// The town screen; Town is the town being visited.
/// </summary>
public class TownUI : MonoBehaviour
{
    public static Town Town { get; set; }

    /// <summary>
    /// Opens the screen of a town; onClosed runs when it closes.
    /// </summary>
    public static void Show(Town town, Action onClosed)
    {
        throw new NotImplementedException("Towns");
    }
}
