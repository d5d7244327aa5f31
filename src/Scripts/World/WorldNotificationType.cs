/// <summary>
/// Kinds of world notification; alerts last one turn.
/// </summary>
public enum WorldNotificationType
{
    Alert
}
