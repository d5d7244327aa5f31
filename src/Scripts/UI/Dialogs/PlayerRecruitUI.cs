/*
 * Presents a recruit before they join. A level-1 Human with the blank class is shown as four
 * copies built with different classes to choose from; any other recruit is shown as a single
 * character. Start fills CharacterChoices and a parallel m_skillLists, and SelectedCharacterIndex
 * picks the entry shown in both. Each OnGUI pass draws a summary line, a tab row switching between
 * a stats view and a skill list, and a gold cost tinted red when unaffordable. It also draws OK
 * and optional Cancel buttons that fire OnDone or OnCancel and destroy the dialog, and it calls
 * OnGuiCallback, if set, at the end of every pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerRecruitUI : UIDialog {
    public Rect OverviewArea;
    public Rect StatsArea;
    public Rect DialogArea;
    public Rect ProfileArea;
    public Rect ButtonArea;
    public Rect SkillListArea;
    public Rect SkillTextArea;
    /// <summary>
    /// Source of the single choice, or the template whose name, level, skills, portrait and base
    /// attributes are copied into each class candidate.
    /// </summary>
    public Character BaseCharacter;
    /// <summary>
    /// When true, the class choice is never offered, even for a recruit that would otherwise
    /// qualify.
    /// </summary>
    public bool PreventClassChange;
    public bool CanRefuse;
    public TownResources Cost;
    public Action<PlayerRecruitUI> OnGuiCallback;
    /// <summary>
    /// Rebuilt in Start; its order matches m_skillLists and the profile grid, so one index selects
    /// the same candidate everywhere.
    /// </summary>
    public List<Character> CharacterChoices;
    private PlayerRecruitTabs m_currentTab;
    private List<PlayerSkillList> m_skillLists;
    public string RecruitMessagePrefix = string.Empty;
    /// <summary>
    /// -1 means unset; Start turns it into 0, while a value set beforehand is kept.
    /// </summary>
    public int SelectedCharacterIndex = -1;
    public float StatsPadding = 4f;
    public float StatsRightColumn = 60f;
    public float StatsDiffOffset = 24f;
    public float StatsLineSize = 14f;
    public float StatsLineSpacing = 1f;
    public float StatsWidth = 120f;
    public float TabX = 80f;
    public float TabY = 120f;
    public HeaderColumn[] SkillColumns;
    /// <summary>
    /// Has no bounds check, so it relies on Start having replaced -1 and on the index staying
    /// within CharacterChoices.
    /// </summary>
    public Character SelectedCharacter {
        get {
            return this.CharacterChoices[this.SelectedCharacterIndex];
        }
    }
    private void Start() {
        this.CharacterChoices = new List<Character>();
        this.m_skillLists = new List<PlayerSkillList>();
        // All four conditions must hold for the class choice: class change allowed, level 1, race
        // "Human" and the blank class. Anything else shows the recruit as is.
        if (!this.PreventClassChange && this.BaseCharacter.Level == 1 && this.BaseCharacter.Portrait.Parts.Race == "Human" && this.BaseCharacter.Class == ClassManager.Instance.BlankClass) {
            this.RecruitMessagePrefix = "Choose a class for " + this.BaseCharacter.Name + "\n";
            CharacterClass[] classes = new CharacterClass[] {
                ClassManager.Instance.FindClass("Fighter"),
                ClassManager.Instance.FindClass("Rogue"),
                ClassManager.Instance.FindClass("Mage"),
                ClassManager.Instance.FindClass("Priest")
            };
            // The loop bound matches the four classes above, one candidate per class in this
            // order.
            for (int i = 0; i < 4; i++) {
                Character character = Character.CreatePlayer(classes[i], this.BaseCharacter.Level, this.BaseCharacter.Skills, this.BaseCharacter.Portrait, null);
                // Each candidate gets its own Clone of the base attributes rather than the base
                // character's object, and UpdateStats then recomputes stats from them.
                character.BaseAttributes = this.BaseCharacter.BaseAttributes.Clone();
                character.UpdateStats();
                character.Name = this.BaseCharacter.Name;
                this.CharacterChoices.Add(character);
                this.m_skillLists.Add(new PlayerSkillList(character, this.SkillColumns));
                // Stats are recomputed again after the skill list is built, and Heal follows so it
                // acts on the final stats.
                character.UpdateStats();
                character.Heal();
            }
        } else {
            // The base character itself is shown, not a copy, so the single choice is the object
            // that was passed in.
            this.CharacterChoices.Add(this.BaseCharacter);
            this.m_skillLists.Add(new PlayerSkillList(this.BaseCharacter, this.SkillColumns));
        }
        if (this.SelectedCharacterIndex == -1) {
            this.SelectedCharacterIndex = 0;
        }
    }
    /// <summary>
    /// Lays out rows at a fixed step of StatsLineSpacing + StatsLineSize, with name labels at
    /// StatsPadding and values at StatsRightColumn. With the defaults, HP sits at y 4, MP at 19,
    /// and after the extra 4-pixel gap the first attribute at 38. Each row registers a tooltip over
    /// the union of its two labels.
    /// </summary>
    private void DrawStats(Rect statsArea) {
        // The group is the stats box minus the skin's box border, so the coordinates below are
        // relative to its inner corner.
        GameUI.BeginGroup(GUI.skin.box.border.Remove(statsArea));
        float y = this.StatsPadding;
        float left = this.StatsPadding;
        float x = this.StatsRightColumn;
        Rect nameRect = GameUI.Label(left, y, "HP");
        Rect valueRect = GameUI.Label(x, y, this.SelectedCharacter.Stats.MaxHP.ToString());
        ToolTipUI.SetToolTip(RectEx.Union(nameRect, valueRect), PlayerInventoryHud.GetHpToolTip());
        y += this.StatsLineSpacing + this.StatsLineSize;
        nameRect = GameUI.Label(left, y, "MP");
        valueRect = GameUI.Label(x, y, this.SelectedCharacter.Stats.MaxMP.ToString());
        ToolTipUI.SetToolTip(RectEx.Union(nameRect, valueRect), PlayerInventoryHud.GetMpToolTip());
        y += this.StatsLineSpacing + this.StatsLineSize;
        y += 4f;
        // Walks every Attribute value below _End in enum order, one row each.
        for (int i = 0; i < (int)Attribute._End; i++) {
            Attribute attribute = (Attribute)i;
            nameRect = GameUI.Label(left, y, PlayerInventoryHud.GetAttributeNameShort(attribute));
            valueRect = GameUI.Label(x, y, this.SelectedCharacter.Attributes.GetAttribute(attribute).ToString());
            ToolTipUI.SetToolTip(RectEx.Union(nameRect, valueRect), PlayerInventoryHud.GetAttributeToolTip(attribute));
            y += this.StatsLineSpacing + this.StatsLineSize;
        }
        GameUI.EndGroup();
    }
    private void DrawProfile() {
        GUI.Box(this.ProfileArea, string.Empty);
        Rect rect = GUI.skin.box.border.Remove(this.ProfileArea);
        // Several choices are laid out in a grid two cells wide, each cell half of the inner area.
        // i % 2 picks the column and i / 2 the row, so with four candidates index 3 lands
        // bottom-right.
        if (this.CharacterChoices.Count > 1) {
            float cellWidth = rect.width / 2f;
            float cellHeight = rect.height / 2f;
            for (int i = 0; i < this.CharacterChoices.Count; i++) {
                Rect profileRect = GameUI.CenterRect(GameUI.ProfileWidth, GameUI.ProfileHeight, cellWidth, cellHeight);
                profileRect.x += rect.x + cellWidth * (i % 2);
                profileRect.y += rect.y + cellHeight * (i / 2);
                GameUI.ProfileButtonMode profileButtonMode = GameUI.ProfileButtonMode.Normal;
                // Candidates other than the selected one are drawn darkened; clicking any profile
                // makes it the selection.
                if (this.SelectedCharacterIndex != i) {
                    profileButtonMode |= GameUI.ProfileButtonMode.DarkenedFG;
                }
                if (GameUI.DrawProfile(this.CharacterChoices[i], profileRect.x, profileRect.y, profileButtonMode)) {
                    this.SelectedCharacterIndex = i;
                }
            }
        } else {
            // A single recruit is centred in the full ProfileArea, with StatsPadding added to the
            // profile size, and its profile click is ignored.
            Rect profileRect = GameUI.CenterRect(GameUI.ProfileWidth + this.StatsPadding, GameUI.ProfileHeight + this.StatsPadding, this.ProfileArea.width, this.ProfileArea.height);
            profileRect.x += this.ProfileArea.x;
            profileRect.y += this.ProfileArea.y;
            GameUI.DrawProfile(this.BaseCharacter, profileRect.x, profileRect.y);
        }
    }
    private void OnGUI() {
        GameUI.Setup();
        GUI.depth = -10;
        RectOffset border = GUI.skin.box.border;
        GUI.Box(this.OverviewArea, string.Empty);
        GUI.Box(this.DialogArea, string.Empty);
        // Placed inside the border-trimmed overview box, inset by ButtonSpacing horizontally and 2
        // pixels down.
        GameUI.Label(border.Remove(this.OverviewArea).x + GameUI.ButtonSpacing, border.Remove(this.OverviewArea).y + 2f, this.SelectedCharacter.Name + " is a level " + this.SelectedCharacter.Level + " " + this.SelectedCharacter.ClassName);
        // The recruit message and profile portraits appear only on the stats tab.
        if (this.m_currentTab == PlayerRecruitTabs.Stats) {
            GameUI.Label(this.DialogArea.center.x, border.Remove(this.DialogArea).y + 2f, this.RecruitMessagePrefix, TextAlignment.Center);
            this.DrawProfile();
        }
        // Uses TownResources' comparison against the world's resources; the result both tints the
        // cost and enables the OK button.
        bool canAfford = this.Cost <= Game.World.Resources;
        if (canAfford) {
            GUI.contentColor = Color.white;
        } else {
            GUI.contentColor = Color.red;
        }
        if (this.Cost.Gold > 0) {
            GameUI.Label(border.Remove(this.OverviewArea).xMax - GameUI.ButtonSpacing, border.Remove(this.OverviewArea).yMax - 16f, this.Cost.Gold + " G", TextAlignment.Right);
        }
        // Reset here so the red tint only affects the cost label.
        GUI.contentColor = Color.white;
        GUI.Box(this.ButtonArea, string.Empty);
        float tabX = this.TabX;
        float tabWidth = 48f;
        // Draws two tab buttons from enum values 0 and 1, stepping right by tab width plus
        // ButtonSpacing; the third argument is false for the tab already shown.
        for (int i = 0; i < 2; i++) {
            PlayerRecruitTabs playerRecruitTabs = (PlayerRecruitTabs)i;
            if (GameUI.TextButton(new Rect(tabX, this.TabY, 48f, 16f), playerRecruitTabs.ToString(), playerRecruitTabs != this.m_currentTab)) {
                this.m_currentTab = playerRecruitTabs;
                // Returning after a tab switch skips the rest of this pass; the new tab is drawn
                // on the next one.
                return;
            }
            tabX += GameUI.ButtonSpacing + tabWidth;
        }
        if (this.m_currentTab == PlayerRecruitTabs.Stats) {
            GUI.Box(this.StatsArea, string.Empty);
            this.DrawStats(this.StatsArea);
        } else if (this.m_currentTab == PlayerRecruitTabs.Skills) {
            // Uses the same index as the profiles, so the skill list follows the selected
            // candidate.
            this.m_skillLists[this.SelectedCharacterIndex].Show(this.SkillListArea, this.SkillTextArea);
        }
        Rect rect = GUI.skin.box.border.Remove(this.ButtonArea);
        // OK sits in the bottom-right of the trimmed button box and is clickable only when the
        // cost is affordable.
        if (GameUI.Button(rect.xMax - GameUI.ButtonSpacing - GameUI.ButtonWidth, rect.yMax - GameUI.ButtonSpacing - GameUI.ButtonHeight, GameUI.OkButton, canAfford)) {
            if (this.OnDone != null) {
                this.OnDone();
            }
            UnityEngine.Object.Destroy(base.gameObject);
        } else if (this.CanRefuse && GameUI.Button(rect.xMax - (GameUI.ButtonSpacing + GameUI.ButtonWidth) * 2f, rect.yMax - GameUI.ButtonSpacing - GameUI.ButtonHeight, GameUI.CancelButton)) {
            if (this.OnCancel != null) {
                this.OnCancel();
            }
            UnityEngine.Object.Destroy(base.gameObject);
        }
        // Runs after the buttons, even in the pass where the dialog was destroyed, since Unity
        // defers the destruction to the end of the frame.
        if (this.OnGuiCallback != null) {
            this.OnGuiCallback(this);
        }
    }
}
