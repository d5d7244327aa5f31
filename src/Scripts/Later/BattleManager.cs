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

    public static Creature SelectDefaultTarget(Creature self, List<Creature> enemies)
    {
        throw new NotImplementedException("Battles");
    }
}
