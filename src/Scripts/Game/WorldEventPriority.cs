/// <summary>
/// How urgent a world event is: Normal or High.
/// </summary>
public enum WorldEventPriority
{
    Normal,
    High
}
