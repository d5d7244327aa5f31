/*
 * A world-map monster that parties fight inside a dungeon generated for it, and that can besiege
 * owned towns. NextTurn runs a two-mode machine: in Wander it moves on a countdown and looks for
 * adjacent owned towns, and in Attack it counts down until EndAttack damages the town and removes
 * the monster. Accepting the risk dialog builds the dungeon, binds parties to its player slots and
 * switches to adventure mode with ExitDungeon as the end callback. A failed run leaves the dungeon
 * serialized in m_dungeonState, which is saved with the game but dropped at the next turn.
 */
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

	/// <summary>
	/// Position of the object that spawned this monster; EndAttack lowers its SpawnCount when a
	/// DungeonWorldObject is still there.
	/// </summary>
	public Point Creator;

	private Point m_target;

	private WorldMonsterMode m_mode;

	/// <summary>
	/// Shared countdown: turns until the next move while wandering, and turns until the breach
	/// while attacking.
	/// </summary>
	private int m_counter;

	/// <summary>
	/// Serialized XML of the dungeon left by a failed attempt; null makes BuildDungeon generate a
	/// new one.
	/// </summary>
	private string m_dungeonState;

	public bool WaterTravel;

	private bool m_interacting;

	/// <summary>
	/// Number of parties the dungeon needs, passed to BuildDungeon and also added to the danger
	/// score.
	/// </summary>
	private int NumTowers = 1;

	private bool m_enoughHeroes;

	/// <summary>
	/// Average level of the visiting party, or -1 when no party is present, which hides the risk
	/// line.
	/// </summary>
	private int m_interactingLevel;

	private Dungeon m_dungeon;

	protected DungeonStyle DungeonStyle
	{
		get
		{
			return ((WorldMonsterType)Type).DungeonStyle;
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
		// Integer average of the active members' TotalLevel; for example, levels 5, 4 and 4 give
		// 13 / 3 = 4.
		int partyLevel = party.ActiveMembers.Sum((Creature c) => c.TotalLevel) / party.NumActiveMembers;
		return GetDangerLevel(Level, partyLevel);
	}

	public string GetDangerLevel(int level, int partyLevel)
	{
		// Example: level 5 against party level 4 with 1 tower gives 5 - 4 + 1 = 2, which is
		// Challenging. Because the checks run in order, High is exactly 1, Challenging exactly 2,
		// Deadly 3 or 4, and Impossible 5 or more.
		int danger = level - partyLevel;
		danger += NumTowers;
		if (danger < 0)
		{
			return "Low";
		}
		if (danger == 0)
		{
			return "Moderate";
		}
		if (danger <= 1)
		{
			return "High";
		}
		if (danger <= 2)
		{
			return "Challenging";
		}
		if (danger <= 4)
		{
			return "Deadly";
		}
		return "Impossible";
	}

	protected virtual bool GetEntranceRequirements(WorldParty party)
	{
		// The result is also kept in m_enoughHeroes, which Description and BeginInteraction read
		// afterwards.
		m_enoughHeroes = true;
		if (NumTowers > 1)
		{
			// A multi-tower dungeon needs at least NumTowers parties on this tile; a single-tower
			// dungeon always passes.
			if (Game.World.FindParties(Position).Count < NumTowers)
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
				// Adds the risk line only when a party level is known, and the party-count warning
				// only when the entrance check failed.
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
			// Clearing InteractingParty keeps the Ok button from being added below, so the dialog
			// cannot start the dungeon.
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
			// Entering needs all three: the check passed, the reply was Ok, and a real party is
			// visiting. On entry m_interacting stays set until ExitDungeon clears it.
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
			worldObjectUI.Buttons = new ButtonInfo[2]
			{
				GameUI.CancelButton,
				GameUI.OkButton
			};
		}
		m_interacting = true;
	}

	protected virtual void SelectPartyAndEnterDungeon()
	{
		List<WorldParty> parties;
		if (NumTowers > 1)
		{
			parties = Game.World.FindParties(Position);
			// If the visiting party is not among the parties on the tile, it takes slot 0, whose
			// party keeps its HUD in EnterDungeon.
			if (!parties.Contains(InteractingParty))
			{
				parties[0] = InteractingParty;
			}
		}
		else
		{
			parties = new List<WorldParty>();
			parties.Add(InteractingParty);
		}
		EnterDungeon(parties);
	}

	private void BuildDungeon(int level)
	{
		Dungeon dungeon = GameObject.Find("Dungeon").GetComponent<Dungeon>();
		// The seed depends only on the tile position and the level, so the same monster at the
		// same level gets the same seed.
		dungeon.Seed = (int)(Position.X * 5463458053L + Position.Y * 5915587277L + level);
		dungeon.Level = level;
		dungeon.Style = ((WorldMonsterType)Type).DungeonStyle;
		dungeon.Mission = ((WorldMonsterType)Type).DungeonStyle.DefaultMission;
		dungeon.WorldPosition = new Point(-1, -1);
		m_dungeon = dungeon;
		// A state saved by a failed attempt is reloaded instead of generating anew; if loading
		// fails, the dungeon is rebuilt from scratch.
		if (m_dungeonState == null)
		{
			m_dungeon.BuildDungeon(NumTowers);
		}
		else
		{
			using (StringReader input = new StringReader(m_dungeonState))
			{
				if (!dungeon.LoadDungeon(new XmlTextReader(input)))
				{
					Debug.LogWarning("Dungeon failed to load, reset!");
					dungeon.BuildDungeon(NumTowers);
				}
			}
		}
		m_dungeon = dungeon;
	}

	private void EnterDungeon(List<WorldParty> parties)
	{
		BuildDungeon(Level);
		// Party i is bound to player slot i, up to the smaller of NumTowers and the party count.
		// The component is added first so it can be fetched two lines later.
		for (int i = 0; i < NumTowers && i < parties.Count; i++)
		{
			m_dungeon.Players[i].gameObject.AddComponent("PartyComponent");
			m_dungeon.Players[i].GetComponent<PlayerHud>().Party = parties[i].Party;
			m_dungeon.Players[i].GetComponent<PartyComponent>().Party = parties[i].Party;
		}
		MissionManager missionManager = GameObject.Find("AdventureManager").GetComponent<MissionManager>();
		// ClearMini is the default goal; a style whose default mission is KillCreature switches to
		// that goal and ends the adventure once it is done.
		missionManager.CurrentMission = MissionType.ClearMini;
		if (DungeonStyle.DefaultMission.Mission == MissionType.KillCreature)
		{
			missionManager.CurrentMission = MissionType.KillCreature;
			missionManager.ExitOnCompletion = true;
		}
		TurnManager turnManager = GameObject.Find("AdventureManager").GetComponent<TurnManager>();
		turnManager.AdventureType = AdventureType.SoloDungeonWorld;
		turnManager.OnEndAdventure = ExitDungeon;
		Game.SetMode(GameMode.Adventure);
		// After the mode switch, only the slot holding parties[0] keeps its HUD enabled.
		foreach (Transform player in m_dungeon.Players)
		{
			bool enabled = player.GetComponent<PartyComponent>().Party == parties[0].Party;
			player.GetComponent<PlayerHud>().enabled = enabled;
		}
	}

	private void ExitDungeon(AdventureResult result)
	{
		if (result == AdventureResult.Completed)
		{
			// On success the monster is marked dead, its saved dungeon is dropped and it is
			// removed from the world, before the victory screen shows the dungeon's treasure.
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
				// After a wipe, every party on this tile gets its active members back alive with
				// at least 1 HP.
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
			// Any result other than Completed keeps the current dungeon as XML so that a retry
			// resumes it. This must run before DestroyDungeon below, because it reads m_dungeon.
			SaveDungeonState(true);
		}
		MissionManager missionManager = GameObject.Find("AdventureManager").GetComponent<MissionManager>();
		missionManager.CurrentMission = MissionType.Clear;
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
		// Clearing the saved dungeon each turn means a half-cleared dungeon only lasts until the
		// turn ends.
		m_dungeonState = null;
		if (m_mode == WorldMonsterMode.Wander)
		{
			Icon = 0;
			m_counter--;
			if (m_counter < 0)
			{
				Move();
				m_counter = MyRandom.Range(0, 4);
				// AttackCheck may switch to Attack mode; the block below then runs in the same
				// turn and takes the first tick off the new countdown.
				AttackCheck();
			}
		}
		if (m_mode == WorldMonsterMode.Attack)
		{
			Icon = 1;
			m_counter--;
			// The warning fires once, as the countdown passes 2; the breach comes when it drops
			// below zero.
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
		List<Point> neighbours = Game.World.Terrain.Neighbours(Position);
		// Water tiles stay as candidate steps only if the instance flag or the monster type allows
		// water travel.
		bool waterTravel = WaterTravel || ((WorldMonsterType)Type).WaterTravel;
		if (!waterTravel)
		{
			neighbours.RemoveAll((Point np) => Game.World.Terrain[np] == (byte)TerrainType.Water);
		}
		if (neighbours.Count() > 0)
		{
			Point newpos;
			// For town-attacking types, half the time the monster steps to the neighbour closest
			// to the nearest owned town; otherwise FromArray picks a neighbour.
			if (MyRandom.Value < 0.5f && ((WorldMonsterType)Type).AttackTowns)
			{
				Town closestTown = Game.World.Towns.Where((Town t) => t.Owned).OrderBy((Town t) => Position.Distance(t.Position))
					.First();
				newpos = neighbours.OrderBy((Point n) => n.Distance(closestTown.Position)).First();
			}
			else
			{
				newpos = neighbours.FromArray();
			}
			// The move only happens onto an empty tile. ObjectLayer is updated at both the old and
			// the new position so the grid matches Position.
			if (Game.World.FindObject(newpos) == null)
			{
				Game.World.ObjectLayer[Position.X, Position.Y] = null;
				Position = newpos;
				Game.World.ObjectLayer[Position.X, Position.Y] = this;
			}
		}
	}

	private void AttackCheck()
	{
		if (!((WorldMonsterType)Type).AttackTowns)
		{
			return;
		}
		// Each adjacent owned town, proxy or outpost starts an attack; when there are several, the
		// last one checked sets the target and the countdown.
		foreach (Point neighbour in Game.World.Terrain.Neighbours(Position))
		{
			WorldObject worldObject = Game.World.FindObject(neighbour);
			if (worldObject != null)
			{
				if (worldObject.Type.BaseType == WorldObjectBaseType.Town || worldObject.Type.BaseType == WorldObjectBaseType.TownProxy || worldObject.Type.BaseType == WorldObjectBaseType.Outpost)
				{
					if (worldObject.Type.BaseType == WorldObjectBaseType.TownProxy)
					{
						// A proxy resolves to its Town, so ownership and the attack target come
						// from that town.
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
		// Each guard tower adds its level plus one, times 4 turns; for example, one tower at level
		// 1 gives 6 + 2 × 4 = 14 turns before the breach.
		int towerLevels = town.Buildings.Sum((Building b) => (!(b is BuildingGuardTower)) ? 0 : (b.Level + 1));
		m_counter += towerLevels * 4;
		Game.World.Events.Add(new NotificationWorldEvent(Position, WorldNotificationType.Alert, "You are under attack!"));
	}

	private void EndAttack()
	{
		Town town = Game.World.FindObject(m_target) as Town;
		// A capturable town loses alliance equal to twice the monster level plus 10, for example
		// 16 for level 3.
		if (town is CapturableTown)
		{
			((CapturableTown)town).AdjustAlliance(-Level * 2 - 10);
		}
		bool buildingHit = false;
		// The base chance that a building is hit is 0.5. A guard tower lowers it to 0.25, or to 0
		// from level 1, and with several towers the last one in the list decides.
		float hitChance = 0.5f;
		foreach (Building building in town.Buildings)
		{
			if (building is BuildingGuardTower)
			{
				if (building.Level >= 1)
				{
					hitChance = 0f;
				}
				else
				{
					hitChance = 0.25f;
				}
			}
		}
		if (MyRandom.Value < hitChance)
		{
			Building chosen = town.Buildings.FromArray();
			// The building at index 0 and empty slots are never hit; a pick like that counts as no
			// hit and falls through to the gold theft.
			if (chosen != null && town.Buildings.IndexOf(chosen) > 0 && !(chosen is BuildingEmpty))
			{
				buildingHit = true;
				if (chosen.Level > 0)
				{
					chosen.Level--;
					MessageLog.AddMessage(chosen.Type.Name + " was damaged", Color.red);
				}
				else
				{
					MessageLog.AddMessage(chosen.Type.Name + " was destroyed", Color.red);
					town.DestroyBuilding(chosen);
				}
			}
		}
		if (!buildingHit)
		{
			// Example: 700 gold with divisor 5 loses 140; integer division means very small stocks
			// can lose nothing.
			int divisor = MyRandom.Range(4, 8);
			int stolen = Game.World.Resources.Gold / divisor;
			Game.World.Resources.Gold -= stolen;
			Game.World.Resources.Gold = Mathf.Max(0, Game.World.Resources.Gold);
			MessageLog.AddMessage("Monsters have taken " + stolen + " gold", Color.red);
		}
		DungeonWorldObject dungeonWorldObject = Game.World.FindObject(Creator) as DungeonWorldObject;
		if (dungeonWorldObject != null)
		{
			dungeonWorldObject.SpawnCount--;
		}
		Alive = false;
	}

	public override void ReadXml(XmlReader reader)
	{
		// Fields are read in the order WriteXml writes them. Fields added later are gated by the
		// save format version.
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
			bool hasDungeonState = XmlReaderEx.Read<bool>(reader);
			if (hasDungeonState)
			{
				// The state was written as CDATA and comes back as the element's text content.
				m_dungeonState = reader.ReadContentAsString();
			}
			if (SaveLoadXml.CurrentLoadingVersion < 27)
			{
				// Dungeon states from saves before format 27 are discarded, so those dungeons are
				// built fresh.
				m_dungeonState = null;
			}
		}
		else
		{
			// Saves before format 23 have no tower count, so a new count is rolled from the
			// style's range.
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
		// The flag is written before the optional state so that ReadXml knows whether to read it.
		bool hasDungeonState = m_dungeonState != null;
		XmlWriterEx.Write(writer, hasDungeonState);
		if (hasDungeonState)
		{
			writer.WriteCData(m_dungeonState);
		}
	}

	private void SaveDungeonState(bool saveStateOnly)
	{
		// The dungeon is written to memory as UTF-8 without a byte-order mark, indented with three
		// spaces, and kept as a string. saveStateOnly is passed straight to SaveDungeon.
		using (MemoryStream memoryStream = new MemoryStream(131072))
		{
			XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, new UTF8Encoding(encoderShouldEmitUTF8Identifier: false));
			xmlTextWriter.Formatting = Formatting.Indented;
			xmlTextWriter.IndentChar = ' ';
			xmlTextWriter.Indentation = 3;
			// These settings are only applied when the writer exposes a Settings object.
			if (xmlTextWriter.Settings != null)
			{
				xmlTextWriter.Settings.Indent = true;
				xmlTextWriter.Settings.NewLineChars = "\n\r";
				xmlTextWriter.Settings.NewLineHandling = NewLineHandling.Replace;
				xmlTextWriter.Settings.NewLineOnAttributes = true;
			}
			m_dungeon.SaveDungeon(xmlTextWriter, saveStateOnly);
			xmlTextWriter.Flush();
			m_dungeonState = Encoding.UTF8.GetString(memoryStream.ToArray());
		}
	}
}
