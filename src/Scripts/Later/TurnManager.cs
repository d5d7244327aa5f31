using System;
using UnityEngine;

/// <summary>
/// Runs the dungeon turns: waits for the players, plays queued actions (auto move) and starts battles.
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
    public TurnModes Mode { get; set; }
    public AdventureType AdventureType;
    public Action<AdventureResult> OnEndAdventure;
    public int MaxDemoLevel = 10;
    public float AutoMoveDelay = 0.2f;

    private float m_nextAction;

    private void Awake()
    {
        Instance = this;
    }

    // Runs in Adventure mode only.
    private void GameModeChanged()
    {
        enabled = Game.CurrentMode == GameMode.Adventure;
        Mode = TurnModes.Idle;
    }

    /// <summary>
    /// The player whose HUD is shown.
    /// </summary>
    public Transform FocusPlayer
    {
        get { return Dungeon.Instance.Players.Find(p => p.GetComponent<PlayerHud>().enabled); }
    }

    private void Update()
    {
        Transform player = FocusPlayer;
        if (Mode == TurnModes.Idle && !Paused && null == UIManager.CurrentDialog && player && Time.time >= m_nextAction
            && player.GetComponent<PlayerController>().IsAutomated)
        {
            player.GetComponent<PlayerController>().ActNext();
            UserActed();
        }
    }

    public void UserActed()
    {
        m_nextAction = Time.time + AutoMoveDelay;
        GetComponent<MissionManager>().UpdateMission();
    }

    public void SetFocusPlayer(Transform player)
    {
        foreach (Transform p in Dungeon.Instance.Players)
        {
            p.GetComponent<PlayerHud>().enabled = p == player;
            p.GetComponent<MapUI>().enabled = false;
        }
    }

    /// <summary>
    /// A party meets a monster: BattleManager runs the battle and sets Mode back when done.
    /// </summary>
    public void StartBattle(Transform player, Transform monster)
    {
        Mode = TurnModes.Battle;
        BattleManager.Instance.StartBattle(player, monster);
    }

    /// <summary>
    /// Back to the world map with the result.
    /// </summary>
    public void EndAdventure(AdventureResult result)
    {
        Game.SetMode(GameMode.World);
        OnEndAdventure(result);
    }
}
