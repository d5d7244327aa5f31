/*
 * Shows the heroes present at this tab's world object as profile buttons with a gold price under
 * each, and passes a clicked hero to CharacterSelected. The list is rebuilt on Start and each time
 * the tab is selected. Subclasses define the service through GetCost, CanSelectCharacter and
 * CharacterSelected. By default every hero costs an empty TownResources and a pick does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets the player pick a hero for a paid service
/// </summary>
public class CharacterSelectTab : BuildingTab
{
    protected List<Creature> m_activeHeroes;

    private void Start()
    {
        UpdateCharacterList();
    }

    public override void TabSelected()
    {
        UpdateCharacterList();
    }

    // The heroes at this place: living members of the parties here and the town's heroes
    protected virtual void UpdateCharacterList()
    {
        m_activeHeroes = new List<Creature>();
        // Only living members of the parties at the object's position are offered.
        foreach (WorldParty p in Game.World.FindParties(WorldObject.Position))
            m_activeHeroes.AddRange(p.Party.LivingMembers);

        if (Town != null)
            m_activeHeroes.AddRange(Town.Heroes);

        // Null entries are dropped so each drawn profile has a hero.
        m_activeHeroes.RemoveAll(h => h == null);
    }

    protected virtual bool CanSelectCharacter(Character hero)
    {
        // A hero is selectable only while the cost is within the world resources, by
        // TownResources' own <= comparison.
        return GetCost(hero) <= Game.World.Resources;
    }

    protected virtual TownResources GetCost(Character hero)
    {
        return new TownResources();
    }

    protected virtual void CharacterSelected(Character hero)
    {
    }

    private void OnGUI()
    {
        GameUI.Setup();

        GUI.Box(TitleRect, string.Empty);
        GameUI.Label(TitleRect.x + GameUI.ButtonSpacing, TitleRect.y + 2, Title == string.Empty ? WorldObject.Type.Name : Title);
        GameUI.ShowWorldGold(Game.World.Resources, TitleRect.xMax - GameUI.ButtonSpacing, TitleRect.y + 2);

        GUI.Box(TabRegion, string.Empty);
        GameUI.Label(TabRegion.center.x, TabRegion.y + 4, m_activeHeroes.Count > 0 ? "Choose a hero." : "No hero can be chosen.", TextAlignment.Center);

        float w = GameUI.ProfileWidth + GameUI.ProfilePadding;
        // At least one column. For example, a 300-wide region with w of 100 gives 3 columns, so
        // hero 4 is drawn at column 1, row 1. A region narrower than w stacks all heroes in one
        // column.
        int columns = Mathf.Max(1, (int)(TabRegion.width / w));
        for (int i = 0; i < m_activeHeroes.Count; i++)
        {
            Character hero = m_activeHeroes[i] as Character;
            float x = TabRegion.x + GameUI.ProfilePadding + (i % columns) * w;
            float y = TabRegion.y + 20 + (i / columns) * (GameUI.ProfileHeight + GameUI.ProfilePadding + 10);
            if (GameUI.DrawProfile(hero, x, y, GameUI.ProfileButtonMode.Normal, CanSelectCharacter(hero)))
            {
                CharacterSelected(hero);
                // Return after a pick so no more profiles are drawn in this pass.
                return;
            }
            // Only the Gold part of the cost is shown.
            GameUI.Label(x + GameUI.ProfileWidth * 0.5f, y + GameUI.ProfileHeight, GetCost(hero).Gold + " G", TextAlignment.Center);
        }
    }
}
