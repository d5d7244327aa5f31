using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using UnityEngine;

public class MonsterWorldObject : WorldObject
{
	public float Agression = 0.5f;

	public int Level;

	public Point Creator;

	private Point m_target;

	private WorldMonsterMode m_mode;

	private int m_counter;

	private string m_dungeonState;

	public bool WaterTravel;

	private bool m_interacting;

	private int NumTowers = 1;

	private bool m_enoughHeroes;

	private int m_interactingLevel;

	private Dungeon m_dungeon;

	protected DungeonStyle DungeonStyle
	{
		get
		{
			return ((WorldMonsterType)(object)Type).DungeonStyle;
		}
	}

	public MonsterWorldObject()
	{
	}

	public MonsterWorldObject(WorldObjectType type, Point pos)
		: base(type, pos)
	{
		m_counter = MyRandom.Range(1, 5);
		NumTowers = MyRandom.Range(DungeonStyle.Settings.towers, DungeonStyle.Settings.maxTowers + 1);
	}

	public override bool WantInteraction(WorldParty party)
	{
		return true;
	}

	public string GetDangerLevel(Party party)
	{
		int e = party.ActiveMembers.Sum((Creature c) => c.TotalLevel) / party.NumActiveMembers;
		return GetDangerLevel(Level, e);
	}

	public string GetDangerLevel(int level, int partyLevel)
	{
		int num = level - partyLevel;
		num += NumTowers;
		if (num < 0)
		{
			return "Low";
		}
		if (num == 0)
		{
			return "Moderate";
		}
		if (num <= 1)
		{
			return "High";
		}
		if (num <= 2)
		{
			return "Challenging";
		}
		if (num <= 4)
		{
			return "Deadly";
		}
		return "Impossible";
	}

	protected virtual bool GetEntranceRequirements(WorldParty party)
	{
		m_enoughHeroes = true;
		if (NumTowers > 1)
		{
			List<WorldParty> list = Game.World.FindParties(Position);
			if (list.Count < NumTowers)
			{
				m_enoughHeroes = false;
			}
		}
		return m_enoughHeroes;
	}

	public override string Description
	{
		get
		{
			if (m_interacting)
			{
				return Type.Description + "\n\n" + ((m_interactingLevel == -1) ? string.Empty : ("\nRisk   : " + GetDangerLevel(Level, m_interactingLevel) + (m_enoughHeroes ? string.Empty : ("\n\nYou need " + NumTowers + " parties to enter"))));
			}
			return base.Description;
		}
	}

	public override bool ShowPartyUI()
	{
		return true;
	}

	public override void BeginInteraction(WorldParty party)
	{
		base.BeginInteraction(party);
		bool canEnter = GetEntranceRequirements(party);
		if (!canEnter)
		{
			InteractingParty = null;
		}
		m_interactingLevel = -1;
		if (party != null)
		{
			m_interactingLevel = party.Party.ActiveMembers.Sum((Creature c) => c.TotalLevel) / party.Party.NumActiveMembers;
		}
		WorldObjectUI worldObjectUI = UIManager.ShowDialog(WorldUI.Instance.WorldObjectUI) as WorldObjectUI;
		worldObjectUI.WorldObject = this;
		worldObjectUI.OnChoice = delegate(string result)
		{
			if (canEnter && "Ok" == result && party != null)
			{
				SelectPartyAndEnterDungeon();
			}
			else
			{
				m_interacting = false;
				WorldUI.Instance.enabled = true;
			}
		};
		if (InteractingParty != null && m_enoughHeroes)
		{
			ButtonInfo[] buttons = new ButtonInfo[2]
			{
				GameUI.CancelButton,
				GameUI.OkButton
			};
			worldObjectUI.Buttons = buttons;
		}
		m_interacting = true;
	}

	protected virtual void SelectPartyAndEnterDungeon()
	{
		List<WorldParty> list;
		if (NumTowers > 1)
		{
			list = Game.World.FindParties(Position);
			if (!list.Contains(InteractingParty))
			{
				list[0] = InteractingParty;
			}
		}
		else
		{
			list = new List<WorldParty>();
			list.Add(InteractingParty);
		}
		EnterDungeon(list);
	}

	private void BuildDungeon(int level)
	{
		Dungeon component = GameObject.Find("Dungeon").GetComponent<Dungeon>();
		component.Seed = (int)(Position.X * 5463458053L + Position.Y * 5915587277L + level);
		component.Level = level;
		component.Style = ((WorldMonsterType)(object)Type).DungeonStyle;
		component.Mission = ((WorldMonsterType)(object)Type).DungeonStyle.DefaultMission;
		component.WorldPosition = new Point(-1, -1);
		m_dungeon = component;
		if (m_dungeonState == null)
		{
			m_dungeon.BuildDungeon(NumTowers);
		}
		else
		{
			using (StringReader input = new StringReader(m_dungeonState))
			{
				XmlTextReader xmlTextReader = new XmlTextReader(input);
				if (!component.LoadDungeon(xmlTextReader))
				{
					Debug.LogWarning("Dungeon failed to load, reset!");
					component.BuildDungeon(NumTowers);
				}
			}
		}
		m_dungeon = component;
	}

	private void EnterDungeon(List<WorldParty> parties)
	{
		BuildDungeon(Level);
		for (int i = 0; i < NumTowers && i < parties.Count; i++)
		{
			m_dungeon.Players[i].gameObject.AddComponent("PartyComponent");
			m_dungeon.Players[i].GetComponent<PlayerHud>().Party = parties[i].Party;
			m_dungeon.Players[i].GetComponent<PartyComponent>().Party = parties[i].Party;
		}
		MissionManager component = GameObject.Find("AdventureManager").GetComponent<MissionManager>();
		component.CurrentMission = MissionType.ClearMini;
		if (DungeonStyle.DefaultMission.Mission == MissionType.KillCreature)
		{
			component.CurrentMission = MissionType.KillCreature;
			component.ExitOnCompletion = true;
		}
		TurnManager component2 = GameObject.Find("AdventureManager").GetComponent<TurnManager>();
		component2.AdventureType = AdventureType.SoloDungeonWorld;
		component2.OnEndAdventure = ExitDungeon;
		Game.SetMode(GameMode.Adventure);
		foreach (Transform player in m_dungeon.Players)
		{
			bool enabled = (object)player.GetComponent<PartyComponent>().Party == (object)parties[0].Party;
			((Behaviour)player.GetComponent<PlayerHud>()).enabled = enabled;
		}
	}

	private void ExitDungeon(AdventureResult result)
	{
		if (result == AdventureResult.Completed)
		{
			SteamStats.IncrementStat(SteamStats.Stat.ClearMonster);
			Alive = false;
			m_dungeonState = null;
			Game.World.RemoveObject(this);
			DungeonWorldObject.ShowVictory(m_dungeon.Treasure);
		}
		else
		{
			if (result == AdventureResult.PartyDestroyed || result == AdventureResult.PartyDestroyedBoss)
			{
				foreach (WorldParty party in Game.World.Parties)
				{
					if (party.Position != Position)
					{
						continue;
					}
					foreach (Character activeMember in party.Party.ActiveMembers)
					{
						activeMember.Stats.HP = Mathf.Max(activeMember.Stats.HP, 1);
						activeMember.Status = CreatureStatus.Alive;
					}
				}
				MessageLog.AddMessage("Party defeated!", Color.red);
				DungeonWorldObject.ShowDefeat(result, "The monsters overwhelm you.\n\nYou are barely able to escape.");
			}
			SaveDungeonState(true);
		}
		MissionManager component = GameObject.Find("AdventureManager").GetComponent<MissionManager>();
		component.CurrentMission = MissionType.Clear;
		m_dungeon.DestroyDungeon();
		m_dungeon = null;
		m_interacting = false;
		WorldUI.Instance.enabled = true;
	}

	public override bool Interact()
	{
		WorldUI.Instance.enabled = !m_interacting;
		return !m_interacting;
	}

	public override void NextTurn()
	{
		base.NextTurn();
		m_dungeonState = null;
		if (m_mode == WorldMonsterMode.Wander)
		{
			Icon = 0;
			m_counter--;
			if (m_counter < 0)
			{
				Move();
				m_counter = MyRandom.Range(0, 4);
				AttackCheck();
			}
		}
		if (m_mode == WorldMonsterMode.Attack)
		{
			Icon = 1;
			m_counter--;
			if (m_counter == 2)
			{
				Game.World.Events.Add(new NotificationWorldEvent(Position, WorldNotificationType.Alert, "Defenses are weakening!"));
			}
			if (m_counter < 0)
			{
				Game.World.Events.Add(new NotificationWorldEvent(Position, WorldNotificationType.Alert, "Your defenses have been breached!"));
				EndAttack();
			}
		}
	}

	private void Move()
	{
		List<Point> list = Game.World.Terrain.Neighbours(Position);
		bool waterTravel = WaterTravel || ((WorldMonsterType)(object)Type).WaterTravel;
		if (!waterTravel)
		{
			list.RemoveAll((Point np) => Game.World.Terrain[np] == 0);
		}
		if (list.Count() > 0)
		{
			Point newpos;
			if (MyRandom.Value < 0.5f && ((WorldMonsterType)(object)Type).AttackTowns)
			{
				Town closestTown = Game.World.Towns.Cast<Town>().Where((Town t) => t.Owned).OrderBy((Town t) => Position.Distance(t.Position))
					.First();
				newpos = list.OrderBy((Point n) => n.Distance(closestTown.Position)).First();
			}
			else
			{
				newpos = list.FromArray();
			}
			WorldObject worldObject = Game.World.FindObject(newpos);
			if (worldObject == null)
			{
				Game.World.ObjectLayer[Position.X, Position.Y] = null;
				Position = newpos;
				Game.World.ObjectLayer[Position.X, Position.Y] = this;
			}
		}
	}

	private void AttackCheck()
	{
		if (!((WorldMonsterType)(object)Type).AttackTowns)
		{
			return;
		}
		List<Point> list = Game.World.Terrain.Neighbours(Position);
		foreach (Point item in list)
		{
			WorldObject worldObject = Game.World.FindObject(item);
			if (worldObject != null)
			{
				if (worldObject.Type.BaseType == WorldObjectBaseType.Town || worldObject.Type.BaseType == WorldObjectBaseType.TownProxy || worldObject.Type.BaseType == WorldObjectBaseType.Outpost)
				{
					if (worldObject.Type.BaseType == WorldObjectBaseType.TownProxy)
					{
						TownProxy townProxy = worldObject as TownProxy;
						if (townProxy.Town.Owned)
						{
							BeginAttack(townProxy.Town);
						}
					}
					else
					{
						Town town = worldObject as Town;
						if (town.Owned)
						{
							BeginAttack(worldObject);
						}
					}
				}
			}
		}
	}

	private void BeginAttack(WorldObject wo)
	{
		m_mode = WorldMonsterMode.Attack;
		m_target = wo.Position;
		m_counter = 6;
		Town town = wo as Town;
		int num = town.Buildings.Sum((Building b) => (!(b is BuildingGuardTower)) ? 0 : (b.Level + 1));
		m_counter += num * 4;
		Game.World.Events.Add(new NotificationWorldEvent(Position, WorldNotificationType.Alert, "You are under attack!"));
	}

	private void EndAttack()
	{
		WorldObject worldObject = Game.World.FindObject(m_target);
		Town town = worldObject as Town;
		if (town is CapturableTown)
		{
			int amount = -Level * 2 - 10;
			((CapturableTown)town).AdjustAlliance(amount);
		}
		bool flag = false;
		float num = 0.5f;
		foreach (Building building in town.Buildings)
		{
			if (building is BuildingGuardTower)
			{
				if (building.Level >= 1)
				{
					num = 0f;
				}
				else
				{
					num = 0.25f;
				}
			}
		}
		if (MyRandom.Value < num)
		{
			Building building2 = town.Buildings.FromArray();
			if (building2 != null && town.Buildings.IndexOf(building2) > 0 && !(building2 is BuildingEmpty))
			{
				flag = true;
				if (building2.Level > 0)
				{
					building2.Level--;
					MessageLog.AddMessage(building2.Type.Name + " was damaged", Color.red);
				}
				else
				{
					MessageLog.AddMessage(building2.Type.Name + " was destroyed", Color.red);
					town.DestroyBuilding(building2);
				}
			}
		}
		if (!flag)
		{
			int num2 = MyRandom.Range(4, 8);
			int num3 = Game.World.Resources.Gold / num2;
			Game.World.Resources.Gold -= num3;
			Game.World.Resources.Gold = Mathf.Max(0, Game.World.Resources.Gold);
			MessageLog.AddMessage("Monsters have taken " + num3 + " gold", Color.red);
		}
		WorldObject worldObject2 = Game.World.FindObject(Creator);
		DungeonWorldObject dungeonWorldObject = worldObject2 as DungeonWorldObject;
		if (dungeonWorldObject != null)
		{
			dungeonWorldObject.SpawnCount--;
		}
		Alive = false;
	}

	public override void ReadXml(XmlReader reader)
	{
		base.ReadXml(reader);
		Level = XmlReaderEx.Read<int>(reader);
		Creator = XmlReaderEx.Read<Point>(reader);
		m_mode = XmlReaderEx.Read<WorldMonsterMode>(reader);
		m_counter = XmlReaderEx.Read<int>(reader);
		m_target = XmlReaderEx.Read<Point>(reader);
		if (SaveLoadXml.CurrentLoadingVersion >= 14)
		{
			Agression = XmlReaderEx.Read<float>(reader);
		}
		NumTowers = 1;
		if (SaveLoadXml.CurrentLoadingVersion >= 23)
		{
			NumTowers = XmlReaderEx.Read<int>(reader);
			bool flag = XmlReaderEx.Read<bool>(reader);
			if (flag)
			{
				m_dungeonState = reader.ReadContentAsString();
			}
			if (SaveLoadXml.CurrentLoadingVersion < 27)
			{
				m_dungeonState = null;
			}
		}
		else
		{
			NumTowers = MyRandom.Range(DungeonStyle.Settings.towers, DungeonStyle.Settings.maxTowers + 1);
			m_dungeonState = null;
		}
	}

	public override void WriteXml(XmlWriter writer)
	{
		base.WriteXml(writer);
		XmlWriterEx.Write(writer, Level);
		XmlWriterEx.Write(writer, Creator);
		XmlWriterEx.Write(writer, m_mode);
		XmlWriterEx.Write(writer, m_counter);
		XmlWriterEx.Write(writer, m_target);
		XmlWriterEx.Write(writer, Agression);
		XmlWriterEx.Write(writer, NumTowers);
		bool flag = m_dungeonState != null;
		XmlWriterEx.Write(writer, flag);
		if (flag)
		{
			writer.WriteCData(m_dungeonState);
		}
	}

	private void SaveDungeonState(bool saveStateOnly)
	{
		using (MemoryStream memoryStream = new MemoryStream(131072))
		{
			XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, new UTF8Encoding(encoderShouldEmitUTF8Identifier: false));
			xmlTextWriter.Formatting = Formatting.Indented;
			xmlTextWriter.IndentChar = ' ';
			xmlTextWriter.Indentation = 3;
			if (xmlTextWriter.Settings != null)
			{
				xmlTextWriter.Settings.Indent = true;
				xmlTextWriter.Settings.NewLineChars = "\n\r";
				xmlTextWriter.Settings.NewLineHandling = NewLineHandling.Replace;
				xmlTextWriter.Settings.NewLineOnAttributes = true;
			}
			m_dungeon.SaveDungeon(xmlTextWriter, saveStateOnly);
			xmlTextWriter.Flush();
			byte[] bytes = memoryStream.ToArray();
			string dungeonState = Encoding.UTF8.GetString(bytes);
			m_dungeonState = dungeonState;
		}
	}
}
