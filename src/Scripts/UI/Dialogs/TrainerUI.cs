/*
 * Shows a trainer's description, its icon and a sortable skill list, and hands the choice of who
 * learns a skill to the PlayerHud on the same GameObject. LearnSkill puts the HUD in Target mode
 * and installs three callbacks: PlayerSelector filters which creatures can be picked,
 * PlayerSelected teaches the skill and charges its cost, and PlayerSelectCanceled leaves Target
 * mode. While the HUD is in Target mode, OnGUI draws only the prompt. The skill list is re-sorted
 * on every pass and keeps the same skill selected.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lets the player train skills at a trainer
/// </summary>
public class TrainerUI : MonoBehaviour
{
    public System.Action OnDone;

    public WorldObject WorldObject;
    public AnimatedTextureAtlas WorldObjectTexture;
    public WorldTrainerType TrainerType;
    public HeaderColumn[] SkillColumns;
    public Rect IconRect;
    public Rect DialogRect;
    public Rect InventoryRect;

    private PlayerHud m_hud;
    private HeaderColumn m_sortColumn;
    private SortMode m_sortMode = SortMode.Ascending;
    private int m_firstItem;
    private int m_selectedItem;

    enum SortMode
    {
        Descending,
        Ascending
    }

    void Start()
    {
        // OnGUI and LearnSkill both use this HUD, so a PlayerHud must sit on this same GameObject.
        m_hud = this.GetComponent<PlayerHud>();
        m_firstItem = 0;
        m_selectedItem = -1;
        // Sorting starts on the first column, so SkillColumns needs at least one entry.
        m_sortColumn = SkillColumns[0];
    }

    void OnGUI()
    {
        GameUI.Setup();

        if (m_sortColumn != null)
        {
            // The sort runs on every OnGUI pass, so a header click inside DrawList takes effect on
            // the next pass.
            SortItems(TrainerType.Skills, m_sortColumn, m_sortMode);
        }

        if (m_hud.Mode == PlayerHudMode.Target)
        {
            GameUI.CenteredLabel(160.0f, 120f, "Who will learn?");
        }
        else
        {
            GUI.TextArea(DialogRect, TrainerType.InteractiveDescription);
            //Draw the icon at 2x
            GameUI.DrawTextureScale(WorldObjectTexture, WorldObjectTexture.Animations[WorldObject.Type.IconAnimations[0]].Frames[0],
                IconRect.x,
                IconRect.y, 2f);

            // Draw The Inventory
            GameUIEx.DrawList(GameUIEx.ListOptions.Default, InventoryRect, SkillColumns, ColumnFormatter, null, TrainerType.Skills, ref m_firstItem, m_selectedItem,
                delegate(HeaderColumn column) { if (m_sortColumn == column) { m_sortMode = (SortMode)(1 - (int)m_sortMode); } m_sortColumn = column; },
                delegate(int item) { m_selectedItem = item; },
                CanSelect,
                LearnSkill
            );
        }
    }

    void SortItems(List<TrainerSkill> items, HeaderColumn column, SortMode mode)
    {
        // Keeps the selected skill object rather than its index, because the sort moves it.
        // IndexOf afterwards recovers its new index.
        TrainerSkill selected = m_selectedItem == -1 ? null : items[m_selectedItem];
        System.Comparison<TrainerSkill> com = delegate(TrainerSkill x, TrainerSkill y)
        {
			// Cost is compared as a number; as text, costs 50, 200 and 1000 would sort as "1000",
			// "200", "50".
			if (column.Name == "Cost") return mode == SortMode.Ascending ? x.Cost.CompareTo(y.Cost) : y.Cost.CompareTo(x.Cost);
			if (mode == SortMode.Ascending) return string.Compare(ColumnFormatter(column, x), ColumnFormatter(column, y));
            else return string.Compare(ColumnFormatter(column, y), ColumnFormatter(column, x));
        };

        items.Sort(com);
        if (selected != null) m_selectedItem = items.IndexOf(selected);
    }

    void LearnSkill(TrainerSkill skill)
    {
        // From here the HUD drives the selection. The skill to teach is still found through
        // m_selectedItem, so that index has to stay set until PlayerSelected runs.
        m_hud.Mode = PlayerHudMode.Target;
        m_hud.OnPlayerSelected = PlayerSelected;
        m_hud.CanPlayerSelect = PlayerSelector;
        m_hud.OnSelectionCancel = PlayerSelectCanceled;
    }

    void PlayerSelected(Creature c)
    {
        // The skill is read before m_selectedItem is reset to -1 below.
        TrainerSkill skill = TrainerType.Skills[m_selectedItem];
        c.TeachSkill(skill.Skill,false);
        Game.World.Resources.Gold -= skill.Cost;
        m_hud.Mode = PlayerHudMode.Disable;
        m_selectedItem = -1;
    }

    bool PlayerSelector(Creature c)
    {
        return c.CanTeachSkill(TrainerType.Skills[m_selectedItem].Skill);
    }

    void PlayerSelectCanceled()
    {
        m_hud.Mode = PlayerHudMode.Disable;
    }

    string ColumnFormatter(HeaderColumn column, TrainerSkill skill)
    {
        if(column.Name == "Cost") return skill.Cost.ToString();
		else return skill.Skill.Name;
    }


    bool CanLearn(Creature c, Skill skill)
    {
        return c.CanTeachSkill(skill);
    }

    /// <summary>
    /// Allowed only if the cost is at most the world gold and at least one active member of the
    /// HUD's party can learn the skill. An empty party gives false.
    /// </summary>
    bool CanSelect(TrainerSkill skill)
    {
        // Check if the player has enough Gold & can learn the skill
        if (skill.Cost <= Game.World.Resources.Gold)
        {
            foreach (Character member in m_hud.Party.ActiveMembers)
            {
                if (CanLearn(member, skill.Skill))
                    return true;
            }
        }
        return false;
    }
}
