using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a battle in stages (waves) of monsters.
/// </summary>
public class BattleManager : MonoBehaviour
{
    public static BattleManager Instance { get; private set; }

    public int Stage;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// A dungeon party meets a monster; when done, TurnManager's Mode goes back to Idle.
    /// </summary>
    public void StartBattle(Transform player, Transform monster)
    {
        throw new NotImplementedException("Battles");
    }

    public static Creature SelectDefaultTarget(Creature self, List<Creature> enemies)
    {
        throw new NotImplementedException("Battles");
    }
}
