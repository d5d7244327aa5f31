/*
 * Store tab with an equip mode: the Equip button toggles between the normal store view and a view
 * that sets the selected store item against one hero. In equip mode it draws the store inventory,
 * the active hero's profile, dimmed when that hero cannot wear the item, and either a stats
 * comparison with the worn item or a Cannot Equip notice. ItemBought then puts a purchase straight
 * onto that hero when possible, returning any displaced item to Game.Inventory, and otherwise
 * hands it to the base class.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class EquipmentStoreTab : StoreBuildingTab
{
	public Rect EquipRect;
	public Rect HeroArea;
	public Rect EquipStatsRect;
	public Vector2 CurrentEquipmentPos;
	public Vector2 EquipmentIconPos;
	public Vector2 ScrollLeftPos;
	public Vector2 ScrollRightPos;

	private ButtonInfo m_equipButton;
	/// <summary>
	/// When true, OnGUI draws the hero comparison view instead of the base store view and
	/// ItemBought tries to equip purchases.
	/// </summary>
	private bool m_equipMode;
	private ButtonInfo m_scrollLeft;
	private ButtonInfo m_scrollRight;
	private int m_activeHero = 0;
	private List<Character> m_heroes;
	
	private void Start()
	{
		// Base tab setup runs before this tab's buttons and hero list are created.
		base.Start();

		m_equipButton = GameUI.CreateButtonInfo("Equip", IconTypes.Equipment);
		m_scrollLeft = GameUI.CreateButtonInfo("Scroll Left", string.Empty, IconTypes.ScrollLeft);
		m_scrollRight = GameUI.CreateButtonInfo("Scroll Right", string.Empty, IconTypes.ScrollRight);

		m_heroes = new List<Character>();
		// Living members of every world party plus heroes of owned towns, nulls removed; an empty
		// list is allowed and handled in OnGUI and ItemBought.
		foreach(WorldParty party in Game.World.Parties)
			m_heroes.AddRange(party.Party.LivingMembers.Cast<Character>());
		
		foreach(Town town in Game.World.Towns)
			if(town.Owned)
				m_heroes.AddRange(town.Heroes);
		
		m_heroes.RemoveAll(h => h == null);
	}
	
	private void DrawItemIcon(float x, float y, EquippableItem item)
	{
		TextureAtlasEntry entry = GameUI.Icons.FindEntry(item.GetIconType());
		if(entry != null)
		{
			GameUI.DrawTexture(GameUI.Icons, entry, x, y, TextAlignment.Center);
		}
	}
	
	private void OnGUI()
	{
		if(m_equipMode)
		{
			ShowTitle();
			ShowBuySellButtons();
			ShowStoreInventory();
			
			GUI.Box(EquipRect, string.Empty);

			// With no heroes only the store part is drawn, since m_heroes[m_activeHero] would have
			// no entry.
			if(m_heroes.Count == 0)
				return;

			EquippableItem item = null;
			if(m_selectedStoreItem != -1)
			{
				item = StoreInventory[m_selectedStoreItem] as EquippableItem;
			}

			Character player = m_heroes[m_activeHero];
			
			bool canEquip = false;
			// CanEquip is checked against the slot the item itself reports, not a chosen slot.
			if(item != null)
				canEquip = item.CanEquip(player, item.GetSlot());

			GameUI.ProfileButtonMode mode = canEquip ? GameUI.ProfileButtonMode.Normal : GameUI.ProfileButtonMode.Disabled;
			GameUI.DrawProfile(player,
			                   HeroArea.x + HeroArea.width * 0.5f - GameUI.ProfileWidth * 0.5f,
			                   HeroArea.y + HeroArea.height * 0.5f - GameUI.ProfileHeight * 0.5f, mode);
			
			GameUI.Label(HeroArea.x + HeroArea.width * 0.5f, HeroArea.yMax,
			             player.Name, TextAlignment.Center);

			// Cannot Equip is shown only for a real selected item; with nothing selected
			// DrawEquipmentStats still runs with a null item.
			if(!canEquip && item != null)
				GameUI.CenteredLabel(EquipStatsRect.center.x, EquipStatsRect.center.y, "Cannot Equip");
			else
			{
				PlayerInventoryHud.DrawEquipmentStats(player, EquipStatsRect, item);

				if(item != null)
				{
					// Shows what the hero already wears in the item's slot, which a purchase here
					// would replace.
					EquippableItem equipped = player.Equipment.GetItem(item.GetSlot());
					if(equipped != null)
					{
						DrawItemIcon(CurrentEquipmentPos.x, CurrentEquipmentPos.y, equipped);
						GameUI.Label(CurrentEquipmentPos.x + 10.0f, CurrentEquipmentPos.y, GameUIEx.FormatItemName(equipped));
					}
				}
			}

			// Constant true keeps both scroll buttons enabled; the index wraps modulo the hero
			// count.
			if(GameUI.Button(ScrollLeftPos.x, ScrollLeftPos.y, m_scrollLeft, true ? GameUI.ButtonOptions.Normal : GameUI.ButtonOptions.Disabled))
			{
				m_activeHero = (m_activeHero - 1 + m_heroes.Count) % m_heroes.Count;
			}
			
			if(GameUI.Button(ScrollRightPos.x, ScrollRightPos.y, m_scrollRight, true ? GameUI.ButtonOptions.Normal : GameUI.ButtonOptions.Disabled))
			{
				m_activeHero = (m_activeHero + 1) % m_heroes.Count;
			}
		}
		else
		{
			base.OnGUI();
		}

		// Drawn in both modes but hidden when IsTown is true; toggling also clears the inventory
		// selection.
		if(GameUI.Button(320.0f - GameUI.ButtonWidth - GameUI.ButtonSpacing,
		             GameUI.ButtonSpacing*4.0f + GameUI.ButtonHeight*3.0f,
		             m_equipButton, IsTown ? GameUI.ButtonOptions.Hidden : GameUI.ButtonOptions.Normal))
		{
            m_equipMode = !m_equipMode;
			m_selectedInventoryItem = -1;
		}
	}

	protected override void ItemBought(Item bought)
	{
		// Falls back to base handling outside equip mode, for non-equippable items, with no
		// heroes, or when the active hero cannot equip it.
		if(!m_equipMode)
		{
			base.ItemBought(bought);
			return;
		}

		EquippableItem item = bought as EquippableItem;
		if(item == null || m_heroes.Count == 0)
		{
			base.ItemBought(bought);
			return;
		}

		Character player = m_heroes[m_activeHero];
		if(!item.CanEquip(player, item.GetSlot()))
		{
			base.ItemBought(bought);
			return;
		}

		// The worn item is read before the slot is overwritten so it can go to Game.Inventory;
		// here the bought item goes onto the hero and base.ItemBought is not called.
		EquippableItem equipped = player.Equipment.GetItem(item.GetSlot());
		player.Equipment.SetItem(item.GetSlot(), item);
		player.UpdateStats();
		
		if(equipped != null)
			Game.Inventory.Add(equipped);
	}
}
