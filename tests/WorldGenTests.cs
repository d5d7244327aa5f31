/*
 * Checks world generation end to end. Each world size from Tiny to Enormous is started through
 * FlowController with a seed derived from the size, and its placed sites and main quest are
 * checked. It is then started again with unchanged settings, and the terrain bytes and the list of
 * sites must match. A second test runs Hopcroft-Karp on a small bipartite graph and checks both
 * pair arrays.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldGenTests
{
    // FlowController.StartGame makes a playable world of every size: the owned town with its 6 lots, the tutorial
    // cave beside it, 4 pillars, the forge, towers and outposts on their own tiles, every site reachable from the
    // town, the main quest pointing at them; the same seed gives the same world.
    [Fact]
    public void NewWorldOfEverySize()
    {
        Player.Reset(Path.Combine(Path.GetTempPath(), "worldgen-tests"));
        FlowController flow = new GameObject("FlowController").AddComponent<FlowController>();
        flow.WorldTextures = Resources.Load<AnimatedTextureAtlas>("World/WorldTextures");
        WorldObjectType.BindToTileset(flow.WorldTextures);
        for (GameWorldSize size = GameWorldSize.Tiny; size <= GameWorldSize.Enormous; size++)
        {
            // Id adds the size's enum value to 4321, so each size is generated from its own seed.
            flow.WorldSettings = new GameWorldSettings { Id = 4321 + (int)size, WorldSize = size };
            flow.StartGame();
            World world = Game.World;
            Town town = world.Towns[0];
            Assert.True(town.Owned);
            Assert.Equal(6, world.Objects.OfType<TownProxy>().Count(p => p.Town == town));
            Assert.Equal(2, town.Position.Distance(world.Objects.Single(o => o.Name == "Tutorial Cave").Position));
            Assert.Equal(4, world.Objects.Count(o => o.Name.StartsWith("Pillar of")));
            Assert.Single(world.Objects, o => o is ForgeWorldObject);
            Assert.True(world.Objects.OfType<CrystalTowerWorldObject>().Count() >= 2);
            Assert.True(world.Towns.Skip(1).Count(t => t is CapturableTown) >= 4);
            // The object count equals the number of distinct positions, so no two objects share a
            // tile.
            Assert.Equal(world.Objects.Count, world.Objects.Select(o => o.Position).Distinct().Count());
            foreach (WorldObject site in world.Objects.Where(o => !(o is TownProxy)))
            {
                Assert.NotNull(site.Type);
                // Reachability means the path found from the town must end on the site's tile.
                Assert.Equal(site.Position, world.Pather.GetPath3(town.Position, site.Position, world.TileCosts).Path.Last());
            }
            MultiStageQuest main = (MultiStageQuest)QuestManager.Instance.Quests.Single();
            // The third phase of the pillar stage must point at the Pillar of Fire, so the order
            // of the phases is fixed.
            Assert.Equal(world.Objects.Single(o => o.Name == "Pillar of Fire").Position, ((MultiPhaseQuest)main.Stages[0]).Phases[2].End);

            // The snapshot is taken before StartGame runs again with the same settings and
            // replaces Game.World.
            var sites = world.Objects.Select(o => (o.Name, o.Position)).ToList();
            byte[] terrain = world.Terrain.Data;
            flow.StartGame();
            Assert.Equal(terrain, Game.World.Terrain.Data);
            Assert.Equal(sites, Game.World.Objects.Select(o => (o.Name, o.Position)).ToList());
        }
    }

    [Fact]
    public void MatchingIsPerfectWhereOneExists()
    {
        // 0-3, 1-3, 1-4, 2-4, 2-5: only 0-3, 1-4, 2-5 matches all three
        bool[,] adjacency = new bool[6, 6];
        adjacency[0, 3] = adjacency[1, 3] = adjacency[1, 4] = adjacency[2, 4] = adjacency[2, 5] = true;
        // The two 3s are the sizes of each side, with left vertices 0-2 and right vertices 3-5 in
        // one 6x6 matrix.
        BipartiteMatching matching = new BipartiteMatching(adjacency, 3, 3);
        matching.HopcroftKarp();
        Assert.Equal(new[] { 3, 4, 5 }, matching.PairG1);
        // PairG2 covers all six vertices: the left ones stay NIL, and 3, 4 and 5 pair back to 0, 1
        // and 2.
        Assert.Equal(new[] { matching.NIL, matching.NIL, matching.NIL, 0, 1, 2 }, matching.PairG2);
    }
}
