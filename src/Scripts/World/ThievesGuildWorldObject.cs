/*
 * A guild building that, while Cleared, opens only the no-party dialog, and becomes uncleared once
 * more than 10 turns have passed since TurnCleared. Completing a multi-stage quest places treasure
 * at the last stage's end, with quality 0 a third of the time and otherwise the last stage's
 * index.
 */
using System.Linq;

public class ThievesGuildWorldObject : InteractiveWorldObject
{
	public ThievesGuildWorldObject()
	{
	}

	public ThievesGuildWorldObject(WorldObjectType type, Point pos)
		: base(type, pos)
	{
	}

	public override void BeginInteraction(WorldParty party)
	{
		base.BeginInteraction(Cleared ? null : party);
	}

	public override void NextTurn()
	{
		base.NextTurn();
		if (Cleared && Game.World.Turn - TurnCleared > 10)
		{
			Cleared = false;
			Icon = 0;
		}
	}

	public override void QuestComplete(Quest q)
	{
		base.QuestComplete(q);
		if (q is MultiStageQuest)
		{
			MultiStageQuest multiStageQuest = q as MultiStageQuest;
			Point end = multiStageQuest.Stages.Last().End;
			int lastStage = multiStageQuest.Stages.Count - 1;
			MessageLog.AddMessage("You found the treasure!");
			int quality = (!(MyRandom.Value < 0.333f)) ? lastStage : 0;
			Game.World.AddObject(new TreasureWorldObject(WorldObjectType.FindType("Treasure"), end, quality));
		}
	}
}
