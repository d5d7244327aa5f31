/// <summary>
/// The kinds of queued party action; ActNext acts only on Move and Turn.
/// </summary>
public enum UserActions
{
    Move,
    Idle,
    Turn
}
