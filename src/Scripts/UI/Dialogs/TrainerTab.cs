/*
 * Runs a trainer tab where the party pays gold to learn skills, in one of two modes chosen by
 * m_selectingCharacter. In list mode OnGUI draws the title, the world gold, a sortable skill list
 * and the selected skill's description. Activating an allowed row calls LearnSkill, which switches
 * to selection mode. In selection mode party profiles are drawn, and a click on one calls
 * PlayerSelected to teach the skill, charge its cost and return to the list. The list is re-sorted
 * on every OnGUI pass, and the selected row index is looked up again after each sort.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// What happens when the player reaches a trainer
/// </summary>
public class TrainerTab : BuildingTab
{
    public HeaderColumn[] SkillColumns;
    public List<TrainerSkill> Skills;
    public string Description;
    public Rect IconRect;
    public Rect DialogRect;
    public Rect SkillDescriptionRect;
    public Rect InventoryRect;

    /// <summary>
    /// True while the party-member picker is shown instead of the skill list. LearnSkill sets it;
    /// PlayerSelected and PlayerSelectCanceled clear it.
    /// </summary>
    private bool m_selectingCharacter;
    private HeaderColumn m_sortColumn;
    private SortMode m_sortMode = SortMode.Ascending;
    private int m_firstItem;
    /// <summary>
    /// Index into Skills of the highlighted row, or -1 for none. SortItems updates it after each
    /// sort so it still points at the same skill.
    /// </summary>
    private int m_selectedItem;

    enum SortMode
    {
        Descending,
        Ascending
    }

    void Start()
    {
        m_firstItem = 0;
        m_selectedItem = -1;
        m_selectingCharacter = false;
        // Sorting starts on the first column, so SkillColumns needs at least one entry or Start
        // throws.
        m_sortColumn = SkillColumns[0];
    }

    void OnGUI()
    {
        GameUI.Setup();

        if( m_sortColumn != null){
            SortItems(Skills,m_sortColumn,m_sortMode);
        }

         // If selecting who should learn
        if(m_selectingCharacter){
            GameUI.BeginGroup(TabRegion);
            GameUI.CenteredLabel(TabRegion.width / 2.0f, 24.0f, "Who will learn?");
            // Two profile columns plus the gap between them span 2 * ProfileWidth +
            // ProfilePadding. Starting half of that to the left of the centre centres the pair of
            // columns.
            float x = TabRegion.width/2.0f - GameUI.ProfileWidth - GameUI.ProfilePadding/2.0f;
            float y = 40f;
            Creature c = SelectPartyMember(x,y);
            if(c != null){
                    PlayerSelected(c);
            }
            if(GameUI.Button(TabRegion.width - GameUI.ButtonWidth - GameUI.ButtonSpacing, TabRegion.height - GameUI.ButtonHeight - GameUI.ButtonSpacing, GameUI.CancelButton)){
                    PlayerSelectCanceled();
            }
            GameUI.EndGroup();
        }
        else
        {   //Draw The Title Bar and Gold
            GUI.Box(TitleRect, string.Empty);
            GameUI.Label(TitleRect.x+GameUI.ButtonSpacing, TitleRect.y + 2.0f, Title == string.Empty ? WorldObject.Type.Name : Title);
            GameUI.ShowWorldGold(Game.World.Resources, TitleRect.xMax-GameUI.ButtonSpacing, 1f);

            // Draw The Inventory
            GameUIEx.DrawList(GameUIEx.ListOptions.Default, InventoryRect, SkillColumns, ColumnFormatter, null, Skills, ref m_firstItem, m_selectedItem,
                delegate(HeaderColumn column) { if( m_sortColumn == column){ m_sortMode = (SortMode)(1 - (int)m_sortMode); }m_sortColumn = column; },
                delegate(int item) { m_selectedItem = item; },
                CanSelect,
                LearnSkill
           );

            // Skill Description
            if(m_selectedItem == -1){
                     GUI.Box(DialogRect, string.Empty);;
            }
            else{
                  GUI.TextArea(DialogRect, Skills[m_selectedItem].Skill.Description);
           }
        }
    }

    Character SelectPartyMember(float partyX, float partyY)
    {
        for (int i = 0; i < InteractingParty.NumMembers; i++)
        {
            // Slots run up to NumMembers. A slot past Members.Count gets a null member, which is
            // drawn disabled because enable requires a non-null member.
            Character member = i < InteractingParty.Members.Count ? InteractingParty.Members[i] as Character : null;
            // Slot i sits in row i/2 and column i%2, so slot 3 lands in row 1, column 1. Rows are
            // spaced by profile height plus padding.
            float y = partyY + (i / 2) * (GameUI.ProfileHeight + GameUI.ProfilePadding);
            float x = partyX + (i % 2) * (GameUI.ProfileWidth + GameUI.ProfilePadding);
            GameUI.ProfileButtonMode options = GameUI.ProfileButtonMode.Both;
            bool enable = member != null && CanLearn(member, Skills[m_selectedItem].Skill);
            if (GameUI.DrawProfile(member, x, y, options, enable))
                return member;
            x += (GameUI.ProfileWidth + GameUI.ProfilePadding);
        }
        return null;
    }

    void SortItems(List<TrainerSkill> items, HeaderColumn column, SortMode mode)
    {
        // Keeps the selected skill object rather than its index, because the sort moves it.
        // IndexOf afterwards recovers its new index.
        TrainerSkill selected = m_selectedItem == -1 ? null : items[m_selectedItem];
        System.Comparison<TrainerSkill> com = delegate(TrainerSkill x, TrainerSkill y)
        {
            // Cost is compared as a number. Compared as text, costs 50, 200 and 1000 would sort as
            // "1000", "200", "50".
            if (column.Name == "Cost") return mode == SortMode.Ascending ? x.Cost.CompareTo(y.Cost) : y.Cost.CompareTo(x.Cost);
            // Every column other than Cost sorts by the skill name, since ColumnFormatter returns
            // the name for those columns.
            if (mode == SortMode.Ascending) return string.Compare(ColumnFormatter(column, x), ColumnFormatter(column, y));
            else return string.Compare(ColumnFormatter(column, y), ColumnFormatter(column, x));
        };

        items.Sort(com);
        if (selected != null) m_selectedItem = items.IndexOf(selected);
    }

    void LearnSkill(TrainerSkill skill)
    {
        m_selectingCharacter = true;
    }

    void PlayerSelected(Creature c)
    {
        // The skill is read before m_selectedItem is reset to -1 below. That reset also makes the
        // description box draw empty again.
        TrainerSkill skill = Skills[m_selectedItem];
        c.TeachSkill(skill.Skill,false);
        Game.World.Resources.Gold -= skill.Cost;
        m_selectedItem = -1;
        m_selectingCharacter = false;
    }

    bool PlayerSelector(Creature c)
    {
        return c.CanTeachSkill(Skills[m_selectedItem].Skill);
    }

    /// <summary>
    /// Leaves m_selectedItem unchanged, so the list comes back with the same row still highlighted.
    /// </summary>
    void PlayerSelectCanceled()
    {
        m_selectingCharacter = false;
    }

    string ColumnFormatter(HeaderColumn column, TrainerSkill skill)
    {
        if (column.Name == "Cost") return skill.Cost.ToString();
        else return skill.Skill.Name;
    }


    bool CanLearn(Creature c, Skill skill)
    {
        return c.CanTeachSkill(skill);
    }

    /// <summary>
    /// A row is selectable only if its cost is at most the world gold and at least one active party
    /// member can learn the skill. An empty active party gives false.
    /// </summary>
    bool CanSelect(TrainerSkill skill)
    {
        // Check if the player has enough Gold & can learn the skill
        if (skill.Cost <= Game.World.Resources.Gold)
        {
            foreach (Character member in InteractingParty.ActiveMembers)
            {
                if (CanLearn(member, skill.Skill))
                    return true;
            }
        }
        return false;
    }
}
