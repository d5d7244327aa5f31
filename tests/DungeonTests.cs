using System;
using System.Collections.Generic;
using System.Linq;
using DungeonGenerator;
using UnityEngine;
using Xunit;

// Dungeons played through the stand-in's player API: enter the tutorial cave, walk it with the HUD's pad, the automap.
public class DungeonTests
{
    // Where a step from p goes (stairs and teleporters included), or p when it cannot.
    static Point Step(Dungeon d, Point p, GridDirection g)
    {
        // GridDirection and Direction are numbered two apart. For example, grid value 0 is
        // Direction 2 and grid value 3 is Direction 1.
        Direction side = (Direction)(((int)g + 2) % 4);
        Cell cell = d.GetFloor(p)[d.WorldToLocal(p)];
        Point q = p + GridTransform.DirectionToPoint(g);
        // A wall blocks the step unless it holds a door that is not locked.
        if (cell.HasWall(side) && !(cell.HasDoor(side) && !d.FindDoor(p, q).IsLocked))
        {
            return p;
        }
        int t = d.GetTowerIndex(q), f = d.GetFloorIndex(q);
        foreach (SpecialCell sc in d.GetFloor(q).SpecialCells.Where(c => c.Location == d.WorldToLocal(q)))
        {
            // An Exit leads one floor up the index and an Entrance leads one floor down. The
            // Entrance on floor 0 has no floor below it and is walked onto like a plain cell.
            if (sc.Type == SpecialCellType.Exit || (sc.Type == SpecialCellType.Entrance && f > 0))
            {
                // The stair lands on the same local cell of the next floor.
                return d.FloorToWorld(t, sc.Type == SpecialCellType.Exit ? f + 1 : f - 1, sc.Location);
            }
            if (sc.Type == SpecialCellType.Teleporter)
            {
                // A teleporter stays on its floor and lands on Location2.
                return d.FloorToWorld(t, f, sc.Location2);
            }
        }
        return q;
    }

    // Walks with the pad (turns, then Move Forward) along a shortest route to a goal cell; false when none.
    static bool WalkTo(Func<Point, bool> goal)
    {
        Dungeon d = Dungeon.Instance;
        // The route is planned again after every single step and capped at 300 steps, so a goal
        // that can never be reached cannot loop forever.
        for (int n = 0; n < 300 && !goal(Play.Me.Position); n++)
        {
            Dictionary<Point, GridDirection> first = new Dictionary<Point, GridDirection>();
            Queue<Point> open = new Queue<Point>();
            open.Enqueue(Play.Me.Position);
            // Seeding the start keeps it from being queued again. Its direction is never used for
            // a move.
            first[Play.Me.Position] = Play.Me.Direction;
            Point end = Play.Me.Position;
            // If the queue runs dry, end holds the last cell reached rather than a goal, hence the
            // check below.
            while (open.Count > 0 && !goal(end = open.Dequeue()))
            {
                for (GridDirection g = GridDirection.North; g <= GridDirection.East; g++)
                {
                    Point q = Step(d, end, g);
                    if (q != end && !first.ContainsKey(q))
                    {
                        // Neighbours of the start record the step's direction, and later cells
                        // inherit it from their parent. This way first[end] is the first move of a
                        // shortest route.
                        first[q] = end == Play.Me.Position ? g : first[end];
                        open.Enqueue(q);
                    }
                }
            }
            if (!goal(end))
            {
                return false;
            }
            while (Play.Me.Direction != first[end])
            {
                // Turn Left is chosen when the wanted direction is one above the current one,
                // modulo 4. Otherwise Turn Right is clicked until the party faces it.
                Play.Click((int)first[end] == ((int)Play.Me.Direction + 1) % 4 ? "Turn Left" : "Turn Right");
            }
            Play.Click("Move Forward");
            Player.RunFor(0.1f);
        }
        return goal(Play.Me.Position);
    }

    // The tutorial cave: walk the pad over its floors to the treasure, then Exit Dungeon from the map; the cave is cleared.
    // A quick save made on entering and loaded after the treasure is found leaves the mission to do again.
    [Fact]
    public void TutorialCaveIsClearedByFindingItsTreasure()
    {
        Play.NewWorld();
        Play.EnterCave();
        Assert.Equal(GameMode.Adventure, Game.CurrentMode);
        // F5 makes the quick save on entering, and F9 below loads it back.
        Player.Key(KeyCode.F5);
        void FindTreasure()
        {
            Dungeon d = Dungeon.Instance;
            Map last = d.GetFloor(0, d.NumFloors - 1);
            Point treasure = d.FloorToWorld(0, d.NumFloors - 1, last.SpecialCells.Find(c => c.Type == SpecialCellType.Treasure).Location);
            // If no route reaches the treasure, the party walks onto a switch that is still off
            // and waits there, and then tries again.
            if (!WalkTo(p => p == treasure))
            {
                Switch s = d.DynamicObjects.SelectMany(o => o.GetComponentsInChildren<Switch>()).First(w => !w.State);
                // The switch's world x and z are the cell's X and Y.
                Assert.True(WalkTo(p => p.X == (int)s.transform.position.x && p.Y == (int)s.transform.position.z));
                Play.Click("Wait");
                Assert.True(WalkTo(p => p == treasure));
            }
        }
        FindTreasure();
        Assert.NotNull(Player.Find("Mission complete!"));
        Player.Key(KeyCode.F9);
        Play.Click("Show Map");
        Player.RunFor(0.1f);
        Assert.NotNull(Player.Find("Find the treasure on the last floor"));
        // After loading, the mission is undone, so the map offers no Exit Dungeon.
        Assert.Null(Player.Find("Exit Dungeon"));
        // The second click on Show Map closes the map before walking again.
        Play.Click("Show Map");
        Player.RunFor(0.1f);
        FindTreasure();
        Play.Click("Show Map");
        Player.RunFor(0.1f);
        Assert.NotNull(Player.Find("Mission complete!\nFind the treasure on the last floor"));
        Play.Click("Exit Dungeon");
        Player.RunFor(0.1f);
        Assert.Equal(GameMode.World, Game.CurrentMode);
        Assert.NotNull(Player.Find("Victory!"));
        Assert.True(Game.World.Objects.OfType<DungeonWorldObject>().Single(o => o.Position == Play.Cave).Cleared);
        Assert.Empty(Player.Exceptions);
    }

    // The automap shows the explored cells and the player; Auto Move to a clicked explored cell walks the party there.
    [Fact]
    public void AutoMoveWalksBackToTheEntrance()
    {
        Play.NewWorld();
        Play.EnterCave();
        Dungeon d = Dungeon.Instance;
        Point start = Play.Me.Position;
        // The cell must be at least three steps from the start and on floor 0, so Auto Move has to
        // walk back on the same floor.
        Assert.True(WalkTo(p => Math.Abs(p.X - start.X) + Math.Abs(p.Y - start.Y) >= 3 && d.GetFloorIndex(p) == 0));
        Play.Click("Show Map");
        Player.RunFor(0.1f);
        MapUI map = Play.Me.GetComponent<MapUI>();
        // Cells are drawn 10 pixels wide.
        Assert.Contains(Player.Controls, c => c.Kind == GUIControlKind.DrawTextureWithTexCoords && c.Rect.width == 10);
        Play.Click("Auto Move");
        Point local = d.WorldToLocal(start);
        // The map area is 16 cells at 10 pixels, and a smaller dungeon is centred in it. For
        // example, a width of 12 shifts it by 20 pixels. The +5 below hits the cell's middle.
        Vector2 offset = new Vector2((16 - d.Width) * 5f, (16 - d.Height) * 5f);
        Player.Click(new Vector2(map.MapRect.x + offset.x + local.X * 10 + 5, map.MapRect.y + offset.y + local.Y * 10 + 5));
        // Three seconds leaves time for the party to walk the whole way back.
        Player.RunFor(3);
        Assert.Equal(start, Play.Me.Position);
        Assert.False(map.enabled);
        Assert.Empty(Player.Exceptions);
    }

    // The automap draws the party's cell beside the locked door, and the door's switch on its cell and wall.
    [Fact]
    public void AutomapDrawsDoorsAndTheSwitch()
    {
        Play.NewWorld();
        Play.EnterCave();
        Dungeon d = Dungeon.Instance;
        LockedDoor ld = d.GetFloor(0, 0).LockedDoors[0];
        // The party may stand on either side of the locked door.
        Assert.True(WalkTo(p => p == d.FloorToWorld(0, 0, ld.P0) || p == d.FloorToWorld(0, 0, ld.P1)));
        Play.Click("Show Map");
        Player.RunFor(0.1f);
        TextureAtlas icons = Play.Me.GetComponent<MapUI>().MapIcons;
        var drawn = Player.Controls.Where(c => c.TextureName == icons.Texture.name)
            .Select(c => (c.Rect, icons.Entries.First(e => e.UvRect == c.UV).Name)).ToList();
        Rect me = drawn.First(i => i.Name.StartsWith("player_")).Rect;
        Assert.Contains(drawn, i => i.Rect.Equals(me) && i.Name.StartsWith("mapicon_"));
        Point local = d.WorldToLocal(Play.Me.Position);
        // The switch's icon name ends with the letter of "senw" at the door's WallOrientation
        // value, so value 1 gives 'e'. It sits 10 pixels per cell away from the player's icon.
        Assert.Contains(("switch_" + "senw"[(int)ld.WallOrientation], me.x + (ld.Key.X - local.X) * 10, me.y + (ld.Key.Y - local.Y) * 10),
            drawn.Select(i => (i.Name, i.Rect.x, i.Rect.y)));
    }

    // Arrange Party in the cave: the dialog swaps Cedric and Edwin, and the HUD shows Edwin first.
    [Fact]
    public void ArrangePartyInDungeonSwapsHeroes()
    {
        Play.NewWorld();
        Play.EnterCave();
        Play.Click("Cedric");
        Play.Click("Arrange Party");
        Play.Click("Edwin\nLv 1");
        Play.Click("Cedric", 3); // the dialog's, after the HUD's button and label
        Play.Ok();
        // A y of 2 is the top slot of the HUD.
        Assert.Equal(2, Player.Find("Edwin").Rect.y);
        Assert.Empty(Player.Exceptions);
    }

    // The hero sheet in the cave: on the Skills tab a click on a right-hand portrait shows that hero's skills.
    [Fact]
    public void TheSheetInTheCaveShowsEachHerosSkills()
    {
        Play.NewWorld();
        Play.EnterCave();
        Play.Click("Cedric");
        Play.Click("Equip");
        Play.Click("Skills");
        Play.Click("Nessa");
        Assert.NotNull(Player.Find("Detect Secrets"));
        // Bezerk must not be listed, so the tab shows only the clicked hero's skills.
        Assert.Null(Player.Find("Bezerk"));
        Assert.Empty(Player.Exceptions);
    }
}
