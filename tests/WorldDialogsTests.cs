using System.Linq;
using UnityEngine;
using Xunit;

// The world screen's dialogs: View World, Quest Log and Manage Parties.
public class WorldDialogsTests
{
    // The minimap's view: the uv rect of the map texture of the last frame.
    static Rect MapView()
    {
        // The minimap is the only 160-wide textured draw; its UV rect is the fraction of the map
        // in view, so width 1 shows the whole map.
        return Player.Controls.First(c => c.Kind == GUIControlKind.DrawTextureWithTexCoords && c.Rect.width == 160).UV;
    }

    static Vector2 TileView(Point p)
    {
        return WorldUI.Instance.TileRenderer.TileToWorld(p);
    }

    // View World: zoom, scroll, drag and wheel move the minimap; the town button centres the world on the town and closes.
    [Fact]
    public void ViewWorldMovesTheMapAndJumpsToTheTown()
    {
        Play.NewWorld();
        Play.Click("View World");
        Play.Click("Zoom Out");
        // Zoom Out from the opening view shows the whole map; each Zoom In halves the width, so
        // two give 1 → 0.5 → 0.25.
        Assert.Equal(1, MapView().width);
        Play.Click("Zoom In");
        Play.Click("Zoom In");
        Rect v = MapView();
        Assert.Equal(0.25f, v.width);
        Player.ClickControl(Player.Controls.Last(c => c.Tooltip == "Scroll Right"));
        Player.ClickControl(Player.Controls.Last(c => c.Tooltip == "Scroll Up"));
        Assert.True(MapView().x > v.x && MapView().y > v.y);
        v = MapView();
        // A right-button drag of 20 pixels to the right pulls the map right, so the view's left
        // edge moves left.
        Player.MouseDown(new Vector2(160, 120), 1);
        Player.Hover(new Vector2(180, 120));
        Player.MouseUp(new Vector2(180, 120), 1);
        Assert.True(MapView().x < v.x);
        // One wheel step zooms in once more: 0.25 → 0.125.
        Player.MouseWheel(1);
        Assert.Equal(0.125f, MapView().width);
        Play.Click("Town");
        Assert.Equal(TileView(Game.World.Towns[0].Position), WorldUI.Instance.View);
        Assert.True(WorldUI.Instance.enabled);
        Assert.NotNull(Player.Find("End Turn"));
        Assert.Empty(Player.Exceptions);
    }

    // A click on the town's pixel of the minimap centres the world view on the town's tile.
    [Fact]
    public void ViewWorldClickCentresOnTheTileUnderTheMouse()
    {
        Play.NewWorld();
        Play.Click("View World");
        Point t = Game.World.Towns[0].Position;
        Rect v = MapView();
        // The town tile's centre in UV space. V runs upward while tile Y runs down, hence the
        // flip. For a 50-wide map and X = 25, u = 51 / 100 = 0.51.
        float u = (2 * t.X + 1f) / (2 * Game.World.Width), w = (Game.World.Height - t.Y - 0.5f) / Game.World.Height;
        // Maps the UV point into the 160-pixel minimap at (80, 40); screen Y grows down, hence 1
        // minus the view-relative v.
        Player.Click(new Vector2(80 + (u - v.x) / v.width * 160, 40 + (1 - (w - v.y) / v.height) * 160));
        Assert.Equal(TileView(t), WorldUI.Instance.View);
        Assert.True(WorldUI.Instance.enabled);
    }

    // Quest Log: the main quest opens and closes its stage and phases, shows the selected quest's text; using a phase centres the world on it
    // (the double click's release does not route the selected party).
    [Fact]
    public void QuestLogOpensPhasesAndCentresOnAQuest()
    {
        Play.NewWorld();
        Play.Click("Cedric");
        Play.Click("Quest Log");
        Play.DoubleClick("Restore the broken land.");
        Play.DoubleClick("Free the four pillars.");
        Assert.NotNull(Player.Find("Free the Pillar of Air."));
        Play.DoubleClick("Free the four pillars.");
        Assert.Null(Player.Find("Free the Pillar of Air."));
        // A closed entry shows "+" in place of its phases.
        Assert.NotNull(Player.Find("+"));
        Play.DoubleClick("Free the four pillars.");
        Play.Click("Free the Pillar of Air.");
        Assert.NotNull(Player.Find("Winds howl around its dungeon."));
        var pillars = (MultiPhaseQuest)((MultiStageQuest)QuestManager.Instance.Quests[0]).Stages[0];
        // The phase's end is unshrouded before the double click asks to centre on it.
        Game.World.RemoveShroud(pillars.Phases[0].End, 9, false);
        Play.DoubleClick("Free the Pillar of Air.");
        Assert.Null(Game.World.Parties[0].Path);
        Assert.Equal(TileView(pillars.Phases[0].End), WorldUI.Instance.View);
        Assert.True(WorldUI.Instance.enabled);
        Assert.Null(Player.Find("Quests"));
        Assert.Empty(Player.Exceptions);
    }

    // Manage Parties (Arrange Party on the world screen): a new party takes Nessa, Edwin and Dara swap places;
    // the tile's pop-up then manages both parties.
    [Fact]
    public void ManagePartiesCreatesAPartyAndSwapsHeroes()
    {
        Play.NewWorld();
        Play.NewParty();
        Play.Click("Nessa");
        Play.Click("Move", 3);
        Play.Click("Edwin");
        Play.Click("Dara");
        Play.Click("Ok");
        WorldParty home = Game.World.Parties[0], made = Game.World.Parties[1];
        // Members keep six slots: Nessa's leaves a null, and Edwin and Dara have traded places.
        Assert.Equal(new[] { "Cedric", null, "Dara", "Edwin", null, null }, home.Party.Members.Select(c => c?.Name));
        Assert.Equal("Nessa", made.Party.Members[0].Name);
        Assert.Same(made.Party, made.Party.Members[0].Party);
        Assert.Equal(home.Position, made.Position);
        // A party made this way starts with no movement points.
        Assert.Equal(0, made.MovementPoints);
        Assert.True(WorldUI.Instance.enabled);
        Play.ClickTile(home.Position);
        Play.Click("Manage Parties");
        Assert.Equal(196, Player.Find("Nessa").Rect.x);
        Assert.True(Player.Find("Edwin").Rect.y >= Player.Find("Cedric").Rect.yMax);
        Play.Click("Ok");
        Assert.Equal(2, Game.World.Parties.Count);
        Assert.Empty(Player.Exceptions);
    }

    // Browsing to the create slot: at most 6 parties; OK disbands the empty ones.
    [Fact]
    public void ManagePartiesStopsAtSixAndDisbandsEmptyParties()
    {
        Play.NewWorld();
        Play.NewParty();
        // Each pass steps to the create slot and makes one more party, bringing the count to six.
        for (int i = 0; i < 4; i++)
        {
            Play.Click("Next Party", 2);
            Play.Click("Create Party");
        }
        Play.Click("Next Party", 2);
        Assert.Equal(6, Game.World.Parties.Count);
        Assert.Null(Player.Find("Create Party"));
        Assert.NotNull(Player.Find("Max Party"));
        Play.Click("Ok");
        // The five empty parties are disbanded and every hero is left in one party.
        Assert.Equal(4, Assert.Single(Game.World.Parties).Party.ActiveMembers.Count);
    }

    // With every object's tile seen: the dungeon arrows pick the next dungeon; the site button jumps to its site.
    [Fact]
    public void ViewWorldArrowsCycleDungeonsAndTheSiteButtonJumps()
    {
        Play.NewWorld();
        // Radius 0 reveals only each object's own tile, enough for the dialog to list them.
        Game.World.Objects.ForEach(o => Game.World.RemoveShroud(o.Position, 0, false));
        var dungeons = Game.World.Objects.OfType<DungeonWorldObject>().ToList();
        WorldObject site = Game.World.Objects.First(o => !(o is MonsterWorldObject || o is Town || o is TownProxy || o is TreasureWorldObject || o is DungeonWorldObject));
        Play.Click("View World");
        Rect v = MapView();
        // "Scroll Right" here is the dungeon arrow; the second dungeon is listed only after two
        // steps.
        Assert.Null(Player.Find(dungeons[1].Name));
        Play.Click("Scroll Right", 2);
        Assert.NotNull(Player.Find(dungeons[1].Name));
        Assert.NotEqual(v, MapView());
        Play.Click(site.Name);
        Assert.Equal(TileView(site.Position), WorldUI.Instance.View);
        Assert.True(WorldUI.Instance.enabled);
        Assert.Empty(Player.Exceptions);
    }

    // View World opened with no handler for its end: a town, a dungeon or a site picked still centres the world and closes it.
    [Fact]
    public void ViewWorldWithoutAHandlerClosesOnAPick()
    {
        Play.NewWorld();
        Game.World.Objects.ForEach(o => Game.World.RemoveShroud(o.Position, 0, false));
        WorldObject site = Game.World.Objects.First(o => !(o is MonsterWorldObject || o is Town || o is TownProxy || o is TreasureWorldObject || o is DungeonWorldObject));
        foreach (string pick in new[] { Game.World.Towns[0].Name, "Tutorial Cave", site.Name })
        {
            // Shown directly, the dialog has no end handler; the frame lays it out before the
            // click.
            UIManager.ShowDialog(WorldUI.Instance.WorldMapDialog);
            Player.RunFrame();
            Play.Click(pick);
            Assert.Null(Player.Find("Zoom In"));
        }
        // Each pick moves the view, so only the last pick, the site, decides where it ends.
        Assert.Equal(TileView(site.Position), WorldUI.Instance.View);
        Assert.Empty(Player.Exceptions);
    }
}
