/*
 * Holds a party's items in a list and merges stackable items with the same BaseName into one
 * entry, whose StackCount counts the copies beyond the first. Add and Remove both keep this rule,
 * and serialization goes through ItemGenerator as one string per entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class PartyInventory : IEnumerable<Item>
{
	
	public List<Item> Items = new List<Item>();
	
	public int Count { get { return Items.Count; } }
	
	public int IndexOf(Item i) { return Items.IndexOf(i); }
	
	public Item this[int i]
	{
		get { return Items[i]; }
		set { Items[i] = value; }
	}
	
	public void AddRange(IEnumerable<Item> itemList)
	{
		foreach (var item in itemList)
			Add(item);
	}
	
	public IEnumerator<Item> GetEnumerator()
	{
		foreach (var item in Items)
			yield return item;
	}
	IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

	public List<string> Serialize() 
	{
		return Items.ConvertAll<string>(item => ItemGenerator.SerializeItem(item));
	}
	
	public void Deserialize(List<string> items)
	{
		Items = items.ConvertAll<Item>(item => ItemGenerator.DeserializeItem(item));

		// Null results from DeserializeItem are dropped, so the list can end up shorter than the
		// input.
		Items.RemoveAll(i => null == i);
	}
	
	public void Add(Item item)
	{
		if (item.Stackable)
		{
			var same = Items.Find(i => i.BaseName == item.BaseName);
			if (null == same)
			{
				Items.Add(item);
			}
			else
			{
				// A StackCount of 0 means one copy: merging a single item (0) into a stack of 2
				// (three copies) gives 3, which is four copies.
				same.StackCount += item.StackCount + 1;
			}
		}
		else
		{
			Items.Add(item);
		}
	}
	
	public void RemoveAt(int index)
	{
		var item = Items[index];
		Remove(item);
	}
	
	public bool Remove(Item item)
	{
		if (item.Stackable)
		{
			var same = Items.Find(i => i.BaseName == item.BaseName);
			if (null != same)
			{
				// Removing a copy drops the entry only once the count falls below zero, and the
				// method returns false while copies remain.
				same.StackCount--;
				if (same.StackCount < 0)
					return Items.Remove(same);
			}
			return false;
		}
		else	
		{
			return Items.Remove(item);
		}
	}
}
