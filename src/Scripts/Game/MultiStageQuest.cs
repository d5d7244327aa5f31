/*
 * A quest whose stages run in order: only the current stage advances, ticks turns or can fail.
 */
using System.Collections.Generic;

/// <summary>
/// Stages done one after another; done with the last one.
/// </summary>
public class MultiStageQuest : Quest
{
    public List<Quest> Stages = new List<Quest>();
    public int CurrentStage;

    public override bool Progress(WorldParty party)
    {
        // The loop lets one call finish several stages in a row. Once the last stage completes,
        // CurrentStage stays on it.
        while (Stages[CurrentStage].Completed || Stages[CurrentStage].Progress(party))
        {
            Stages[CurrentStage].Completed = true;
            if (CurrentStage == Stages.Count - 1)
            {
                return true;
            }
            CurrentStage++;
        }
        return false;
    }

    public override void NextTurn()
    {
        Stages[CurrentStage].NextTurn();
    }

    public override bool Failed
    {
        get { return Stages[CurrentStage].Failed; }
    }
}
