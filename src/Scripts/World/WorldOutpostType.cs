/// <summary>
/// An outpost: a town that is won by alliance (CapturableTown).
/// </summary>
public class WorldOutpostType : WorldTownType
{
}
