/*
 * Stores games as XML files named by kind and slot, kept in a folder taken from PlayerPrefs or the
 * app's persistent data path. Save collects the game state into a SaveData and writes it inside a
 * Save element that carries Version and Day attributes. Load reads Version into
 * CurrentLoadingVersion before it deserializes, so Serialize.ReadObject can skip fields that the
 * save predates, and then applies the state. Both directions share one lazily built XmlSerializer,
 * which lists the element types of two lists from the most derived to the least derived.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Saves and loads games (SaveData) in slots.
/// </summary>
public static class SaveLoadXml
{
    /// <summary>
    /// Version of the save being read.
    /// </summary>
    public static int CurrentLoadingVersion = SaveData.Version;

    public static void SaveGame(int slot)
    {
        Save(GetFile("save", slot));
    }

    public static void LoadGame(int slot)
    {
        Load(GetFile("save", slot));
    }

    public static void AutoSaveGame(int slot)
    {
        Save(GetFile("autosave", slot));
    }

    public static void LoadAutoSaveGame(int slot)
    {
        Load(GetFile("autosave", slot));
    }

    public static string GetFile(string kind, int slot)
    {
        // For example, GetFile("autosave", 2) gives "autosave2.xml" inside the save folder.
        return Path.Combine(GetSaveFolder(), kind + slot + ".xml");
    }

    /// <summary>
    /// "Day N  date time" of the save in file, or null when there is none.
    /// </summary>
    public static string GetSaveInfo(string file)
    {
        if (!File.Exists(file))
        {
            return null;
        }
        using (XmlReader reader = XmlReader.Create(file))
        {
            // MoveToContent stops on the root Save element, so the Day attribute is read without
            // parsing the serialized body.
            reader.MoveToContent();
            return "Day " + reader.GetAttribute("Day") + "  " + File.GetLastWriteTime(file).ToString("g");
        }
    }

    private static XmlSerializer s_serializer;

    // SaveData's element lists name base classes before derived ones: an object is written under the first
    // type it is assignable to, so list them derived first.
    private static XmlSerializer Serializer
    {
        get
        {
            if (null == s_serializer)
            {
                // The overrides replace the XmlElement attributes of WorldObjects and Quests with
                // the same attributes in a new order.
                XmlAttributeOverrides overrides = new XmlAttributeOverrides();
                foreach (var f in new[] { typeof(SaveData.WorldObjectList).GetField("WorldObjects"), typeof(SaveData.QuestList).GetField("Quests") })
                {
                    XmlAttributes a = new XmlAttributes();
                    // Sorting by -Depth puts the deepest types first: a class that derives
                    // straight from object has depth 2 and its subclass has depth 3, so the
                    // subclass comes first. OrderBy is stable, so types of equal depth keep their
                    // declared order.
                    foreach (var e in f.GetCustomAttributes(typeof(XmlElementAttribute), false).Cast<XmlElementAttribute>().OrderBy(e => -Depth(e.Type)))
                    {
                        a.XmlElements.Add(e);
                    }
                    overrides.Add(f.DeclaringType, f.Name, a);
                }
                // Building an XmlSerializer with overrides generates a new serialization assembly
                // on every call, so one instance is kept in s_serializer.
                s_serializer = new XmlSerializer(typeof(SaveData), overrides);
            }
            return s_serializer;
        }
    }

    private static int Depth(Type t)
    {
        // Object has a null BaseType, so Depth(typeof(object)) is 1.
        return t == null ? 0 : Depth(t.BaseType) + 1;
    }

    // The file: <Save Version Day> around the SaveData.
    private static void Save(string file)
    {
        SaveData data = new SaveData();
        data.GetGameState();
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        using (XmlWriter writer = XmlWriter.Create(file, new XmlWriterSettings { Indent = true }))
        {
            writer.WriteStartElement("Save");
            writer.WriteAttributeString("Version", SaveData.Version.ToString());
            // The day is shown one-based, so WorldTurn 0 is written as Day 1.
            writer.WriteAttributeString("Day", (data.WorldTurn + 1).ToString());
            Serializer.Serialize(writer, data);
            writer.WriteEndElement();
        }
    }

    private static void Load(string file)
    {
        // A missing file returns quietly and leaves the current game state as it is.
        if (!File.Exists(file))
        {
            return;
        }
        SaveData data;
        using (XmlReader reader = XmlReader.Create(file, new XmlReaderSettings { IgnoreWhitespace = true }))
        {
            reader.MoveToContent();
            // This has to be set before Deserialize runs, because the field readers compare
            // against it. If the Version attribute is missing, int.Parse throws.
            CurrentLoadingVersion = int.Parse(reader.GetAttribute("Version"));
            // This steps past the opening Save tag so that the deserializer starts at the SaveData
            // element.
            reader.ReadStartElement();
            data = (SaveData)Serializer.Deserialize(reader);
        }
        data.SetGameState();
    }

    public static string GetSaveFolder()
    {
        // A folder stored under the key SaveGameFolder takes precedence over the default.
        return PlayerPrefs.GetString("SaveGameFolder", GetDefaultSaveFolder());
    }

    public static string GetDefaultSaveFolder()
    {
        return Application.persistentDataPath;
    }
}
