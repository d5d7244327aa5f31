/// <summary>
/// A row of PlayerStateList: one stat and the points added to it
/// </summary>
public class ModifiedState
{
    public string Name;
    public int Stat;
    public int Mod;
}
