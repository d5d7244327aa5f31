using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using UnityEngine;
using Xunit;

public class SaveLoadTests
{
    // The save file without the play time, which runs on between saves.
    static string Saved(int slot)
    {
        // The pattern removes from <TimePlayed> to the end of its line only, so the rest of the
        // file is compared exactly.
        return Regex.Replace(File.ReadAllText(SaveLoadXml.GetFile("save", slot)), "<TimePlayed>.*", "");
    }

    // The home town's market's stock.
    static string[] Stock()
    {
        // Slot 1 is where the test builds the Market.
        return ((BuildingMarket)Game.World.Towns[0].Buildings[1]).Inventory.Select(i => i.Name).ToArray();
    }

    static void Click(string text)
    {
        Play.Click(text);
        Player.RunFor(0.1f);
    }

    // Saved from the settings menu, changed, quick loaded: a quick save writes the same file.
    [Fact]
    public void SavedWorldLoadsTheSame()
    {
        Play.NewWorld();
        // A non-default preset, so a load that fell back to the default would show.
        DifficultyPreset custom = Game.DifficultyPresets.Clone();
        custom.Name = "Custom";
        custom.XpRate = 0;
        Game.DifficultyPresets = custom;
        TutorialManager.SetState("PartySelected", true);
        WorldDB.SetValue("Idle", 3);
        string[] sites = { "Inn", "Armorsmith", "Thieves Guild", "Goblins", "Void" };
        for (int i = 0; i < sites.Length; i++)
        {
            // One of each site type, along row 0.
            Game.World.Objects.Add(WorldObject.CreateObject(WorldObjectType.FindType(sites[i]), new Point(i, 0)));
        }
        Game.World.Towns[0].ConstructBuilding(BuildingType.Find("Market"), 1);
        string[] stock = Stock();
        // The private field is set by name; a monster with a stored dungeon state must survive the
        // round trip.
        typeof(MonsterWorldObject).GetField("m_dungeonState", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(Game.World.Objects.OfType<MonsterWorldObject>().First(), "<Dungeon />");
        Game.World.Events.Add(new NotificationWorldEvent(new Point(1, 2), WorldNotificationType.Alert, "Hi"));
        Click("Settings");
        Click("Save Game");
        Click("Slot 1");
        // "Slot 1" writes file 0, the same file F5 writes.
        string saved = Saved(0);

        // Every saved part is changed, so any part the load skipped makes the files differ.
        Game.World.Turn = 7;
        Game.World.Resources.Gold++;
        Game.World.Terrain[0, 0]++;
        Game.World.TileState[0]++;
        Game.World.Objects.OfType<DungeonWorldObject>().First().Cleared = true;
        Character hero = (Character)Game.World.Parties[0].Party.Members[0];
        hero.Stats.HP = 1;
        hero.Equipment = new EquipmentSet();
        hero.Skills.Clear();
        QuestManager.Instance.Quests[0].Completed = true;
        Game.World.Events.Clear();
        Game.Inventory.Add(ItemGenerator.GenerateItem("Healing Vial"));
        Game.DifficultyPresets = DifficultyPreset.GetDefaultPreset();
        TutorialManager.SetState("PartySelected", false);
        WorldDB.SetValue("Idle", 0);
        Player.Key(KeyCode.F9);

        Assert.NotNull(Player.Find("Game Loaded"));
        // The stock is restored, not rolled again.
        Assert.Equal(stock, Stock());
        Player.Key(KeyCode.F5);
        Assert.Equal(saved, Saved(0));
        Assert.Empty(Player.Exceptions);
    }

    // End Turn's gold, each owned tile being worth a gold.
    static int GoldPerTurn()
    {
        // All eight terrain types yield 1 gold, so the gain counts the tiles the towns own.
        for (int i = 0; i < 8; i++)
        {
            Game.World.TerrainValues[i].Gold = 1;
        }
        int gold = Game.World.Resources.Gold;
        Play.EndTurn();
        return Game.World.Resources.Gold - gold;
    }

    // Quick saved and loaded with an inn and a lot that no town has taken yet: a turn on, the inn keeps its recruits,
    // and the home town, where the party stands, yields from its land as before.
    [Fact]
    public void LoadedWorldKeepsInnRecruitsAndTownLand()
    {
        Play.NewWorld();
        Play.Place("Inn");
        Play.Place("TownProxy", 28);
        int gain = GoldPerTurn();
        Player.Key(KeyCode.F5);
        Player.Key(KeyCode.F9);
        Assert.NotNull(Player.Find("Game Loaded"));
        // The lot must still belong to no town after loading.
        Assert.Single(Game.World.Objects.OfType<TownProxy>(), p => p.Town == null);
        InnWorldObject inn = Game.World.Objects.OfType<InnWorldObject>().First();
        string recruits = string.Join(",", inn.Recruits.Select(c => c.Name));
        // A turn passes first, so recruits the inn rolled again would show.
        GoldPerTurn();
        Assert.Equal(recruits, string.Join(",", inn.Recruits.Select(c => c.Name)));
        Assert.Equal(gain, GoldPerTurn());
        Assert.Empty(Player.Exceptions);
    }

    // A version 21 preset lacks the fields of versions 22-26: the reader skips them and stops at its end.
    [Fact]
    public void OlderSaveSkipsNewerFields()
    {
        XmlReader reader = XmlReader.Create(new StringReader("<r><DifficultyPreset><Name>Custom</Name><Description>Old</Description><StartingResources>1</StartingResources>" +
            "<DungeonDistanceFactor>0</DungeonDistanceFactor><MonsterLevelScale>1</MonsterLevelScale><MonsterScale>0</MonsterScale><XpRate>1</XpRate>" +
            "<ItemQuality>0</ItemQuality></DifficultyPreset><int>5</int></r>"));
        // Steps past <r> so the preset's element is next.
        reader.ReadStartElement();
        DifficultyPreset preset = ScriptableObject.CreateInstance<DifficultyPreset>();
        SaveLoadXml.CurrentLoadingVersion = 21;
        preset.ReadXml(reader);
        // The current version is put back so later reads are not read as version 21.
        SaveLoadXml.CurrentLoadingVersion = SaveData.Version;
        // GoldRate 2 and MonsterQuantity 3 are absent from the XML, so they keep the fresh
        // instance's own values.
        Assert.Equal("Old 1 0 1 0 1 0 2 3", string.Join(" ", preset.Description, preset.StartingResources, preset.DungeonDistanceFactor,
            preset.MonsterLevelScale, preset.MonsterScale, preset.XpRate, preset.ItemQuality, preset.GoldRate, preset.MonsterQuantity));
        // Reading the next element proves the reader stopped exactly at the preset's end.
        Assert.Equal(5, XmlReaderEx.Read<int>(reader));
    }

    // End Turn autosaves Day 1; the main menu loads it into the world screen.
    [Fact]
    public void AutosaveLoadsFromMainMenu()
    {
        Play.NewWorld();
        Click("End Turn");
        // Time for the autosave to be written.
        Player.RunFor(3);
        Click("Settings");
        Click("Exit to Main Menu");
        Click("Ok");
        Click("Load Game");
        Click("Auto: Quick");
        // Found by part of its text; the label must read Day 1.
        Assert.Equal("Day 1", Player.Find("Day ").Text);
        Assert.Empty(Player.Exceptions);
    }

    // Enters the tutorial cave and walks a few steps with the pad.
    static void EnterCaveAndWalk()
    {
        Play.NewWorld();
        Play.EnterCave();
        Point start = Play.Me.Position;
        for (int i = 0; i < 6; i++)
        {
            Point p = Play.Me.Position;
            Click("Move Forward");
            // A step that didn't move means a wall ahead, so the party turns.
            if (p == Play.Me.Position)
            {
                Play.Click("Turn Right");
            }
        }
        // At least one of the six tries must have moved the party.
        Assert.NotEqual(start, Play.Me.Position);
    }

    // Saved in the tutorial cave from the settings menu, loaded from the main menu: the party stands where it stood, the explored cells are kept.
    [Fact]
    public void SavedInDungeonLoadsBackIntoIt()
    {
        EnterCaveAndWalk();
        Point at = Play.Me.Position;
        GridDirection facing = Play.Me.Direction;
        // A copy, compared as a set, so order does not matter.
        HashSet<Point> visited = new HashSet<Point>(Dungeon.Instance.GetComponent<BlockGridManager>().Visited);
        Play.SaveAndLoad();
        Assert.Equal(GameMode.Adventure, Game.CurrentMode);
        Assert.Equal(at, Play.Me.Position);
        Assert.Equal(facing, Play.Me.Direction);
        Assert.True(visited.SetEquals(Dungeon.Instance.GetComponent<BlockGridManager>().Visited));
        Assert.Empty(Player.Exceptions);
    }

    // F5 in the cave, a step back, F9: the party stands where it stood.
    [Fact]
    public void QuickSaveAndLoadInDungeon()
    {
        EnterCaveAndWalk();
        Point at = Play.Me.Position;
        Player.Key(KeyCode.F5);
        Play.Click("Turn Right");
        // Two turns face back, so the step leaves the saved cell.
        Play.Click("Turn Right");
        Click("Move Forward");
        Assert.NotEqual(at, Play.Me.Position);
        Player.Key(KeyCode.F9);
        Assert.Equal(at, Play.Me.Position);
        Assert.NotNull(Player.Find("Game Loaded"));
        Assert.Empty(Player.Exceptions);
    }

    // A monster's mini dungeon (entered by its own calls): the quick save key is refused; lost (as a battle ends it), the monster keeps
    // the dungeon's state (SaveDungeonState) and the next visit loads it (LoadDungeon). Fleeing and losing need battles (issue 12).
    [Fact]
    public void MonsterKeepsItsDungeonState()
    {
        Play.NewWorld();
        WorldParty party = Game.World.Parties[0];
        // Never added to the world; its calls are made directly.
        MonsterWorldObject monster = new MonsterWorldObject(WorldObjectType.FindType("Goblins"), party.Position);
        monster.BeginInteraction(party);
        Player.RunFrame();
        Click("Ok");
        Player.Key(KeyCode.F5);
        // The temp directory is new for this start, so any file here could only come from this F5.
        Assert.False(File.Exists(SaveLoadXml.GetFile("save", 0)));
        Play.Click("Turn Right");
        // Recorded after turning, so it differs from how the lair first placed the party.
        GridDirection facing = Play.Me.Direction;
        // As a lost battle ends it.
        TurnManager.Instance.EndAdventure(AdventureResult.PartyDestroyed);
        Player.RunFrame();
        Click("Ok");
        monster.BeginInteraction(party);
        Player.RunFrame();
        Click("Ok");
        Assert.Equal(facing, Play.Me.Direction);
        Assert.Empty(Player.Exceptions);
    }

    // F5 on the world map, into the cave, F9: back on the world screen without the dungeon's HUD.
    [Fact]
    public void WorldSaveLoadsOutOfDungeon()
    {
        Play.NewWorld();
        Player.Key(KeyCode.F5);
        Play.EnterCave();
        Player.Key(KeyCode.F9);
        Assert.Equal(GameMode.World, Game.CurrentMode);
        Assert.Null(Player.Find("Arrange Party"));
        Assert.Empty(Player.Exceptions);
    }
}
