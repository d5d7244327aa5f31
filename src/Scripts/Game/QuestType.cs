/*
 * A quest asset and the factory that turns it into a runtime quest. Find loads every asset under
 * Resources "Quests" and picks one by name, or returns null. CreateQuest picks the Quest subclass
 * by Kind and builds stages or phases recursively from the nested types. It then copies the texts
 * and the start and end points onto the result.
 */
using System;
using UnityEngine;

/// <summary>
/// A quest asset (Resources/Quests): its texts, what kind of quest it makes and its stages or phases.
/// </summary>
public class QuestType : ScriptableObject
{
    public enum Kinds
    {
        Quest,
        WorldQuest,
        TimedWorldQuest,
        MultiStageQuest,
        MultiPhaseQuest
    }

    public Kinds Kind;
    public string Description;
    public string Info;
    public bool HideInfo;
    public bool HideLocation;
    public int Turns;
    public QuestType[] Stages = new QuestType[0];
    public QuestType[] Phases = new QuestType[0];

    public static QuestType Find(string name)
    {
        return Array.Find(Resources.LoadAll("Quests", typeof(QuestType)), o => o.name == name) as QuestType;
    }

    public static Quest CreateQuest(QuestType type, Point start, Point end)
    {
        Quest quest;
        switch (type.Kind)
        {
            case Kinds.WorldQuest:
                quest = new WorldQuest();
                break;
            case Kinds.TimedWorldQuest:
                // TurnsLeft starts at Turns, and each turn lowers it; the quest fails below zero.
                // With Turns 3, the quest fails at the end of the fourth turn.
                quest = new TimedWorldQuest() { TurnsLeft = type.Turns };
                break;
            case Kinds.MultiStageQuest:
                MultiStageQuest stages = new MultiStageQuest();
                foreach (QuestType stage in type.Stages)
                {
                    // Nested stages and phases share the parent's start and end.
                    stages.Stages.Add(CreateQuest(stage, start, end));
                }
                quest = stages;
                break;
            case Kinds.MultiPhaseQuest:
                MultiPhaseQuest phases = new MultiPhaseQuest();
                foreach (QuestType phase in type.Phases)
                {
                    phases.Phases.Add(CreateQuest(phase, start, end));
                }
                quest = phases;
                break;
            default:
                // The plain Quest kind is done when a moving party stands on End.
                quest = new Quest();
                break;
        }
        quest.Type = type;
        quest.Description = type.Description;
        quest.Info = type.Info;
        quest.Start = start;
        quest.End = end;
        return quest;
    }
}
