/// <summary>
/// Statistics kept for one wizard in the universe file (FlowController.UniverseData); XML-serialized.
/// </summary>
public class StatsDB
{
}
