/// <summary>
/// A quest giver: its texts per QuestState, the dungeon and quest it gives, and the rewards by party level.
/// </summary>
public class WorldQuestType : WorldObjectType
{
    public string TextIdle;
    public string TextHasMission;
    public string TextHasMissionInfo;
    public string TextHasQuest;
    public string TextReward;
    public string TextRewardInfo;
    public WorldDungeonType DungeonType;
    public QuestType QuestType;

    /// <summary>
    /// Rewards for party level bands 0..4.
    /// </summary>
    public TownResources[] Contents;
}
