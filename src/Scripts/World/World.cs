/*
 * Holds the state of the overworld: terrain and the tile maps built from it, the objects and
 * parties on the map, fog of war, shared resources and the turn counter. Generate builds a new
 * map: terrain, then the home town and its cave, then interest points turned into objects and
 * outposts, then main quest wiring and visibility. PostLoadSetup rebuilds the parts that are not
 * serialized. ObjectLayer is a per-tile index of Objects, and AddObject, RemoveObject, SpawnObject
 * and NextTurn keep the two in step. NextTurn advances objects, notifications and parties, then
 * applies healing and income and may fire a random world event.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

public class World
{
    /// <summary>
    /// Render tile indices made by remapping Terrain through GetTileBinding. A value of 255 marks a
    /// Void tile, and UpdateVoid skips those tiles.
    /// </summary>
    public TileMap Tiles;
    /// <summary>
    /// Raw terrain, one TerrainType value per tile. Width and Height are read from this map, so it
    /// must be assigned before anything that sizes arrays.
    /// </summary>
    public TileMap Terrain;
    /// <summary>
    /// Persisted visibility per tile, stored row-major at x + Width * y. It holds only Hidden,
    /// Shrouded or Visible, so PostLoadSetup rebuilds Overlay from these three values.
    /// </summary>
    public byte[] TileState;
    /// <summary>
    /// Per-tile lookup into Objects. Each live object should occupy exactly the cell at its
    /// Position.
    /// </summary>
    public WorldObject[,] ObjectLayer;
    /// <summary>
    /// Working fog map that uses OverlayTiles values, including Owned, which TileState does not
    /// store. Comparisons such as &gt;= Owned depend on the enum order.
    /// </summary>
    private TileMap Overlay;
    /// <summary>
    /// Entry cost of each terrain type, indexed by TerrainType, for a party that starts its step on
    /// land.
    /// </summary>
    public byte[] TileCosts;
    /// <summary>
    /// Costs used when the step starts on water. With these values, leaving water onto any land
    /// tile costs 6.
    /// </summary>
    public byte[] TileCostsWater;
    /// <summary>
    /// Flat cost of 2 for every terrain except Void. It overrides both other tables whenever
    /// BuildingStables.HasPegasusStables is set.
    /// </summary>
    public byte[] TileCostsPegasus;
    public PathFinder Pather;
    /// <summary>
    /// Starts at -1. NextTurn increments it before anything reads it, so the first processed turn
    /// is 0.
    /// </summary>
    public int Turn = -1;
    /// <summary>
    /// Countdown in turns until the next random world event is rolled.
    /// </summary>
    public int NextEvent;
    public GameWorldSettings GenerationSettings;
    /// <summary>
    /// Objects spawned during a turn. They are already placed in ObjectLayer but join Objects only
    /// at the next NextTurn, so Objects is not changed while it is being iterated.
    /// </summary>
    private List<WorldObject> m_newObjects = new List<WorldObject>();
    public List<WorldObject> Objects = new List<WorldObject>();
    public List<WorldNotification> Events = new List<WorldNotification>();
    public List<WorldParty> Parties = new List<WorldParty>();
    public TownResources Resources;
    public TownResources[] TerrainValues;
    /// <summary>
    /// Number of voids requested by SpawnVoid and by the 20-turn timer. UpdateVoid places them and
    /// then resets the count.
    /// </summary>
    private int m_numVoidsToSpawn;

    /// <summary>
    /// Not saved. PostLoadSetup rebuilds this list by scanning Objects for Town instances.
    /// </summary>
    [XmlIgnore]
    public List<Town> Towns;

    /// <summary>
    /// Fills the per-terrain tables. Each table has 8 slots indexed by TerrainType, and Void always
    /// costs 255 so it is never chosen as a route.
    /// </summary>
    public World()
    {
        TerrainValues = new TownResources[8];
        TerrainValues[(int)TerrainType.Water] = new TownResources();
        TerrainValues[(int)TerrainType.Grass] = new TownResources();
        TerrainValues[(int)TerrainType.Sand] = new TownResources();
        TerrainValues[(int)TerrainType.Swamp] = new TownResources();
        TerrainValues[(int)TerrainType.Forest] = new TownResources();
        TerrainValues[(int)TerrainType.Hills] = new TownResources();
        TerrainValues[(int)TerrainType.Mountains] = new TownResources();

        // With the 8 movement points a new party gets, a party can cross four grass tiles or two
        // mountain tiles per turn.
        TileCosts = new byte[8];
        TileCosts[(int)TerrainType.Water] = 6;
        TileCosts[(int)TerrainType.Grass] = 2;
        TileCosts[(int)TerrainType.Forest] = 3;
        TileCosts[(int)TerrainType.Sand] = 3;
        TileCosts[(int)TerrainType.Swamp] = 3;
        TileCosts[(int)TerrainType.Hills] = 3;
        TileCosts[(int)TerrainType.Mountains] = 4;
        TileCosts[(int)TerrainType.Void] = 255;

        TileCostsWater = new byte[8];
        TileCostsWater[(int)TerrainType.Water] = 2;
        TileCostsWater[(int)TerrainType.Grass] = 6;
        TileCostsWater[(int)TerrainType.Forest] = 6;
        TileCostsWater[(int)TerrainType.Sand] = 6;
        TileCostsWater[(int)TerrainType.Swamp] = 6;
        TileCostsWater[(int)TerrainType.Hills] = 6;
        TileCostsWater[(int)TerrainType.Mountains] = 6;
        TileCostsWater[(int)TerrainType.Void] = 255;

        TileCostsPegasus = new byte[8];
        TileCostsPegasus[(int)TerrainType.Water] = 2;
        TileCostsPegasus[(int)TerrainType.Grass] = 2;
        TileCostsPegasus[(int)TerrainType.Forest] = 2;
        TileCostsPegasus[(int)TerrainType.Sand] = 2;
        TileCostsPegasus[(int)TerrainType.Swamp] = 2;
        TileCostsPegasus[(int)TerrainType.Hills] = 2;
        TileCostsPegasus[(int)TerrainType.Mountains] = 2;
        TileCostsPegasus[(int)TerrainType.Void] = 255;
    }

    public int Width
    {
        get { return Terrain.Width; }
    }

    public int Height
    {
        get { return Terrain.Height; }
    }

    /// <summary>
    /// The order of steps matters. Terrain must exist before anything is sized by Width and Height,
    /// towns are placed before cave and interest point placement so those avoid them, and Tiles is
    /// remapped last so it reflects every terrain edit made by AddTown and the cave.
    /// </summary>
    public void Generate(GameWorldSettings settings, TextureAtlas tileSet)
    {
        GenerationSettings = settings;
        // The first random event falls 5 to 10 turns in, the same range NextTurn uses when it
        // resets the countdown.
        NextEvent = MyRandom.Range(5, 10);

        WorldGeneratorSettings generatorSettings = new WorldGeneratorSettings(settings.WorldSize);
        generatorSettings.Seed = settings.Id;
        WorldGenerator.WorldId = settings.Id;
        Terrain = WorldGenerator.Generate2(generatorSettings);

        ObjectLayer = new WorldObject[Width, Height];
        Overlay = new TileMap(Width, Height);
        TileState = new byte[Width * Height];
        Resources = new TownResources();
        Resources += Game.Difficulty.StartingResources;
        Towns = new List<Town>();

        Point center = new Point(Terrain.Width / 2, Terrain.Height / 2);
        // Huge and larger worlds place the home town near one of the generator's island points
        // instead of the map centre. The point is chosen by world Id modulo the island count, so
        // the same Id always gives the same start.
        if (settings.WorldSize >= GameWorldSize.Huge)
        {
            Point island = WorldGenerator.islands[settings.Id % WorldGenerator.islands.Length];
            center = new Point(island.X, island.Y);
        }

        Point townPos = WorldGenerator.PlaceTown(Terrain, center);
        Town homeTown = AddTown((WorldTownType)WorldObjectType.FindType("Town"), townPos, false);
        homeTown.Owned = true;

        // Cave candidates are tiles two steps from the town that are neither the town nor its ring
        // and hold no object. A tile reachable through several ring tiles is added more than once,
        // so it has more weight in the random pick.
        List<Point> townNeighbours = Terrain.Neighbours(townPos);
        List<Point> townArea = new List<Point>(townNeighbours);
        townArea.Add(townPos);
        List<Point> caveCandidates = new List<Point>();
        foreach (Point neighbour in townNeighbours)
        {
            foreach (Point candidate in Terrain.Neighbours(neighbour))
            {
                if (!townArea.Contains(candidate) && ObjectLayer[candidate.X, candidate.Y] == null)
                {
                    caveCandidates.Add(candidate);
                }
            }
        }

        Point cavePos = RandomEx.FromArray<Point>(caveCandidates);
        // The cave tile is forced to grass whatever terrain it had.
        Terrain[cavePos] = (byte)TerrainType.Grass;
        if (ObjectLayer[cavePos.X, cavePos.Y] == null)
        {
            WorldObject cave = WorldObject.CreateObject(WorldObjectType.FindType("Tutorial Cave"), cavePos);
            DungeonWorldObject caveDungeon = cave as DungeonWorldObject;
            caveDungeon.Level = 0;
            AddObject(cave);
        }

        Pather = new PathFinder(Terrain);

        // Marks every tile that already holds an object, and also the two-step area around the
        // home town, so that interest points are generated away from the starting area.
        bool[,] occupied = new bool[Width, Height];
        for (int x = 0; x < Width; x++)
        {
            for (int y = 0; y < Height; y++)
            {
                occupied[x, y] = ObjectLayer[x, y] != null;
            }
            List<Point> neighbours = Terrain.Neighbours(townPos);
            foreach (Point neighbour in neighbours)
            {
                foreach (Point p in Terrain.Neighbours(neighbour))
                {
                    occupied[p.X, p.Y] = true;
                }
            }
        }

        List<WorldInterestPoint> interestPoints = WorldGenerator.GenerateInterestPoints(GenerationSettings.WorldSize, Terrain, Pather, townPos, occupied);

        // Treasure points alternate between the two type indices and are then shuffled. For
        // example, five points give 0,1,0,1,0, which is three Treasure and two Crystal in random
        // order. Each point pops one index from the end of the list.
        int treasureCount = interestPoints.Sum(ip => ip.Type == WorldInterestPointType.Treasure ? 1 : 0);
        List<int> treasureIndices = new List<int>(treasureCount);
        string[] treasureTypes = new string[] { "Treasure", "Crystal" };
        for (int i = 0; i < treasureCount; i++)
        {
            treasureIndices.Add(i % treasureTypes.Length);
        }
        RandomEx.Shuffle<int>(treasureIndices);

        List<WorldInterestPoint> miscPlaces = new List<WorldInterestPoint>();
        List<WorldInterestPoint> outposts = new List<WorldInterestPoint>();
        string[] pillarNames = new string[] { "Pillar of Air", "Pillar of Earth", "Pillar of Fire", "Pillar of Water" };
        // Each Pillar point takes the next name from this shuffled list, so each of the four
        // pillars appears at most once. Generation must not produce more than four pillar points,
        // because First on an empty list throws.
        List<string> pillarsToPlace = new List<string>(pillarNames);
        RandomEx.Shuffle<string>(pillarsToPlace);

        foreach (WorldInterestPoint ip in interestPoints)
        {
            switch (ip.Type)
            {
                case WorldInterestPointType.Town:
                    break;
                case WorldInterestPointType.Outpost:
                    outposts.Add(ip);
                    break;
                case WorldInterestPointType.Tower:
                    AddObject(WorldObject.CreateObject(WorldObjectType.FindType("Crystal Tower"), ip.Location));
                    break;
                case WorldInterestPointType.Pillar:
                    AddObject(WorldObject.CreateObject(WorldObjectType.FindType(pillarsToPlace.First()), ip.Location));
                    pillarsToPlace.RemoveAt(0);
                    break;
                case WorldInterestPointType.Forge:
                    AddObject(WorldObject.CreateObject(WorldObjectType.FindType("The Forge"), ip.Location));
                    break;
                case WorldInterestPointType.Mine:
                    AddObject(WorldObject.CreateObject(WorldObjectType.FindType("Crystal Mine"), ip.Location));
                    break;
                case WorldInterestPointType.Interest:
                    miscPlaces.Add(ip);
                    break;
                case WorldInterestPointType.Treasure:
                    int treasureIndex = treasureIndices[treasureIndices.Count - 1];
                    treasureIndices.RemoveAt(treasureIndices.Count - 1);
                    AddObject(WorldObject.CreateObject(WorldObjectType.FindType(treasureTypes[treasureIndex]), ip.Location));
                    break;
            }
        }

        // Outposts and miscellaneous places are collected in the loop first so that their types
        // can be assigned over the whole set at once.
        SelectOutposts(outposts);
        SelectMiscLocations(miscPlaces);

        // The whole map starts hidden. InitializeOverlay then reveals the areas around owned towns
        // and parties.
        for (int y = 0; y < Height; y++)
        {
            for (int x = 0; x < Width; x++)
            {
                TileState[x + Width * y] = (byte)WorldTileState.Hidden;
            }
        }

        // These queries read Game.World rather than this instance, so Generate relies on this
        // world already being Game.World.
        IEnumerable<WorldObject> towers = Game.World.Objects.Where(wo => wo is CrystalTowerWorldObject);
        IEnumerable<WorldObject> pillars = Game.World.Objects.Where(wo => wo.Type.name.StartsWith("Pillar"));

        QuestType mainQuestType = UnityEngine.Resources.Load("Quests/Main/Main Quest", typeof(QuestType)) as QuestType;
        Quest mainQuest = QuestType.CreateQuest(mainQuestType, townPos, townPos);
        MultiStageQuest stages = mainQuest as MultiStageQuest;

        // The first stage has four phases, ending at the Air, Earth, Fire and Water pillars in
        // that order. Single throws unless exactly one pillar with each name was placed.
        MultiPhaseQuest pillarStage = stages.Stages[0] as MultiPhaseQuest;
        pillarStage.Phases[0].End = pillars.Single(p => p.Name == "Pillar of Air").Position;
        pillarStage.Phases[1].End = pillars.Single(p => p.Name == "Pillar of Earth").Position;
        pillarStage.Phases[2].End = pillars.Single(p => p.Name == "Pillar of Fire").Position;
        pillarStage.Phases[3].End = pillars.Single(p => p.Name == "Pillar of Water").Position;

        Quest forgeStage = stages.Stages[1];
        DungeonWorldObject forge = Game.World.Objects.Find(wo => wo.Name == "The Forge") as DungeonWorldObject;
        forgeStage.End = forge.Position;
        // The Forge starts cleared and shows icon 1.
        forge.Cleared = true;
        forge.Icon = 1;

        // Each tower phase ends at one placed tower in list order. Phases beyond the tower count
        // are then dropped, so the stage needs exactly as many towers as remain.
        MultiPhaseQuest towerStage = (MultiPhaseQuest)stages.Stages[2];
        for (int i = 0; i < towers.Count(); i++)
        {
            towerStage.Phases[i].End = towers.ElementAt(i).Position;
        }
        while (towers.Count() < towerStage.Phases.Count)
        {
            towerStage.Phases.RemoveAt(towerStage.Phases.Count - 1);
        }

        QuestManager.CreateQuest(mainQuest);

        InitializeOverlay();
        Tiles = TileMap.RemapTiles(Terrain, GetTileBinding(tileSet));
    }

    /// <summary>
    /// Maps each TerrainType value to a tile index in the atlas, for TileMap.RemapTiles. Void maps
    /// to 255, the marker that UpdateVoid and the rest of the code treat as a void tile.
    /// </summary>
    public byte[] GetTileBinding(TextureAtlas tileSet)
    {
        byte[] binding = new byte[8];
        binding[(int)TerrainType.Water] = (byte)tileSet.FindIndex("water3__0000");
        binding[(int)TerrainType.Grass] = (byte)tileSet.FindIndex("grass");
        binding[(int)TerrainType.Forest] = (byte)tileSet.FindIndex("forest");
        binding[(int)TerrainType.Sand] = (byte)tileSet.FindIndex("sand");
        binding[(int)TerrainType.Swamp] = (byte)tileSet.FindIndex("swamp");
        binding[(int)TerrainType.Hills] = (byte)tileSet.FindIndex("hills");
        binding[(int)TerrainType.Mountains] = (byte)tileSet.FindIndex("mountains");
        binding[(int)TerrainType.Void] = 255;
        return binding;
    }

    /// <summary>
    /// Assigns a type to each outpost location. For each type, a location scores 2 if its own tile
    /// is that type's base terrain, plus 1 for each matching neighbour and 1 for each matching
    /// neighbour of a neighbour. Tiles reached through several neighbours count each time. A
    /// location is eligible for a type when its score is above zero, and a maximum bipartite
    /// matching then gives each type at most one location.
    /// </summary>
    private void SelectOutposts(List<WorldInterestPoint> locations)
    {
        string[] outpostNames = new string[] { "Outpost", "Swamp Outpost", "Fae Outpost", "Artificers Outpost" };
        WorldOutpostType[] outpostTypes = new WorldOutpostType[outpostNames.Length];
        for (int i = 0; i < outpostTypes.Length; i++)
        {
            outpostTypes[i] = WorldObjectType.FindType(outpostNames[i]) as WorldOutpostType;
        }

        // Scores are indexed [type, location]. Only whether a score is positive affects the
        // matching, not its size.
        int[,] scores = new int[outpostNames.Length, locations.Count];
        for (int loc = 0; loc < locations.Count; loc++)
        {
            WorldInterestPoint location = locations[loc];
            for (int type = 0; type < outpostNames.Length; type++)
            {
                if (Terrain[location.Location] == (byte)outpostTypes[type].BaseTerrain)
                {
                    scores[type, loc] = 2;
                }
            }
            foreach (Point neighbour in Terrain.Neighbours(location.Location))
            {
                for (int type = 0; type < outpostNames.Length; type++)
                {
                    if (Terrain[neighbour] == (byte)outpostTypes[type].BaseTerrain)
                    {
                        scores[type, loc] += 1;
                    }
                    foreach (Point outer in Terrain.Neighbours(neighbour))
                    {
                        if (Terrain[outer] == (byte)outpostTypes[type].BaseTerrain)
                        {
                            scores[type, loc] += 1;
                        }
                    }
                }
            }
        }

        int typeCount = outpostNames.Count();
        int locationCount = locations.Count();
        int nodeCount = typeCount + locationCount;
        // Graph nodes 0 to typeCount-1 are types and the following nodes are locations, so
        // location loc is node loc + typeCount. Edges only run from type to location.
        bool[,] adjacency = new bool[nodeCount, nodeCount];
        for (int type = 0; type < outpostNames.Length; type++)
        {
            for (int loc = 0; loc < locations.Count; loc++)
            {
                if (scores[type, loc] > 0)
                {
                    adjacency[type, loc + typeCount] = true;
                }
            }
        }

        BipartiteMatching matching = new BipartiteMatching(adjacency, typeCount, locationCount);
        matching.HopcroftKarp();

        // After matching, each type used by the matching counts 1 and each unused type counts 0.
        // Unmatched locations then take the least-used type.
        int[] typeUsage = new int[outpostNames.Length];
        for (int type = 0; type < typeUsage.Length; type++)
        {
            typeUsage[type] = matching.PairG1[type] != matching.NIL ? 1 : 0;
        }

        int[] pairs = matching.PairG2;
        // Walks the location nodes in order, so Towns receives outposts in the same order as
        // locations. The enemy loop below relies on that order through Towns index 1 + loc.
        for (int node = typeCount; node < pairs.Length; node++)
        {
            if (pairs[node] == matching.NIL)
            {
                // IndexOf of the minimum picks the lowest type index on ties. For example, usage
                // [1,1,1,1] sends the next unmatched location to type 0, giving [2,1,1,1], and the
                // one after to type 1.
                int leastUsed = System.Array.IndexOf<int>(typeUsage, typeUsage.Min());
                typeUsage[leastUsed]++;
                pairs[node] = leastUsed;
            }
            WorldInterestPoint location = locations[node - typeCount];
            WorldTownType townType = outpostTypes[pairs[node]];
            AddTown(townType, location.Location, true);
        }

        // Each outpost's EnemyIndex points at the nearest other outpost, found by squared
        // distance. The index is 1 + closest because Towns[0] is the home town. With a single
        // outpost, no EnemyIndex is set.
        if (locations.Count > 1)
        {
            for (int loc = 0; loc < locations.Count; loc++)
            {
                WorldInterestPoint location = locations[loc];
                int closestDistance = int.MaxValue;
                int closest = -1;
                for (int other = 0; other < locations.Count; other++)
                {
                    if (other == loc)
                    {
                        continue;
                    }
                    int distance = PointEx.DistanceSqr(location.Location, locations[other].Location);
                    if (distance < closestDistance)
                    {
                        closestDistance = distance;
                        closest = other;
                    }
                }
                ((CapturableTown)Towns.ElementAt(1 + loc)).EnemyIndex = 1 + closest;
            }
        }
    }

    /// <summary>
    /// Shuffles the places, then hands out the twelve place types in a cycle, so roughly a quarter
    /// of them become Unique. Each Unique slot draws a random name from a pool that holds every
    /// unique type copies times, and each draw removes one occurrence. Once the pool is empty, any
    /// further Unique slots get no object.
    /// </summary>
    private void SelectMiscLocations(List<WorldInterestPoint> miscPlaces)
    {
        string[] placeTypes = new string[] { "Cottage", "Crystal Camp", "Cave", "Dungeon", "Crypt", "Labyrinth", "Tower", "TwinTowers", "TripleTowers", "Unique", "Unique", "Unique" };
        string[] uniqueTypes = new string[] { "Thieves Guild", "Warrior Trainer", "School of Fire", "School of Water", "School of Stone", "School of Air", "Temple of Light", "Temple of Darkness", "Witch Hut", "Alchemist Hut", "Weaponsmith", "Armorsmith", "Inn" };

        List<string> uniques = new List<string>();
        // One copy of each unique type per 2000 tiles, rounded up, and at least one. A 128 by 128
        // map has 16384 tiles, which gives 9 copies and a pool of 117 entries.
        int copies = Mathf.Max(1, Mathf.CeilToInt(Width * Height / 2000f));
        for (int i = 0; i < copies; i++)
        {
            uniques.AddRange(uniqueTypes);
        }

        RandomEx.Shuffle<WorldInterestPoint>(miscPlaces);
        for (int i = 0; i < miscPlaces.Count; i++)
        {
            WorldInterestPoint place = miscPlaces[i];
            string typeName = placeTypes[i % placeTypes.Length];
            if (typeName == "Unique")
            {
                if (uniques.Count == 0)
                {
                    continue;
                }
                typeName = RandomEx.FromArray<string>(uniques);
                uniques.Remove(typeName);
            }
            WorldObjectType type = WorldObjectType.FindType(typeName);
            if (null == type)
            {
                // Logs the type name that FindType could not resolve.
                Debug.Log("!" + typeName);
            }
            AddObject(WorldObject.CreateObject(type, place.Location));
        }
    }

    /// <summary>
    /// Rebuilds the state that is not saved: the path finder, ObjectLayer from object positions,
    /// Overlay from TileState, Towns and the links from proxies to towns, and the static Pegasus
    /// flag. It must run after deserialization and before any movement or rendering.
    /// </summary>
    public void PostLoadSetup()
    {
        Pather = new PathFinder(Terrain);

        ObjectLayer = new WorldObject[Width, Height];
        foreach (WorldObject wo in Objects)
        {
            ObjectLayer[wo.Position.X, wo.Position.Y] = wo;
        }

        Overlay = new TileMap(Width, Height);
        for (int y = 0; y < Height; y++)
        {
            for (int x = 0; x < Width; x++)
            {
                // Only the three stored states are mapped. Owned is not stored in TileState, so
                // tiles that were Owned come back as Visible here.
                switch ((WorldTileState)TileState[x + y * Width])
                {
                    case WorldTileState.Hidden:
                        Overlay[x, y] = (byte)OverlayTiles.Hidden;
                        break;
                    case WorldTileState.Shrouded:
                        Overlay[x, y] = (byte)OverlayTiles.Shrouded;
                        break;
                    case WorldTileState.Visible:
                        Overlay[x, y] = (byte)OverlayTiles.Visible;
                        break;
                }
            }
        }

        Towns = new List<Town>();
        foreach (WorldObject wo in Objects)
        {
            if (wo is Town)
            {
                Towns.Add((Town)wo);
            }
            else if (wo is TownProxy && ((TownProxy)wo).Town != null)
            {
                TownProxy proxy = wo as TownProxy;
                // TownSlot counts from 1, the slot numbering AddTown uses for lots. That is why
                // the Proxies array is indexed with slot - 1, while Buildings is indexed by the
                // slot itself.
                proxy.Town.Proxies[proxy.TownSlot - 1] = proxy;
                proxy.WorldIcon = FlowController.Instance.WorldTextures.FindAnimationIndex(proxy.Town.Buildings[proxy.TownSlot].Type.WorldIconName);
            }
        }

        // The flag is static, so it is reset before the scan. Otherwise a value left over from a
        // previous world would carry into this one. Any owned town with stables at level 2 or
        // higher turns on Pegasus movement costs.
        BuildingStables.HasPegasusStables = false;
        foreach (Town town in Towns)
        {
            if (town.Owned)
            {
                foreach (Building building in town.Buildings)
                {
                    BuildingStables stables = building as BuildingStables;
                    if (stables != null && stables.Level >= 2)
                    {
                        BuildingStables.HasPegasusStables = true;
                    }
                }
            }
        }

        foreach (WorldParty party in Game.World.Parties)
        {
            party.SetIcons();
        }

        // Older saves have not stored the forge and pillar progress. This marks the Forge cleared,
        // records each cleared pillar in WorldDB and passes each one to the Forge's completion
        // handler, the same as a live completion.
        if (SaveLoadXml.CurrentLoadingVersion < 17)
        {
            DungeonWorldObject forge = Objects.Find(wo => wo.Name == "The Forge") as DungeonWorldObject;
            forge.Cleared = true;
            forge.Icon = 1;

            string[] pillarNames = new string[] { "Pillar of Air", "Pillar of Earth", "Pillar of Fire", "Pillar of Water" };
            foreach (WorldObject wo in Objects)
            {
                if (pillarNames.Contains(wo.Name))
                {
                    DungeonWorldObject pillar = wo as DungeonWorldObject;
                    if (pillar.Cleared)
                    {
                        WorldDB.SetValue(pillar.Name, 1);
                        forge.PostDungeonCompleted(pillar);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Places a town and converts its surroundings to the town type's base terrain. Each remaining
    /// neighbour lot gets a TownProxy object and an empty-lot building in slots 1, 2 and so on, in
    /// the order Terrain.Neighbours returns the lots.
    /// </summary>
    private Town AddTown(WorldTownType townType, Point townPos, bool outpost)
    {
        Town town = WorldObject.CreateObject(townType, townPos) as Town;
        AddObject(town);
        Towns.Add(town);

        Terrain[townPos] = (byte)townType.BaseTerrain;
        List<Point> lots = Terrain.Neighbours(townPos);
        // An outpost converts only land neighbours. It then keeps as lots only the neighbours with
        // Y greater than the town's Y, and those lots become base terrain at the next step even if
        // they were water.
        if (outpost)
        {
            foreach (Point p in lots)
            {
                if (Terrain[p] != (byte)TerrainType.Water)
                {
                    Terrain[p] = (byte)townType.BaseTerrain;
                }
            }
            lots.RemoveAll(p => p.Y <= townPos.Y);
        }
        else
        {
            foreach (Point p in lots)
            {
                Terrain[p] = (byte)townType.BaseTerrain;
            }
        }

        WorldObjectType proxyType = WorldObjectType.FindType("TownProxy");
        int slot = 0;
        foreach (Point p in lots)
        {
            AddObject(WorldObject.CreateObject(proxyType, p));
            town.ConstructBuilding(townType.EmptyLotType, slot + 1);
            Terrain[p] = (byte)townType.BaseTerrain;
            slot++;
        }

        return town;
    }

    /// <summary>
    /// Starts a fresh fog map. Each owned town reveals radius 1 as Owned and each party reveals its
    /// vision radius as Visible, and the neighbours at the edge of those areas become Shrouded.
    /// </summary>
    private void InitializeOverlay()
    {
        Overlay = new TileMap(Width, Height);
        foreach (Town town in Towns)
        {
            if (town.Owned)
            {
                RemoveShroud(town.Position, 1, true);
            }
        }
        foreach (WorldParty party in Parties)
        {
            RemoveShroud(party.Position, party.VisionRadius, false);
        }
        CalculateOutline();
    }

    public bool IsTileVisible(Point p)
    {
        // Shrouded tiles count as visible here. Only Hidden returns false.
        return TileState[p.X + Width * p.Y] != (byte)WorldTileState.Hidden;
    }

    /// <summary>
    /// Only raises a tile's overlay state, never lowers it, thanks to the Hidden &lt; Shrouded &lt;
    /// Visible &lt; Owned order. At radius 0 it reveals the centre and shrouds its hidden
    /// neighbours. Larger radii recurse into each neighbour with radius - 1, so tiles are reached
    /// more than once, and the upgrade-only rule keeps repeat visits harmless. TileState records
    /// Visible for both owned and visible reveals.
    /// </summary>
    public void RemoveShroud(Point center, int radius, bool owned)
    {
        if (Overlay[center] < (owned ? (byte)OverlayTiles.Owned : (byte)OverlayTiles.Visible))
        {
            Overlay[center] = owned ? (byte)OverlayTiles.Owned : (byte)OverlayTiles.Visible;
            TileState[center.X + Width * center.Y] = (byte)WorldTileState.Visible;
        }

        if (radius == 0)
        {
            foreach (Point p in Overlay.Neighbours(center))
            {
                if (Overlay[p] == (byte)OverlayTiles.Hidden)
                {
                    Overlay[p] = (byte)OverlayTiles.Shrouded;
                    TileState[p.X + Width * p.Y] = (byte)WorldTileState.Shrouded;
                }
            }
        }
        else
        {
            foreach (Point p in Overlay.Neighbours(center))
            {
                RemoveShroud(p, radius - 1, owned);
            }
        }
    }

    public void CalculateOutline()
    {
    }

    public Point FindEmptyTile(Point closeTo, int distance)
    {
        return FindEmptyTile(closeTo, distance, false);
    }

    /// <summary>
    /// Starts at a random point on an ellipse of the given radius around closeTo, using an angle
    /// from 0 to 2π. From there it random-walks until it reaches a tile that is on the map, is not
    /// water unless allowWater is set, and holds no object. Only objects in Objects count, so
    /// pending spawns and parties are not checked.
    /// </summary>
    public Point FindEmptyTile(Point closeTo, int distance, bool allowWater)
    {
        int range = distance;
        int rangeX = range;
        int rangeY = range;
        float angle = 6.2831855f * MyRandom.Value;
        float offsetX = Mathf.Sin(angle) * rangeX;
        float offsetY = Mathf.Cos(angle) * rangeY;
        Point start = closeTo + new Point((int)offsetX, (int)offsetY);
        Point p = start;
        int attempts = 0;

        // The && binds tighter than ||, so a tile is rejected when it is off the map, or when it
        // is water and water is not allowed, or when an object stands on it.
        while (!Tiles.IsPointValid(p) || (!allowWater && Terrain[p] == (byte)TerrainType.Water || Objects.FindIndex(o => o.Position == p) != -1))
        {
            p += new Point(MyRandom.Range(-1, 2), MyRandom.Range(-1, 2));
            // A walk that leaves the map starts again from a new random offset. The offset radii
            // run from range / 2 up to range + attempts, so the search spreads outward the more
            // restarts it needs.
            if (!Tiles.IsPointValid(p))
            {
                rangeX = MyRandom.Range(range / 2, range + attempts);
                rangeY = MyRandom.Range(range / 2, range + attempts);
                angle = 6.2831855f * MyRandom.Value;
                offsetX = Mathf.Sin(angle) * rangeX;
                offsetY = Mathf.Cos(angle) * rangeY;
                start = closeTo + new Point((int)offsetX, (int)offsetY);
                p = start;
                attempts++;

                // Every 2048 restarts, it scans the whole map from a random offset, wrapping at
                // the edges, and returns the first acceptable tile. Every 512 restarts it resets
                // the start and range, and every 64 it shrinks range to between half and three
                // quarters of distance.
                if (attempts % 2048 == 0)
                {
                    rangeY = MyRandom.Range(0, Height);
                    rangeX = MyRandom.Range(0, Width);
                    for (int y = 0; y < Height; y++)
                    {
                        int row = (rangeY + closeTo.Y + y) % Height;
                        for (int x = 0; x < Width; x++)
                        {
                            int column = (rangeX + closeTo.X + x) % Width;
                            p = new Point(column, row);
                            if (Tiles.IsPointValid(p) && (allowWater || Terrain[p] != (byte)TerrainType.Water) && Objects.FindIndex(o => o.Position == p) == -1)
                            {
                                return p;
                            }
                        }
                    }
                }
                else if (attempts % 512 == 0)
                {
                    start = closeTo;
                    range = distance;
                }
                else if (attempts % 64 == 0)
                {
                    range = MyRandom.Range(distance / 2, distance * 3 / 4);
                }
            }
        }

        return p;
    }

    /// <summary>
    /// Defers an object to the next turn. The tile in ObjectLayer is claimed at once, so FindObject
    /// sees the object immediately, but Objects is only extended in NextTurn. A second spawn at a
    /// tile already held by a pending object is refused and returns null.
    /// </summary>
    public WorldObject SpawnObject(WorldObject wo)
    {
        if (m_newObjects.Find(w => w.Position == wo.Position) != null)
        {
            Debug.LogWarning("Spawning two objects at same point " + wo.Position + " : " + wo + " : " + ObjectLayer[wo.Position.X, wo.Position.Y]);
            return null;
        }
        ObjectLayer[wo.Position.X, wo.Position.Y] = wo;
        m_newObjects.Add(wo);
        return wo;
    }

    /// <summary>
    /// Refuses, logs and returns null if a different object already holds the tile. Re-adding the
    /// object that already fills the cell is allowed, which is what lets NextTurn add pending
    /// spawns whose cells SpawnObject already claimed.
    /// </summary>
    public WorldObject AddObject(WorldObject wo)
    {
        if (ObjectLayer[wo.Position.X, wo.Position.Y] != null && wo != ObjectLayer[wo.Position.X, wo.Position.Y])
        {
            Debug.LogError("Creating two objects at same point " + wo.Position + " : " + wo + " : " + ObjectLayer[wo.Position.X, wo.Position.Y]);
            return null;
        }
        ObjectLayer[wo.Position.X, wo.Position.Y] = wo;
        Objects.Add(wo);
        return wo;
    }

    public void RemoveObject(WorldObject wo)
    {
        // The cell is cleared by position, so wo.Position must still be the tile the object was
        // placed on.
        ObjectLayer[wo.Position.X, wo.Position.Y] = null;
        Objects.Remove(wo);
    }

    /// <summary>
    /// Moving a party reveals its vision radius and notifies quests, in that order, so quest checks
    /// see the updated map.
    /// </summary>
    public void MoveTo(WorldParty wp, Point position)
    {
        wp.Position = position;
        RemoveShroud(wp.Position, wp.VisionRadius, false);
        QuestManager.PartyMoved(wp, position);
    }

    /// <summary>
    /// Advances each party by at most one step. MoveParty is called before the || so that a true
    /// result for an earlier party does not skip the later ones. Returns true while any party that
    /// moved still has steps left.
    /// </summary>
    public bool MoveParties()
    {
        bool moved = false;
        foreach (WorldParty wp in Parties)
        {
            moved = MoveParty(wp) || moved;
        }
        return moved;
    }

    /// <summary>
    /// Cost depends on the terrain being entered. Pegasus stables override everything; otherwise
    /// starting from water uses the water table. Examples: water to water costs 2, water to grass
    /// costs 6, grass to water costs 6.
    /// </summary>
    public int GetMovementCost(Point from, Point to)
    {
        TerrainType fromTerrain = (TerrainType)Terrain[from];
        TerrainType toTerrain = (TerrainType)Terrain[to];
        if (BuildingStables.HasPegasusStables)
        {
            return TileCostsPegasus[(int)toTerrain];
        }
        if (fromTerrain == TerrainType.Water)
        {
            return TileCostsWater[(int)toTerrain];
        }
        return TileCosts[(int)toTerrain];
    }

    public bool CanMoveThisTurn(WorldParty wp)
    {
        // Path[0] is the party's current tile and Path[1] is the next step, so a path needs at
        // least two entries before there is a move to price.
        if (wp.Path != null && wp.Path.Path.Count > 1)
        {
            Point next = wp.Path.Path[1];
            int cost = GetMovementCost(wp.Position, next);
            if (wp.MovementPoints >= cost)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Takes one step along the path if the party can afford it. For example, with path [A,B,C], 8
    /// movement points and a cost of 2, the party drops to 6 points, the path becomes [B,C], the
    /// party moves to B and the method returns true. The next call reaches C, clears the path and
    /// returns false, because nothing remains. When points run short, the path is kept and the
    /// method returns false.
    /// </summary>
    public bool MoveParty(WorldParty wp)
    {
        if (wp.Path != null)
        {
            TutorialManager.SetState("PartyMoved", true);
            Point next = wp.Path.Path[1];
            int cost = GetMovementCost(wp.Position, next);
            if (wp.MovementPoints >= cost)
            {
                wp.MovementPoints -= cost;
                wp.Path.Path.RemoveAt(0);
                MoveTo(wp, wp.Path.Path.First());
                if (wp.Path.Path.Count == 1)
                {
                    wp.Path = null;
                }
                else
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void NextTurn()
    {
        TutorialManager.SetState("EndTurn", true);
        // Alerts last only one turn, and they are cleared before the new turn is processed.
        Game.World.Events.RemoveAll(e => e.Type == WorldNotificationType.Alert);

        // This tests Turn before the increment, so the logged value is the turn that is ending: -1
        // is skipped, and 0, 10, 20 and so on are logged.
        if (Turn % 10 == 0)
        {
            GoogleAnalytics.LogEvent("turn", Turn.ToString());
        }
        Turn++;
        WorldDB.AdjustValue("Idle", 1);
        QuestManager.NextTurn();

        foreach (WorldObject wo in Objects)
        {
            wo.NextTurn();
            if (!wo.Alive)
            {
                // Dead objects are cleared from ObjectLayer inside the loop, but dropped from
                // Objects only after it, so the list is not changed while being iterated.
                ObjectLayer[wo.Position.X, wo.Position.Y] = null;
            }
        }
        Objects.RemoveAll(wo => !wo.Alive);

        foreach (WorldNotification notification in Events)
        {
            notification.NextTurn();
        }
        Events.RemoveAll(e => e.State == WorldNotificationState.Resolved);

        // Pending spawns join Objects only after dead objects have been removed. Their cells were
        // claimed in SpawnObject, so AddObject accepts them as the object already in place.
        foreach (WorldObject wo in m_newObjects)
        {
            AddObject(wo);
        }
        m_newObjects.Clear();

        // Vision from last turn decays from Visible to Shrouded. Owned tiles stay owned, and the
        // party and town reveals below restore the areas currently in sight.
        for (int y = 0; y < Height; y++)
        {
            for (int x = 0; x < Width; x++)
            {
                if (Overlay[x, y] == (byte)OverlayTiles.Visible)
                {
                    Overlay[x, y] = (byte)OverlayTiles.Shrouded;
                }
            }
        }

        foreach (WorldParty wp in Parties)
        {
            wp.MovementPoints = wp.MaxMovementPoints;
            foreach (Creature creature in wp.Party.ActiveMembers)
            {
                foreach (Skill skill in creature.Skills)
                {
                    if (skill is PassiveWorldSkill)
                    {
                        ((PassiveWorldSkill)skill).NextWorldTurn(wp);
                    }
                }
            }

            // Buildings of owned towns act once for each party, so every building effect is
            // applied per party, not once per turn.
            foreach (Town town in Towns)
            {
                if (town.Owned)
                {
                    foreach (Building building in town.Buildings)
                    {
                        building.NextWorldTurn(wp);
                    }
                }
            }

            // Regeneration is MaxHP or MaxMP divided by this divisor. Each temple in any owned
            // town multiplies the divisor by 0.75, and standing on an owned town halves it. With
            // MaxHP 40: the base gain is 5, one temple gives 40 / 6 = 6, and resting in that town
            // gives 40 / 3 = 13 after truncation.
            float healDivisor = 8f;
            int temples = 0;
            foreach (Town town in Towns)
            {
                if (town.Owned)
                {
                    temples = town.Buildings.Sum(b => b is BuildingTemple ? 1 : 0);
                    for (int i = 0; i < temples; i++)
                    {
                        healDivisor *= 0.75f;
                    }
                    if (town.Position == wp.Position)
                    {
                        healDivisor *= 0.5f;
                    }
                }
            }

            foreach (Creature creature in wp.Party.LivingMembers)
            {
                creature.Stats.HP = Mathf.Clamp(creature.Stats.HP + (int)(creature.Stats.MaxHP / healDivisor), 0, creature.Stats.MaxHP);
                creature.Stats.MP = Mathf.Clamp(creature.Stats.MP + (int)(creature.Stats.MaxMP / healDivisor), 0, creature.Stats.MaxMP);
            }

            RemoveShroud(wp.Position, wp.VisionRadius, false);
        }

        // Income: each Owned tile adds its terrain's TerrainValues entry to Resources every turn.
        for (int y = 0; y < Tiles.Height; y++)
        {
            for (int x = 0; x < Tiles.Width; x++)
            {
                Point p = new Point(x, y);
                if (Overlay[p] >= (byte)OverlayTiles.Owned)
                {
                    Resources += TerrainValues[(int)Terrain[p]];
                }
            }
        }

        foreach (Town town in Towns)
        {
            if (town.Owned)
            {
                RemoveShroud(town.Position, 1, true);
            }
        }

        // When the countdown runs out, it is reset to 5 to 10 turns. Random-eligible event types
        // are kept only if no anti-condition holds and every condition holds, and if any of them
        // is High priority only those remain. If creating the chosen event returns null, the next
        // turn tries again.
        NextEvent--;
        if (NextEvent <= 0)
        {
            NextEvent = MyRandom.Range(5, 10);
            List<WorldEventType> candidates = new List<WorldEventType>(WorldEventType.WorldEventTypes());
            candidates.RemoveAll(e => e.NonRandom);
            candidates.RemoveAll(e => e.AntiConditions.Any(c => c.Evaluate()));
            candidates.RemoveAll(e => e.Conditions.Any(c => !c.Evaluate()));
            if (candidates.Any(e => e.Priority == WorldEventPriority.High))
            {
                candidates.RemoveAll(e => e.Priority != WorldEventPriority.High);
            }
            if (candidates.Count > 0)
            {
                WorldEventType eventType = RandomEx.FromArray<WorldEventType>(candidates);
                if (null == WorldEventType.CreateEvent(eventType))
                {
                    NextEvent = 1;
                }
            }
        }
    }

    /// <summary>
    /// Every 20th turn adds one void request. Pending voids are then placed on random tiles that
    /// are not already void in Tiles and hold no town or proxy.
    /// </summary>
    private void UpdateVoid()
    {
        int voidInterval = 20;
        if (Turn % voidInterval == 0)
        {
            SpawnVoid();
        }

        if (m_numVoidsToSpawn > 0)
        {
            List<Point> candidates = new List<Point>();
            for (int y = 0; y < Tiles.Height; y++)
            {
                for (int x = 0; x < Tiles.Width; x++)
                {
                    Point p = new Point(x, y);
                    if (Tiles[p] == 255)
                    {
                        continue;
                    }
                    WorldObject wo = ObjectLayer[x, y];
                    if (wo is Town || wo is TownProxy)
                    {
                        continue;
                    }
                    candidates.Add(p);
                }
            }

            int count = Mathf.Min(m_numVoidsToSpawn, candidates.Count);
            WorldObjectType voidType = WorldObjectType.FindType("Void");
            for (int i = 0; i < count; i++)
            {
                // Candidates are not removed once picked, so one tile can be chosen more than
                // once. The later pick marks the earlier void dead and replaces it, and dead
                // objects are cleared from Objects in NextTurn.
                Point p = RandomEx.FromArray<Point>(candidates);
                WorldObject existing = ObjectLayer[p.X, p.Y];
                if (existing != null)
                {
                    existing.Alive = false;
                    ObjectLayer[p.X, p.Y] = null;
                }
                AddObject(WorldObject.CreateObject(voidType, p));
            }
            m_numVoidsToSpawn = 0;
        }
    }

    /// <summary>
    /// Grows the owned area by one tile, using the tiles that neighbour owned ones but are not
    /// owned yet. Every candidate gets weight 1, so after sorting all of them tie for the lowest
    /// weight and the pick is uniform. The chosen tile becomes Owned and its hidden neighbours
    /// become Shrouded.
    /// </summary>
    private void ExpandBorders()
    {
        HashSet<Point> owned = new HashSet<Point>(Tiles.TileLocations.Where(t => Overlay[t] >= (byte)OverlayTiles.Owned));
        HashSet<Point> frontier = new HashSet<Point>();
        if (owned.Count < Width * Height)
        {
            foreach (Point p in owned)
            {
                foreach (Point neighbour in Tiles.Neighbours(p))
                {
                    frontier.Add(neighbour);
                }
            }
            frontier.RemoveWhere(p => owned.Contains(p));

            Point[] candidates = frontier.ToArray();
            if (candidates.Count() > 0)
            {
                int[] weights = System.Array.ConvertAll<Point, int>(candidates, p => 1);
                System.Array.Sort<int, Point>(weights, candidates);
                int index = 0;
                int lowestCount = 0;
                for (; index < weights.Length && weights[index] <= weights[0]; index++)
                {
                    lowestCount++;
                }
                index = MyRandom.Range(0, lowestCount);
                RemoveShroud(candidates[index], 0, true);
                CalculateOutline();
            }
        }
    }

    public WorldObject FindObject(Point pos)
    {
        return ObjectLayer[pos.X, pos.Y];
    }

    public WorldParty FindParty(Point pos)
    {
        return Parties.Find(wp => wp.Position == pos);
    }

    /// <summary>
    /// Finds parties standing on the town tile or on any of its proxy lots. Proxy slots can be null
    /// and are skipped.
    /// </summary>
    public List<WorldParty> FindPartiesInTown(Town town)
    {
        List<WorldParty> parties = new List<WorldParty>();
        foreach (WorldParty wp in Parties)
        {
            if (wp.Position == town.Position)
            {
                parties.Add(wp);
            }
            else
            {
                foreach (TownProxy proxy in town.Proxies)
                {
                    if (proxy != null && wp.Position == proxy.Position)
                    {
                        parties.Add(wp);
                    }
                }
            }
        }
        return parties;
    }

    public List<WorldParty> FindParties(Point pos)
    {
        return Parties.Where(wp => wp.Position == pos).ToList();
    }

    /// <summary>
    /// Clears any old path first. Returns false when the party is already at dest or no route is
    /// found. A destination next to the party gets a direct two-tile path without a cost check;
    /// longer routes use the same cost table that GetMovementCost would pick for the first step.
    /// </summary>
    public bool RoutePartyTo(WorldParty party, Point dest)
    {
        party.Path = null;
        if (party.Position != dest)
        {
            if (Tiles.IsNeighbour(party.Position, dest))
            {
                party.Path = new WorldPath();
                party.Path.Path.Add(party.Position);
                party.Path.Path.Add(dest);
            }
            else
            {
                byte[] costs = Terrain[party.Position] == (byte)TerrainType.Water ? TileCostsWater : TileCosts;
                if (BuildingStables.HasPegasusStables)
                {
                    costs = TileCostsPegasus;
                }

                System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
                stopwatch.Start();
                // Path types 1 and 2 use GetPath3, and any other value uses GetPath2. The elapsed
                // time is logged for comparison.
                switch (WorldUI.Instance.PathType)
                {
                    case 1:
                    case 2:
                        party.Path = Pather.GetPath3(party.Position, dest, costs);
                        break;
                    default:
                        party.Path = Pather.GetPath2(party.Position, dest, costs);
                        break;
                }
                stopwatch.Stop();
                Debug.Log("PATH " + stopwatch.ElapsedMilliseconds);
            }
        }
        return party.Path != null;
    }

    /// <summary>
    /// Gives the party the lowest index not in use; for example, with indices 0, 1 and 3 taken it
    /// gets 2. A new party starts with 8 movement points, which is also its maximum.
    /// </summary>
    public WorldParty AssembleParty(Party party, Point position)
    {
        WorldParty worldParty = new WorldParty(position, party);
        int index = 0;
        while (Parties.Find(p => p.Index == index) != null)
        {
            index++;
        }
        worldParty.Index = index;
        worldParty.SetIcons();
        worldParty.MovementPoints = 8;
        worldParty.MaxMovementPoints = 8;
        Parties.Add(worldParty);
        return worldParty;
    }

    public void DisassembleParty(WorldParty worldParty, Town town)
    {
        // The town takes back the creatures before the world party lets go of its Party and leaves
        // the list.
        town.DisassembleParty(worldParty.Party);
        worldParty.Party = null;
        Parties.Remove(worldParty);
    }

    public void DestroyParty(WorldParty worldParty)
    {
        Parties.Remove(worldParty);
    }

    public void SpawnVoid()
    {
        m_numVoidsToSpawn++;
    }

    /// <summary>
    /// The numeric order carries meaning: RemoveShroud only raises a tile's state and the income
    /// check tests &gt;= Owned, so any new state must keep this order.
    /// </summary>
    private enum OverlayTiles
    {
        Hidden = 0,
        Shrouded = 1,
        Visible = 2,
        Owned = 3,
    }
}
