/// <summary>
/// Holds a world's size and seed; the constructor sets only the size.
/// </summary>
public class WorldGeneratorSettings
{
    public GameWorldSize Size;
    public int Seed;

    public WorldGeneratorSettings(GameWorldSize size)
    {
        Size = size;
    }
}
