/*
 * Loads the item templates from Resources/Items once and makes every item as a copy of one of them
 * with a magic bonus. Named items get no bonus; random items come from templates of a kind at or
 * below a level, and the bonus is rolled from a difficulty-adjusted quality. Create is the single
 * place that copies a template and applies the bonus to name, price and stats, and DeserializeItem
 * reruns it from the saved template name and bonus so a loaded item matches a fresh one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Makes items from the templates in Resources/Items: by name, or at random by level and
/// magic quality. An item is saved as "template|bonus|stack".
/// </summary>
public static class ItemGenerator
{
    static List<Item> s_templates;

    static List<Item> Templates
    {
        get
        {
            // Loaded only on first use and then cached; later template asset changes are not
            // reread.
            if (null == s_templates)
            {
                s_templates = Resources.LoadAll("Items", typeof(Item)).OfType<Item>().ToList();
            }
            return s_templates;
        }
    }

    public static Item GenerateItem(string name)
    {
        // Looks up by the template asset's name; an unknown name gives null.
        return Create(Templates.Find(t => t.name == name), 0);
    }

    public static Item GenerateRandomItem(int level, float quality)
    {
        return GenerateRandom(level, quality, t => true);
    }

    public static Item GenerateRandomArmor(int level, float quality)
    {
        // Armor is any equippable item that is neither a Weapon nor placed in the accessory
        // location.
        return GenerateRandom(level, quality, t => t is EquippableItem && !(t is Weapon)
            && ((EquippableItem)t).Location != EquipmentType.Accessory);
    }

    public static Item GenerateRandomWeapon(int level, float quality)
    {
        return GenerateRandom(level, quality, t => t is Weapon);
    }

    public static Item GenerateRandomAccessory(int level, float quality)
    {
        return GenerateRandom(level, quality, t => t is EquippableItem
            && ((EquippableItem)t).Location == EquipmentType.Accessory);
    }

    public static string SerializeItem(Item item)
    {
        // A null item gives an empty string, which DeserializeItem turns back into null.
        return null == item ? string.Empty : item.BaseName + "|" + item.Quality + "|" + item.StackCount;
    }

    public static Item DeserializeItem(string text)
    {
        string[] parts = (text ?? string.Empty).Split('|');
        int quality, stack;
        // "Dagger|2|0" splits into three parts and loads with bonus 2 and no extra copies; any
        // other part count or a non-numeric bonus or stack gives null.
        if (parts.Length != 3 || !int.TryParse(parts[1], out quality) || !int.TryParse(parts[2], out stack))
        {
            return null;
        }
        Item item = Create(Templates.Find(t => t.name == parts[0]), quality);
        if (null != item)
        {
            // Set after Create, which leaves StackCount as the template had it.
            item.StackCount = stack;
        }
        return item;
    }

    // A random template of the kind at or below the level; quality (adjusted by difficulty) rolls the bonus.
    static Item GenerateRandom(int level, float quality, System.Predicate<Item> kind)
    {
        // Level 0 or below counts as 1, so the lowest-level templates remain drawable.
        List<Item> pool = Templates.FindAll(t => kind(t) && t.Level <= Mathf.Max(1, level));
        if (pool.Count == 0)
        {
            return null;
        }
        if (null != Game.Difficulty)
        {
            quality = Game.Difficulty.AdjustTreasure(quality);
        }
        Item template = pool[Random.Range(0, pool.Count)];
        // The upper bound of the integer Random.Range is exclusive, so quality 1.0 gives a bonus
        // of 0 to 3; stackable items never get a bonus.
        return Create(template, template.Stackable ? 0 : Random.Range(0, (int)(quality * 3) + 1));
    }

    // A copy of the template with a magic bonus: +1 ATK (weapons) or DEF (other gear) a point.
    static Item Create(Item template, int quality)
    {
        if (null == template)
        {
            return null;
        }
        // Copies the template asset, so changes below do not touch the template.
        Item item = (Item)Object.Instantiate(template);
        item.BaseName = template.name;
        item.Name = quality > 0 ? template.name + " +" + quality : template.name;
        item.Quality = quality;
        // Price grows by one template price per bonus point: price 10 at +2 costs 30.
        item.Price = template.Price * (1 + quality);
        EquippableItem equip = item as EquippableItem;
        // A weapon's bonus goes to Attack, other equippable items' to Defense; items that are not
        // equippable get no stat change.
        if (null != equip && equip is Weapon)
        {
            equip.State.Attack += quality;
        }
        else if (null != equip)
        {
            equip.State.Defense += quality;
        }
        return item;
    }
}
