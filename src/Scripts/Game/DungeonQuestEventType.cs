/// <summary>
/// An event whose choices place a dungeon and/or start a quest (arrays parallel to Choices).
/// </summary>
public class DungeonQuestEventType : WorldEventType
{
    public WorldDungeonType[] DungeonTypes = new WorldDungeonType[0];
    public QuestType[] QuestChoices = new QuestType[0];
    public DungeonMission Mission;

    protected override bool CanCreate()
    {
        return Game.World.Towns.Exists(t => t.Owned);
    }
}
