using System.Collections.Generic;

/// <summary>
/// The quest log: quests advance as parties move and turns end; a finished quest tells the object at its Start.
/// </summary>
public class QuestManager
{
    public static QuestManager Instance { get; set; }

    public List<Quest> Quests { get; set; }

    public QuestManager()
    {
        Quests = new List<Quest>();
    }

    public static void CreateQuest(Quest quest)
    {
        Instance.Quests.Add(quest);
    }

    /// <summary>
    /// The party reported back to the quest giver at questGiverPos: its completed quests are closed.
    /// </summary>
    public static void MissionComplete(Point questGiverPos)
    {
        foreach (Quest quest in Instance.Quests.FindAll(q => q.Completed && q.Start == questGiverPos))
        {
            Instance.Quests.Remove(quest);
            TellGiver(quest);
        }
    }

    public static void NextTurn()
    {
        foreach (Quest quest in Instance.Quests.ToArray())
        {
            if (!quest.Completed)
            {
                quest.NextTurn();
                if (quest.Failed)
                {
                    Instance.Quests.Remove(quest);
                }
            }
        }
        Progress(null);
    }

    public static void PartyMoved(WorldParty party, Point position)
    {
        Progress(party);
    }

    private static void Progress(WorldParty party)
    {
        foreach (Quest quest in Instance.Quests.ToArray())
        {
            if (!quest.Completed && quest.Progress(party))
            {
                quest.Completed = true;
                Game.Stats.QuestsCompleted++;
                TellGiver(quest);
            }
        }
    }

    private static void TellGiver(Quest quest)
    {
        WorldObject giver = Game.World.FindObject(quest.Start);
        if (null != giver)
        {
            giver.QuestComplete(quest);
        }
    }
}
