/// <summary>
/// A notification at a place: at the end of the turn the view visits it and its message is logged.
/// </summary>
public class NotificationWorldEvent : WorldNotification
{
    public Point Position;
    public string Message;

    public NotificationWorldEvent()
    {
    }

    public NotificationWorldEvent(Point position, WorldNotificationType type, string message)
    {
        Position = position;
        Type = type;
        Message = message;
    }

    public override void NextTurn()
    {
        WorldUI.Instance.AddViewPoint(Position, Message);
    }
}
