/*
 * Lists the party inventory's usable items whose skill type shares a bit with ItemFilter, each
 * with a key letter and a tooltip. Pressing an item's key uses it through ItemUsed, and the text
 * area shows the selected item's tooltip. With AllowAutoHeal, a button uses healing vials on
 * living members until each is at full HP or the vials run out, then rebuilds the list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Picks a usable item of the party inventory (the twin of BattleSkillUI)
/// </summary>
public class BattleItemUI : BattleMenuUI<Item>
{
    public SkillType ItemFilter;
    public Rect ItemDescriptionRect;
    public bool AllowAutoHeal = false;

    protected void Start()
    {
        base.Start();
        SelectItems();
    }

    private void SelectItems()
    {
        // An item is kept only if its skill's type shares a bit with ItemFilter. For example, a
        // filter of Battle|Adventure keeps a Battle item, and a filter of 0 keeps nothing.
        m_items = Game.Inventory.Where(i => i is UsableItem use && (use.Skill.Type & ItemFilter) != 0).ToList();
    }

    protected override bool CanSelect(Item item)
    {
        return true;
    }

    protected override string FormatColumn(HeaderColumn column, Item item)
    {
        if (column.Name == "Index")
        {
            char key = GetAsciiKey(item);
            // A key of 0 means the item has no key letter, and the Index cell is left blank.
            return key != 0 ? key.ToString() : string.Empty;
        }
        return GameUIEx.FormatItemName(item);
    }

    protected override TextureAtlasEntry GetIcon(HeaderColumn column, Item item)
    {
        return column.Name == "Item" ? GameUI.Icons.FindEntry(item.GetIconType()) : null;
    }

    protected override string GetToolTip(int iItem)
    {
        return m_items[iItem].GetToolTip();
    }

    private static UsableItem FindHealingItem()
    {
        return Game.Inventory.OfType<UsableItem>().FirstOrDefault(i => i.BaseName == "Healing Vial");
    }

    protected override void OnGUI()
    {
        GUI.depth = -5;
        base.OnGUI();

        foreach (Item item in m_items)
        {
            if (GameUI.KeyPressed(GetKey(item)))
            {
                ItemUsed(item);
                // Stop at the first match so one key press uses only one item.
                break;
            }
        }

        GUI.TextArea(ItemDescriptionRect, SelectedItem == -1 ? string.Empty : m_items[SelectedItem].GetToolTip());

        // Auto-heal button: drinks healing vials until everyone is healed or none are left
        if (AllowAutoHeal)
        {
            // The button is enabled only while some living member is below max HP and a vial is
            // left.
            bool shouldHeal = Executor.Party.LivingMembers.Any(c => c.Stats.HP < c.Stats.MaxHP);
            if (GameUI.TextButton(new Rect(ItemDescriptionRect.center.x - 32, ItemDescriptionRect.yMax, 64, 16), "Auto Heal",
                "Heal everyone in the party", shouldHeal && FindHealingItem() != null))
            {
                UsableItem vial;
                foreach (Creature c in Executor.Party.LivingMembers)
                {
                    // The vial is looked up again on each pass because the one just used was
                    // removed. The loop also stops when the vial's skill can't target this member.
                    while (c.Stats.HP < c.Stats.MaxHP && (vial = FindHealingItem()) != null && vial.Skill.CanTarget(c))
                    {
                        // A null caster marks item use, so Skill.Execute adds no ATK even for a
                        // Combat skill.
                        vial.Skill.Execute(null, vial.SkillLevel, null, new List<Creature> { c }, false);
                        Game.Inventory.Remove(vial);
                    }
                }
                // m_items still holds the removed vials until it is rebuilt, and the old selected
                // index may no longer fit the new list.
                SelectItems();
                m_selectedItem = -1;
            }
        }
    }
}
