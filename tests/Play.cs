using System.IO;
using System.Linq;
using DungeonGenerator;
using UnityEngine;

// Plays the game as a player does, through the stand-in's player API and the host's scenes.
public static class Play
{
    // The Tutorial Cave's tile, below the party's on a new Tiny world.
    public static readonly Point Cave = new Point(25, 25);

    public static void StartMain()
    {
        Player.SceneLoader = Scenes.Load;
        // A new random directory for each start, so no earlier test's saves are ever seen.
        Player.Reset(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
        // The fixed points here (Cave, Place's row and x) rely on this world.
        Random.seed = 1;    // the known world (id 534011718)
        Game.FixedRandom = false;
        Player.LoadScene("Main");
        Player.RunFrame();
    }

    public static void Click(string text, int n = 1)
    {
        // n picks among several controls with the same text.
        Player.ClickControl(Player.Find(text, n));
    }

    // New Game, a Tiny world, the intro and four recruits: the world screen with one party on Day 1.
    public static void NewWorld()
    {
        StartMain();
        Click("New Game");
        Player.SetSlider(1, 0);
        Click("Create World");
        // One Ok for the intro and one for each of the four recruits.
        for (int i = 0; i < 5; i++)
        {
            Ok();
        }
    }

    // Ok, and a tenth of a second for the dialog to go.
    public static void Ok()
    {
        Click("Ok");
        Player.RunFor(0.1f);
    }

    // A double click on the control of that text (a list row).
    public static void DoubleClick(string text)
    {
        Player.DoubleClick(Player.Find(text).Rect.center);
    }

    // A world event's choice double clicked, and a tenth of a second for its answer.
    public static void Choose(string row)
    {
        DoubleClick(row);
        Player.RunFor(0.1f);
    }

    // Opens the world event of that name as World.NextTurn does.
    public static void OpenEvent(string name)
    {
        WorldEventType.CreateEvent(WorldEventType.WorldEventTypes().First(e => e.name == name));
        Player.RunFor(0.1f);
    }

    public static void ClickTile(Point p)
    {
        Player.Click(WorldUI.Instance.TileRenderer.TileCenterToScreen(p));
    }

    // The mouse rests a second on the tile: its tooltip.
    public static void Hover(Point p)
    {
        Player.Hover(WorldUI.Instance.TileRenderer.TileCenterToScreen(p));
        Player.RunFor(1);
    }

    // The End Turn key, the mouse off the scrolling border.
    public static void EndTurn()
    {
        Player.Hover(new Vector2(160, 120));
        Player.Key(KeyCode.Space);
        Player.RunFor(0.5f);
    }

    // A click on the party's tile, two on the goal (route, then go), and time to walk there.
    public static void Route(Point from, Point to, float seconds = 1)
    {
        ClickTile(from);
        ClickTile(to);
        ClickTile(to);
        Player.RunFor(seconds);
    }

    // A site of that type on the party's row of a new world, x = 27 being two tiles east of the party.
    public static WorldObject Place(string type, int x = 27)
    {
        // The party stands at (25, 24) on a new world.
        return Game.World.AddObject(WorldObject.CreateObject(WorldObjectType.FindType(type), new Point(x, 24)));
    }

    // The party (the first one by default) is set beside the tile, then the player routes it onto the tile.
    public static void WalkOnto(Point p, WorldParty wp = null)
    {
        World w = Game.World;
        Point next = w.Terrain.Neighbours(p).First(q => w.Terrain[q] is > 0 and < 7 && w.FindObject(q) == null);
        // The party is put there directly; SetView keeps both tiles on screen for the clicks that
        // follow.
        w.MoveTo(wp ?? w.Parties[0], next);
        WorldUI.Instance.SetView(next);
        Route(next, p);
    }

    // Walks onto the site and clicks it.
    public static void Visit(WorldObject site, WorldParty wp = null)
    {
        WalkOnto(site.Position, wp);
        ClickTile(site.Position);
        Player.RunFrame();
    }

    // A party of that many level-1 heroes of the blank class, on tile p.
    public static WorldParty AddParty(Point p, int heroes = 1)
    {
        Party party = new Party(6);
        for (int i = 0; i < heroes; i++)
        {
            party.AddToParty(Character.CreatePlayer(ClassManager.Instance.BlankClass, 1, null, null), i);
        }
        WorldParty wp = Game.World.AssembleParty(party, p);
        Game.World.MoveTo(wp, p);
        return wp;
    }

    // The last hero leaves the first party for a second one on tile p.
    public static WorldParty Split(Point p)
    {
        Party party = new Party(6);
        Party first = Game.World.Parties[0].Party;
        // Members[3] must be filled; the first party keeps an empty slot where it was.
        party.AddToParty(first.Members[3], 0);
        first.Members[3] = null;
        return Game.World.AssembleParty(party, p);
    }

    // Manage Parties from the world screen (Cedric's profile twice, Arrange Party) with a new empty party.
    public static void NewParty()
    {
        // Two clicks on the profile bring up Arrange Party.
        Click("Cedric");
        Click("Cedric");
        Click("Arrange Party");
        Click("Create Party");
    }

    // From a new world's party tile: the party walks onto the Tutorial Cave below it and enters.
    public static void EnterCave()
    {
        // Two seconds: a longer walk than Route's default.
        Route(Game.World.Parties[0].Position, Cave, 2);
        ClickTile(Cave);
        Click("Tutorial Cave");
        Ok();
    }

    // The focus party in a dungeon.
    public static GridTransform Me
    {
        get { return TurnManager.Instance.FocusPlayer.GetComponent<GridTransform>(); }
    }

    // The focus party is put beside the cell (a side without a wall), facing it, and steps into it with the pad.
    public static void StepInto(Point cell)
    {
        Dungeon d = Dungeon.Instance;
        GridDirection g = GridDirection.North;
        // The loop has no bound, so the cell must have a side without a wall.
        while (d.GetFloor(cell)[d.WorldToLocal(cell)].HasWall((Direction)(((int)g + 2) % 4)))
        {
            g++;
        }
        d.Place(Me, cell + GridTransform.DirectionToPoint(g));
        // Turned back towards the cell so Move Forward steps into it.
        Me.Direction = (GridDirection)(((int)g + 2) % 4);
        Click("Move Forward");
        Player.RunFor(0.1f);
    }

    // Ends the adventure as the map's Exit Dungeon ends a completed mission; Ok closes the victory dialog.
    public static void Complete()
    {
        TurnManager.Instance.EndAdventure(AdventureResult.Completed);
        Player.RunFor(0.1f);
        Ok();
    }

    // From the dungeon HUD's Main Menu: saved in slot 1, out to the main menu, slot 1 loaded.
    public static void SaveAndLoad()
    {
        // Ok confirms leaving the game; slot 1 is loaded from the main menu.
        foreach (string b in new[] { "Main Menu", "Save Game", "Slot 1", "Main Menu", "Exit to Main Menu", "Ok", "Load Game", "Slot 1" })
        {
            Click(b);
            Player.RunFor(0.1f);
        }
    }
}
