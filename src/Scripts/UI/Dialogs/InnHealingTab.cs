/*
 * Offers to restore the interacting party at an inn in exchange for gold. Start reads the party,
 * the object type and the icon atlas from the parent TabbedWorldUI, so it must run before the
 * first OnGUI. Each GUI pass draws the title, an animated icon and a Rest button. The button's
 * price comes from the HP and MP that the active members are missing. Clicking it deducts the
 * price and calls FullHeal.
 */
using UnityEngine;

public class InnHealingTab : BuildingTab
{
	private Party m_party;
	private WorldObjectType m_type;
	
	private AnimatedTextureAtlas m_iconAtlas;

	public Rect IconRect;

	public Rect ButtonRect;

	private void Start()
	{
		TabbedWorldUI ui = transform.parent.GetComponent<TabbedWorldUI>();
		m_type = ui.WorldObjectType;
		m_party = ui.InteractingParty;
		m_iconAtlas = FlowController.Instance.WorldTextures;
	}

	private void OnGUI()
	{
		GameUI.Setup();

		GUI.Box(TitleRect, string.Empty);
		GameUI.Label(
			TitleRect.x + TitleRect.width * 0.5f, 
			TitleRect.y + 2, 
			Title == string.Empty ? m_type.Name : Title, TextAlignment.Center);

		GUI.Box(TabRegion, string.Empty);

		// Title
		GameUI.Label(TabRegion.x + TabRegion.width / 2, TabRegion.y + 16, "Will you rest at this Inn?", TextAlignment.Center);

		// Icon
		var wo = WorldObject;
		var atlas = m_iconAtlas;
		var anim = atlas.Animations[wo.Type.IconAnimations[wo.Icon]];
		// Adding the tile coordinates offsets each object's animation, so neighbouring objects do
		// not flip frames in step; e.g. position (3,4), Time.time 2.5 and FrameRate 0.5 give
		// (3+4+5) % 4 = frame 0 for a 4-frame animation.
		var frame = (wo.Position.X + wo.Position.Y + Mathf.FloorToInt(Time.time / anim.FrameRate)) % anim.NumFrames;
		var entry = atlas.Entries[anim.Frames[frame]];
		var entryRect = entry.Rect;
		float scale = 2.0f;
		// The sprite is doubled in size, centred horizontally on IconRect.x, and its bottom edge
		// sits at IconRect.y.
		GameUI.DrawTextureScale(atlas, anim.Frames[frame], IconRect.x - scale * entryRect.width * 0.5f, IconRect.y - scale * entryRect.height, scale);

		// Party Status
		bool enabled = false;
		int mpMissing = 0;
		int hpMissing = 0;
		foreach(Character hero in m_party.ActiveMembers)
		{
			// Only members that are not Alive, or are below max HP or MP, add their missing points
			// to the totals and enable the button.
			if(hero.Status != CreatureStatus.Alive || hero.Stats.HP < hero.Stats.MaxHP || hero.Stats.MP < hero.Stats.MaxMP)
			{
				mpMissing += hero.Stats.MaxMP - hero.Stats.MP;
				hpMissing += hero.Stats.MaxHP - hero.Stats.HP;
				enabled = true;
			}
		}

		// Each missing HP costs 2 gold and each missing MP costs 3, so a member missing 10 HP and
		// 4 MP costs 20 + 12 = 32 G.
		int cost = hpMissing*2 + mpMissing*3;
		enabled = enabled && Game.World.Resources.Gold >= cost;

		// Buttons
		if(GameUI.TextButton(ButtonRect, "Rest\n" + cost + " G", enabled))
		{
			Game.World.Resources.Gold -= cost;
			FullHeal();
		}
	}

	private void FullHeal()
	{
		foreach(Creature c in m_party.ActiveMembers)
		{
			// Healing is applied as negative Light damage equal to the missing HP; a hero at 30/50
			// HP receives Damage(-20).
			c.Damage(-(c.Stats.MaxHP - c.Stats.HP), DamageTypes.Light); // heal
			c.Stats.MP = c.Stats.MaxMP;
		}
	}
}
