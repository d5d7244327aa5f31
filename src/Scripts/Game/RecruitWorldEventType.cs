/*
 * An event type that rolls NumHeroes random heroes from the base classes and hands them to its
 * dialog. The dialog must be a RecruitWorldEventUI, or the cast throws.
 */
using System.Collections.Generic;

/// <summary>
/// An event offering heroes to recruit (RecruitChoices parallel to Choices).
/// </summary>
public class RecruitWorldEventType : WorldEventType
{
    public RecruitEventChoice[] RecruitChoices = new RecruitEventChoice[0];
    public int NumHeroes = 1;
    public bool StatsHidden;
    public int CostAdjustment;
    public float CostVariance;
    public UIDialog RecruitUI;

    protected override void Setup(WorldEventUI ui)
    {
        List<Character> heroes = new List<Character>();
        for (int i = 0; i < NumHeroes; i++)
        {
            // The level is Range(FameLv/2, FameLv+3)+1: at FameLv 4 that gives 3 to 7, and at
            // FameLv 0 it gives 1 to 3.
            int level = MyRandom.Range(Game.FameLv / 2, Game.FameLv + 3) + 1;
            heroes.Add(Character.CreateRandomPlayer(level, ClassManager.Instance.BaseClasses));
        }
        ((RecruitWorldEventUI)ui).Heroes = heroes;
    }
}
