using System;
using UnityEngine;

/// <summary>
/// Runs the dungeon turns: waits for the players, then moves monsters and starts battles.
/// </summary>
public class TurnManager : MonoBehaviour
{
    public enum TurnModes
    {
        Idle,
        Battle,
        InteractUI
    }

    public static TurnManager Instance { get; private set; }

    public bool Paused;
    public TurnModes Mode { get; private set; }
    public AdventureType AdventureType;
    public Action<AdventureResult> OnEndAdventure;
    public int MaxDemoLevel = 10;

    private void Awake()
    {
        Instance = this;
    }

    public void UserActed()
    {
        throw new NotImplementedException("Dungeons");
    }

    public void SetFocusPlayer(Transform player)
    {
        throw new NotImplementedException("Dungeons");
    }
}
