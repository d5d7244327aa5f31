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
		int num = Random.Range(1, Mathf.Max(1, i));
		float num2 = (float)i * 0.1f + (float)Game.FameLv * 0.1f;
		switch (StoreType.ItemType)
		{
		case StoreItemType.Armor:
			return ItemGenerator.GenerateRandomArmor(num, num2);
		case StoreItemType.Weapon:
			return ItemGenerator.GenerateRandomWeapon(num, num2);
		case StoreItemType.Accessories:
			return ItemGenerator.GenerateRandomAccessory(num, num2);
		default:
			return ItemGenerator.GenerateRandomItem(num, num2);
		}
	}

	private void SelectItems()
	{
		Inventory = new List<Item>();
		int num = Random.Range(3, 9);
		for (int i = 0; i < num; i++)
		{
			Inventory.Add(GenerateItem(i));
		}
	}

	public override void NextTurn()
	{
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
		List<string> source = XmlReaderEx.Read<List<string>>(reader);
		Inventory = source.ConvertAll((string item) => ItemGenerator.DeserializeItem(item));
	}

	public override void WriteXml(XmlWriter writer)
	{
		base.WriteXml(writer);
		XmlWriterEx.Write(writer, m_refreshTimer);
		List<string> list = Inventory.ConvertAll((Item item) => ItemGenerator.SerializeItem(item));
		XmlWriterEx.Write(writer, list);
	}
}
