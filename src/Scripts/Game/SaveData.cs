using UnityEngine;
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

/// <summary>
/// A snapshot of the game for XML save files. GetGameState copies the live state in, and
/// SetGameState puts it back and resumes play.
/// </summary>
public class SaveData
{
	public static int Version = 28;
	
	public int Fame;
	public int FameLv;
	public int Karma;
	
	public GameStats GameStats;
	
	public GameMode CurrentGameMode;
	public Point CurrentDungeonPosition;
	
	public List<int> ActiveParties;
	public int ActiveParty;
	
	public List<string> Inventory;
	
	public GameWorldSettings WorldSettings;
	
	// world
	public int WorldTurn;
	public int WorldNextEvent;
	public TownResources WorldResources;
	
	public TileMap WorldTerrain;
	public byte[] WorldTileState;
	
	public WorldObjectList WorldObjects;
	public List<WorldNotification> WorldEvents;
	public List<WorldParty> WorldParties;
	public QuestList Quests;
	public CustomSaveData CustomSaveData;
	
	public class WorldObjectList
	{
		
		/// <summary>
		/// XmlSerializer writes each item under the element name of its concrete type and uses that
		/// name to pick the type on load. Every saved subclass needs its own entry here, and
		/// renaming an element leaves older saves unreadable.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("TrainerWorldObject", typeof(TrainerWorldObject))]
		[System.Xml.Serialization.XmlElementAttribute("ThievesGuildWorldObject", typeof(ThievesGuildWorldObject))]
		[System.Xml.Serialization.XmlElementAttribute("Town", typeof(Town))]
		[System.Xml.Serialization.XmlElementAttribute("CapturableTown", typeof(CapturableTown))]
		[System.Xml.Serialization.XmlElementAttribute("VoidWorldObject", typeof(VoidWorldObject))]
		[System.Xml.Serialization.XmlElementAttribute("InteractiveWorldObject", typeof(InteractiveWorldObject))]
		[System.Xml.Serialization.XmlElementAttribute("DungeonWorldObject", typeof(DungeonWorldObject))]
		[System.Xml.Serialization.XmlElementAttribute("InnWorldObject", typeof(InnWorldObject))]
		[System.Xml.Serialization.XmlElementAttribute("MineWorldObject", typeof(MineWorldObject))]
		[System.Xml.Serialization.XmlElementAttribute("CrystalTowerWorldObject", typeof(CrystalTowerWorldObject))]
		[System.Xml.Serialization.XmlElementAttribute("QuestWorldObject", typeof(QuestWorldObject))]
		[System.Xml.Serialization.XmlElementAttribute("TownProxy", typeof(TownProxy))]
		[System.Xml.Serialization.XmlElementAttribute("MonsterWorldObject", typeof(MonsterWorldObject))]
		[System.Xml.Serialization.XmlElementAttribute("ForgeWorldObject", typeof(ForgeWorldObject))]
		[System.Xml.Serialization.XmlElementAttribute("StoreWorldObject", typeof(StoreWorldObject))]
		[System.Xml.Serialization.XmlElementAttribute("TreasureWorldObject", typeof(TreasureWorldObject))]
		public List<WorldObject> WorldObjects;
	}
	
	public class QuestList 
	{
		
		/// <summary>
		/// Same rule as WorldObjects: one element name per quest type, including the base Quest.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("WorldQuest", typeof(WorldQuest))]
		[System.Xml.Serialization.XmlElementAttribute("TimedWorldQuest", typeof(TimedWorldQuest))]
		[System.Xml.Serialization.XmlElementAttribute("MultiStageQuest", typeof(MultiStageQuest))]
		[System.Xml.Serialization.XmlElementAttribute("MultiPhaseQuest", typeof(MultiPhaseQuest))]
		[System.Xml.Serialization.XmlElementAttribute("Quest", typeof(Quest))]
		public List<Quest> Quests;
	}
	
	
	public void GetGameState()
	{
		Fame = Game.Fame;
		FameLv = Game.FameLv;
		Karma = Game.Karma;
		
		Inventory = Game.Inventory.Serialize();
		
		GameStats = Game.Stats;
		WorldSettings = Game.World.GenerationSettings;
		WorldTurn = Game.World.Turn;
		WorldNextEvent = Game.World.NextEvent;
		WorldResources = Game.World.Resources;
		
		WorldTerrain = Game.World.Terrain;
		WorldTileState = Game.World.TileState;
		
		WorldObjects = new WorldObjectList() { WorldObjects = Game.World.Objects };
		WorldEvents = Game.World.Events;
		WorldParties = Game.World.Parties;
		
		Quests = new QuestList() { Quests = QuestManager.Instance.Quests };
		
		
		CurrentGameMode = Game.CurrentMode;
		if (CurrentGameMode == GameMode.Adventure)
		{
			// Holds one entry per dungeon player, in Dungeon.Players order: the index of that
			// player's party in WorldParties, or -1 if it is not there. ActiveParty is the party
			// of the player whose HUD is enabled. If several are enabled the last one wins, and it
			// stays -1 when none is.
			ActiveParties = new List<int>();
			ActiveParty = -1;
			foreach (var player in Dungeon.Instance.Players)
			{
				var party = player.GetComponent<PartyComponent>().Party;
				var partyIndex = WorldParties.FindIndex(wp => wp.Party == party);
				
				ActiveParties.Add (partyIndex);
				if (player.GetComponent<PlayerHud>().enabled)
				{
					ActiveParty = partyIndex;
				}
			}
			CurrentDungeonPosition = Dungeon.Instance.WorldPosition;
		}
		
		CustomSaveData = new CustomSaveData();
		// Game data that need to be saved.
		CustomSaveData.Wizard = Game.Wizard;
		CustomSaveData.Preset = Game.DifficultyPresets;
		CustomSaveData.FixedRandom = Game.FixedRandom;
		
		CustomSaveData.Difficulty = Game.Difficulty;		
	}
	
	public void SetGameState()
	{
		Game.World = new World();
		
		Game.DifficultyPresets = CustomSaveData.Preset;
		Game.Difficulty = CustomSaveData.Difficulty;

		Game.LoadGame(this);
		
		// Saves older than version 17 keep whatever wizard Game already holds.
		if (SaveLoadXml.CurrentLoadingVersion >= 17)
		{
			Game.Wizard = CustomSaveData.Wizard;
		}

		
		Game.FixedRandom = CustomSaveData.FixedRandom;
		
		Game.World.GenerationSettings = WorldSettings;
		
		Game.World.Turn = WorldTurn;
		Game.World.NextEvent = WorldNextEvent;
		Game.World.Resources = WorldResources;
		
		Game.World.TileState = WorldTileState;
		
		Game.World.Terrain = WorldTerrain;

		var tileset = FlowController.Instance.WorldTextures;
		// Tiles are not saved; they are rebuilt from the terrain using the current world textures.
		Game.World.Tiles = TileMap.RemapTiles (WorldTerrain, Game.World.GetTileBinding(tileset));
		
		Game.World.Parties = WorldParties;
		Game.World.Objects = WorldObjects.WorldObjects;
		Game.World.Events = WorldEvents;
		
		Game.Inventory = new PartyInventory();
		Game.Inventory.Deserialize(Inventory);
		

		
		QuestManager.Instance = new QuestManager();
		QuestManager.Instance.Quests = Quests.Quests;
		
		Game.World.PostLoadSetup();

		// Only Adventure and World modes can be resumed; any other mode reopens the world.
		if (CurrentGameMode != GameMode.Adventure && CurrentGameMode != GameMode.World)
		{
			Debug.LogWarning("GAME IN STRANGE MODE " + CurrentGameMode.ToString());
			CurrentGameMode = GameMode.World;
		}
		
		// Saves older than version 18 always reopen in World mode, even when saved in a dungeon.
		if (SaveLoadXml.CurrentLoadingVersion < 18)
		{
			CurrentGameMode = GameMode.World;
		}
		
		if (null != BattleManager.Instance)
			BattleManager.Instance.enabled = false;
		
		if (CurrentGameMode == GameMode.Adventure)
		{
			// The dungeon is found by its world position. If no dungeon object sits there now,
			// play resumes on the world map.
			var worldObject = Game.World.Objects.Find (wo => wo is DungeonWorldObject && wo.Position == CurrentDungeonPosition);
			if (null == worldObject)
			{
				CurrentGameMode = GameMode.World;
			}
			else
			{
				var dungeonObject = worldObject as DungeonWorldObject;
				
				List<WorldParty> playerInfos = new List<WorldParty>();
				// ActiveParties holds indices into WorldParties, in the saved player order.
				foreach (var i in ActiveParties )
				{
					playerInfos.Add( WorldParties[i]);
				}
				WorldUI.Instance.LoadDungeon(playerInfos, ActiveParty, dungeonObject);
			}
		}
		
		Game.BroadcastMessage("GameLoaded");
		Game.SetMode(CurrentGameMode);
	}
}
