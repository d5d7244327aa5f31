/// <summary>
/// A world quest that fails when its turns run out.
/// </summary>
public class TimedWorldQuest : WorldQuest
{
    public int TurnsLeft;

    public override void NextTurn()
    {
        TurnsLeft--;
    }

    public override bool Failed
    {
        get { return TurnsLeft < 0; }
    }
}
