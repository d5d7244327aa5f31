/*
 * Reads and writes save data through the XmlSerializer hooks: tutorial state, the world database,
 * a wizard number, a random flag and a difficulty preset, in that fixed order. ReadXml checks
 * SaveLoadXml.CurrentLoadingVersion before each field, so older saves skip the fields they lack
 * and get defaults instead. WriteXml writes every field, so the read order must keep matching the
 * write order.
 */
using UnityEngine;

using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;




public class CustomSaveData : IXmlSerializable {

	public int Wizard;
	public bool FixedRandom;
	public DifficultySetting Difficulty;
	public DifficultyPreset Preset;
	
	#region IXmlSerializable implementation
	public XmlSchema GetSchema ()
	{
		return null;
	}

	public virtual void ReadXml (XmlReader reader)
	{
		
		if (SaveLoadXml.CurrentLoadingVersion >= 12)
		{
			reader.MoveToContent();
			reader.ReadStartElement();
			
			if (!reader.IsEmptyElement)
			{
				if (SaveLoadXml.CurrentLoadingVersion >= 12)
				{
					TutorialManager.Instance.Load(reader);
				}
				WorldDB.Instance.Load(reader);
			}
		}
		
		if (SaveLoadXml.CurrentLoadingVersion >= 17)
		{
			Wizard = XmlReaderEx.Read<Int32>(reader);
		}
		else
		{
			Wizard = 0;
		}
		
		
		if (SaveLoadXml.CurrentLoadingVersion >= 25)
		{
			FixedRandom = XmlReaderEx.Read<bool>(reader);
		}
		else
		{
			FixedRandom = false;
		}
		
		if (SaveLoadXml.CurrentLoadingVersion >= 20)
		{
			var difficulty = XmlReaderEx.Read<String>(reader);
			// A custom preset is not one of the built-in ones, so its full settings follow the
			// name in the stream, as WriteXml writes them.
			if (difficulty == "Custom")
			{
				Preset = ScriptableObject.CreateInstance<DifficultyPreset>();
				Preset.ReadXml(reader);
			}
			else
			{
				
				Preset = Array.Find(DifficultyPreset.GetPresets(), s => s.Name == difficulty);
			}
			
			Difficulty = Preset.CreateDifficulty();
		}
		else
		{
			// Saves older than version 20 store no difficulty, so the default preset is used.
			Preset = DifficultyPreset.GetDefaultPreset();
			Difficulty = Preset.CreateDifficulty();
		}
	}
	
	public virtual void WriteXml (XmlWriter writer)
	{
		TutorialManager.Instance.Save(writer);
		WorldDB.Instance.Save(writer);
		
		XmlWriterEx.Write<int>(writer, Wizard);
		XmlWriterEx.Write<bool>(writer, FixedRandom);
	
		XmlWriterEx.Write <string>(writer, Preset.Name);
		if (Preset.Name == "Custom")
		{
			XmlWriterEx.Write<DifficultyPreset>(writer, Preset);
		}
		
	}
	#endregion
}
