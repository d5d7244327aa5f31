/*
 * A single shared store of integer values by string key. A missing key reads as 0, so AdjustValue
 * on a new key starts from 0. Save writes a WorldDB element with one Value child per key, and Load
 * reads that form back after clearing the store.
 */
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Named counters and flags of the current world (e.g. "Idle", completed pillars), saved with the game.
/// </summary>
public class WorldDB
{
    public static WorldDB Instance { get; private set; } = new WorldDB();

    private Dictionary<string, int> m_values = new Dictionary<string, int>();

    public void Reset()
    {
        m_values.Clear();
    }

    public static void SetValue(string key, int value)
    {
        Instance.m_values[key] = value;
    }

    public static int GetValue(string key)
    {
        int value;
        return Instance.m_values.TryGetValue(key, out value) ? value : 0;
    }

    public static void AdjustValue(string key, int delta)
    {
        SetValue(key, GetValue(key) + delta);
    }

    public void Load(XmlReader reader)
    {
        m_values.Clear();
        reader.MoveToContent();
        // An empty WorldDB element is consumed and leaves the store empty, since there is no end
        // tag to read.
        if (reader.IsEmptyElement)
        {
            reader.Read();
            return;
        }
        reader.ReadStartElement("WorldDB");
        // Each child element adds its Key attribute and integer content; a repeated key keeps the
        // last value.
        while (reader.MoveToContent() == XmlNodeType.Element)
        {
            string key = reader.GetAttribute("Key");
            m_values[key] = reader.ReadElementContentAsInt();
        }
        reader.ReadEndElement();
    }

    public void Save(XmlWriter writer)
    {
        writer.WriteStartElement("WorldDB");
        foreach (KeyValuePair<string, int> value in m_values)
        {
            writer.WriteStartElement("Value");
            writer.WriteAttributeString("Key", value.Key);
            writer.WriteValue(value.Value);
            writer.WriteEndElement();
        }
        writer.WriteEndElement();
    }
}
