/*
 * A tab where the player pays a cost to send one eligible hero alone into a trial dungeon for a
 * skill or class. UpdateCharacterList lists the living heroes of parties on this object's tile and
 * the town's heroes, minus those already holding the reward or failing the class restrictions.
 * CharacterSelected moves the hero into a new six-slot party, charges the cost and calls
 * EnterDungeon. EnterDungeon builds the dungeon, binds the party to the first player, sets
 * ExitDungeon as the end-of-adventure callback and disables this UI. ExitDungeon grants the
 * rewards or revives the hero, returns the hero to its previous party, rebuilds the list and tears
 * down the dungeon.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PromotionTrialTab : CharacterSelectTab
{
	public int DungeonLevel;
	public DungeonStyle DungeonType;
	public TownResources Cost;
	public Skill RewardSkill;
	public CharacterClass RewardClass;

	private Party m_party;
	private Party m_originalParty;

	private Dungeon m_dungeon;

	protected override bool CanSelectCharacter(Character hero)
	{
		// Whether a hero can be picked depends only on whether the world's resources cover Cost,
		// not on the hero.
		return Game.World.Resources >= Cost;
	}

	protected override void CharacterSelected(Character hero)
	{
		// The previous party is stored so that ExitDungeon can assign the hero back to it after
		// the trial.
		m_originalParty = hero.Party;
		m_party = new Party(6);
		m_party.AddToParty(hero, 0);

		Game.World.Resources -= Cost;
		EnterDungeon();
	}

	protected override TownResources GetCost(Character hero)
	{
		return Cost;
	}

	protected override void UpdateCharacterList()
	{
		m_activeHeroes = new List<Creature>();
		foreach(WorldParty p in Game.World.FindParties(WorldObject.Position))
		{
			m_activeHeroes.AddRange(p.Party.LivingMembers);
		}

		if(Town != null)
		{
			foreach(Creature c in Town.Heroes)
			{
				m_activeHeroes.Add(c);
			}
		}

		m_activeHeroes.RemoveAll(h => h == null || h.Skills.Contains(RewardSkill));

		if(null != RewardClass)
		{
			m_activeHeroes.RemoveAll(h => !RewardClass.MeetRestrictions(h as Character));
		}
	}

	private void BuildDungeon(int level)
	{
		// Build the dungeon
		Dungeon dungeon = GameObject.Find("Dungeon").GetComponent<Dungeon>();
		// The seed depends only on the tile and the level, so the same site and level give the
		// same seed. The multipliers exceed the int range, so the sum is computed as long and the
		// cast keeps its low 32 bits.
		dungeon.Seed = (int)(WorldObject.Position.X * 5463458053 + WorldObject.Position.Y * 5915587277 + level);
		dungeon.Level = level;
		dungeon.Style = DungeonType;
		dungeon.Mission = DungeonType.DefaultMission;
		dungeon.WorldPosition = new Point(-1, -1);

		m_dungeon = dungeon;

		//HACK send directly to build dungeon step, already have a character
		m_dungeon.BuildDungeon(1);
    }

	private void EnterDungeon()
	{
		BuildDungeon(DungeonLevel);

		//We don't have a selection screen, so assign character here
		m_dungeon.Players[0].gameObject.AddComponent("PartyComponent");
		m_dungeon.Players[0].GetComponent<PlayerHud>().Party = m_party;
		m_dungeon.Players[0].GetComponent<PlayerHud>().enabled = true;

		m_dungeon.Players[0].GetComponent<PartyComponent>().Party = m_party;

		MissionManager mm = GameObject.Find("AdventureManager").GetComponent<MissionManager>();
		mm.CurrentMission = MissionType.ClearMini;

		TurnManager tm = GameObject.Find("AdventureManager").GetComponent<TurnManager>();
		tm.AdventureType = IsTown ? AdventureType.Town : AdventureType.World;
		// ExitDungeon is called with the result when the adventure ends.
		tm.OnEndAdventure = ExitDungeon;

		Game.SetMode(GameMode.Adventure);

        EnableUI(false);
        enabled = false;
	}

	private void ExitDungeon(AdventureResult result)
	{
		if(result == AdventureResult.Completed)
		{
			foreach(Character hero in m_party.LivingMembers)
			{
				if(RewardSkill != null)
				{
					hero.Skills.Add(RewardSkill);
					hero.UpdateStats();
				}

				if(RewardClass != null)
				{
					RewardClass.SwitchClass(hero);
					Game.PromoteClass(RewardClass);
				}
			}

			DungeonWorldObject.ShowVictory(m_dungeon.Treasure);
		}
		else
		{
			foreach(Character hero in m_party.ActiveMembers)
			{
				// After a failed trial, heroes come back alive with at least 1 HP.
				hero.Stats.HP = Mathf.Max(hero.Stats.HP, 1);
				hero.Status = CreatureStatus.Alive;
			}

			DungeonWorldObject.ShowDefeat(result, "The monsters overwhelm you.\n\nThe trial administrators recover you from the dungeon.");
		}

		foreach(Character hero in m_party.ActiveMembers)
		{
			hero.Party = m_originalParty;
		}

		MissionManager mm = GameObject.Find("AdventureManager").GetComponent<MissionManager>();
		mm.CurrentMission = MissionType.Clear;

		// This runs after the rewards are granted, so heroes that just gained RewardSkill leave
		// the list.
		UpdateCharacterList();

		EnableUI(true);
		enabled = true;

		m_dungeon.DestroyDungeon();
		m_dungeon = null;
	}
}
