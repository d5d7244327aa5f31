/*
 * Presents a world event's title, text and choices, then applies the picked choice's costs,
 * rewards and actions and destroys its own GameObject. Picking a choice runs ChoiceMade, which
 * stores it in m_choice and rewrites Text into the response and a reward summary. If the response
 * is empty the choice is applied at once; otherwise the next OnGUI pass shows the reply with an OK
 * button that applies it. OnChoiceMade and OnChoiceApplied receive the event type and the choice's
 * index. Formatter, ChoiceMade and ApplyChoice are virtual so subclasses can override them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UI for handling world events
/// </summary>
public class WorldEventUI : UIDialog
{
    /// <summary>
    /// The type of World Event thus UI represents
    /// </summary>
    public WorldEventType EventType;

    /// <summary>
    /// The region for the event title
    /// </summary>
    public Rect TitleRect;

    /// <summary>
    /// The region for the event body text
    /// </summary>
    public Rect TextRect;

    /// <summary>
    /// The region for the event reply text
    /// </summary>
    public Rect TextReplyRect;

    /// <summary>
    /// The region for the 'option' buttons
    /// </summary>
    public Rect OptionsRect;

    /// <summary>
    /// The region for the 'ok' button
    /// </summary>
    public Rect NoOptionsRect;

    /// <summary>
    /// The title of the event
    /// </summary>
    public string Title;

    /// <summary>
    /// The body text of the event
    /// </summary>
    public string Text;

    /// <summary>
    /// The columns displayed in the options list
    /// </summary>
    public HeaderColumn[] OptionColumns;

    int m_firstItem;
    int m_selectedItem = -1;
    /// <summary>
    /// The generated reward item, created only when the chosen option's ItemQuality is above 0.
    /// ApplyChoice adds it to the inventory.
    /// </summary>
    List<Item> m_items;
    /// <summary>
    /// Null while the choices are listed. Once set, OnGUI switches to the reply view.
    /// </summary>
    WorldEventChoice m_choice;

    protected List<WorldEventChoice> m_choices;

    public System.Action<WorldEventType, int> OnChoiceMade;
    public System.Action<WorldEventType, int> OnChoiceApplied;

    protected virtual void Start()
    {
        // The indexes passed to OnChoiceMade and OnChoiceApplied are positions in this copy, which
        // keeps the order of EventType.Choices.
        m_choices = new List<WorldEventChoice>(EventType.Choices);
        Text = EventType.Details;
        Title = EventType.Description;
    }

    protected virtual string Formatter(HeaderColumn header, WorldEventChoice choice)
    {
        string result = choice.Text;
        // Only gold and crystal are checked; a cost with both at zero gets no suffix.
        if (choice.Cost.Gold != 0 || choice.Cost.Crystal != 0)
        {
            result += " (" + GameUIEx.GetTreasureDescription(choice.Cost, null, 0).Trim() + ")";
        }

        return result;
    }

    protected virtual void ChoiceMade(WorldEventChoice choice)
    {
        if (choice.ItemQuality > 0)
        {
            m_items = new List<Item>();
            // Item quality grows with fame: ItemQuality 2 at FameLv 5 gives 2 + (int)1.5 = 3, with
            // a second argument of 1.4.
            Item item = ItemGenerator.GenerateRandomItem(choice.ItemQuality + (int)(Game.FameLv * 0.3), 1.0f + choice.ItemQuality * 0.2f);
            m_items.Add(item);
        }

        m_choice = choice;
        // The reward description uses the same Difficulty.AdjustResources call that ApplyChoice
        // uses when it grants the reward.
        Text = m_choice.Response + "\n\n" + GameUIEx.GetTreasureDescription(Game.Difficulty.AdjustResources(choice.Reward), m_items, 0).Trim();
    }

    protected virtual void ApplyChoice(WorldEventChoice choice)
    {
        Game.World.Resources -= choice.Cost;
        Game.World.Resources += Game.Difficulty.AdjustResources(choice.Reward);
        Game.AddFame(choice.Fame);
        Game.Karma += choice.Karma;
        if (m_items != null)
        {
            Game.Inventory.AddRange(m_items);
        }
        foreach (var action in choice.Actions)
        {
            action.Apply();
        }
    }

    void OnGUI()
    {
        GameUI.Setup();
        GUI.Box(TitleRect, string.Empty);
        GameUI.Label(TitleRect.x + TitleRect.width * 0.5f, TitleRect.y + 2.0f, Title, TextAlignment.Center);
        if (m_choice == null)
        {
            GUI.TextArea(TextRect, Text);
            GUI.Box(OptionsRect, string.Empty);
            GameUIEx.DrawList(GameUIEx.ListOptions.Default, OptionsRect, OptionColumns, Formatter, null, m_choices, ref m_firstItem, m_selectedItem, null,
                delegate(int item) { m_selectedItem = item; },
                delegate(WorldEventChoice choice)
                {
                    // A choice with no gold or crystal cost is always enabled. Otherwise its cost
                    // must fit within the current resources.
                    if (choice.Cost.Gold != 0 || choice.Cost.Crystal != 0)
                    {
                        return choice.Cost <= Game.World.Resources;
                    }
                    return true;
                },
                delegate(WorldEventChoice choice)
                {
                    ChoiceMade(choice);
                    if (OnChoiceMade != null)
                    {
                        OnChoiceMade(EventType, m_choices.IndexOf(m_choice));
                    }

                    // An empty response skips the reply view: the choice is applied and the dialog
                    // destroyed in the same pass.
                    if (choice.Response == string.Empty)
                    {
                        ApplyChoice(m_choice);
                        if (OnChoiceApplied != null)
                        {
                            OnChoiceApplied(EventType, m_choices.IndexOf(m_choice));
                        }
                        Destroy(gameObject);
                    }
                }
           );
        }
        else
        {
            GUI.TextArea(TextReplyRect, Text);
            GUI.Box(NoOptionsRect, string.Empty);
            if (GameUI.Button(NoOptionsRect.x + (NoOptionsRect.width - GameUI.ButtonWidth) * 0.5f, NoOptionsRect.y + GameUI.ButtonSpacing, GameUI.OkButton))
            {
                // ApplyChoice is called only here and on the empty-response path, and both paths
                // then destroy the dialog.
                ApplyChoice(m_choice);
                if (OnChoiceApplied != null)
                {
                    OnChoiceApplied(EventType, m_choices.IndexOf(m_choice));
                }
                Destroy(gameObject);
            }
        }
    }
}
