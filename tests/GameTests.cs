/*
 * Checks two game pieces without any scene. One test reads the built-in difficulty presets into a
 * DifficultySetting. The other builds a small world by hand and completes a multi-stage quest only
 * through QuestManager.PartyMoved.
 */
using UnityEngine;
using Xunit;

public class GameTests
{
    // CreateDifficulty looks the preset's indices up in the DifficultySettings tables.
    [Fact]
    public void CreateDifficultyReadsTheTables()
    {
        DifficultySetting normal = DifficultyPreset.GetDefaultPreset().CreateDifficulty();
        Assert.Equal(2000, normal.StartingResources.Gold);
        Assert.Equal(100, normal.XpRate);
        Assert.Equal(1f, normal.MonsterQuantityAdjustment);

        DifficultyPreset hard = System.Array.Find(DifficultyPreset.GetPresets(), p => p.Name == "Hard");
        DifficultySetting setting = hard.CreateDifficulty();
        Assert.Equal(75, setting.XpRate);
        Assert.Equal(75, setting.GoldRate);
        Assert.Equal(2, setting.DungeonDistanceFactor);
        Assert.Equal(1.25f, setting.MonsterStatsScale);
        Assert.Equal(1.25f, setting.MonsterQuantityAdjustment);
    }

    // A treasure hunt finishes when a party reaches its last stage; the guild that gave it places the treasure.
    [Fact]
    public void FinishedQuestCallsItsGiver()
    {
        // A bare 10 by 10 object layer and a new QuestManager give this test its own world and
        // quest list in place of whatever the statics held before.
        Game.World = new World { ObjectLayer = new WorldObject[10, 10] };
        QuestManager.Instance = new QuestManager();
        Point guild = new Point(2, 2), dig = new Point(7, 5);
        Game.World.AddObject(new ThievesGuildWorldObject(WorldObjectType.FindType("Thieves Guild"), guild));

        QuestType hunt = ScriptableObject.CreateInstance<QuestType>();
        hunt.Kind = QuestType.Kinds.MultiStageQuest;
        // The hunt begins and ends at the guild; its single stage, added next, runs from the guild
        // to the dig point at (7, 5).
        MultiStageQuest quest = (MultiStageQuest)QuestType.CreateQuest(hunt, guild, guild);
        quest.Stages.Add(QuestType.CreateQuest(ScriptableObject.CreateInstance<QuestType>(), guild, dig));
        QuestManager.CreateQuest(quest);

        // A party arriving at the guild does not finish the hunt; one arriving at (7, 5), the
        // stage's end, does, and a treasure object then stands on that tile.
        QuestManager.PartyMoved(new WorldParty(guild, new Party(6)), guild);
        Assert.False(quest.Completed);
        QuestManager.PartyMoved(new WorldParty(dig, new Party(6)), dig);
        Assert.True(quest.Completed);
        Assert.IsType<TreasureWorldObject>(Game.World.FindObject(dig));
    }
}
