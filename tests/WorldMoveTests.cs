using System.Linq;
using UnityEngine;
using Xunit;

// The world screen's selecting and moving, played through the stand-in's player API.
public class WorldMoveTests
{
    // the party's tile on a new Tiny world
    static readonly Point Start = new Point(25, 24);

    static HexTileRenderer Renderer
    {
        get { return WorldUI.Instance.TileRenderer; }
    }

    // A click on a party's tile, the next-party key and a party's profile select it; the tutorial's first hint goes.
    [Fact]
    public void TileKeyAndProfileSelectAParty()
    {
        Play.NewWorld();
        // A second party on a tile next to the start, so there is something to switch to.
        WorldParty first = Game.World.Parties[0], second = Play.AddParty(new Point(26, 23));
        Assert.NotNull(Player.Find("Click a party to select it"));
        Play.ClickTile(second.Position);
        Assert.Same(second, WorldUI.Instance.SelectedParty);
        Assert.Null(Player.Find("Click a party to select it"));
        Player.Key(KeyCode.Tab);
        Assert.Same(first, WorldUI.Instance.SelectedParty);
        Player.Click(new Vector2(90, 218));
        Assert.Same(second, WorldUI.Instance.SelectedParty);
        Assert.Empty(Player.Exceptions);
    }

    // A click routes the selected party and the path is drawn; a second click on its end moves it, paying
    // each tile's cost; Move Heroes moves along a new route.
    [Fact]
    public void RouteShowsThePathAndMovesPayingTheTerrain()
    {
        Play.NewWorld();
        WorldParty wp = Game.World.Parties[0];
        Point end = new Point(27, 24);
        // The first click selects the party, the second routes it.
        Play.ClickTile(Start);
        Play.ClickTile(end);
        Assert.Equal(end, wp.Path.Path.Last());
        Vector2 c = Renderer.TileCenterToScreen(end);
        Assert.Contains(Player.Controls, g => g.Kind == GUIControlKind.DrawTexture && g.Rect.center == c);
        // The start tile is free; every later tile costs its terrain's entry. For two tiles
        // costing 2 each, 8 − 4 leaves 4.
        int mp = 8 - wp.Path.Path.Skip(1).Sum(p => Game.World.TileCosts[Game.World.Terrain[p]]);
        Play.ClickTile(end);
        // The move is animated; two seconds let it finish.
        Player.RunFor(2);
        Assert.Equal(end, wp.Position);
        Assert.Equal(mp, wp.MovementPoints);
        Play.ClickTile(new Point(26, 24));
        Play.Click("Move Heroes");
        Player.RunFor(1);
        Assert.Equal(new Point(26, 24), wp.Position);
        Assert.Empty(Player.Exceptions);
    }

    // Onto water the party takes a boat: it pays the land table to enter, the water table from there.
    [Fact]
    public void APartyCrossesWaterByBoat()
    {
        Play.NewWorld();
        World w = Game.World;   // terrain 0 is water
        WorldParty wp = w.Parties[0];
        // The first land tile that touches water.
        Point shore = w.Terrain.TileLocations.First(p => w.Terrain[p] != 0 && w.Terrain.Neighbours(p).Any(q => w.Terrain[q] == 0));
        Point sea = w.Terrain.Neighbours(shore).First(q => w.Terrain[q] == 0);
        // Excluding the shore keeps the second step on water.
        Point far = w.Terrain.Neighbours(sea).First(q => w.Terrain[q] == 0 && q != shore);
        w.MoveTo(wp, shore);
        WorldUI.Instance.SetView(shore);
        Play.Route(shore, sea);
        // Entering water pays the land table's cost for terrain 0.
        Assert.Equal(8 - w.TileCosts[0], wp.MovementPoints);
        Assert.Contains(Player.Controls, g => g.UV == wp.BoatIcon.UvRect);
        // The first click routes and the second moves.
        Play.ClickTile(far);
        Play.ClickTile(far);
        Player.RunFor(1);
        Assert.Equal(far, wp.Position);
        // The next water tile pays the water table on top of the entry cost.
        Assert.Equal(8 - w.TileCosts[0] - w.TileCostsWater[0], wp.MovementPoints);
        Assert.Empty(Player.Exceptions);
    }

    // Arrow keys and the mouse at the screen's edge scroll the view; a right click centres it on a tile;
    // the view stops with the map's last column at the screen's edge, and turns back at once.
    [Fact]
    public void KeysEdgeAndRightClickMoveTheView()
    {
        Play.NewWorld();
        Vector2 view = Renderer.View;
        Player.Key(KeyCode.RightArrow);
        Assert.True(Renderer.View.x > view.x);
        view = Renderer.View;
        Player.Hover(new Vector2(2, 120));
        Player.RunFor(0.5f);
        // Half a second at the edge moves the view by more than 32.
        Assert.True(Renderer.View.x < view.x - 32);
        Player.Hover(new Vector2(160, 120));
        Point p = Renderer.ScreenToTilePoint(new Vector2(200, 140));
        // Button 1 is the right button: it centres rather than routes.
        Player.Click(new Vector2(200, 140), 1);
        Assert.Equal(Renderer.TileCenterToWorld(p), WorldUI.Instance.View);
        Player.Hover(new Vector2(318, 120));
        // Eight seconds at the right edge is long enough to reach the stop.
        Player.RunFor(8);
        // At the stop, the screen's last pixel column falls on the map's last tile column.
        Assert.Equal(Game.World.Width - 1, Renderer.ScreenToTilePoint(new Vector2(319, 120)).X);
        view = Renderer.View;
        // Going back must work at once, with no overshoot to unwind first.
        Player.Hover(new Vector2(2, 120));
        Player.RunFor(0.5f);
        Assert.True(Renderer.View.x < view.x - 32);
        Assert.Empty(Player.Exceptions);
    }

    // The side bar's town buttons scroll, a right click centres the view on the town, a click opens it.
    [Fact]
    public void TownButtonsScrollCentreAndOpenTheTown()
    {
        Play.NewWorld();
        foreach (Town t in Game.World.Towns)
        {
            // With every town owned the list overflows, so it can scroll.
            t.Owned = true;
        }
        // The side bar is rebuilt on the next frame.
        Player.RunFrame();
        Play.Click("Scroll Down");
        // One step down scrolls the home town's button out of view.
        Assert.Null(Player.Find("Town"));
        Play.Click("Scroll Up");
        Player.ClickControl(Player.Find("Town"), 1);
        Assert.Equal(Renderer.TileToWorld(Game.World.Towns[0].Position), WorldUI.Instance.View);
        Play.Click("Town");
        Player.RunFrame();
        Assert.IsType<TownUI>(UIManager.CurrentDialog);
        Assert.Empty(Player.Exceptions);
    }

    // The pop-up on a tile of several entities: Move Here, Select Party, the object's action, Manage Parties, View Party.
    [Fact]
    public void ThePopUpOffersEachChoice()
    {
        Play.NewWorld();
        Point near = new Point(26, 24);
        WorldParty first = Game.World.Parties[0], second = Play.AddParty(near);
        Play.ClickTile(Start);
        Play.ClickTile(near);
        Play.Click("Move Here");
        Player.RunFor(1);
        Assert.Equal(near, first.Position);
        // The crystal makes the tile hold two parties and an object, so the pop-up offers every
        // choice.
        WorldObject crystal = Game.World.AddObject(WorldObject.CreateObject(WorldObjectType.FindType("Crystal"), near));
        Play.ClickTile(near);
        Play.Click("Select Party");
        Assert.Same(second, WorldUI.Instance.SelectedParty);
        Play.ClickTile(near);
        Play.Click("Crystal");
        Play.Ok();
        Assert.False(crystal.Alive);
        Play.ClickTile(near);
        Play.Click("Manage Parties");
        Assert.IsType<ManagePartyUI>(UIManager.CurrentDialog);
        Play.Ok();
        Play.Click("View Party");
        Assert.Equal(WorldUI.UIMode.PartyInventory, WorldUI.Instance.Mode);
        Assert.Empty(Player.Exceptions);
    }

    // Over a site, a monster and an outpost the tooltip tells what it is, the selected party's risk, the outpost's mood.
    [Fact]
    public void TooltipsTellTheDanger()
    {
        Play.NewWorld();
        WorldMonsterType type = ScriptableObject.CreateInstance<WorldMonsterType>();
        type.name = "Wolves";
        type.IconAnimations = new int[] { 0 };
        type.DungeonStyle = ScriptableObject.CreateInstance<DungeonStyle>();
        type.DungeonStyle.Settings = new DungeonGenerationSettings { towers = 1, maxTowers = 1 };
        // Level 2 shows in the tooltip as Lv 3.
        Game.World.AddObject(new MonsterWorldObject(type, new Point(26, 25)) { Level = 2 });
        Game.World.MoveTo(Game.World.Parties[0], Start);
        Play.ClickTile(Start);
        Play.Hover(Play.Cave);
        Assert.NotNull(Player.Find("Tutorial Cave\n Lv 1\n Risk: Low"));
        Play.Hover(new Point(26, 25));
        Assert.NotNull(Player.Find("Wolves\n Lv 3\n Risk: Challenging"));
        CapturableTown outpost = Game.World.Towns.OfType<CapturableTown>().First();
        Game.World.RemoveShroud(outpost.Position, 1, false);
        WorldUI.Instance.SetView(outpost.Position);
        Play.Hover(outpost.Position);
        Assert.NotNull(Player.Find(outpost.Name + "\n Town is Neutral"));
        Assert.Empty(Player.Exceptions);
    }
}
