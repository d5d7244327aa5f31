/*
 * A shop that stocks 3 to 8 random items of its store type and restocks on a turn countdown. The
 * countdown and the items, serialized as strings, are saved after the base fields.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class StoreWorldObject : InteractiveWorldObject
{
	public List<Item> Inventory;

	private int m_refreshTimer;

	private WorldStoreType StoreType => base.Type as WorldStoreType;

	public StoreWorldObject()
	{
	}

	public StoreWorldObject(WorldObjectType type, Point pos)
		: base(type, pos)
	{
		m_refreshTimer = Random.Range(10, 15);
		SelectItems();
	}

	private Item GenerateItem(int i)
	{
		// Later slots get higher levels and quality: slot 4 gives level 1 to 3, and with FameLv 2
		// its quality is 4 × 0.1 + 2 × 0.1 = 0.6. Slots 0 and 1 call Range(1, 1), which returns 1.
		int level = Random.Range(1, Mathf.Max(1, i));
		float quality = i * 0.1f + Game.FameLv * 0.1f;
		switch (StoreType.ItemType)
		{
		case StoreItemType.Armor:
			return ItemGenerator.GenerateRandomArmor(level, quality);
		case StoreItemType.Weapon:
			return ItemGenerator.GenerateRandomWeapon(level, quality);
		case StoreItemType.Accessories:
			return ItemGenerator.GenerateRandomAccessory(level, quality);
		// Types other than armor, weapon and accessories get any random item.
		default:
			return ItemGenerator.GenerateRandomItem(level, quality);
		}
	}

	private void SelectItems()
	{
		Inventory = new List<Item>();
		int count = Random.Range(3, 9);
		for (int i = 0; i < count; i++)
		{
			Inventory.Add(GenerateItem(i));
		}
	}

	public override void NextTurn()
	{
		// Restocking runs before the base turn logic, and the countdown then resets to 8 to 14
		// turns.
		m_refreshTimer--;
		if (m_refreshTimer < 0)
		{
			SelectItems();
			m_refreshTimer = Random.Range(8, 15);
		}
		base.NextTurn();
	}

	public override void ReadXml(XmlReader reader)
	{
		base.ReadXml(reader);
		m_refreshTimer = XmlReaderEx.Read<int>(reader);
		Inventory = XmlReaderEx.Read<List<string>>(reader).ConvertAll((string item) => ItemGenerator.DeserializeItem(item));
	}

	public override void WriteXml(XmlWriter writer)
	{
		base.WriteXml(writer);
		XmlWriterEx.Write(writer, m_refreshTimer);
		XmlWriterEx.Write(writer, Inventory.ConvertAll((Item item) => ItemGenerator.SerializeItem(item)));
	}
}
