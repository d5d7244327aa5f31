/// <summary>
/// A trainer: teaches the skills of its WorldTrainerType through its UI.
/// </summary>
public class TrainerWorldObject : InteractiveWorldObject
{
    public TrainerWorldObject()
    {
    }

    public TrainerWorldObject(WorldObjectType type, Point pos)
        : base(type, pos)
    {
    }
}
