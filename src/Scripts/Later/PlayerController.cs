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

    /// <summary>
    /// Runs the next queued action.
    /// </summary>
    public void ActNext()
    {
        UserAction action = m_actions[0];
        m_actions.RemoveAt(0);
        if (action.action == UserActions.Turn)
        {
            ActTurn(action.rotation);
        }
        else if (action.action == UserActions.Move && !Dungeon.Instance.MovePlayer(transform, GetComponent<GridTransform>().Direction))
        {
            SetActions(null);
        }
    }

    public void ActIdle()
    {
    }

    /// <summary>
    /// +1 turns left, -1 right.
    /// </summary>
    public void ActTurn(int dir)
    {
        GridTransform gt = GetComponent<GridTransform>();
        gt.Direction = (GridDirection)(((int)gt.Direction + dir + 4) % 4);
    }

    /// <summary>
    /// Steps relative to the facing: North forward, South back, West left, East right.
    /// </summary>
    public void ActMove(GridDirection dir)
    {
        Dungeon.Instance.MovePlayer(transform, (GridDirection)(((int)GetComponent<GridTransform>().Direction + (int)dir) % 4));
    }
}
