/// <summary>
/// A passive skill that acts on its party each world turn (World.NextTurn).
/// </summary>
public class PassiveWorldSkill : PassiveSkill
{
    public int MovementBonus;

    public void NextWorldTurn(WorldParty party)
    {
        party.MovementPoints += MovementBonus;
    }
}
