using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

/// <summary>
/// An object on the world map. Saved as XML: the virtual ReadXml/WriteXml hold the element's body
/// (subclasses call base first), the IXmlSerializable ones add the element's own tags.
/// </summary>
public class WorldObject : WorldEntity, IXmlSerializable
{
    public WorldObjectType Type;
    public int Icon;
    public bool Alive = true;
    public WorldParty InteractingParty { get; set; }
    public Action OnEndInteraction;

    public WorldObject()
    {
    }

    public WorldObject(WorldObjectType type, Point pos)
    {
        Type = type;
        Position = pos;
    }

    public string Name
    {
        get { return Type.Name; }
    }

    public virtual string Description
    {
        get { return Type.Description; }
    }

    public static WorldObject CreateObject(WorldObjectType type, Point pos)
    {
        switch (type.BaseType)
        {
            case WorldObjectBaseType.Town:
                return new Town(type, pos);
            case WorldObjectBaseType.Outpost:
                return new CapturableTown(type, pos);
            case WorldObjectBaseType.TownProxy:
                return new TownProxy(type, pos);
            case WorldObjectBaseType.Dungeon:
                return type.name == "The Forge" ? new ForgeWorldObject(type, pos) : new DungeonWorldObject(type, pos);
            case WorldObjectBaseType.CrystalTower:
                return new CrystalTowerWorldObject(type, pos);
            case WorldObjectBaseType.Mine:
                return new MineWorldObject(type, pos);
            case WorldObjectBaseType.Treasure:
                return new TreasureWorldObject(type, pos, DungeonWorldObject.CalculateLevelFromDistance(pos));
            case WorldObjectBaseType.Quest:
                return new QuestWorldObject(type, pos);
            case WorldObjectBaseType.ThievesGuild:
                return new ThievesGuildWorldObject(type, pos);
            case WorldObjectBaseType.Trainer:
                return new TrainerWorldObject(type, pos);
            case WorldObjectBaseType.Monster:
                return new MonsterWorldObject(type, pos);
            case WorldObjectBaseType.Interactive:
                return new InteractiveWorldObject(type, pos);
            case WorldObjectBaseType.Store:
                return new StoreWorldObject(type, pos);
            case WorldObjectBaseType.Inn:
                return new InnWorldObject(type, pos);
            case WorldObjectBaseType.Void:
                return new VoidWorldObject(type, pos);
            default:
                return new WorldObject(type, pos);
        }
    }

    /// <summary>
    /// True when a party that stops on this tile interacts without being asked.
    /// </summary>
    public virtual bool AutoInteraction(WorldParty party)
    {
        return false;
    }

    /// <summary>
    /// party is null when the player only looks at the object.
    /// </summary>
    public virtual bool WantInteraction(WorldParty party)
    {
        return false;
    }

    public virtual void BeginInteraction(WorldParty party)
    {
        InteractingParty = party;
    }

    /// <summary>
    /// Called each frame of the interaction; true when it is finished.
    /// </summary>
    public virtual bool Interact()
    {
        return true;
    }

    public void EndInteraction()
    {
        if (OnEndInteraction != null)
        {
            OnEndInteraction();
        }
        InteractingParty = null;
    }

    /// <summary>
    /// True to show the party's inventory during the interaction.
    /// </summary>
    public virtual bool ShowPartyUI()
    {
        return false;
    }

    public virtual void NextTurn()
    {
    }

    /// <summary>
    /// A quest given here was completed.
    /// </summary>
    public virtual void QuestComplete(Quest q)
    {
    }

    public virtual void ReadXml(XmlReader reader)
    {
        Type = WorldObjectType.FindType(XmlReaderEx.Read<string>(reader));
        Position = XmlReaderEx.Read<Point>(reader);
        Icon = XmlReaderEx.Read<int>(reader);
    }

    public virtual void WriteXml(XmlWriter writer)
    {
        XmlWriterEx.Write(writer, Type.name);
        XmlWriterEx.Write(writer, Position);
        XmlWriterEx.Write(writer, Icon);
    }

    XmlSchema IXmlSerializable.GetSchema()
    {
        return null;
    }

    void IXmlSerializable.ReadXml(XmlReader reader)
    {
        reader.ReadStartElement();
        ReadXml(reader);
        reader.ReadEndElement();
    }

    void IXmlSerializable.WriteXml(XmlWriter writer)
    {
        WriteXml(writer);
    }
}
