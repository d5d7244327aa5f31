/*
 * Sells treasure maps from a building tab. Each value in Costs becomes one list row. Buying a row
 * deducts its gold, rolls a quality from the row's position and builds a multi-stage treasure-hunt
 * quest starting at the world object. After a purchase the world object is marked cleared on the
 * current turn, its icon is set to 1 and the tabbed UI is closed.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lets the player buy treasure maps that start a treasure hunt
/// </summary>
public class TreasureTab : BuildingTab
{
    private InteractiveWorldObject m_worldObject;
    private WorldObjectType m_type;

    public QuestType TreasureHuntQuest;
    public QuestType GoToQuest;
    public string Description;

    public int[] Costs;
    public Rect TextRect;
    public Rect OptionsRect;
    public HeaderColumn[] OptionColumns;

    private int m_selectedItem = -1;
    private List<int> m_choices;
    private int m_firstItem;

    void Start()
    {
        TabbedWorldUI tabbedUI = transform.parent.GetComponent<TabbedWorldUI>();

        m_worldObject = tabbedUI.WorldObject;
        // The rows hold the cost values themselves, so with two equal costs IndexOf always returns
        // the first row's position and the lower quality.
        m_choices = new List<int>(Costs);
    }

    public void CreateTreasureHunt(Point startPos, int quality)
    {
        Quest quest = QuestType.CreateQuest(TreasureHuntQuest, m_worldObject.Position, m_worldObject.Position);
        // The cast requires TreasureHuntQuest to produce a MultiStageQuest.
        MultiStageQuest multiStage = quest as MultiStageQuest;

        // Quality 2 gives 5 stages and a search radius of 4 plus MyRandom.Range(2, 6).
        int stages = 1 + quality * 2;
        int radius = 4 + MyRandom.Range(quality, 3 * quality);

        Point nextPos = startPos;
        for (int i = 0; i < stages; i++)
        {
            // Each stage searches around the tile of the stage before it, so the hunt chains
            // outward. The flag is true for every stage except the last.
            Point p = Game.World.FindEmptyTile(nextPos, radius, i + 1 < stages);
            Quest q = QuestType.CreateQuest(GoToQuest, startPos, p);
            nextPos = p;
            multiStage.Stages.Add(q);
        }

        QuestManager.CreateQuest(quest);
    }

    void OnGUI()
    {
        GameUI.Setup();
        //Draw The Title Bar
        GUI.Box(TitleRect, string.Empty);
        GameUI.Label(TitleRect.x + TitleRect.width * 0.5f, TitleRect.y + 2.0f, Title, TextAlignment.Center);

        //Textual Description
        GUI.TextArea(TextRect, Description);

        //Choices
        GUI.Box(OptionsRect, string.Empty);
        GameUIEx.DrawList(GameUIEx.ListOptions.Default, OptionsRect, OptionColumns, delegate(HeaderColumn column, int choice) { return "Buy a map for "+choice.ToString()+" Gold";}, null, m_choices, ref m_firstItem, m_selectedItem, null,
            delegate(int item) { m_selectedItem = item; },
            delegate(int choice) { return choice <= Game.World.Resources.Gold; },
            delegate(int choice) {

                Game.World.Resources.Gold -= choice;
                // Later rows give a higher quality: the third row gives 3, which is squared to 9
                // and then passed to MyRandom.Range(1, 9).
                int quality = m_choices.IndexOf(choice)+1;
                quality = quality*quality;
                quality = MyRandom.Range(1,quality);
                CreateTreasureHunt(m_worldObject.Position,quality);
                m_worldObject.Cleared = true; // closed for a while
                m_worldObject.TurnCleared = Game.World.Turn;
                m_worldObject.Icon = 1;
                transform.parent.GetComponent<TabbedWorldUI>().CloseUI();
        });
    }
}
