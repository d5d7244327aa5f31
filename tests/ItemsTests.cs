/*
 * Exercises items outside any scene: stacking in a PartyInventory, equipping from Game.Inventory
 * through PlayerInventoryHud, a skill cast through its two calls, and the item save string. Heroes
 * are level-1 characters made from class assets.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ItemsTests
{
    private static Character Hero(string className)
    {
        // Loads the named class asset from Resources/Classes and makes a level-1 player character
        // of it.
        return Character.CreatePlayer((CharacterClass)Resources.Load("Classes/" + className, typeof(CharacterClass)), 1, null, null);
    }

    // Stackable items merge by BaseName; Remove takes one from the stack, then the entry.
    [Fact]
    public void PartyInventoryStacksAndRemoves()
    {
        PartyInventory inventory = new PartyInventory();
        Item vial = ItemGenerator.GenerateItem("Healing Vial");
        inventory.Add(vial);
        inventory.Add(ItemGenerator.GenerateItem("Healing Vial"));
        inventory.Add(ItemGenerator.GenerateItem("Short Sword"));
        inventory.Add(ItemGenerator.GenerateItem("Short Sword"));
        // Two vials and two swords give 3 entries, so the vials merged and the swords did not; the
        // kept vial holds both vials with StackCount 1.
        Assert.Equal(3, inventory.Count);
        Assert.Equal(1, vial.StackCount);

        // The first Remove only lowers StackCount to 0 and keeps the entry; the second removes the
        // vial entry and RemoveAt(0) another, leaving 1 of the 3.
        inventory.Remove(vial);
        Assert.Equal(3, inventory.Count);
        Assert.Equal(0, vial.StackCount);
        inventory.Remove(vial);
        inventory.RemoveAt(0);
        Assert.Equal(1, inventory.Count);
    }

    // Equipping moves the item from Game.Inventory to the slot and raises ATK; unequipping undoes both.
    [Fact]
    public void ChangeEquipmentMovesItemAndStatsFollow()
    {
        Character hero = Hero("Fighter");
        Item sword = ItemGenerator.GenerateItem("Short Sword");
        Game.Inventory = new PartyInventory();
        Game.Inventory.Add(sword);
        int attack = hero.Stats.Attack;

        // 0 is the sword's index in Game.Inventory; the -1 further down takes the slot's item back
        // into the inventory instead of equipping one.
        PlayerInventoryHud.ChangeEquipment(hero, 0, EquipmentSlots.MainHand);
        Assert.Same(sword, hero.Equipment.GetItem(EquipmentSlots.MainHand));
        Assert.Equal(0, Game.Inventory.Count);
        Assert.True(hero.Stats.Attack > attack);

        PlayerInventoryHud.ChangeEquipment(hero, -1, EquipmentSlots.MainHand);
        Assert.Null(hero.Equipment.GetItem(EquipmentSlots.MainHand));
        Assert.Same(sword, Game.Inventory[0]);
        Assert.Equal(attack, hero.Stats.Attack);
    }

    // Casting as PlayerHud and BattleSkillUI do: PreExecute spends the caster's MP, Execute heals the target.
    [Fact]
    public void HealSkillHealsAndSpendsMp()
    {
        Character hero = Hero("Priest");
        Skill heal = (Skill)Resources.Load("Skills/Heal", typeof(Skill));
        List<Creature> targets = new List<Creature> { hero };
        hero.Stats.HP = 1;
        // MP is set to exactly one cast's cost, so after the cast it must be 0 and CanExecute must
        // fail.
        hero.Stats.MP = heal.GetMpCost(hero);
        Assert.True(heal.CanExecute(hero) && heal.CanTarget(hero));

        heal.PreExecute(null, hero.TotalLevel, hero, targets);
        heal.Execute(null, hero.TotalLevel, hero, targets, false);
        Assert.True(hero.Stats.HP > 1);
        Assert.Equal(0, hero.Stats.MP);
        Assert.False(heal.CanExecute(hero));
    }

    // The save string gives back the same item: template, magic bonus, stats and stack.
    [Fact]
    public void ItemSurvivesSerializeAndDeserialize()
    {
        Weapon sword = (Weapon)ItemGenerator.GenerateRandomWeapon(3, 2f);
        Weapon swordCopy = (Weapon)ItemGenerator.DeserializeItem(ItemGenerator.SerializeItem(sword));
        Assert.Equal(sword.Name, swordCopy.Name);
        Assert.Equal(sword.Price, swordCopy.Price);
        Assert.Equal(sword.State.Attack, swordCopy.State.Attack);
        // Same, not Equal: the weapon class comes back as the very object the original uses.
        Assert.Same(sword.WeaponClass, swordCopy.WeaponClass);

        Item vials = ItemGenerator.GenerateItem("Healing Vial");
        vials.StackCount = 2;
        Item vialsCopy = ItemGenerator.DeserializeItem(ItemGenerator.SerializeItem(vials));
        Assert.Equal(2, vialsCopy.StackCount);
        Assert.Same(((UsableItem)vials).Skill, ((UsableItem)vialsCopy).Skill);
        // A save string naming no known item yields null rather than throwing.
        Assert.Null(ItemGenerator.DeserializeItem("No Such Item|0|0"));
    }
}
