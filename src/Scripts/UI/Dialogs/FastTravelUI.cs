/*
 * Fast travel dialog for a town: it lists the world parties standing in the current town and every
 * other owned town as a paged grid of buttons. Each town shows its gold cost from CalculateCost,
 * in red when unaffordable. Clicking an affordable town spends the gold, moves the selected party
 * there, zeroes its movement points, clears its path, fires OnMoved and destroys the dialog.
 * m_towns and m_townButtons are built together, so one index refers to both a town and its button.
 */
using System.Collections.Generic;
using UnityEngine;

public class FastTravelUI : BuildingDialogUI
{
	public System.Action OnMoved;
	public Rect InfoRect;
	public Rect PartyRect;
	public Rect TownRect;
	public AnimatedTextureAtlas WorldTiles;
	public Vector2 WorldResourcePosition;
	public float ScrollRightOffset;
	public float ScrollLeftOffset;

	private ButtonInfo m_scrollLeft;
	private ButtonInfo m_scrollRight;
	private List<WorldParty> m_parties;
	/// <summary>
	/// Index into m_parties of the party that will travel, chosen by clicking its leader's
	/// portrait.
	/// </summary>
	private int m_selectedParty = 0;
	/// <summary>
	/// Index in m_towns of the first town drawn; moved by maxCount per page.
	/// </summary>
	private int m_firstTown = 0;
	private List<ButtonInfo> m_townButtons;
	private List<Town> m_towns;

	public WorldParty SelectedParty
	{
		get { return m_parties[m_selectedParty]; }
	}

	private void Start()
	{
        m_scrollLeft = GameUI.CreateButtonInfo("Scroll Left", IconTypes.ScrollLeft);
        m_scrollRight = GameUI.CreateButtonInfo("Scroll Right", IconTypes.ScrollRight);
		m_parties = Game.World.FindPartiesInTown(TownUI.Town);
		SetTownButtons();
	}

	private void SetTownButtons()
	{
		m_townButtons = new List<ButtonInfo>();
		m_towns = new List<Town>();
		foreach(Town town in Game.World.Towns)
		{
			if(town == TownUI.Town || !town.Owned)
				continue;

			m_towns.Add(town);
			
			AnimatedTextureAtlas atlas = FlowController.Instance.WorldTextures;
			// The town's current icon animation is found in the world atlas, and its first frame
			// becomes the button image on WorldTiles.
			TextureAnimationEntry tile = atlas.Animations[town.Type.IconAnimations[town.Icon]];
			
			m_townButtons.Add(GameUI.CreateButtonInfo(string.Empty, town.Name, WorldTiles, tile.Frames[0], KeyCommand.None));
		}
	}

	private int CalculateCost(Town fromTown, Town toTown)
	{
		int distance = fromTown.Position.Distance(toTown.Position);

		Building fromStables = fromTown.Buildings.Find(b => b.Type.Name == "Stables");
		Building toStables = toTown.Buildings.Find(b => b.Type.Name == "Stables");
		// Each end with Stables removes 10 * (1 + level) percent from 50 gold per distance unit:
		// level 1 at the origin and level 0 at the destination give discount 30, (5000 - 1500) /
		// 100 = 35 per unit, so distance 4 costs 140; with no stables it is 50 per unit.
		int baseCost = 50;
		int discount = 0;
		if(fromStables != null) discount += 10 * (1 + fromStables.Level);
		if(toStables != null) discount += 10 * (1 + toStables.Level);
		int finalCost = (100 * baseCost - discount * baseCost) / 100;

		return distance * finalCost;
	}

	private void OnGUI()
	{
		GameUI.Setup();

		GameUI.ShowWorldResources(Game.World.Resources, WorldResourcePosition.x, WorldResourcePosition.y);

		GUI.Box(PartyRect, string.Empty);
		Rect rcParty = GUI.skin.box.border.Remove(PartyRect);

		for(int p = 0; p < m_parties.Count; ++p)
		{
			float px = rcParty.x + GameUI.ButtonSpacing + p * (GameUI.ProfileWidth + GameUI.ButtonSpacing);
			float py = rcParty.y;
			WorldParty wparty = m_parties[p];
			GameUI.ProfileButtonMode mode = GameUI.ProfileButtonMode.Normal;
			if(p != m_selectedParty)
				mode = GameUI.ProfileButtonMode.NormalDark;
			// Clicking a leader's portrait selects that party and returns, skipping the rest of
			// this frame.
			if(GameUI.DrawProfile(wparty.Party.Leader as Character, px, py, mode | GameUI.ProfileButtonMode.NoText, true, wparty.BackgroundImage))
			{
				m_selectedParty = p;
				return;
			}
		}

		GUI.Box(TownRect, string.Empty);
		Rect rcTowns = GUI.skin.box.border.Remove(TownRect);

		float hspace = GameUI.ButtonWidth + GameUI.ButtonSpacing * 3;
		float vspace = GameUI.ButtonHeight + GameUI.ButtonSpacing + 10; // 10 for resource display
		
		// Towns per page = whole columns times whole rows that fit; 3 columns by 2 rows gives 6,
		// the step used by both scroll buttons.
		int maxCount = (int)(rcTowns.width/hspace) * (int)(rcTowns.height/vspace);

		if(GameUI.Button(TownRect.x + ScrollLeftOffset, TownRect.y + (TownRect.height - GameUI.ButtonHeight)*0.5f, m_scrollLeft, m_firstTown > 0 ? GameUI.ButtonOptions.Normal : GameUI.ButtonOptions.Disabled))
		{
			m_firstTown -= maxCount;
		}
		// Holds the index of the last town drawn, which decides whether Scroll Right is enabled.
		int last = m_firstTown;

		float x = rcTowns.x;
		float y = rcTowns.y + 4.0f;
		for(int t = m_firstTown; t < m_towns.Count; ++t)
		{
			Rect rect = new Rect(x + GameUI.ButtonSpacing, y, GameUI.ButtonWidth, GameUI.ButtonHeight);

			int cost = CalculateCost(TownUI.Town, m_towns[t]);
			// Travel also needs at least one party present, since a click indexes
			// m_parties[m_selectedParty].
			bool canTravel = cost <= Game.World.Resources.Gold && m_parties.Count > 0;
			if(GameUI.Button(rect, m_townButtons[t], canTravel ? GameUI.ButtonOptions.Normal : GameUI.ButtonOptions.Disabled))
			{
				Game.World.Resources.Gold -= cost;
                Game.World.MoveTo(m_parties[m_selectedParty], m_towns[t].Position);
				m_parties[m_selectedParty].MovementPoints = 0;
				m_parties[m_selectedParty].Path = null;
				
				if(OnMoved != null)
					OnMoved();

				Destroy(gameObject);
			}
			
			// GUI.color is saved and restored so only the cost label turns red.
			Color color = GUI.color;
			if(!canTravel)
				GUI.color = Color.red;

			GameUI.CenteredLabel(rect.center.x, rect.yMax + 4.0f, cost.ToString());
			GUI.color = color;

			last = t;

			x += hspace;
			// Wraps to a new row when another button would not fit, and stops once another row
			// would not fit either.
			if(x + hspace > rcTowns.xMax)
			{
				y += vspace;
				x = rcTowns.x;
				if(y + vspace > rcTowns.yMax)
					break;
			}
		}

		// Enabled while towns remain past the last one drawn.
		if(GameUI.Button(TownRect.x + TownRect.width + ScrollRightOffset, TownRect.y + (TownRect.height - GameUI.ButtonHeight)*0.5f, m_scrollRight, last < m_towns.Count-1 ? GameUI.ButtonOptions.Normal : GameUI.ButtonOptions.Disabled))
		{
			m_firstTown += maxCount;
		}

		// OK closes without travelling, calling OnDone before destroying the dialog.
		if(GameUI.Button(320.0f - GameUI.ButtonWidth - GameUI.ButtonSpacing, 
		                 240.0f - GameUI.ButtonHeight - GameUI.ButtonSpacing, GameUI.OkButton))
		{
			if(OnDone != null)
				OnDone();

			Destroy(gameObject);
			return;
		}
	}
}
