/// <summary>
/// Holds the race of a portrait; PortraitManager fills it when building a Portrait.
/// </summary>
public class PortraitParts
{
    public string Race;
}
