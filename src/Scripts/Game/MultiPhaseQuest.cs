/*
 * A quest made of phases that progress side by side. It completes once every phase has, and fails
 * while any unfinished phase fails.
 */
using System.Collections.Generic;

/// <summary>
/// Phases done in any order; done when all are.
/// </summary>
public class MultiPhaseQuest : Quest
{
    public List<Quest> Phases = new List<Quest>();

    public override bool Progress(WorldParty party)
    {
        bool done = true;
        foreach (Quest phase in Phases)
        {
            // A completed phase isn't asked again, but every phase is visited, so one move can
            // finish several.
            phase.Completed = phase.Completed || phase.Progress(party);
            done = done && phase.Completed;
        }
        return done;
    }

    public override void NextTurn()
    {
        Phases.ForEach(p => p.NextTurn());
    }

    public override bool Failed
    {
        get { return Phases.Exists(p => !p.Completed && p.Failed); }
    }
}
