using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves a dungeon party on the grid; can follow a list of actions (auto move).
/// </summary>
public class PlayerController : MonoBehaviour
{
    private List<UserAction> m_actions;

    public bool IsAutomated
    {
        get { return null != m_actions && m_actions.Count > 0; }
    }

    public void SetActions(List<UserAction> actions)
    {
        m_actions = actions;
    }

    public void ActIdle()
    {
        throw new NotImplementedException("Dungeons");
    }

    /// <summary>
    /// +1 turns left, -1 right.
    /// </summary>
    public void ActTurn(int dir)
    {
        throw new NotImplementedException("Dungeons");
    }

    /// <summary>
    /// Steps relative to the facing: North forward, South back, West left, East right.
    /// </summary>
    public void ActMove(GridDirection dir)
    {
        throw new NotImplementedException("Dungeons");
    }
}
