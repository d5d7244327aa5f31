/*
 * Shows the quest log as a collapsible tree in a list, with an info panel below. CreateQuestList
 * builds a persistent tree of QuestEntry nodes from QuestManager's quests once in Start.
 * UpdateQuestList then flattens it into Quests, the rows actually drawn, keeping only expanded
 * branches and skipping hidden quests. Using an entry with children toggles it and rebuilds the
 * rows; using a leaf in world mode may move the map view to the quest's end and close the dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestManagerUI : UIDialog {
    public Rect TitleRect;
    public Rect ListRect;
    public Rect InfoRect;
    public Rect ButtonRect;
    public HeaderColumn[] QuestColumns;

    /// <summary>
    /// A tree node; Level is the depth used for indentation, and Expanded survives rebuilds of the
    /// flat list.
    /// </summary>
    private class QuestEntry {
        public Quest Quest;
        public int Level;
        public bool Expanded;
        public List<QuestEntry> Children;
    }

    private ButtonInfo[] Buttons;
    /// <summary>
    /// Roots of the tree, built once; the Expanded flags live in these nodes.
    /// </summary>
    private List<QuestEntry> QuestEntries;
    /// <summary>
    /// Flattened visible rows in display order, rebuilt whenever expansion changes, which shifts
    /// indices; m_selectedQuest indexes this list, with -1 for none.
    /// </summary>
    private List<QuestEntry> Quests;
    private int m_firstQuest;
    private int m_selectedQuest;

    /// <summary>
    /// Recurses through nested quests: Level is 0 for roots and the parent's plus one below, and a
    /// multi-phase quest gets every phase as a child.
    /// </summary>
    private QuestEntry CreateQuestEntry(QuestEntry p, Quest q) {
        QuestEntry entry = new QuestEntry() {
            Quest = q,
            Level = (p == null) ? 0 : (p.Level + 1),
            Children = new List<QuestEntry>()
        };
        if (q is MultiStageQuest) {
            MultiStageQuest msq = q as MultiStageQuest;
            // Only add current and past quests
            for (int i = 0; i <= msq.CurrentStage; ++i) {
                entry.Children.Add(CreateQuestEntry(entry, msq.Stages[i]));
            }
        }
        else if (q is MultiPhaseQuest) {
            MultiPhaseQuest mpq = q as MultiPhaseQuest;
            foreach (var phase in mpq.Phases) {
                entry.Children.Add(CreateQuestEntry(entry, phase));
            }
        }
        return entry;
    }

    private void CreateQuestList() {
        QuestEntries = new List<QuestEntry>();
        foreach (var quest in QuestManager.Instance.Quests) {
            QuestEntries.Add(CreateQuestEntry(null, quest));
        }
    }

    private void AddQuestEntry(List<QuestEntry> quests, QuestEntry entry) {
        // A hidden quest is dropped together with its whole subtree.
        if (entry.Quest.Type.HideInfo) {
            return;
        }
        quests.Add(entry);
        // Expanded starts false, so at first only top-level quests appear.
        if (entry.Children.Count > 0 && entry.Expanded) {
            foreach (var child in entry.Children) {
                AddQuestEntry(quests, child);
            }
        }
    }

    private void UpdateQuestList() {
        Quests = new List<QuestEntry>();
        foreach (var entry in QuestEntries) {
            AddQuestEntry(Quests, entry);
        }
    }

    private void Start() {
        Buttons = new ButtonInfo[] {
            GameUI.CreateButtonInfo("Ok", string.Empty, IconTypes.Ok, KeyCommand.Ok),
        };
        m_selectedQuest = -1;
        CreateQuestList();
        UpdateQuestList();
    }

    private string QuestColumnFormatter(HeaderColumn column, QuestEntry quest) {
        if (column.Name == "Quest") {
            string prefix = string.Empty;
            // Three spaces per level, so a child of a root is indented by three and a grandchild
            // by six.
            for (int i = 0; i < quest.Level; ++i) {
                prefix += "   ";
            }
            return prefix + quest.Quest.Description;
        }
        else if (column.Name == "Open") {
            // "+" and "-" mark collapsed and expanded parents; leaves show nothing.
            if (quest.Children.Count == 0) {
                return string.Empty;
            }
            else if (quest.Expanded) {
                return "-";
            }
            else {
                return "+";
            }
        }
        return string.Empty;
    }

    private void OnGUI() {
        GameUI.Setup();
        GUI.Box(TitleRect, string.Empty);
        GameUI.Label(TitleRect.x + TitleRect.width*0.5f, TitleRect.y + 2f, "Quests", TextAlignment.Center);

        GameUIEx.DrawList<QuestEntry>(
            GameUIEx.ListOptions.AutoHideScrollBar,
            ListRect,
            QuestColumns,
            QuestColumnFormatter,
            null,
            Quests,
            ref m_firstQuest,
            m_selectedQuest,
            null,
            questIndex => {m_selectedQuest = questIndex;},
            quest => {return !quest.Quest.Completed;}, // Hide completed quests
            used => {
                if (used.Children.Count > 0) {
                    // Toggle expanded
                    used.Expanded = !used.Expanded;
                    // Update to reset indices
                    UpdateQuestList();
                    // Re-select
                    m_selectedQuest = Quests.IndexOf(used);
                } else {
                    // Leaves only move the map in world mode; with HideLocation set, both the
                    // start and end tiles must already be visible.
                    if (Game.CurrentMode == GameMode.World
                        && !used.Quest.Type.HideInfo) {
                        bool visible = !used.Quest.Type.HideLocation
                            || (Game.World.IsTileVisible(used.Quest.Start)
                            && Game.World.IsTileVisible(used.Quest.End));
                        if (visible) {
                            WorldUI.Instance.SetView(used.Quest.End);
                            CloseDialog();
                        }
                    }
                }
            });
        // Reads from the flat list, so the index must be kept in step with Quests after every
        // rebuild.
        if (m_selectedQuest != -1) {
            GUI.TextArea(InfoRect, Quests[m_selectedQuest].Quest.Info);
        } else {
            GUI.Box(InfoRect, string.Empty);
        }

        // Build buttons
        GameUIEx.ButtonStrip(ButtonRect, Buttons, btn => {
            if (btn.Name == "Ok") {
                CloseDialog();
            }
        });
    }

    /// <summary>
    /// OnDone, when set, runs before the dialog object is destroyed.
    /// </summary>
    private void CloseDialog() {
        if (OnDone != null) {
            OnDone();
            UnityEngine.Object.Destroy(gameObject);
        }
        UnityEngine.Object.Destroy(gameObject);
    }
}
