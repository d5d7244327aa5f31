/*
 * Lists the heroes waiting at an inn and lets the player hire them. Start copies the inn's
 * recruits into a four-slot array and notes whether any slot is filled. OnGUI draws one profile
 * per slot, with a price under each occupied slot. Clicking a profile opens a PlayerRecruitUI
 * dialog, and its OnDone callback does the hiring. That callback charges the gold and removes the
 * hero from the inn. It then places the hero in a free party slot or, when the party is full, in
 * the first town, and clears the array slot.
 */
using System.Linq;
using UnityEngine;

public class InnRecruitTab : BuildingTab
{
	public PlayerRecruitUI RecruitDialog;
	public Rect RecruitRect;

	private InnWorldObject m_inn;
	private Party m_party;

	/// <summary>
	/// Holds exactly four slots. Slots beyond the inn's recruit count, and hired heroes, are null.
	/// </summary>
	private Character[] m_recruits;
	private bool m_hasHeroes;

	private void Start()
	{
		TabbedWorldUI ui = transform.parent.GetComponent<TabbedWorldUI>();
		m_inn = ui.WorldObject as InnWorldObject;
		m_party = ui.InteractingParty;
		
		m_recruits = new Character[4];
		for(int i = 0; i < m_inn.Recruits.Count; i++)
		{
			m_recruits[i] = m_inn.Recruits[i];
			m_hasHeroes = m_hasHeroes || m_inn.Recruits[i] != null;
		}
	}

	private void OnGUI()
	{
		GameUI.Setup();

		GUI.Box(TitleRect, Title);
		GUI.Box(TabRegion, string.Empty);

		// Title
		GameUI.Label(TabRegion.x + TabRegion.width / 2, TabRegion.y + 16, m_hasHeroes ?
					 "Heroes have gathered at this inn." : "This inn is empty.", TextAlignment.Center);

		// Heroes
		float x = RecruitRect.x;
		float y = RecruitRect.y;
		for(int i = 0; i < m_recruits.Length; i ++)
		{
			// The price is 750 gold per total level, so a level-2 hero costs 1500 G. An empty slot
			// costs 0, which also hides its price label.
			int cost = m_recruits[i] == null ? 0 : m_recruits[i].TotalLevel * 750;
			if(GameUI.DrawProfile(m_recruits[i], x, y,
                GameUI.ProfileButtonMode.Normal))
			{
				PlayerRecruitUI dialog = UIManager.ShowDialog(RecruitDialog) as PlayerRecruitUI;
				dialog.BaseCharacter = m_recruits[i];
				dialog.Cost = new TownResources
				{
					Gold = cost
				};
				dialog.CanRefuse = true;
				
				// cost is declared inside the loop, so each dialog's callback charges the price of
				// the hero that was clicked.
				dialog.OnDone = () =>
				{
					Game.World.Resources.Gold -= cost;
					dialog.SelectedCharacter.SetStartingEquipment();
					m_inn.Recruits.Remove(dialog.SelectedCharacter);
	
					// A party with fewer active members than slots has a null hole, which
					// IndexOf(null) finds for AddToParty.
					bool place = m_party.NumActiveMembers < m_party.NumMembers;
					if(place)
					{
						//find open spot in party
						int ind = m_party.Members.IndexOf(null);
						m_party.AddToParty(dialog.SelectedCharacter, ind);
					}
					else
					{
						Town town = Game.World.Towns.First();
						town.AddHero(dialog.SelectedCharacter);
					}
					
					//remove at that spot
					m_recruits[System.Array.IndexOf(m_recruits, dialog.SelectedCharacter)] = null;
					
					//check if no heroes remain
					m_hasHeroes = m_recruits.Where(h => h != null).Count() > 0;
					
					Game.HeroRecruited();
				};
			}

			if(cost > 0) //charge for recruitment
			{
				GameUI.Label(x + GameUI.ProfileWidth / 2, y + GameUI.ProfileHeight + GameUI.ProfilePadding / 2, cost + " G", TextAlignment.Center);
			}

			x += GameUI.ProfileWidth + GameUI.ProfilePadding;
		}
	}
}
