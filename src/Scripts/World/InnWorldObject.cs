/*
 * Keeps a list of randomly generated recruitable characters and replaces it on a turn countdown.
 * The recruit list and the countdown are saved after the base fields.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class InnWorldObject : InteractiveWorldObject
{
	public List<Character> Recruits;

	private int m_refreshTimer;

	public InnWorldObject()
	{
	}

	public InnWorldObject(WorldObjectType type, Point pos)
		: base(type, pos)
	{
		// Unity's integer Range excludes its maximum, so the countdown starts at 10 to 14.
		// NextTurn refreshes once it drops below zero, for example on the 11th turn when it starts
		// at 10.
		m_refreshTimer = UnityEngine.Random.Range(10, 15);
		SelectHeroes();
	}

	private void SelectHeroes()
	{
		Recruits = new List<Character>();
		// Gives 1 to 4 recruits per refresh.
		int count = UnityEngine.Random.Range(1, 5);
		for (int i = 0; i < count; i++)
		{
			// Example: FameLv 4 gives MyRandom.Range(2, 7) plus 1, so recruit levels begin at 3
			// and rise with fame.
			int level = MyRandom.Range(Game.FameLv / 2, Game.FameLv + 3) + 1;
			Recruits.Add(Character.CreateRandomPlayer(level, ClassManager.Instance.BaseClasses));
		}
	}

	public override void NextTurn()
	{
		m_refreshTimer--;
		if (m_refreshTimer < 0)
		{
			SelectHeroes();
			m_refreshTimer = UnityEngine.Random.Range(8, 15);
		}
		base.NextTurn();
	}

	public override void ReadXml(XmlReader reader)
	{
		base.ReadXml(reader);
		Recruits = XmlReaderEx.Read<List<Character>>(reader);
		// Saves older than format 28 hold no timer, so the field keeps the value it already had.
		if (SaveLoadXml.CurrentLoadingVersion >= 28)
		{
			m_refreshTimer = XmlReaderEx.Read<int>(reader);
		}
	}

	public override void WriteXml(XmlWriter writer)
	{
		base.WriteXml(writer);
		XmlWriterEx.Write(writer, Recruits);
		XmlWriterEx.Write(writer, m_refreshTimer);
	}
}
