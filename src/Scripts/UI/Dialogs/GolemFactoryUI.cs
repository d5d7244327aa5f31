/*
 * Runs a building dialog that builds a new golem or upgrades an existing one, charging gold for
 * the changes. Start gathers every golem-class creature in the town's parties and hero slots. If
 * there are any, OnGUI shows a picker first; otherwise it goes straight to a fresh level-1 golem.
 * SetCharacter snapshots an existing golem and connects the attribute, stat and skill lists to
 * callbacks, each of which checks GetCost against the world's gold. OK pays and, for a new golem,
 * places it in the first town's hero slots; Cancel restores the snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GolemFactoryUI : BuildingDialogUI
{
	/// <summary>
	/// Class used to create a new golem and to rebuild a character at a chosen level in
	/// SetCharacterLevel.
	/// </summary>
	public CharacterClass BaseClass;
	public Rect PortraitArea;
	public Rect OverviewArea;
	public Rect UnderviewArea;
	public float TabX;
	public float TabY;
	public Rect CharacterSelectArea;
	public Rect CreateGolemArea;
	public Rect HeroArea;
	private ButtonInfo m_scrollLeft;
	private ButtonInfo m_scrollRight;

	public HeaderColumn[] AttributeColumns;
	public Rect AttributeArea;
	public HeaderColumn[] StatsColumns;
	public Rect StatsArea;
	public HeaderColumn[] SkillsColumns;
	public HeaderColumn[] SkillSelectColumns;
	public Rect SkillsKnownArea;
	public Rect SkillsSelectArea;
	public Rect SkillsTextArea;
	public List<TrainerClassSkill> LearnableSkills;

	private List<TrainerClassSkill> m_learnableSkills;
	private int m_firstLearnableSkill;
	/// <summary>
	/// -1 means no learnable skill is selected, and OnGUI shows a skill description only when this
	/// is not -1.
	/// </summary>
	private int m_selectedLearnableSkill = -1;

	/// <summary>
	/// Value the golem already had when editing began. GetCost subtracts it so an upgrade charges
	/// only for the difference; for a new golem it stays 0.
	/// </summary>
	private int BaseCost = 0;

	public int MaxAttribute = 999;
	private PlayerAttributeList m_attributes;
	/// <summary>
	/// Total attribute points bought in this session across all attributes. It drives the cost
	/// curve, not any single attribute.
	/// </summary>
	public int AttributePoints = 0;
	public int BaseAttributeCost = 50;

	public int MaxStat = 999;
	private PlayerStateList m_stats;
	public int StatPoints = 0;
	public int BaseStatCost = 50;

	public int LevelUpCost = 1000;
	/// <summary>
	/// Skills the golem knew before editing. The known-skill list refuses to select them, so they
	/// cannot be removed, and Cancel restores them.
	/// </summary>
	private List<Skill> m_originalSkills = new List<Skill>();

	private GolemFactoryTabs m_currentTab;
	private PlayerSkillList m_playerSkillList;

	private int m_originalLevel;
	private long m_originalXp;
	private CreatureAttributes m_originalAttributes;
	private CreatureState m_originalStatus;

	public Character Character { get; set; }

	public bool IsEditMode { get; set; }
	private ButtonInfo m_plusButton;
	private ButtonInfo m_minusButton;

	/// <summary>
	/// Total price of buying the given number of points, where each point beyond the first adds
	/// 0.5% to the price of all of them. With BaseAttributeCost 50: 1 point costs 50, 2 cost
	/// floor(100 × 1.005) = 100, and 3 cost floor(150 × 1.01) = 151. Zero points cost 0.
	/// </summary>
	public int GetAttributeCost(int points)
	{
		float mul = 1 + (Mathf.Max(0, points - 1) / 200.0f);
		return Mathf.FloorToInt(points * BaseAttributeCost * mul);
	}

	/// <summary>
	/// Same curve as GetAttributeCost, priced with BaseStatCost.
	/// </summary>
	public int GetStatsCost(int points)
	{
		float mul = 1 + (Mathf.Max(0, points - 1) / 200.0f);
		return Mathf.FloorToInt(points * BaseStatCost * mul);
	}

	// Use this for initialization
	private int m_firstHero;
	private System.Collections.Generic.List<Creature> m_golemList;
	private bool m_selectCharacterMode;
	void Start()
	{
		m_scrollLeft = GameUI.CreateButtonInfo("Scroll Left", IconTypes.ScrollLeft);
		m_scrollRight = GameUI.CreateButtonInfo("Scroll Right", IconTypes.ScrollRight);
		m_scrollLeft.Options = GameUI.ButtonOptions.ForceBackground;
		m_scrollRight.Options = GameUI.ButtonOptions.ForceBackground;
		var creatureList = new List<Creature>();
		foreach (var wParty in Game.World.FindPartiesInTown(Building.GetTown())) {
			creatureList.AddRange(wParty.Party.LivingMembers);
		}

		foreach (var hero in Building.GetTown().Heroes) {
			if (hero != null)
				creatureList.Add(hero);
		}
		// Keeps only creatures whose class name is exactly "Golem", whether they came from town
		// parties or the town's hero slots.
		creatureList.RemoveAll(h => { return h.Class.Name != "Golem"; });
		// With nothing to upgrade, the picker is skipped and a new golem is started at once.
		if (creatureList.Count == 0)
		{
			m_selectCharacterMode = false;
			SetCharacter(null);
		}
		else
		{
			m_golemList = creatureList;
			m_selectCharacterMode = true;
		}
	}

	private void SetCharacter(Character golem)
	{

		if (golem == null)
		{
			// A new golem is made at level 1 with every attribute from index 0 up to _End set to
			// 1.
			var settings = PortraitManager.Instance.CreateSettings("Golem");

			Character = Character.CreatePlayer(BaseClass, 1, null, settings);
			for (int i = 0; i < (int)Attribute._End; ++i)
			{
				Character.BaseAttributes.SetAttribute((Attribute)i, 1);
			}
			IsEditMode = false;
		}
		else
		{
			Character = golem;
			this.m_originalLevel = golem.Level;
			this.m_originalXp = golem.XP;
			this.m_originalSkills = new List<Skill>(golem.Skills);
			this.m_originalAttributes = golem.BaseAttributes.Clone();
			this.m_originalStatus = golem.BaseStats;
			IsEditMode = true;
			// BaseCost is cleared first so GetCost returns the golem's full current worth rather
			// than a difference. That worth then becomes the baseline, so the displayed price
			// starts from zero.
			BaseCost = 0;
			BaseCost = GetCost();
		}
		Character.UpdateStats();
		m_attributes = new PlayerAttributeList(Character, AttributeColumns);
		m_attributes.OnDecrementAttribute = DecrementAttribute;
		m_attributes.OnIncrementAttribute = IncrementAttribute;
		m_attributes.IconFormatter = AttributeIcons;

		m_stats = new PlayerStateList(Character, StatsColumns);
		m_stats.OnDecrementAttribute = DecrementStat;
		m_stats.OnIncrementAttribute = IncrementStat;
		m_stats.IconFormatter = AttributeStatIcons;


		m_playerSkillList = new PlayerSkillList(Character, SkillsColumns);
		// Removing a known skill then rebuilds the learnable list, because the removed skill or
		// the skills that depend on it may become learnable again.
		m_playerSkillList.OnUsed = skill => {
			Character.Skills.Remove(skill);
			m_playerSkillList.ClearSelection();
			Character.UpdateStats();
			SelectSkills();
		};
		m_playerSkillList.CanSelect = skill => {
			return !m_originalSkills.Contains(skill);
		};
		// Selecting a known skill clears the learnable-skill selection, so the description area
		// shows only one of the two.
		m_playerSkillList.OnSelected = selected => m_selectedLearnableSkill = -1;
		AttributePoints = 0;
		StatPoints = 0;
		m_plusButton = GameUI.CreateButtonInfo("Next Level " + LevelUpCost + " Gold", IconTypes.Plus);
		m_plusButton.Options = GameUI.ButtonOptions.FitIconWidth | GameUI.ButtonOptions.FitIconHeight | GameUI.ButtonOptions.Repeat;
		m_minusButton = GameUI.CreateButtonInfo("Previous Level", IconTypes.Minus);
		m_minusButton.Options = GameUI.ButtonOptions.FitIconWidth | GameUI.ButtonOptions.FitIconHeight | GameUI.ButtonOptions.Repeat;
		SelectSkills();
	}

	/// <summary>
	/// Walks the Previous chain upward from skill and returns true if check appears anywhere in it;
	/// it stops with false at the first null Previous.
	/// </summary>
	public bool IsAncestor(Skill skill, Skill check)
	{
		if (skill.Previous == check)
			return true;

		if (skill.Previous == null)
			return false;

		return IsAncestor(skill.Previous, check);
	}
	/// <summary>
	/// A skill qualifies only if it is not already known, its Previous (if any) is known, it is not
	/// an earlier tier of a known skill, and every requirement is known. For example, if the golem
	/// knows a skill whose Previous is X, then X is rejected.
	/// </summary>
	public bool CanSelectSkill(Skill skill)
	{
		if (Character.Skills.Contains(skill))
			return false;

		if (null != skill.Previous && !Character.Skills.Contains(skill.Previous))
			return false;

		foreach (var s in Character.Skills)
		{
			if (IsAncestor(s, skill))
				return false;
		}

		foreach (var req in skill.Requirements)
		{
			if (!Character.Skills.Contains(req))
				return false;
		}

		return true;
	}
	private void SelectSkills()
	{
		// Also requires the trainer level to be at or below the golem's current level, so the list
		// must be rebuilt after any level change.
		m_learnableSkills = LearnableSkills.Where((ls) => ls.Level <= Character.Level && CanSelectSkill(ls.Skill)).ToList();
	}

	/// <summary>
	/// Only points bought in this session can be removed (Mod &gt; 0), so the base value is never
	/// lowered.
	/// </summary>
	private void DecrementAttribute(ModifiedAttribute attr)
	{
		if (attr.Mod > 0)
		{
			attr.Mod--;
			AttributePoints--;
			Character.BaseAttributes.SetAttribute(attr.Attribute, attr.Base + attr.Mod);
			Character.UpdateStats();
		}

	}

	private void IncrementAttribute(ModifiedAttribute attr)
	{
		// Marginal price of one more point from the curve. With 2 points already bought it is 151
		// - 100 = 51 gold, and it must fit on top of the current total.
		int cost = GetAttributeCost(AttributePoints + 1) - GetAttributeCost(AttributePoints);
		if (attr.Mod < MaxAttribute && GetCost() + cost <= Game.World.Resources.Gold)
		{
			attr.Mod++;
			AttributePoints++;
			Character.BaseAttributes.SetAttribute(attr.Attribute, attr.Base + attr.Mod);
			Character.UpdateStats();
		}

	}

	/// <summary>
	/// Stat changes adjust only Mod and StatPoints; unlike attributes, nothing is written to the
	/// character here.
	/// </summary>
	private void DecrementStat(ModifiedState attr)
	{
		if (attr.Mod > 0)
		{
			attr.Mod--;
			StatPoints--;
		}
	}

	private void IncrementStat(ModifiedState attr)
	{
		int cost = GetStatsCost(StatPoints + 1) - GetStatsCost(StatPoints);
		if (attr.Mod < MaxStat && GetCost() + cost <= Game.World.Resources.Gold)
		{
			attr.Mod++;
			StatPoints++;
		}
	}

	/// <summary>
	/// Uses the same conditions as IncrementAttribute and DecrementAttribute, so each icon looks
	/// enabled exactly when a click would act. Columns other than "+" and "-" get null.
	/// </summary>
	private TextureAtlasEntry AttributeIcons(HeaderColumn column, ModifiedAttribute attr)
	{
		if (column.Name == "+")
		{
			int cost = GetAttributeCost(AttributePoints + 1) - GetAttributeCost(AttributePoints);
			if (attr.Mod < MaxAttribute && GetCost() + cost <= Game.World.Resources.Gold)
			{
				return GameUI.FindIcon(IconTypes.Plus);
			}
			else
			{
				return GameUI.FindIcon(IconTypes.PlusDisabled);
			}
		}
		if (column.Name == "-")
		{
			if (attr.Mod > 0)
			{
				return GameUI.FindIcon(IconTypes.Minus);
			}
			else
			{
				return GameUI.FindIcon(IconTypes.MinusDisabled);
			}
		}
		return null;
	}


	/// <summary>
	/// Stat counterpart of AttributeIcons, mirroring IncrementStat and DecrementStat.
	/// </summary>
	private TextureAtlasEntry AttributeStatIcons(HeaderColumn column, ModifiedState attr)
	{
		if (column.Name == "+")
		{
			int cost = GetStatsCost(StatPoints + 1) - GetStatsCost(StatPoints);
			if (attr.Mod < MaxStat && GetCost() + cost <= Game.World.Resources.Gold)
			{
				return GameUI.FindIcon(IconTypes.Plus);
			}
			else
			{
				return GameUI.FindIcon(IconTypes.PlusDisabled);
			}
		}
		if (column.Name == "-")
		{
			if (attr.Mod > 0)
			{
				return GameUI.FindIcon(IconTypes.Minus);
			}
			else
			{
				return GameUI.FindIcon(IconTypes.MinusDisabled);
			}
		}
		return null;
	}


	/// <summary>
	/// In edit mode, raising the level calls LevelUp on the same golem. Lowering it is allowed only
	/// down to the original level and copies level and base stats from a freshly built character.
	/// For a new golem the whole character is rebuilt at that level. In every case, attributes and
	/// name carry over, the lists are pointed at the result, and any skill whose trainer level
	/// exceeds the new level is dropped.
	/// </summary>
	private void SetCharacterLevel(int level)
	{
		Character character;
		if (IsEditMode)
		{
			if (Character.Level < level)
			{
				Character.LevelUp(null);
			}
			else
			{
				if (level >= m_originalLevel)
				{
					character = Character.CreatePlayer(BaseClass, level, Character.Skills, Character.Portrait);
					Character.Level = character.Level;
					Character.BaseStats = character.BaseStats;
				}
			}
			character = Character;
		}
		else
		{
			character = Character.CreatePlayer(BaseClass, level, Character.Skills, Character.Portrait);
		}
		character.Name = Character.Name;
		character.BaseAttributes = Character.BaseAttributes;
		character.UpdateStats();
		Character = character;
		m_attributes.m_player = Character;
		m_stats.m_player = Character;
		// Works on a copy so that skills can be removed while Character.Skills is being
		// enumerated; the copy is then assigned back.
		var skills = new List<Skill>(Character.SkillList.Skills);
		foreach (var skill in Character.Skills)
		{
			var trainerSkill = LearnableSkills.Find(ls => ls.Skill == skill);
			if (trainerSkill != null && trainerSkill.Level > level)
				skills.Remove(trainerSkill.Skill);
		}
		Character.SkillList.Skills = skills;
		m_playerSkillList.Skills = Character.Skills;
		SelectSkills();
	}

	/// <summary>
	/// Sum of the point curves, a per-level charge, and the trainer price of each known skill,
	/// minus BaseCost. Example: level 2, LevelUpCost 1000, 2 attribute points (100), no stat
	/// points, one 300-gold skill and BaseCost 0 gives 100 + 0 + 2000 + 300 = 2400. Skills not
	/// found in LearnableSkills add nothing.
	/// </summary>
	private int GetCost()
	{
		int skillCost = 0;
		foreach (var skill in Character.Skills)
		{
			var trainerSkill = LearnableSkills.Find(ls => ls.Skill == skill);
			if (trainerSkill != null)
				skillCost += trainerSkill.Cost;
		}
		return GetAttributeCost(AttributePoints) + GetStatsCost(StatPoints) + Character.Level * LevelUpCost + skillCost - BaseCost;
	}

	private void SelectCharacter()
	{
		GUI.Box(CharacterSelectArea, string.Empty);
		if (GameUI.TextButton(CreateGolemArea, "Construct New Golem", true))
		{
			m_selectCharacterMode = false;
			SetCharacter(null);
		}
		else
		{
			int height = 22;
			int profileWidth = (int)(GameUI.ProfileImageWidth + GameUI.ProfilePadding);
			int profileHeight = (int)(GameUI.ProfileImageHeight + GameUI.ProfilePadding + height);
			// Grid size is the number of whole profile cells that fit in HeroArea, using integer
			// truncation.
			int numHorizontal = (int)(HeroArea.width / profileWidth);
			int numVertical = (int)(HeroArea.height / profileHeight);

			Rect extents = GameUI.CenterRect(numHorizontal * profileWidth, numVertical * profileHeight, CharacterSelectArea.width, HeroArea.height);
			extents.x += HeroArea.x;
			extents.y = HeroArea.y + GameUI.ProfilePadding;
			GameUI.CenteredLabel(extents.center.x, extents.yMax, "Upgrade Golem");

			int maxDisplayed = numVertical * numHorizontal;
			bool leftEnabled = m_firstHero > 0;
			// Right scrolling is enabled while golems remain past the current page.
			bool rightEnabled = m_firstHero + maxDisplayed < m_golemList.Count;
			if (GameUI.Button(GameUI.ButtonSpacing, extents.y + 12, m_scrollLeft, leftEnabled ? GameUI.ButtonOptions.Normal : GameUI.ButtonOptions.Disabled))
			{
				m_firstHero -= maxDisplayed;
			}
			if (GameUI.Button(320 - GameUI.ButtonWidth - GameUI.ButtonSpacing, extents.y + 12, m_scrollRight, rightEnabled ? GameUI.ButtonOptions.Normal : GameUI.ButtonOptions.Disabled))
			{
				m_firstHero += maxDisplayed;
			}

			GameUI.BeginGroup(extents);
			for (int y = 0; y < numVertical; ++y)
			{
				float worldY = y * profileHeight;
				for (int x = 0; x < numHorizontal; ++x)
				{
					// Row-major index offset by the page start; cells past the end of the list
					// draw as disabled empty portraits.
					int index = x + (numHorizontal * y) + m_firstHero;
					Character character = (index < m_golemList.Count) ? (Character)m_golemList[index] : null;
					var mode = character != null ? GameUI.ProfileButtonMode.ShowLevelOnCharacter : GameUI.ProfileButtonMode.ShowPortrait;
					bool enabled = character != null;
					float worldX = x * profileWidth;
					if (GameUI.DrawProfile(character, worldX, worldY, mode, enabled))
					{
						m_selectCharacterMode = false;
						SetCharacter(character);
						break;
					}
				}
			}
			GameUI.EndGroup();
		}
	}

	private void OnGUI()
	{
		GameUI.Setup();
		if (m_selectCharacterMode)
		{
			SelectCharacter();
			return;
		}

		GUI.Box(OverviewArea, string.Empty);

		GameUI.DrawProfile(Character, OverviewArea.x + 8, OverviewArea.y + 2);
		GameUI.CenteredLabel(OverviewArea.x + OverviewArea.width * 0.5f, OverviewArea.y + OverviewArea.height * 0.5f, Character.Name + " the Golem");

		float buttonWidth = 48;
		float buttonHeight = 16;

		float x = TabX;
		foreach (GolemFactoryTabs tab in (GolemFactoryTabs[])Enum.GetValues(typeof(GolemFactoryTabs)))
		{
			if (GameUI.TextButton(new Rect(x, TabY, buttonWidth, buttonHeight), tab.ToString(), tab != m_currentTab))
			{
				m_firstLearnableSkill = 0;
				m_selectedLearnableSkill = -1;
				m_currentTab = tab;
				// Switching tabs resets the skill scroll and selection, and returning skips the
				// rest of this frame's drawing.
				return;
			}
			x += GameUI.ButtonSpacing + buttonWidth;
		}
		if (m_currentTab == GolemFactoryTabs.Attributes)
		{
			// The tooltip shows the price of the next attribute point, not the total price.
			GameUIEx.DrawListToolTip = item => (GetAttributeCost(AttributePoints + 1) - GetAttributeCost(AttributePoints)) + " Gold";
			m_attributes.Show(AttributeArea);
			m_stats.Show(StatsArea);
			var r = GUI.skin.box.border.Remove(StatsArea);
			var levelRect = GameUI.Label(r.x + 2, r.yMax - 16, "Level " + Character.Level);

			bool canLevelDown = Character.Level > 1;
			// Levelling up is capped at 50 and must be affordable on top of the current total.
			bool canLevelUp = Character.Level < 50 && GetCost() + LevelUpCost <= Game.World.Resources.Gold;
			if (IsEditMode)
			{
				// An existing golem cannot be taken below the level it had when editing began.
				canLevelDown = canLevelDown && Character.Level > m_originalLevel;
			}

			if (GameUI.Button(r.xMax - 14, levelRect.yMax - 16, m_minusButton, canLevelDown))
			{
				SetCharacterLevel(Character.Level - 1);
			}
			if (GameUI.Button(r.xMax, levelRect.yMax - 16, m_plusButton, canLevelUp))
			{
				SetCharacterLevel(Character.Level + 1);
			}
		}
		else if (m_currentTab == GolemFactoryTabs.Skills)
		{
			m_playerSkillList.Show(SkillsKnownArea, SkillsTextArea, m_selectedLearnableSkill == -1);
			GameUIEx.DrawList(GameUIEx.ListOptions.Default, SkillsSelectArea, SkillSelectColumns, (column, skill) =>
			{
				return column.Name == "Cost" ? skill.Cost.ToString() : skill.Skill.Name;
			}, null, m_learnableSkills, ref m_firstLearnableSkill, m_selectedLearnableSkill, null, selectedSkill =>
			{
				m_selectedLearnableSkill = selectedSkill;
				m_playerSkillList.ClearSelection();
				return;
			}, skill => Character.CanTeachSkill(skill.Skill) && GetCost() + skill.Cost <= Game.World.Resources.Gold, skill =>
			{
				Character.TeachSkill(skill.Skill, false);
				m_playerSkillList.Skills = Character.Skills;
				SelectSkills();
				// Teaching shrinks the learnable list, so the selected index is clamped back into
				// range.
				m_selectedLearnableSkill = Mathf.Clamp(m_selectedLearnableSkill, 0, m_learnableSkills.Count - 1);
				return;
			});

			if (m_selectedLearnableSkill != -1)
			{
				// Shown only while a learnable skill is selected, using the index that the list
				// callbacks keep in range.
				GUI.TextArea(SkillsTextArea, m_learnableSkills[m_selectedLearnableSkill].Skill.Description);
			}
		}
		GUI.Box(UnderviewArea, string.Empty);

		int cost = GetCost();
		// The price turns red when gold falls short, and the same check disables OK.
		bool canAfford = Game.World.Resources.Gold >= cost;
		if (!canAfford)
			GUI.color = Color.red;
		GameUI.CenteredLabel(UnderviewArea.x + UnderviewArea.width * 0.5f, UnderviewArea.y + UnderviewArea.height * 0.5f, (IsEditMode ? "Upgrade For: " : "Create For: ") + cost + " G");
		GUI.color = Color.white;
		Rect r2 = UnderviewArea;
		if (GameUI.Button(r2.xMax - GameUI.ButtonSpacing - GameUI.ButtonWidth, r2.yMax + GameUI.ButtonSpacing, GameUI.OkButton, canAfford))
		{
			// Gold is deducted once at confirmation. A new golem takes the first empty hero slot
			// of the first town, or is appended if there is none.
			Game.World.Resources.Gold -= cost;
			if (!IsEditMode)
			{
				var town = Game.World.Towns.First();
				var index = town.Heroes.IndexOf(null);
				if (index != -1)
				{
					town.Heroes[index] = Character;
				}
				else
				{
					town.Heroes.Add(Character);
				}
			}
			if (OnDone != null)
				OnDone();
			Destroy(gameObject);
			SteamStats.UnlockAchievement(SteamStats.Achievement.PromoteGolem);
			// Only a newly built golem gets the delivery announcement naming the first town.
			if (!IsEditMode)
			{
				var dialog = UIManager.ShowDialog(WorldUI.Instance.GeneralDialog) as AdventureDialogUI;
				dialog.Title = "Golem Created";
				dialog.Text = "You have ordered a new Golem to be constructred. This creature of stone, iron and magic will serve your well.\n\nYour Golem has been delivered to the town of " + Game.World.Towns[0].Name + ".";
			}
		}
		else if (GameUI.Button(r2.xMax - (GameUI.ButtonSpacing + GameUI.ButtonWidth) * 2, r2.yMax + GameUI.ButtonSpacing, GameUI.CancelButton))
		{
			// Edit mode restores the snapshot taken in SetCharacter. A new golem is simply
			// discarded; no gold was deducted, so there is nothing to refund.
			if (IsEditMode)
			{
				Character.SkillList.Skills = new List<Skill>(m_originalSkills);
				{
					Character.Level = m_originalLevel;
					Character.XP = m_originalXp;
					Character.BaseStats = m_originalStatus;
					Character.BaseAttributes = m_originalAttributes;
					Character.UpdateStats();
				}
			}
			if (OnCancel != null)
				OnCancel();
			Destroy(gameObject);
		}
	}
}
