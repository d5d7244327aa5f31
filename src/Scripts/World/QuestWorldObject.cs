/*
 * A quest giver that cycles through HasMission, HasQuest, Completed and Idle. Accepting the offer
 * spawns a dungeon near the giver, registers a quest and fixes the reward from the party's level.
 * QuestComplete then marks the quest done, and accepting the reward pays it out and goes Idle. In
 * Idle, NextTurn counts a timer down and offers a new mission once the timer drops below zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

public class QuestWorldObject : WorldObject
{
	private bool m_interacting;

	private int m_questTimer;

	private QuestState m_state;

	private TownResources m_rewardResources;

	private List<Item> m_rewardItems;

	public QuestWorldObject()
	{
	}

	public QuestWorldObject(WorldObjectType type, Point pos)
		: base(type, pos)
	{
		m_state = QuestState.HasMission;
		m_rewardItems = new List<Item>();
	}

	public override bool WantInteraction(WorldParty party)
	{
		return true;
	}

	public override void BeginInteraction(WorldParty party)
	{
		base.BeginInteraction(party);
		WorldObjectUI worldObjectUI = UIManager.ShowDialog(WorldUI.Instance.WorldObjectUI) as WorldObjectUI;
		worldObjectUI.WorldObject = this;
		// Every reply ends the interaction, but only a visiting party can change the quest state.
		worldObjectUI.OnChoice = delegate(string result)
		{
			m_interacting = false;
			WorldUI.Instance.enabled = true;
			if (party != null)
			{
				HandleQuestReply(result);
			}
		};
		// Ok and Cancel appear only when a party is present and the state is HasMission or
		// Completed; otherwise the buttons are null.
		worldObjectUI.Buttons = GetMissionOptions(party != null);
		m_interacting = true;
	}

	public override string Description => GetMissionText(m_interacting);

	private string GetMissionText(bool interacting)
	{
		WorldQuestType worldQuestType = (WorldQuestType)Type;
		switch (m_state)
		{
		case QuestState.Idle:
			return worldQuestType.TextIdle;
		case QuestState.HasMission:
			// The dialog shows the longer texts; the short info texts are shown while nobody is
			// interacting.
			if (interacting)
			{
				return worldQuestType.TextHasMission;
			}
			return worldQuestType.TextHasMissionInfo;
		case QuestState.HasQuest:
			return worldQuestType.TextHasQuest;
		case QuestState.Completed:
			if (interacting)
			{
				return worldQuestType.TextReward + "\n\nDo you accept the reward?\n" + GameUIEx.GetTreasureDescription(m_rewardResources, m_rewardItems, 0);
			}
			return worldQuestType.TextRewardInfo;
		default:
			return worldQuestType.TextIdle;
		}
	}

	private ButtonInfo[] GetMissionOptions(bool interacting)
	{
		if (interacting)
		{
			switch (m_state)
			{
			case QuestState.HasMission:
			case QuestState.Completed:
				return new ButtonInfo[2]
				{
					GameUI.CancelButton,
					GameUI.OkButton
				};
			}
		}
		return null;
	}

	private void HandleQuestReply(string result)
	{
		WorldQuestType worldQuestType = (WorldQuestType)Type;
		if (m_state == QuestState.HasMission)
		{
			if ("Ok" == result)
			{
				m_state = QuestState.HasQuest;
				// Example: total level 13 over 3 members averages 4.33, which rounds up to 5, so
				// tier = (5 - 1) / 2 = 2. On a 100-wide world the spacing is (int)√10 = 3, so the
				// dungeon is placed 4 + 2 × 3 = 10 tiles out. Max(1, …) keeps an empty party from
				// dividing by zero.
				float totalLevel = InteractingParty.Party.ActiveMembers.Sum((Creature c) => c.TotalLevel);
				float members = Mathf.Max(1f, InteractingParty.Party.NumActiveMembers);
				int partyLevel = Mathf.CeilToInt(totalLevel / members);
				UnityEngine.Debug.Log("AVG PARTY LEVEL " + partyLevel);
				// Tier is clamped to 0..4 and indexes Contents, so the quest type needs reward
				// entries for tiers 0 to 4.
				int tier = Mathf.Clamp((partyLevel - 1) / 2, 0, 4);
				int distFromCenter = 4 + tier * (int)Mathf.Sqrt(Game.World.Width / 10);
				Point pos = Game.World.FindEmptyTile(Position, distFromCenter);
				DungeonWorldObject dungeonWorldObject = (DungeonWorldObject)Game.World.AddObject(WorldObject.CreateObject(worldQuestType.DungeonType, pos));
				dungeonWorldObject.Level = Mathf.Max(0, partyLevel);
				dungeonWorldObject.DestroyOnExit = true;
				QuestManager.CreateQuest(QuestType.CreateQuest(worldQuestType.QuestType, Position, pos));
				// The reward is fixed and adjusted for difficulty when the quest is taken, so
				// later changes to party level do not alter it.
				m_rewardResources = worldQuestType.Contents[tier];
				m_rewardResources = Game.Difficulty.AdjustResources(m_rewardResources);
				m_rewardItems = new List<Item>();
				m_rewardItems.Add(ItemGenerator.GenerateRandomItem(tier, 1.5f));
			}
		}
		else if (m_state == QuestState.Completed)
		{
			// MissionComplete is reported for any reply, but only Ok pays out and resets to Idle.
			QuestManager.MissionComplete(Position);
			if ("Ok" == result)
			{
				Game.World.Resources += m_rewardResources;
				Game.Inventory.AddRange(m_rewardItems);
				m_state = QuestState.Idle;
			}
		}
	}

	public override bool Interact()
	{
		WorldUI.Instance.enabled = !m_interacting;
		return !m_interacting;
	}

	public override void QuestComplete(Quest q)
	{
		switch (m_state)
		{
		case QuestState.HasQuest:
		{
			// A running quest moves to Completed. A further completion while the reward is pending
			// skips payment, goes Idle and starts the idle timer.
			m_state = QuestState.Completed;
			break;
		}
		case QuestState.Completed:
		{
			m_state = QuestState.Idle;
			Icon = 1;
			m_questTimer = MyRandom.Range(12, 25);
			break;
		}
		}
	}

	public override void NextTurn()
	{
		base.NextTurn();
		if (m_state == QuestState.Idle)
		{
			m_questTimer--;
			if (m_questTimer < 0)
			{
				m_state = QuestState.HasMission;
				Icon = 0;
			}
		}
	}

	public override void ReadXml(XmlReader reader)
	{
		base.ReadXml(reader);
		// Read order matches WriteXml; reward items are stored as strings and rebuilt by
		// ItemGenerator.
		m_state = XmlReaderEx.Read<QuestState>(reader);
		m_questTimer = XmlReaderEx.Read<int>(reader);
		m_rewardResources = XmlReaderEx.Read<TownResources>(reader);
		m_rewardItems = XmlReaderEx.Read<List<string>>(reader).ConvertAll((string item) => ItemGenerator.DeserializeItem(item));
	}

	public override void WriteXml(XmlWriter writer)
	{
		base.WriteXml(writer);
		XmlWriterEx.Write(writer, m_state);
		XmlWriterEx.Write(writer, m_questTimer);
		XmlWriterEx.Write(writer, m_rewardResources);
		XmlWriterEx.Write(writer, m_rewardItems.ConvertAll((Item item) => ItemGenerator.SerializeItem(item)));
	}
}
