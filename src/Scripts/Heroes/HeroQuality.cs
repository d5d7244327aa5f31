/// <summary>
/// How good rolled heroes are: attributes are (value + 1)d6.
/// </summary>
public enum HeroQuality
{
    Poor,
    Low,
    Normal,
    Good
}
