/*
 * A dialog that shows two entries of Parties side by side and lets the player rearrange heroes
 * between them. A click on a member in Default mode selects that member and switches to
 * ModifyParty. A second click on any slot, in either grid, swaps the two slots through SwapMember,
 * which clears the selection. The index m_leftPartyIndex or m_rightPartyIndex may equal
 * Parties.Count; that side then shows a Create Party button instead of a grid. Arrow buttons cycle
 * each side through the list without ever showing the same party on both sides. OK disbands empty
 * parties into the first town, calls OnDone and destroys the dialog.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ManagePartyUI : UIDialog
{
	private enum UIMode
	{
		Default,
		ModifyParty
	}

	public Rect BackgroundRect;

	public Vector2 LeftPartyPos;
	public Vector2 RightPartyPos;

	public ButtonInfo PrevPartyLeft;
	public ButtonInfo NextPartyLeft;

	public Vector2 PrevPartyLeftPos;
	public Vector2 NextPartyLeftPos;

	public ButtonInfo PrevPartyRight;
	public ButtonInfo NextPartyRight;

	public Vector2 PrevPartyRightPos;
	public Vector2 NextPartyRightPos;

	/// <summary>
	/// The two side indices are kept different from each other. The value Parties.Count means that
	/// side is an empty slot offering a new party.
	/// </summary>
	private int m_leftPartyIndex = 0;
	private int m_rightPartyIndex = 1;

	/// <summary>
	/// These are -1 when nothing is selected. Otherwise m_selectedParty is the list index of the
	/// side holding m_selectedMember.
	/// </summary>
	private int m_selectedMember = -1;
	private int m_selectedParty = -1;

	private UIMode m_mode = UIMode.Default;

	public List<WorldParty> Parties;

	public ManagePartyUI()
	{
	}

	private WorldParty LeftParty
	{
		get
		{
			// An index of -1 or one past the end yields null, which DrawPartyGrid turns into the
			// Create Party button.
			if(m_leftPartyIndex == -1 || m_leftPartyIndex == Parties.Count)
				return null;
			return Parties[m_leftPartyIndex];
		}
	}
	private WorldParty RightParty
	{
		get
		{
			if(m_rightPartyIndex == -1 || m_rightPartyIndex == Parties.Count)
				return null;
			return Parties[m_rightPartyIndex];
		}
	}

	/// <summary>
	/// Returns the clicked slot index, -1 for no click, or -2 when a new party was created and
	/// appended to Parties. Slots are laid out in two columns; slot 3, for example, goes to row 1,
	/// column 1.
	/// </summary>
	private int DrawPartyGrid(WorldParty party, WorldParty otherParty, bool editing, int selectedPlayer, float partyX, float partyY)
	{
		if(party == null)
		{
			Rect partyButtonRect = new Rect(partyX, partyY,
				2 * GameUI.ProfileWidth + 1 * GameUI.ProfilePadding,
				3 * GameUI.ProfileHeight + 2 * GameUI.ProfilePadding);
			if(party == null)
			{
				// The Create Party button is only offered while the world holds fewer than 6
				// parties. Otherwise a disabled notice is shown.
				if(Game.World.Parties.Count < 6)
				{
					if(GUI.Button(partyButtonRect, "Create Party"))
					{
						// The new party is placed at the other side's position and gets 0 movement
						// points.
						WorldParty p = Game.World.AssembleParty(new Party(6), otherParty.Position);
						p.MovementPoints = 0;
						Parties.Add(p);
						return -2;
					}
				}
				else
				{
					GameUI.TextButton(partyButtonRect, "Max Party\nCount Reached", false);
				}
			}

			return -1;
		}

		for (int i = 0; i < party.Party.NumMembers; i++)
		{
			// Slots beyond the Members list are drawn as empty profiles.
			Character c = i < party.Party.Members.Count ? party.Party.Members[i] as Character : null;
			float profileY = partyY + (i / 2) * (GameUI.ProfileHeight + GameUI.ProfilePadding);
			float profileX = partyX + (i % 2) * (GameUI.ProfileWidth + GameUI.ProfilePadding);

			if(m_mode == UIMode.Default)
			{
				if(GameUI.DrawProfile(c, profileX, profileY, GameUI.ProfileButtonMode.Both))
				{
					m_mode = UIMode.ModifyParty;
					return i;
				}
			}
			else if(m_mode == UIMode.ModifyParty)
			{
				if(c == null)
				{
					GameUI.EmptyHeroText = "Move";
				}

				GameUI.ProfileButtonMode mode = GameUI.ProfileButtonMode.Normal | GameUI.ProfileButtonMode.Empty | GameUI.ProfileButtonMode.Darkened;
				// While modifying, slots are shown darkened unless they are hovered or hold the
				// current selection, which are drawn highlighted.
				if(new Rect(profileX, profileY, GameUI.ProfileWidth, GameUI.ProfileHeight).Contains(GameUI.MousePosition) || selectedPlayer == i)
				{
					mode = GameUI.ProfileButtonMode.Both;
				}
				if(GameUI.DrawProfile(c, profileX, profileY, mode))
				{
					return i;
				}
			}
		}

		return -1;
	}
	
	/// <summary>
	/// The slots are swapped by reference, and every non-null creature is pointed back at its new
	/// party. One party with two indices also works, for reordering within a party. Each swap ends
	/// the edit and returns to Default mode.
	/// </summary>
	private void SwapMember(WorldParty p0, int i0, WorldParty p1, int i1)
	{
		Creature temp = p0.Party.Members[i0];
		p0.Party.Members[i0] = p1.Party.Members[i1];
		p1.Party.Members[i1] = temp;

		if(p0.Party.Members[i0] != null)
			p0.Party.Members[i0].Party = p0.Party;
		if(p1.Party.Members[i1] != null)
			p1.Party.Members[i1].Party = p1.Party;

		m_selectedParty = -1;
		m_selectedMember = -1;
		m_mode = UIMode.Default;
	}

	void OnGUI()
	{
		GameUI.Setup();

		GUI.Box(BackgroundRect, string.Empty);

		int index = DrawPartyGrid(
			LeftParty, RightParty,
			m_selectedMember != -1, m_selectedParty == m_leftPartyIndex ? m_selectedMember : -1,
			LeftPartyPos.x, LeftPartyPos.y);
		if(index >= 0)
		{
			if(m_selectedParty == m_leftPartyIndex)
			{
				SwapMember(LeftParty, index, LeftParty, m_selectedMember);
			}
			else if(m_selectedParty != -1)
			{
				SwapMember(LeftParty, index, RightParty, m_selectedMember);
			}
			else
			{
				m_selectedParty = m_leftPartyIndex;
				m_selectedMember = index;
			}
		}
		else if(index == -2)
		{
			if(m_leftPartyIndex == m_selectedParty)
			{
				m_selectedParty = -1;
				m_selectedMember = -1;
			}
			m_leftPartyIndex = Parties.Count - 1;
		}

		index = DrawPartyGrid(
			RightParty, LeftParty,
			m_selectedMember != -1, m_selectedParty == m_rightPartyIndex ? m_selectedMember : -1,
			RightPartyPos.x, RightPartyPos.y);
		if(index >= 0)
		{
			if(m_selectedParty == m_rightPartyIndex)
			{
				SwapMember(RightParty, index, RightParty, m_selectedMember);
			}
			else if(m_selectedParty != -1)
			{
				SwapMember(RightParty, index, LeftParty, m_selectedMember);
			}
			else
			{
				m_selectedParty = m_rightPartyIndex;
				m_selectedMember = index;
			}
		}
		else if(index == -2)
		{
			if(m_rightPartyIndex == m_selectedParty)
			{
				m_selectedParty = -1;
				m_selectedMember = -1;
			}
			m_rightPartyIndex = Parties.Count - 1;
		}

		// Move between parties
		if(GameUI.Button(PrevPartyLeftPos.x, PrevPartyLeftPos.y, PrevPartyLeft,
			       Parties.Count > 2 && m_selectedParty != m_leftPartyIndex))
		{
			if(m_selectedParty == m_leftPartyIndex)
			{
				m_selectedParty = -1;
				m_selectedMember = -1;
				m_mode = UIMode.Default;
			}
			do
			{
				// This steps back with wrap-around and skips the index shown on the other side;
				// e.g. left 0, right 1, count 3 gives (0-1+3)%3 = 2.
				m_leftPartyIndex = (m_leftPartyIndex - 1 + Parties.Count) % Parties.Count;
			}
			while(m_leftPartyIndex == m_rightPartyIndex);
		}
		if(GameUI.Button(NextPartyLeftPos.x, NextPartyLeftPos.y, NextPartyLeft,
			       Parties.Count > 2 && m_selectedParty != m_leftPartyIndex))
		{
			if(m_selectedParty == m_leftPartyIndex)
			{
				m_selectedParty = -1;
				m_selectedMember = -1;
				m_mode = UIMode.Default;
			}
			do
			{
				m_leftPartyIndex = (m_leftPartyIndex + 1) % Parties.Count;
			}
			while(m_leftPartyIndex == m_rightPartyIndex);
		}

		if(GameUI.Button(PrevPartyRightPos.x, PrevPartyRightPos.y, PrevPartyRight,
			       Parties.Count > 2 && m_selectedParty != m_rightPartyIndex))
		{
			if(m_selectedParty == m_rightPartyIndex)
			{
				m_selectedParty = -1;
				m_selectedMember = -1;
				m_mode = UIMode.Default;
			}
			do
			{
				m_rightPartyIndex = (m_rightPartyIndex - 1 + Parties.Count) % Parties.Count;
			}
			while(m_leftPartyIndex == m_rightPartyIndex);
		}
		if(GameUI.Button(NextPartyRightPos.x, NextPartyRightPos.y, NextPartyRight,
			       Parties.Count > 2 && m_selectedParty != m_rightPartyIndex))
		{
			if(m_selectedParty == m_rightPartyIndex)
			{
				m_selectedParty = -1;
				m_selectedMember = -1;
				m_mode = UIMode.Default;
			}
			do
			{
				m_rightPartyIndex = (m_rightPartyIndex + 1) % Parties.Count;
			}
			while(m_leftPartyIndex == m_rightPartyIndex);
		}

		// OK button
		if(GameUI.Button(
			BackgroundRect.x + (BackgroundRect.width - GameUI.ButtonWidth) / 2, 
			BackgroundRect.y + BackgroundRect.height - GameUI.ButtonHeight - GameUI.ButtonSpacing,
			GameUI.OkButton))
		{
			//delete empty parties
			foreach(WorldParty party in Parties)
			{
				if(party != null && party.Party.IsEmpty)
					Game.World.DisassembleParty(party, Game.World.Towns.First());
			}
			if(OnDone != null)
				OnDone();
			Destroy(gameObject);
		}
	}
}
