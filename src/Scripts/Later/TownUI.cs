/*
 * Draws the town screen with IMGUI on every OnGUI pass, reading the static Town that Show sets
 * before it opens the prefab. The pass draws, in order: tabs for lots 1 and up, a panel for the
 * selected lot (buy a building if it is empty, otherwise enter it or raise its level), tabs for
 * the parties standing in the town, the chosen party's members, and the heroes waiting in the
 * town. Every purchase goes through Pay against Game.World.Resources. m_lot and m_party carry the
 * selections across frames. A click that moves a hero ends the pass early.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The town screen: its lots (build, raise a level, enter a building) and its heroes joining or leaving the parties here.
/// Town is the town being visited.
/// </summary>
public class TownUI : UIDialog
{
    public Rect LotRect;
    public Vector2 HeroPos;
    public EquipPartyUI EquipPartyDialog;

    /// <summary>
    /// The lot tabs start at index 1, so Buildings[0] never gets a tab and m_lot starts on the
    /// first lot that can be shown.
    /// </summary>
    private int m_lot = 1;
    /// <summary>
    /// This is an index into FindPartiesInTown's list, which is fetched again every frame.
    /// </summary>
    private int m_party;

    public static Town Town { get; set; }

    /// <summary>
    /// Opens the screen of a town; onClosed runs when it closes, and the world screen takes over again.
    /// </summary>
    public static void Show(Town town, Action onClosed)
    {
        Town = town;
        // OnDone is set on the dialog instance that ShowDialog returns. It runs the caller's
        // callback first and then turns WorldUI back on.
        UIManager.ShowDialog(Resources.Load<TownUI>("Prefabs/TownUI")).OnDone = delegate
        {
            onClosed();
            WorldUI.Instance.enabled = true;
        };
    }

    private static string Price(TownResources cost)
    {
        // For example, 100 gold and 2 crystal give "100 G 2 C".
        return cost.Gold + " G " + cost.Crystal + " C";
    }

    private static bool Pay(TownResources cost)
    {
        // Resources are deducted only when the whole cost fits, and the result says whether
        // payment happened.
        if (cost <= Game.World.Resources)
        {
            Game.World.Resources -= cost;
            return true;
        }
        return false;
    }

    private void OnGUI()
    {
        GameUI.Setup();
        GameUI.Label(4, 2, Town.Name);
        GameUI.ShowWorldResources();

        // Tab x is 4 + (i - 1) * 52, so lot 1 sits at 4 and lot 2 at 56. The last argument is
        // false only for the selected lot.
        for (int i = 1; i < Town.Buildings.Count; i++)
        {
            if (GameUI.TextButton(new Rect(4 + (i - 1) * 52, 28, 50, 16), Town.Buildings[i].Type.Name, i != m_lot))
                m_lot = i;
        }

        GUI.Box(LotRect, string.Empty);
        Building building = Town.Buildings[m_lot];
        Rect r = new Rect(LotRect.x + 4, LotRect.y + 4, 148, 16);
        if (building is BuildingEmpty)
        {
            int k = 0;
            // The building types are loaded again on each pass. Because && short-circuits, a
            // BuildingEmpty type neither draws a button nor advances k. Pay runs only after a
            // click, and construction happens only if payment succeeds. With three columns of 102
            // by 18 pixels, k = 4 lands in column 1, row 1.
            foreach (BuildingType type in Resources.LoadAll("World/Buildings", typeof(BuildingType)))
            {
                if (type.Class != "BuildingEmpty" && GameUI.TextButton(new Rect(r.x + k % 3 * 102, r.y + k++ / 3 * 18, 100, 16), type.Name + " " + Price(type.Cost), type.Cost <= Game.World.Resources) && Pay(type.Cost))
                    Town.ConstructBuilding(type, m_lot);
            }
        }
        else
        {
            GameUI.Label(r.x, r.y, building.Type.Name + ", Level " + building.Level);
            r.y += 18;
            if (building.Type.Dialog != null && GameUI.TextButton(r, "Enter"))
                Enter(building);
            r.y += 18;
            // Each level costs the building type's Cost, the same amount as constructing it.
            if (building.Level < building.Type.MaxLevel && GameUI.TextButton(r, "Raise Level " + Price(building.Type.Cost), building.Type.Cost <= Game.World.Resources) && Pay(building.Type.Cost))
            {
                building.Level++;
                // When stables reach level 2 or higher, the static HasPegasusStables flag is set
                // and the icons of every world party are refreshed.
                if (building is BuildingStables && building.Level >= 2)
                {
                    BuildingStables.HasPegasusStables = true;
                    Game.World.Parties.ForEach(p => p.SetIcons());
                }
            }
        }

        // a party here, chosen by a row of buttons, then the heroes waiting in the town: a click moves a hero between them
        List<WorldParty> parties = Game.World.FindPartiesInTown(Town);
        // The number of parties can drop between frames, for example after a party is destroyed,
        // so an index past the end falls back to 0.
        if (m_party >= parties.Count)
            m_party = 0;
        for (int i = 0; i < parties.Count; i++)
        {
            if (GameUI.TextButton(new Rect(HeroPos.x + i * 52, HeroPos.y, 50, 16), "Party " + (i + 1), i != m_party))
                m_party = i;
        }
        float y = HeroPos.y + 18;
        if (parties.Count > 0)
        {
            WorldParty party = parties[m_party];
            for (int i = 0; i < party.Party.Members.Count; i++)
            {
                // A member that is not a Character comes out as null, and null slots are drawn
                // with a false flag. Clicking a member moves it to the town's heroes and empties
                // its slot, and a party left empty is destroyed.
                Character hero = party.Party.Members[i] as Character;
                if (GameUI.DrawProfile(hero, HeroPos.x + i * 38, y, GameUI.ProfileButtonMode.Normal, hero != null))
                {
                    party.Party.Members[i] = null;
                    Town.AddHero(hero);
                    if (party.Party.IsEmpty)
                        Game.World.DestroyParty(party);
                    // The pass returns here because the party list fetched above may now be stale.
                    return;
                }
            }
        }
        y += 46;
        List<Character> heroes = Town.Heroes;
        for (int i = 0; i < heroes.Count; i++)
        {
            if (GameUI.DrawProfile(heroes[i], HeroPos.x + i * 38, y, GameUI.ProfileButtonMode.Normal, heroes[i] != null))
            {
                // The hero goes to the first party in town with an empty (null) slot. If there is
                // none and fewer than 6 world parties exist, a new 6-slot party is assembled at
                // the town with no movement points.
                WorldParty party = Game.World.FindPartiesInTown(Town).Find(p => p.Party.Members.Contains(null));
                if (party == null && Game.World.Parties.Count < 6)
                {
                    party = Game.World.AssembleParty(new Party(6), Town.Position);
                    party.MovementPoints = 0;
                }
                if (party != null)
                {
                    // The hero's entry in Town.Heroes is set to null rather than removed, so the
                    // later heroes keep their positions.
                    party.Party.AddToParty(heroes[i], party.Party.Members.IndexOf(null));
                    heroes[i] = null;
                    // The list is fetched again because a newly assembled party may have joined
                    // it, and the receiving party's tab is selected.
                    m_party = Game.World.FindPartiesInTown(Town).IndexOf(party);
                }
                // If no party could take the hero, the click has no effect.
                return;
            }
        }

        // Both buttons are placed in a 320 by 240 layout, in the bottom-left and bottom-right
        // corners.
        if (GameUI.TextButton(new Rect(4, 240 - GameUI.ButtonHeight - GameUI.ButtonSpacing, 80, GameUI.ButtonHeight), "Equip Party"))
            UIManager.ShowDialog(EquipPartyDialog);
        if (GameUI.Button(320 - GameUI.ButtonWidth - GameUI.ButtonSpacing, 240 - GameUI.ButtonHeight - GameUI.ButtonSpacing, GameUI.OkButton))
        {
            OnDone();
            Destroy(gameObject);
        }
    }

    // Opens the building's dialog; the dialogs without an Ok of their own close on ours.
    private void Enter(Building building)
    {
        // The cast requires the building type's Dialog to be a BuildingDialogUI.
        BuildingDialogUI dialog = (BuildingDialogUI)UIManager.ShowDialog(building.Type.Dialog);
        dialog.Building = building;
        // The callback draws an Ok button where the town's own Ok button sits and returns whether
        // it was clicked.
        dialog.OnGuiCallback = () => GameUI.Button(320 - GameUI.ButtonWidth - GameUI.ButtonSpacing, 240 - GameUI.ButtonHeight - GameUI.ButtonSpacing, GameUI.OkButton);
        // A farm reads its description from the building type whenever it asks for it.
        if (dialog is FarmUI farm)
            farm.GetDescription = () => building.Type.Description;
    }
}
