/*
 * Party-wide equipment dialog: it gathers every living world-party member and every hero of owned
 * towns, then each frame draws one hero's profile, stats, equipment slots and the equippable
 * inventory. Selecting an equipment slot narrows the inventory list to items for that slot, and
 * selecting an inventory row previews its stats against the hero's current gear. The list
 * callbacks move items between Game.Inventory and the hero through
 * PlayerInventoryHud.ChangeEquipment. The selection fields m_equipmentSelectedIndex and
 * m_selectedItemIndex, each -1 when empty, decide which filter and comparison apply. Buttons cycle
 * heroes, strip gear from one or all heroes, and close the dialog via OnDone.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EquipPartyUI : UIDialog
{
	public Rect EquipRect;
	public Rect HeroArea;
	public Rect StatsRect;
	public Rect AttributeRect;
	public Rect EquipmentIconRect;
	public Vector2 ScrollLeftPos;
	public Vector2 ScrollRightPos;
	public Vector2 IconBarPos;
	private ButtonInfo m_scrollLeft;
	private ButtonInfo m_scrollRight;
	public Rect EquipmentRect;
	public HeaderColumn[] EquipmentHeader;
	private int m_equipmentStartIndex;
	public Rect InventoryRect;
	public HeaderColumn[] InventoryHeader;
	private int m_inventoryStartIndex;
	public Rect EquipmentStatsRect;
	/// <summary>
	/// Index into PlayerInventoryHud.GetInventorySlots() of the chosen equipment slot, or -1; while
	/// set, m_inventoryList holds only items for that slot.
	/// </summary>
	private int m_equipmentSelectedIndex = -1;
	/// <summary>
	/// Index into m_inventoryList, not into Game.Inventory, of the chosen inventory row, or -1.
	/// </summary>
	private int m_selectedItemIndex = -1;
	/// <summary>
	/// Index into m_heroes of the hero being shown, wrapped modulo the hero count by the scroll
	/// buttons.
	/// </summary>
	private int m_activeHero;
	private List<Character> m_heroes;
	/// <summary>
	/// Rows of the inventory list, rebuilt from Game.Inventory after each selection or equipment
	/// change so row indexes match the current inventory.
	/// </summary>
	private List<Item> m_inventoryList;
	
	private void Start()
	{
		m_scrollLeft = GameUI.CreateButtonInfo("Scroll Left", string.Empty, IconTypes.ScrollLeft);
		m_scrollRight = GameUI.CreateButtonInfo("Scroll Right", string.Empty, IconTypes.ScrollRight);
		// Starts unfiltered, with all equippable items, because no slot is selected yet.
		m_inventoryList = GetEquippableItems();
		m_heroes = new List<Character>();
		// Living members of every world party plus heroes stationed in owned towns; nulls are
		// dropped afterwards.
		foreach(WorldParty party in Game.World.Parties)
			m_heroes.AddRange(party.Party.LivingMembers.Cast<Character>());
		
		foreach(Town town in Game.World.Towns)
			if(town.Owned)
				m_heroes.AddRange(town.Heroes);
		
		m_heroes.RemoveAll(h => h == null);
		// With no heroes the dialog closes at once, since OnGUI indexes m_heroes[m_activeHero].
		if(m_heroes.Count == 0)
		{
			if(OnDone != null)
				OnDone();
			
			Destroy(gameObject);
		}
	}
	
	private void DrawItemIcon(float x, float y, EquippableItem item)
	{
		TextureAtlasEntry entry = GameUI.Icons.FindEntry(item.GetIconType());
		if(entry != null)
		{
			GameUI.DrawTexture(GameUI.Icons, entry, x, y, TextAlignment.Center);
		}
	}
	
	private List<Item> GetEquippableItems()
	{
		return Game.Inventory.Items.Where(i => i as EquippableItem != null).ToList();
	}
	
	private List<Item> GetItemList()
	{
		// Needs m_equipmentSelectedIndex to be a valid slot index; keeps equippable items whose
		// Location equals that slot's Type.
		return Game.Inventory.Where(i => i as EquippableItem != null && ((EquippableItem)i).Location == PlayerInventoryHud.GetInventorySlots()[m_equipmentSelectedIndex].Type).ToList();
	}
	
	private void DrawPlayerEquipment(Character player)
	{
		// Tooltip for the equipment list: maps the row to a slot and returns the worn item's
		// tooltip plus the hero's matching weapon mastery name on a new line, or an empty string
		// for an empty slot.
		GameUIEx.DrawListToolTip = (int iItem) =>
		{
			InventorySlot slot = PlayerInventoryHud.GetInventorySlots()[iItem];
			EquippableItem item = player.Equipment.GetItem(slot.Slot);
			if(item != null)
			{
				string text = item.GetToolTip();
				WeaponMasterySkill mastery = PlayerInventoryHud.GetCharacterMastery(player, item);
				if(mastery != null)
				{
					text += "\n"+mastery.Name;
				}
				return text;
			}
			return string.Empty;
		};
		
		// Rows are the fixed inventory slots; the text callback shows the worn item's name and the
		// icon callback shows the item's icon or a placeholder for an empty slot.
		GameUIEx.DrawList(GameUIEx.ListOptions.NoBackground,
		                    EquipmentRect,
		                    EquipmentHeader,
		                    (column, slot) => 
		{
			EquippableItem item = player.Equipment.GetItem(slot.Slot);
			if(item != null)
			{
				return GameUIEx.FormatItemName(item);
			}
			else
				return string.Empty;
		}, (column, slot) =>
		{
			EquippableItem item = player.Equipment.GetItem(slot.Slot);
			TextureAtlasEntry entry;
			if(item != null)
			{
				entry = GameUI.Icons.FindEntry(item.GetIconType());
			}
			else
			{
				// Empty weapon slots use the slot's own icon; other empty slots append _heavy when
				// the hero's class allows armor named Heavy, otherwise _light.
				if(slot.Type == EquipmentType.Weapon)
				{
					entry = GameUI.Icons.FindEntry(slot.Icon);
				}
				else
				{
					string suffix = "_light";
					if(player.Class.AllowedArmor.Find(a => a.name == "Heavy") != null)
						suffix = "_heavy";
					entry = GameUI.Icons.FindEntry(slot.Icon + suffix);
				}
			}
			return entry;
		}, PlayerInventoryHud.GetInventorySlots(),
		ref m_equipmentStartIndex,
		m_equipmentSelectedIndex,
		(column) =>
		{
		},
		(itemIndex) => 
		{
			// Choosing a slot drops the inventory selection and scroll position, then filters the
			// inventory to items for that slot.
			m_equipmentSelectedIndex = itemIndex;
			m_selectedItemIndex = -1;
			m_inventoryStartIndex = 0;
			m_inventoryList = GetItemList();
		}, (slot) =>
		{
			return true;
		}, (slot) =>
		{
			// The last callback ignores the row passed in; with a slot chosen it calls
			// ChangeEquipment with -1 in place of an inventory index for that slot, then clears
			// both selections and lists all equippable items again.
			if(m_equipmentSelectedIndex != -1)
			{
				slot = PlayerInventoryHud.GetInventorySlots()[m_equipmentSelectedIndex];
				PlayerInventoryHud.ChangeEquipment(player, -1, slot.Slot);
			}
			m_equipmentSelectedIndex = -1;
			m_equipmentStartIndex = 0;
			
			
			m_selectedItemIndex = -1;
			m_inventoryStartIndex = 0;
			m_inventoryList = GetEquippableItems();
		});
	}

	/// <summary>
	/// True when no row is selected or the row is not equippable, so only a real conflict is
	/// flagged; otherwise the target slot is the chosen one, or the first slot whose Type matches
	/// the item's Location.
	/// </summary>
	private bool CanEquipSelectedItem(Character player)
	{
		if(m_selectedItemIndex != -1)
		{
			EquippableItem item = m_inventoryList[m_selectedItemIndex] as EquippableItem;
			if(item != null)
			{
				InventorySlot slot;
				if(m_equipmentSelectedIndex == -1)
				{
					slot = PlayerInventoryHud.GetInventorySlots().Find(i => i.Type == item.Location);
				}
				else
				{
					slot = PlayerInventoryHud.GetInventorySlots()[m_equipmentSelectedIndex];
				}
				return item.CanEquip(player, slot.Slot);
			}
		}
		return true;
	}
	
	private void DrawInventory(Character player)
	{
		// Tints the selected inventory row yellow at 75% brightness when the hero cannot equip it.
		if(!CanEquipSelectedItem(player))
			GameUIEx.DrawListSelectedColor = Color.yellow * 0.75f;
		
		GameUIEx.DrawListToolTip = (int iItem) =>
		{
			Item item = m_inventoryList[iItem];
			string text = item.GetToolTip();
			
			if(player != null)
			{
				WeaponMasterySkill mastery = PlayerInventoryHud.GetCharacterMastery(player, item);
				if(mastery != null)
				{
					text += "\n"+mastery.Name;
				}
			}
			
			return text;
		};

		GameUIEx.DrawList(GameUIEx.ListOptions.Default,
		                    InventoryRect,
		                    InventoryHeader,
		                    (column, item) => 
		{
			return GameUIEx.FormatItemName(item);
		}, (column, item) => 
		{
			TextureAtlasEntry entry = null;
			if(item != null)
			{
				// SetIconColor runs for each non-null row just before its icon is looked up.
				PlayerInventoryHud.SetIconColor(player, item);
				entry = GameUI.Icons.FindEntry(item.GetIconType());
			}
			return entry;
		}, m_inventoryList,
		ref m_inventoryStartIndex,
		m_selectedItemIndex,
		(column) => 
		{
		},
		(itemIndex) => 
		{
			m_selectedItemIndex = itemIndex;
		}, (item) => 
		{
			// Row predicate: non-equippable items give false; equippable ones are tested against
			// the chosen slot or, with none chosen, the first slot matching their Location.
			EquippableItem equip = item as EquippableItem;
			if(equip != null)
			{
				InventorySlot slot;
				if(m_equipmentSelectedIndex == -1)
				{
					slot = PlayerInventoryHud.GetInventorySlots().Find(i => i.Type == equip.Location);
				}
				else
				{
					slot = PlayerInventoryHud.GetInventorySlots()[m_equipmentSelectedIndex];
				}
				return equip.CanEquip(player, slot.Slot);
			}
			return false;
		}, (item) =>
		{
			// When no slot was chosen it picks the first slot matching the item's Location and
			// records its index, so the GetItemList call below has a valid slot to filter by.
			EquippableItem equip = item as EquippableItem;
			InventorySlot slot;
			if(m_equipmentSelectedIndex == -1)
			{
				slot = PlayerInventoryHud.GetInventorySlots().Find(i => i.Type == equip.Location);
				m_equipmentSelectedIndex = PlayerInventoryHud.GetInventorySlots().IndexOf(slot);
			}
			else
			{
				slot = PlayerInventoryHud.GetInventorySlots()[m_equipmentSelectedIndex];
			}
			// ChangeEquipment takes a position in Game.Inventory, so the selected row is looked up
			// there instead of passing its m_inventoryList index.
			int inventoryIndex = Game.Inventory.IndexOf(m_inventoryList[m_selectedItemIndex]);
			
			PlayerInventoryHud.ChangeEquipment(player, inventoryIndex, slot.Slot);
			
			m_selectedItemIndex = -1;
			m_inventoryList = GetItemList();
		});
	}
	
	private void DrawEquipmentStats(Character player, Rect statsRectFull)
	{
		EquippableItem newEquip = null;
		// A comparison item goes to DrawEquipmentStats only when both a slot and an inventory row
		// are chosen; otherwise null is passed.
		if(m_selectedItemIndex != -1 && m_equipmentSelectedIndex != -1)
		{
			newEquip = m_inventoryList[m_selectedItemIndex] as EquippableItem;
		}
		PlayerInventoryHud.DrawEquipmentStats(player, statsRectFull, newEquip);
	}

	private void RemoveEquipment(Creature player, EquipmentSlots slot)
	{
		// The worn item is read before the slot is cleared so it can be returned to
		// Game.Inventory; stats are recomputed after the change.
		EquippableItem equipped = player.Equipment.GetItem(slot);
		player.Equipment.SetItem(slot, null);
		player.UpdateStats();
		
		if(equipped != null)
			Game.Inventory.Add(equipped);
	}
	
	private void RemoveAllEquipment(Creature player)
	{
		// Clears slot values 0 through 6, then rebuilds the rows with the filter already in use:
		// all equippable items, or only those for the chosen slot.
		for(int s = 0; s < 7; ++s)
			RemoveEquipment(player, (EquipmentSlots)s);
		m_inventoryList = m_equipmentSelectedIndex == -1 ? GetEquippableItems() : GetItemList();
	}
	
	private void OnGUI()
	{
		GameUI.Setup();
		
		GUI.Box(EquipRect, string.Empty);
		
		// Inner area of the panel without the box border; the party and OK buttons are anchored to
		// its bottom-right corner.
		Rect rcFull = GUI.skin.box.border.Remove(EquipRect);
		
		Character player = m_heroes[m_activeHero];
		
		GameUI.ProfileButtonMode mode = GameUI.ProfileButtonMode.Normal;
		
		// Profile centred in HeroArea: HeroArea x 10, width 100 and ProfileWidth 40 give x = 10 +
		// 50 - 20 = 40.
		GameUI.DrawProfile(player,
		                   HeroArea.x + HeroArea.width * 0.5f - GameUI.ProfileWidth * 0.5f,
		                   HeroArea.y + HeroArea.height * 0.5f - GameUI.ProfileHeight * 0.5f, mode);
		
		GameUI.Label(HeroArea.x + HeroArea.width * 0.5f, HeroArea.yMax,
		             player.Name, TextAlignment.Center);
		
		PlayerInventoryHud.DrawPlayerStats(player, StatsRect);
		
		PlayerInventoryHud.DrawPlayerAttributes(player, AttributeRect);

		PlayerInventoryHud.DrawEqupmentIcons(player, EquipmentIconRect);

		DrawPlayerEquipment(player);
		
		DrawEquipmentStats(player, EquipmentStatsRect);
		
		// Clicking inside the stats box with a slot chosen clears both selections and returns the
		// inventory to the unfiltered list.
		if(m_equipmentSelectedIndex != -1 && EquipmentStatsRect.Contains(GameUI.MousePosition) && GameUI.GetMouseButtonUp(0))
		{
			m_equipmentSelectedIndex = -1;
			m_equipmentStartIndex = 0;
			m_selectedItemIndex = -1;
			m_inventoryStartIndex = 0;
			m_inventoryList = GetEquippableItems();
		}
		
		// Drawn after the stats-box click check, so it already uses a selection reset in this
		// frame.
		DrawInventory(player);
		
		// The option expression is constant true, so both scroll buttons stay enabled; left wraps,
		// so with 3 heroes index 0 becomes (0 - 1 + 3) % 3 = 2.
		if(GameUI.Button(ScrollLeftPos.x, ScrollLeftPos.y, m_scrollLeft, true ? GameUI.ButtonOptions.Normal : GameUI.ButtonOptions.Disabled))
		{
			m_activeHero = (m_activeHero - 1 + m_heroes.Count) % m_heroes.Count;
		}
		
		if(GameUI.Button(ScrollRightPos.x, ScrollRightPos.y, m_scrollRight, true ? GameUI.ButtonOptions.Normal : GameUI.ButtonOptions.Disabled))
		{
			m_activeHero = (m_activeHero + 1) % m_heroes.Count;
		}
		
		// The party button appears only for a hero found in a world party's Members; heroes held
		// only by towns get none.
		int partyIndex = Game.World.Parties.FindIndex(p => p.Party.Members.Contains(player));
		if(partyIndex != -1)
		{
			int portraitIndex = Game.World.Parties[partyIndex].Index;
			string partyPortrait;
			// Portrait key depends on the Pegasus stables flag: party index 2 gives partyw_2 or
			// party_2.
			if(BuildingStables.HasPegasusStables)
				partyPortrait = "partyw_"+portraitIndex;
			else
				partyPortrait = "party_"+portraitIndex;
			float x = rcFull.xMax - GameUI.ButtonWidth * 2.0f - GameUI.ButtonSpacing * 2.0f;
			float y = rcFull.yMax - GameUI.ButtonHeight - 8.0f;
			ButtonInfo next = GameUI.CreateButtonInfo("Next Hero in Party", FlowController.Instance.WorldTextures, partyPortrait, KeyCommand.NextParty);
			if(GameUI.Button(x, y, next))
			{
				Party party = Game.World.Parties[partyIndex].Party;
				int index = party.Members.IndexOf(player);
				// Steps forward from the hero's position, wrapping, and skips null or non-alive
				// members: in a party of 4 with the hero at 3 and member 0 dead, it lands on 1.
				int nextIndex = (index + 1) % party.Members.Count;
				while(party.Members[nextIndex] == null || party.Members[nextIndex].Status != CreatureStatus.Alive)
					nextIndex = (nextIndex + 1) % party.Members.Count;
				// Returns right after switching so the rest of this frame is not drawn for the
				// previous hero.
				m_activeHero = m_heroes.IndexOf((Character)party.Members[nextIndex]);
				return;
			}
		}
		
		// Strips only the hero being shown, without asking for confirmation.
		if(GameUI.TextButton(new Rect(IconBarPos.x-10.0f, IconBarPos.y+10.0f, 60.0f, 20.0f),
		                 "Remove", "Remove equipment from this Hero", true))
		{
			RemoveAllEquipment(player);
		}
		
		if(GameUI.TextButton(new Rect(IconBarPos.x+54.0f, IconBarPos.y+10.0f, 72.0f, 20.0f),
		                 "Remove All", "Remove ALL equipment from ALL Heroes", true))
		{
			// Equipment is stripped from every hero in m_heroes only when the dialog's choice is
			// Ok.
			AdventureDialogUI dlgUI = UIManager.ShowDialog(WorldUI.Instance.GeneralDialog) as AdventureDialogUI;
			dlgUI.Title = "Remove All Equipment?";
			dlgUI.Text = "Are you sure you wish to remove ALL equipment from ALL Heroes?\n\nYou will need to re-equip your Heroes!";
			dlgUI.Buttons = new ButtonInfo[] { GameUI.CancelButton, GameUI.OkButton };
			dlgUI.OnChoice = choice => 
			{
				if(choice == "Ok")
				{
					foreach(Character character in m_heroes)
						RemoveAllEquipment(character);
				}
			};
		}
		
		// OnDone runs before the game object is destroyed, and the return skips anything after.
		if(GameUI.Button(rcFull.xMax - GameUI.ButtonWidth, rcFull.yMax - GameUI.ButtonHeight, GameUI.OkButton))
		{
			if(OnDone != null)
				OnDone();
			
			Destroy(gameObject);
			return;
		}
	}
}
