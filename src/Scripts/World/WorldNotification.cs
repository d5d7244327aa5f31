using System.Xml.Serialization;

/// <summary>
/// Something that happened on the world map (World.Events); saved with XmlSerializer.
/// </summary>
[XmlInclude(typeof(NotificationWorldEvent))]
public class WorldNotification
{
    public WorldNotificationType Type;
    public WorldNotificationState State;

    public virtual void NextTurn()
    {
    }
}
