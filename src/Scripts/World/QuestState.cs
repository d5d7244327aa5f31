/// <summary>
/// The state of a quest giver.
/// </summary>
public enum QuestState
{
    Idle,
    HasMission,
    HasQuest,
    Completed
}
