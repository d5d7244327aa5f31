/// <summary>
/// Something that happened to a creature in battle, shown by the HUD and then cleared.
/// </summary>
public class BattleEffect
{
}
