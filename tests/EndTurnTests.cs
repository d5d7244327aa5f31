using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// End Turn on the world screen: the new day, world events, monsters and the camera tour, music.
public class EndTurnTests
{
    // Movement points back, wounds heal by an eighth outside a town, lifetime stats kept for the next game.
    [Fact]
    public void EndTurnRestoresThePartyAndWritesStats()
    {
        Play.NewWorld();
        WorldParty wp = Game.World.Parties[0];
        Creature hero = wp.Party.ActiveMembers[0];
        wp.MovementPoints = 0;
        hero.Stats.HP = 1;
        hero.Stats.MP = 0;
        // Two seconds of play give SecondsPlayed at least 2.
        Player.RunFor(2);
        Play.Click("End Turn");
        Player.RunFor(0.5f);
        Assert.NotNull(Player.Find("Day 2"));
        Assert.Equal(wp.MaxMovementPoints, wp.MovementPoints);
        // Integer division is used. For example, MaxHP 50 heals 6, giving 7 HP.
        Assert.Equal(1 + hero.Stats.MaxHP / 8, hero.Stats.HP);
        Assert.Equal(hero.Stats.MaxMP / 8, hero.Stats.MP);
        Assert.Equal(1, PlayerPrefs.GetInt("Stats"));
        int seconds = PlayerPrefs.GetInt("SecondsPlayed");
        Assert.True(seconds >= 2);

        Player.LoadScene("Main");
        Player.RunFrame();
        Play.Click("New Game");
        // The first slider is set to 0 before Create World.
        Player.SetSlider(1, 0);
        Play.Click("Create World");
        // The new game reads the lifetime time back from PlayerPrefs.
        Assert.True(Game.Stats.TimePlayed >= seconds);
        Assert.Empty(Player.Exceptions);
    }

    // Two owned towns with a temple each: a party outside them heals by MaxHP / (8 * 0.75 * 0.75).
    [Fact]
    public void TemplesSpeedHealing()
    {
        Play.NewWorld();
        // Towns[1] is made owned, so both towns count with their temples.
        Game.World.Towns[1].Owned = true;
        Game.World.Towns[0].ConstructBuilding(BuildingType.Find("Temple"), 1);
        Game.World.Towns[1].ConstructBuilding(BuildingType.Find("Temple"), 1);
        Creature hero = Game.World.Parties[0].Party.ActiveMembers[0];
        hero.Stats.HP = 1;
        Play.EndTurn();
        // 8 × 0.75 × 0.75 = 4.5, truncated after the division. For example, MaxHP 90 gives 1 + 20
        // = 21.
        Assert.Equal(1 + (int)(hero.Stats.MaxHP / 4.5f), hero.Stats.HP);
        Assert.Empty(Player.Exceptions);
    }

    // Every 5 to 9 turns a world event, which holds the world screen (no End Turn); its choice costs gold and brings fame.
    [Fact]
    public void WorldEventComesAndItsChoiceApplies()
    {
        Play.NewWorld();
        // The loop stops at turn 9, the latest turn the first event may come.
        while (Player.Find("Refugees") == null && Game.World.Turn < 9)
        {
            Play.EndTurn();
        }
        Assert.InRange(Game.World.Turn, 5, 9);
        int turn = Game.World.Turn, gold = Game.World.Resources.Gold;
        // While the event is open, End Turn does not advance the turn.
        Play.EndTurn();
        Assert.Equal(turn, Game.World.Turn);
        Play.DoubleClick("Feed them");
        Assert.NotNull(Player.Find("They thank you"));
        Play.Ok();
        Assert.Null(Player.Find("Refugees"));
        Assert.Equal(gold - 100, Game.World.Resources.Gold);
        Assert.Equal(10, Game.Fame);
        // The next event is again set 5 to 9 turns on.
        Assert.InRange(Game.World.NextEvent, 5, 9);
        Assert.Empty(Player.Exceptions);
    }

    // The cave sends out goblins; near the home town they attack it: the view visits them, the log tells, the view comes back.
    [Fact]
    public void GoblinsFromTheCaveAttackTheTown()
    {
        Play.NewWorld();
        Game.World.NextEvent = 100;
        DungeonWorldObject cave = Game.World.Objects.OfType<DungeonWorldObject>().First(d => d.Name == "Cave");
        MonsterWorldObject goblins = null;
        // The cave gets 40 turns to spawn, and the first monster group found must be its own.
        for (int i = 0; i < 40 && goblins == null; i++)
        {
            Play.EndTurn();
            goblins = Game.World.Objects.OfType<MonsterWorldObject>().FirstOrDefault();
        }
        Assert.Equal(cave.Position, goblins.Creator);
        Assert.Equal(1, cave.SpawnCount);

        // The goblins are removed and added again, so the object layer holds them at the new tile.
        Game.World.RemoveObject(goblins);
        Point town = Game.World.Towns[0].Position;
        // The tile must be two away from the town, have nonzero terrain, and be free.
        goblins.Position = Game.World.Terrain.TileLocations.First(p => p.Distance(town) == 2 && Game.World.Terrain[p] != 0 && Game.World.FindObject(p) == null);
        Game.World.AddObject(goblins);
        Vector2 view = WorldUI.Instance.View;
        for (int i = 0; i < 20 && Game.World.Events.Count == 0; i++)
        {
            Play.EndTurn();
        }
        Assert.Equal(1, goblins.Icon);
        Assert.NotNull(Player.Find("You are under attack!"));
        Assert.NotEqual(view, WorldUI.Instance.View);
        // Thirty seconds cover the camera tour and its return.
        Player.RunFor(30);
        Assert.Equal(view, WorldUI.Instance.View);
        Assert.NotEqual(WorldUI.UIMode.ShowViewPoints, WorldUI.Instance.Mode);
        Assert.Empty(Player.Exceptions);
    }

    // When the world's song ends it starts again on the other source, cross-faded once to the music volume.
    [Fact]
    public void WorldSongCrossFadesAtTheMusicVolume()
    {
        Play.NewWorld();
        AudioSource[] sources = FlowController.Instance.GetComponents<AudioSource>();
        Assert.True(sources[0].isPlaying);
        Assert.Equal("Music/World1", sources[0].clip.name);
        FlowController.MusicVolume = 0.5f;
        TextWriter stderr = Console.Error;
        StringWriter log = new StringWriter();
        // stderr is captured to count the "Play Clip" lines, and it is restored in finally even if
        // a frame throws.
        Console.SetError(log);
        try
        {
            // Sixty one-second frames and then two more seconds carry the song to its end and the
            // cross-fade to its finish.
            for (int i = 0; i < 60; i++)
            {
                Player.RunFrame(1f);
            }
            Player.RunFor(2);
        }
        finally
        {
            Console.SetError(stderr);
        }
        // Splitting on the text gives one more piece than it has matches.
        Assert.Equal(1, log.ToString().Split("Play Clip").Length - 1);
        Assert.Equal(0f, sources[0].volume);
        Assert.True(sources[1].isPlaying);
        Assert.Equal("Music/World1", sources[1].clip.name);
        Assert.Equal(0.5f, sources[1].volume);
        Assert.Empty(Player.Exceptions);
    }
}
