using System.Xml.Serialization;

/// <summary>
/// A party of heroes on the world map; saved with XmlSerializer (SetIcons restores the icons).
/// </summary>
public class WorldParty : WorldEntity
{
    public Party Party;
    public WorldPath Path;
    public int MovementPoints;
    public int MaxMovementPoints;
    public int VisionRadius = 2;

    /// <summary>
    /// The party's number (0..5): picks its icons.
    /// </summary>
    public int Index;

    [XmlIgnore]
    public TextureAtlasEntry Icon;

    [XmlIgnore]
    public TextureAtlasEntry BoatIcon;

    /// <summary>
    /// The party's colour behind its profiles, from GameUI.Icons.
    /// </summary>
    [XmlIgnore]
    public TextureAtlasEntry BackgroundImage;

    public WorldParty()
    {
    }

    public WorldParty(Point position, Party party)
    {
        Position = position;
        Party = party;
    }

    /// <summary>
    /// Icons by Index: "party_N" (with pegasi "partyw_N") and "boat_N" in the world atlas, "party_bg_N" in GameUI.Icons.
    /// </summary>
    public void SetIcons()
    {
        TextureAtlas atlas = FlowController.Instance.WorldTextures;
        Icon = atlas.FindEntry((BuildingStables.HasPegasusStables ? "partyw_" : "party_") + Index);
        BoatIcon = atlas.FindEntry("boat_" + Index);
        BackgroundImage = GameUI.Icons.FindEntry("party_bg_" + Index);
    }
}
