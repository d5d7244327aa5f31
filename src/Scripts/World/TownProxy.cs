using System.Xml;

/// <summary>
/// A building lot of a town on the map: Town.Buildings[TownSlot] stands on it, drawn with WorldIcon.
/// </summary>
public class TownProxy : WorldObject
{
    public int TownSlot;

    /// <summary>
    /// Animation index of its building in the world atlas.
    /// </summary>
    public int WorldIcon;

    private Town m_town;
    private Point m_townPosition;

    public TownProxy()
    {
    }

    public TownProxy(WorldObjectType type, Point pos)
        : base(type, pos)
    {
    }

    public Town Town
    {
        get
        {
            // Only slots above 0 are resolved. After a load the town is found again by the
            // position that was saved.
            if (m_town == null && TownSlot > 0)
            {
                // loaded: found again by position
                m_town = Game.World.FindObject(m_townPosition) as Town;
            }
            return m_town;
        }
        set { m_town = value; }
    }

    public override void ReadXml(XmlReader reader)
    {
        base.ReadXml(reader);
        // Must be read in the same order that WriteXml writes.
        m_townPosition = XmlReaderEx.Read<Point>(reader);
        TownSlot = XmlReaderEx.Read<int>(reader);
    }

    public override void WriteXml(XmlWriter writer)
    {
        base.WriteXml(writer);
        // Saves the town's current position when it is known, otherwise the saved one, so an
        // unresolved link survives another save.
        XmlWriterEx.Write(writer, Town != null ? Town.Position : m_townPosition);
        XmlWriterEx.Write(writer, TownSlot);
    }
}
