using System.Linq;

/// <summary>
/// An event between the outposts (TownChoices parallel to Choices, Town indexes the event's towns).
/// </summary>
public class TownWorldEventType : WorldEventType
{
    public TownEventChoice[] TownChoices = new TownEventChoice[0];

    protected override bool CanCreate()
    {
        return Game.World.Towns.OfType<CapturableTown>().Count() > TownChoices.Max(c => c.Town);
    }

    protected override void Setup(WorldEventUI ui)
    {
        ((TownWorldEventUI)ui).Towns = Game.World.Towns.OfType<CapturableTown>().Cast<Town>().ToList();
    }
}
