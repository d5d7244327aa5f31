/// <summary>
/// Makes portrait settings for a race.
/// </summary>
public class PortraitManager
{
    private static PortraitManager s_instance;

    public static PortraitManager Instance
    {
        get { return s_instance ?? (s_instance = new PortraitManager()); }
    }

    public Portrait CreateSettings(string race)
    {
        Portrait p = new Portrait();
        p.Parts.Race = race;
        return p;
    }
}
