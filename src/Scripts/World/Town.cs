using System.Collections.Generic;
using System.Xml;

/// <summary>
/// A town: Buildings[0] stands for the town itself, Buildings[1..n] are its lots (TownProxy objects
/// around it, Proxies[slot - 1]); Heroes are the heroes waiting there (free places are null).
/// </summary>
public class Town : WorldObject
{
    public bool Owned;
    public List<Building> Buildings = new List<Building>();
    public List<Character> Heroes = new List<Character>();
    public TownProxy[] Proxies = new TownProxy[6];

    private bool m_interacting;

    public Town()
    {
    }

    public Town(WorldObjectType type, Point pos)
        : base(type, pos)
    {
        Buildings.Add(Building.Create(((WorldTownType)type).EmptyLotType, this));
    }

    /// <summary>
    /// Puts a new building of the given type on lot slot (1-based), linking the lot's proxy the first time.
    /// </summary>
    public void ConstructBuilding(BuildingType type, int slot)
    {
        Building building = Building.Create(type, this);
        if (slot < Buildings.Count)
        {
            Buildings[slot] = building;
        }
        else
        {
            Buildings.Add(building);
        }
        if (Proxies[slot - 1] == null)
        {
            // a new lot: the first proxy beside the town that has no town yet
            foreach (Point p in Game.World.Terrain.Neighbours(Position))
            {
                TownProxy lot = Game.World.FindObject(p) as TownProxy;
                if (lot != null && lot.Town == null)
                {
                    lot.Town = this;
                    lot.TownSlot = slot;
                    Proxies[slot - 1] = lot;
                    break;
                }
            }
        }
        if (Proxies[slot - 1] != null)
        {
            Proxies[slot - 1].WorldIcon = FlowController.Instance.WorldTextures.FindAnimationIndex(type.WorldIconName);
        }
    }

    /// <summary>
    /// Leaves an empty lot in place of the building.
    /// </summary>
    public void DestroyBuilding(Building building)
    {
        ConstructBuilding(((WorldTownType)Type).EmptyLotType, Buildings.IndexOf(building));
    }

    public void AddHero(Character hero)
    {
        int index = Heroes.IndexOf(null);
        if (index == -1)
        {
            Heroes.Add(hero);
        }
        else
        {
            Heroes[index] = hero;
        }
    }

    /// <summary>
    /// The party's members stay in the town.
    /// </summary>
    public void DisassembleParty(Party party)
    {
        foreach (Creature member in party.Members)
        {
            if (member != null)
            {
                AddHero((Character)member);
            }
        }
    }

    public override bool WantInteraction(WorldParty party)
    {
        return Owned;
    }

    public override void BeginInteraction(WorldParty party)
    {
        base.BeginInteraction(party);
        m_interacting = true;
        TownUI.Show(this, delegate
        {
            m_interacting = false;
        });
    }

    public override bool Interact()
    {
        WorldUI.Instance.enabled = !m_interacting;
        return !m_interacting;
    }

    /// <summary>
    /// The home town gave the main quest: done, the Fragment is healed. A treasure hunt it gave leaves a treasure at its end.
    /// </summary>
    public override void QuestComplete(Quest q)
    {
        if (q.Type.name == "Main Quest")
        {
            WorldUI.Instance.ShowDialog("The Crystal Heart", "You have recovered the Crystal Heart and healed this Fragment.");
        }
        else if (q is MultiStageQuest)
        {
            List<Quest> stages = ((MultiStageQuest)q).Stages;
            MessageLog.AddMessage("You found the treasure!");
            Game.World.AddObject(new TreasureWorldObject(WorldObjectType.FindType("Treasure"), stages[stages.Count - 1].End, stages.Count - 1));
        }
    }

    public override void ReadXml(XmlReader reader)
    {
        base.ReadXml(reader);
        Owned = XmlReaderEx.Read<bool>(reader);
        int count = XmlReaderEx.Read<int>(reader);
        for (int i = 0; i < count; i++)
        {
            Building building = Building.Create(BuildingType.Find(XmlReaderEx.Read<string>(reader)), this);
            building.Level = XmlReaderEx.Read<int>(reader);
            if (building is BuildingMarket)
            {
                ((BuildingMarket)building).Inventory = XmlReaderEx.Read<List<string>>(reader).ConvertAll(ItemGenerator.DeserializeItem);
            }
            Buildings.Add(building);
        }
        Heroes = XmlReaderEx.Read<List<Character>>(reader);
    }

    public override void WriteXml(XmlWriter writer)
    {
        base.WriteXml(writer);
        XmlWriterEx.Write(writer, Owned);
        XmlWriterEx.Write(writer, Buildings.Count);
        foreach (Building building in Buildings)
        {
            XmlWriterEx.Write(writer, building.Type.name);
            XmlWriterEx.Write(writer, building.Level);
            if (building is BuildingMarket)
            {
                XmlWriterEx.Write(writer, ((BuildingMarket)building).Inventory.ConvertAll(ItemGenerator.SerializeItem));
            }
        }
        XmlWriterEx.Write(writer, Heroes);
    }
}
