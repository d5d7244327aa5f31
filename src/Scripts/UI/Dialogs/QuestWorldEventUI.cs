/*
 * Extends the generic world-event dialog so that a chosen option can spawn quests. The option's
 * index selects a dungeon type and a quest type from a DungeonQuestEventType. With a dungeon type,
 * CreateDungeon places a new dungeon near a random owned town and the quest targets it. A
 * multi-phase quest also gets a fresh dungeon for each later phase. Without a dungeon type, the
 * quest is built at the first town. A multi-stage quest whose description contains "Treasure" then
 * has its stages chained across empty tiles.
 */
using System.Collections.Generic;
using System.Linq;

public class QuestWorldEventUI : WorldEventUI
{
	public QuestWorldEventUI()
	{
	}

	protected override void Start()
	{
		base.Start();
	}

	private WorldObject CreateDungeon(WorldDungeonType dungeonType, DungeonMission mission)
	{
		// The dungeon level grows with fame, and so does the search distance; at FameLv 2 the
		// level is 5 and the distance is 7 plus MyRandom.Range(0, 8).
		int level = Game.FameLv * 2 + 1;
		int dungeonDistance = 2 + level + MyRandom.Range(0, 8);
		
		IEnumerable<Town> owned = Game.World.Towns.Where(t => t.Owned);
		Point townPos = RandomEx.FromArray(owned.ToArray()).Position;
		
		Point dungeonPlace = Game.World.FindEmptyTile(townPos, dungeonDistance);
		DungeonWorldObject wo = (DungeonWorldObject)Game.World.AddObject(WorldObject.CreateObject(dungeonType, dungeonPlace));
		wo.Level = level;
		wo.Mission = mission;
		// The dungeon is flagged with DestroyOnExit.
		wo.DestroyOnExit = true;

		return wo;
	}

	protected override void ApplyChoice(WorldEventChoice choice)
	{
		base.ApplyChoice(choice);

		int index = System.Array.IndexOf(EventType.Choices, choice);
		DungeonQuestEventType eventType = EventType as DungeonQuestEventType;
		WorldDungeonType dungeonType = eventType.DungeonTypes[index];
		
		QuestType questType = eventType.QuestChoices[index];
		
		if(null != dungeonType)
		{
			WorldObject wo = CreateDungeon(dungeonType, eventType.Mission);

			if(questType != null)
			{
				Quest q = QuestType.CreateQuest(questType, wo.Position, wo.Position);
				
				//For multiphase quests we need to update all dungeon targets
				if(q is MultiPhaseQuest)
				{
					MultiPhaseQuest mQuest = q as MultiPhaseQuest;
					// Phase 0 is left as created, and each later phase is rebuilt to target its
					// own new dungeon.
					for(int i = 1; i < mQuest.Phases.Count; i++)
					{
						wo = CreateDungeon(dungeonType, eventType.Mission);
						mQuest.Phases[i] = QuestType.CreateQuest(mQuest.Phases[i].Type, wo.Position, wo.Position);
					}
				}
				
				QuestManager.CreateQuest(q);
			}
		}
		else if(questType != null)
		{
			Quest q = QuestType.CreateQuest(questType, Game.World.Towns.First().Position, Game.World.Towns.First().Position);
			MultiStageQuest heroDeliveryQuest = q as MultiStageQuest;
			if(heroDeliveryQuest != null && q.Description.Contains("Treasure"))
			{
				Point startingTown = Game.World.Towns.First().Position;
				for(int i = 0; i < heroDeliveryQuest.Stages.Count; i++)
				{
					//Place each stage 
					Point nextStage = Game.World.FindEmptyTile(startingTown, (Game.FameLv + 1) * 2 + 5);
					
					heroDeliveryQuest.Stages[i] = QuestType.CreateQuest(heroDeliveryQuest.Stages[i].Type, startingTown, nextStage);
					
					startingTown = nextStage;
				}
			}
			QuestManager.CreateQuest(q);
		}
	}
}
