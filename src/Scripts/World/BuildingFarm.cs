/// <summary>
/// A farm: its food lets every party march further each turn.
/// </summary>
public class BuildingFarm : Building
{
    public override void NextWorldTurn(WorldParty party)
    {
        party.MovementPoints += 2;
    }
}
