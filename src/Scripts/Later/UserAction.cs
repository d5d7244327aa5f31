/// <summary>
/// One queued action of a dungeon party; the default is a step forward.
/// </summary>
public class UserAction
{
    public UserActions action;
    public int rotation;
}
