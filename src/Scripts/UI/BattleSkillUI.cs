/*
 * Skill picker for one character, Executor, in battle. Start builds the category tabs, restores
 * the last used tab and fills m_items through SelectSkills; each OnGUI draws the list via the base
 * class, then the tabs, number and letter hotkeys, an MP preview of the selected skill, its
 * description and an optional auto-heal button. Clicking or using a row while the mouse is over
 * the Favourite column toggles the skill in the favourites list instead of using it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class BattleSkillUI : BattleMenuUI<Skill>
{
    public SkillType SkillMode;
    public Rect SkillDescriptionRect;
    public Rect TabRect;
    public bool AllowAutoHeal = false;

    private int m_currentTab;
    private ButtonInfo[] m_tabs;

    protected void Start()
    {
        // Resets scroll and selection before the list is filled.
        base.Start();

        m_tabs = new ButtonInfo[] {
            GameUI.CreateButtonInfo("All", GameUI.Icons, "skill_all"),
            GameUI.CreateButtonInfo("Combat", GameUI.Icons, "skill_combat"),
            GameUI.CreateButtonInfo("Heal", GameUI.Icons, "skill_heal"),
            GameUI.CreateButtonInfo("Buffs", GameUI.Icons, "skill_buff"),
            GameUI.CreateButtonInfo("Air", GameUI.Icons, "skill_air"),
            GameUI.CreateButtonInfo("Earth", GameUI.Icons, "skill_earth"),
            GameUI.CreateButtonInfo("Fire", GameUI.Icons, "skill_fire"),
            GameUI.CreateButtonInfo("Water", GameUI.Icons, "skill_water"),
            GameUI.CreateButtonInfo("Light", GameUI.Icons, "skill_light"),
            GameUI.CreateButtonInfo("Dark", GameUI.Icons, "skill_dark"),
            GameUI.CreateButtonInfo("Favourite", GameUI.Icons, "star")
            };

        foreach (ButtonInfo b in m_tabs) {
            // Each tab's Name is copied from ToolInfo; later code matches Name against
            // Executor.LastSkillCategory, "Favourite" and the category names.
            b.Name = b.ToolInfo;
        }

        int lastCategory = Array.FindIndex( m_tabs, t=>t.Name==Executor.LastSkillCategory );
        // With no matching saved name, the tab stays at index 0.
        if ( lastCategory != -1 ) {
            m_currentTab = lastCategory;
        }

        SelectSkills();
    }

    private void SelectSkills()
    {
        // The favourites tab skips the category filter; both branches keep only skills matching
        // SkillMode's bits that are neither passive nor status skills.
        if( m_tabs[m_currentTab].Name == "Favourite"){
            m_items = Executor.FavoriteSkills.Skills
                .Where( skill=> 
                    (skill.Type & SkillMode) != 0 &&
                    !( skill is PassiveSkill) &&
                    !skill.IsStatus ).ToList();
        } else {
            SkillCategory cat = GetCurrentCategory();
            m_items = Executor.Skills
                .Where( skill => 
                    (skill.Type & SkillMode) != 0 &&
                    (skill.Category & cat) != 0 &&
                    !( skill is PassiveSkill ) &&
                    !skill.IsStatus ).ToList();
        }
        // Saving the tab name lets the next menu open on this tab.
        Executor.LastSkillCategory = m_tabs[m_currentTab].Name;
    }

    protected override bool CanSelect(Skill skill)
    {
        return skill.CanExecute( Executor );
    }

    protected override void OnColumnSelected(HeaderColumn column)
    {
    }

    protected override string FormatColumn(HeaderColumn column, Skill skill)
    {
        switch (column.Name) {
            case "Index": {
                char key = GetAsciiKey( skill );
                // Rows past position 35 have no hotkey, shown as a blank.
                return key != 0 ? key.ToString() : string.Empty;
            }

            case "Skill":
                return skill.Name;

            case "Cost":
                return skill.GetMpCost( Executor ).ToString();

            case "Favourite":
                return string.Empty;

            default:
                return string.Empty;
        }
    }

    private SkillCategory GetCurrentCategory()
    {
        switch( m_tabs[m_currentTab].Name ) {
            case "All":
            default:
                // "Favourite" also lands here, but SelectSkills handles that tab before calling
                // this.
                return SkillCategory.Any;

            case "Heal":    return SkillCategory.Heal;
            case "Buffs":   return SkillCategory.Buff;
            case "Combat":  return SkillCategory.Combat;
            case "Air":     return SkillCategory.Air;
            case "Earth":   return SkillCategory.Earth;
            case "Fire":    return SkillCategory.Fire;
            case "Water":   return SkillCategory.Water;
            case "Light":   return SkillCategory.Light;
            case "Dark":    return SkillCategory.Dark;
        }
    }

    private void ToggleFavorites(Skill skill)
    {
        bool existing = Executor.FavoriteSkills.Skills.Contains( skill );
        if ( existing ) {
            Executor.FavoriteSkills.Skills.Remove( skill );
        } else {
            Executor.FavoriteSkills.Skills.Add( skill );
        }
    }

    protected override void SelectItem(int item)
    {
        int colindex = GameUIEx.GetHeaderIndex( SelectionWindow, Columns, GameUI.MousePosition );
        // A click in the Favourite column toggles the star and still selects the row.
        if ( Columns[ colindex ].Name == "Favourite" ) {
            ToggleFavorites( m_items[ item ] );
        }
        base.SelectItem(item);
    }

    protected override TextureAtlasEntry GetIcon(HeaderColumn column, Skill skill)
    {
        if ( column.Name == "Favourite"
            && Executor.FavoriteSkills.Skills.Contains( skill ) ) {
            return GameUI.FindIcon( IconTypes.Star );
        } else {
            return null;
        }
    }

    protected override void ItemUsed(Skill skill)
    {
        int colindex = GameUIEx.GetHeaderIndex( SelectionWindow, Columns, GameUI.MousePosition );
        // The index is range-checked, so a mouse outside every column counts as not favourite.
        bool favourite = colindex >= 0 && colindex < Columns.Length && Columns[colindex].Name == "Favourite";
        if ( favourite ) {
            ToggleFavorites( skill );
        } else {
            base.ItemUsed(skill);
        }
    }

    private Skill GetHealingSkill()
    {
        // Returns the first executor skill whose name matches, in list order, or null.
        string[] healSkillNames = new string[] { "Heal" };

        foreach ( string skillName in healSkillNames ) {
            Skill s = Executor.Skills.Find( sk=>sk.Name == skillName );
            if ( s != null ) {
                return s;
            }
        }

        return null;
    }

    protected override void OnGUI()
    {
        // A lower GUI.depth draws on top of OnGUI calls with a higher depth.
        GUI.depth = -5;
        base.OnGUI();

        GUI.Box( TabRect, string.Empty );
        float x = TabRect.x + GameUI.ButtonSpacing;
        float y = TabRect.y - 4;
        for( int i=0; i<m_tabs.Length; i++ ) {
            if ( GameUI.Button( x, y, m_tabs[i], i != m_currentTab ) ) {
                m_currentTab = i;
                SelectSkills();
                m_selectedItem = -1;
                m_firstItem = 0;
                // Changing tab replaces m_items, so selection and scroll are reset and the frame
                // ends before stale indices reach the code below.
                return;
            }
            // Each tab button takes 16 pixels plus spacing.
            x += 16 + GameUI.ButtonSpacing;
        }

        foreach ( Skill skill in m_items ) {
            if ( GameUI.KeyPressed( GetKey( skill ) ) && skill.CanExecute( Executor ) ) {
                // Hotkeys call base.ItemUsed directly, so they use the skill even when the mouse
                // is over the Favourite column.
                base.ItemUsed( skill );
            }
        }


        if ( SelectedItem != -1 ) {
            // Preview the MP left after the selected skill
            int index = Executor.Party.Members.IndexOf( Executor );
            int row = index/2;
            // Profiles sit two per row: even indices at OffsetX on the left, odd ones at 320 -
            // BattleProfileWidth - OffsetX; index 3 is row 1, right column.
            float profileX = (index%2) * (320 - GameUI.BattleProfileWidth) + GameUI.BattleProfileOffsetX * (1-(index%2)*2);
            float profileY = GameUI.BattleProfileHeight * row + GameUI.BattleProfileOffsetY;

            int oldMp = Executor.Stats.MP;
            // MP is lowered only for drawing and restored right after, showing the MP left after
            // the cost without spending it.
            Executor.Stats.MP -= m_items[ SelectedItem ].GetMpCost( Executor );

            GameUI.DrawBattleProfile( Executor, profileX, profileY, true, true, false);

            Executor.Stats.MP = oldMp;
        }


        GUI.TextArea( SkillDescriptionRect, SelectedItem == -1 ? string.Empty : m_items[ SelectedItem ].GetFullDescription( Executor ) );


        // Auto-heal button
        if ( AllowAutoHeal ) {
            bool shouldHeal = false;
            // The button is enabled only when some living member is below max HP and the heal
            // skill exists and can be cast.
            foreach (Creature c in Executor.Party.LivingMembers)
            {
                if (c.Stats.HP < c.Stats.MaxHP && c.Status == CreatureStatus.Alive) { shouldHeal = true; }
            }

            Skill s = GetHealingSkill();
            bool canHeal = s != null && s.CanExecute(Executor);
            if (GameUI.TextButton(new Rect(SkillDescriptionRect.x + SkillDescriptionRect.width * 0.5f - 32, SkillDescriptionRect.yMax, 64, 16), "Auto Heal", "Heal everyone in the party", shouldHeal && canHeal)) {
                // Repeats passes over the living members, healing each injured, targetable one
                // while the skill can still be cast; a pass that leaves anyone below max HP sets
                // shouldHeal for another pass.
                while (s.CanExecute(Executor) && shouldHeal)
                {
                    shouldHeal = false;
                    foreach (Creature c in Executor.Party.LivingMembers)
                    {
                        if (c.Stats.HP < c.Stats.MaxHP && s.CanExecute(Executor) && s.CanTarget(c)) {
                            List<Creature> target_array = new List<Creature>(); target_array.Add(c);
                            // PreExecute runs before Execute for each single-target cast.
                            s.PreExecute(null, Executor.TotalLevel, Executor, target_array);
                            s.Execute(null, Executor.TotalLevel, Executor, target_array, false);
                        }
                        if (c.Stats.HP < c.Stats.MaxHP) { shouldHeal = true; }
                    }
                }
            }

        }
    }
}
