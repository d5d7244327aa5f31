/// <summary>
/// The creature was attacked: hit or missed.
/// </summary>
public class BattleEffectAttacked : BattleEffect
{
    public bool Hit;
}
