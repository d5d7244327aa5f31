using System.Xml.Serialization;

/// <summary>
/// A quest in the quest log: reach End. Start is where it was given (its giver hears of completion).
/// </summary>
[XmlInclude(typeof(WorldQuest))]
[XmlInclude(typeof(TimedWorldQuest))]
[XmlInclude(typeof(MultiStageQuest))]
[XmlInclude(typeof(MultiPhaseQuest))]
public class Quest
{
    [XmlIgnore]
    public QuestType Type;

    public string Description;
    public string Info;
    public bool Completed;
    public Point Start;
    public Point End;

    /// <summary>
    /// The quest type, saved by its asset name.
    /// </summary>
    public string TypeName
    {
        get { return Type ? Type.name : null; }
        set { Type = QuestType.Find(value); }
    }

    /// <summary>
    /// True when the goal is met; party is the party that just moved, null at the end of a turn.
    /// </summary>
    public virtual bool Progress(WorldParty party)
    {
        return null != party && party.Position == End;
    }

    public virtual void NextTurn()
    {
    }

    public virtual bool Failed
    {
        get { return false; }
    }
}
