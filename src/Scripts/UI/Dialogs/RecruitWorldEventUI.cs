/*
 * A world-event dialog in which the chosen option can take on heroes. When stats are hidden, Start
 * gives each recruit choice a randomized gold price. ChoiceMade either opens a PlayerRecruitUI for
 * the first hero, with hiring done in its OnDone callback, or, for volunteer choices without
 * recruiting, puts every hero into the first town for free.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RecruitWorldEventUI : WorldEventUI
{
	public List<Character> Heroes;

	public RecruitWorldEventUI()
	{
	}

	protected override void Start()
	{
		base.Start();

		RecruitWorldEventType eventType = EventType as RecruitWorldEventType;
		for(int i = 0; i < m_choices.Count; i++)
		{
			if(eventType.RecruitChoices[i].Recruit && eventType.StatsHidden)
			{
				// The base price is 500 gold per level, counted from at least 1 after
				// CostAdjustment. The price is then shifted by up to plus or minus CostVariance
				// and truncated to whole tens. For example, level 3, adjustment 0, variance 0.2
				// and random 0.75 give 1500 + 1500 × 0.1 = 1650.
				float cost = Mathf.Max(1, eventType.CostAdjustment + Heroes[0].TotalLevel) * 500;
				cost += cost * (MyRandom.Value * eventType.CostVariance * 2 - eventType.CostVariance);
	
	        	int modCost = (int)cost;
				modCost /= 10;
				modCost *= 10;
				m_choices[i].Cost.Gold = modCost;
			}
		}
	}

	protected override void ChoiceMade(WorldEventChoice choice)
	{
		base.ChoiceMade(choice);

		RecruitWorldEventType eventType = EventType as RecruitWorldEventType;

		int index = System.Array.IndexOf(EventType.Choices, choice);
		RecruitEventChoice recruitChoice = eventType.RecruitChoices[index];

		if(recruitChoice.Recruit)
		{
			PlayerRecruitUI recruitDialog = UIManager.ShowDialog(eventType.RecruitUI) as PlayerRecruitUI;

			recruitDialog.BaseCharacter = Heroes[0];
			// Class change is blocked unless the hero still has the blank class.
			recruitDialog.PreventClassChange = Heroes[0].Class != ClassManager.Instance.BlankClass;

			// Volunteers and hidden-stat recruits show a price of 0 in the dialog.
			int gold = recruitChoice.Volunteer || eventType.StatsHidden ? 0 : Mathf.Max(1, eventType.CostAdjustment + Heroes[0].TotalLevel) * 500;
			recruitDialog.Cost = new TownResources { Gold = gold };
			recruitDialog.CanRefuse = true;
			
			recruitDialog.OnDone = () =>
			{
				// The dialog's Cost is what gets charged, so the price is only paid when OnDone
				// runs.
				Game.World.Resources -= recruitDialog.Cost;
				recruitDialog.SelectedCharacter.SetStartingEquipment();
				
				Town town = Game.World.Towns.First();
				town.AddHero(recruitDialog.SelectedCharacter);
				Game.HeroRecruited();
			};
			
			Destroy(gameObject);
		}
		else if(recruitChoice.Volunteer)
		{
			Town town = Game.World.Towns.First();
			foreach(Character character in Heroes)
			{
				character.SetStartingEquipment();
				
				// Try to add at a null hole in the array first
				int emptySlot;
				// A null hole in the town's hero list is reused before the list is made longer.
				if((emptySlot = town.Heroes.IndexOf(null)) != -1)
				{
					town.Heroes[emptySlot] = character;
				}
				else
				{
					// Otherwise, add to the end
					town.Heroes.Add(character);
				}
			}
		}
	}
	
	protected override void ApplyChoice(WorldEventChoice choice)
	{
		base.ApplyChoice(choice);
	}
}
