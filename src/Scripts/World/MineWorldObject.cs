/// <summary>
/// A dungeon site whose Level comes from its distance. Completing its dungeon marks it cleared and
/// changes its icon and description. From then on each turn adds 100 gold or one crystal, depending
/// on its mine type.
/// </summary>
public class MineWorldObject : DungeonWorldObject
{
	private WorldMineType MineType => (WorldMineType)Type;

	public MineWorldObject()
	{
	}

	public MineWorldObject(WorldObjectType type, Point pos)
		: base(type, pos)
	{
		Level = DungeonWorldObject.CalculateLevelFromDistance(Position);
	}

	public override void NextTurn()
	{
		if (!Cleared)
		{
			return;
		}
		switch (MineType.MineType)
		{
		case MineResource.Gold:
		{
			Game.World.Resources.Gold += 100;
			break;
		}
		case MineResource.Crystal:
		{
			Game.World.Resources.Crystal++;
			break;
		}
		}
	}

	protected override void DungeonExited(WorldParty party, AdventureResult success)
	{
		base.DungeonExited(party, success);
		if (success == AdventureResult.Completed)
		{
			Cleared = true;
			Icon = 1;
		}
	}

	public override string Description
	{
		get
		{
			if (Cleared)
			{
				return MineType.MineDescription;
			}
			return base.Description;
		}
	}
}
