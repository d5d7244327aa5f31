/// <summary>
/// How a hero's portrait is put together.
/// </summary>
public class Portrait
{
    public PortraitParts Parts = new PortraitParts();
}
