/// <summary>
/// World sizes from smallest to largest; Standard is another name for Normal.
/// </summary>
public enum GameWorldSize
{
    Tiny,
    Small,
    Normal,
    Large,
    Huge,
    Enormous,
    Standard = Normal
}
