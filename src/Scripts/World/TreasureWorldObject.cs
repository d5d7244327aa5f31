using System.Collections.Generic;
using System.Xml;

/// <summary>
/// A treasure a party picks up when it stops on it: crystal ("Crystal"), or gold and an item.
/// Quality grows the find.
/// </summary>
public class TreasureWorldObject : WorldObject
{
    public int Quality;

    private bool m_interacting;
    private TownResources m_resources;
    private List<Item> m_items = new List<Item>();

    public TreasureWorldObject()
    {
    }

    public TreasureWorldObject(WorldObjectType type, Point pos, int quality)
        : base(type, pos)
    {
        Quality = quality;
    }

    public override bool AutoInteraction(WorldParty party)
    {
        return true;
    }

    /// <summary>
    /// Only an actual party triggers the pickup.
    /// </summary>
    public override bool WantInteraction(WorldParty party)
    {
        return party != null;
    }

    public override string Description
    {
        get
        {
            if (m_interacting)
            {
                return base.Description + "\n\nYou found:\n" + GameUIEx.GetTreasureDescription(m_resources, m_items, 0);
            }
            return base.Description;
        }
    }

    public override void BeginInteraction(WorldParty party)
    {
        base.BeginInteraction(party);
        if (Name == "Crystal")
        {
            // Quality 0-3 gives 1 crystal, 4-7 gives 2, and so on.
            m_resources.Crystal = 1 + Quality / 4;
        }
        else
        {
            // Example: quality 2 gives 300 gold before the difficulty adjustment.
            m_resources.Gold = 100 * (Quality + 1);
            m_items.Add(ItemGenerator.GenerateRandomItem(Quality, 1f));
        }
        // Difficulty scales the base amounts before they are credited.
        m_resources = Game.Difficulty.AdjustResources(m_resources);
        Game.World.Resources += m_resources;
        Game.Inventory.AddRange(m_items);
        Game.Stats.TreasureFound++;
        // Leaves the world before the dialog opens. The dialog still holds this instance for
        // Description.
        Alive = false;
        Game.World.RemoveObject(this);

        WorldObjectUI ui = UIManager.ShowDialog(WorldUI.Instance.WorldObjectUI) as WorldObjectUI;
        ui.WorldObject = this;
        ui.OnChoice = delegate
        {
            m_interacting = false;
            WorldUI.Instance.enabled = true;
        };
        // Set last, so Description lists the find only while the dialog is open.
        m_interacting = true;
    }

    public override bool Interact()
    {
        WorldUI.Instance.enabled = !m_interacting;
        return !m_interacting;
    }

    public override void ReadXml(XmlReader reader)
    {
        base.ReadXml(reader);
        // Only Quality is saved. Gold, crystal and items are created at pickup.
        Quality = XmlReaderEx.Read<int>(reader);
    }

    public override void WriteXml(XmlWriter writer)
    {
        base.WriteXml(writer);
        XmlWriterEx.Write(writer, Quality);
    }
}
