/// <summary>
/// A notification in progress keeps the turn from ending; resolved ones are removed.
/// </summary>
public enum WorldNotificationState
{
    New,
    InProgress,
    Resolved
}
