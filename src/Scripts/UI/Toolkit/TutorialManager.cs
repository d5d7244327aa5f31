using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

// Tutorial flags by key; saved with the game. On the world screen, a hint for the first step not yet done.
// Disabled when the player turns the tutorial off.
public class TutorialManager : MonoBehaviour
{
    public static TutorialManager Instance;

    private static readonly string[] s_steps = { "PartySelected", "PartyMoved", "EndTurn" };
    private static readonly string[] s_hints = { "Click a party to select it", "Click a tile twice to move there", "End Turn to start the next day" };

    private readonly Dictionary<string, bool> m_states = new Dictionary<string, bool>();

    public bool CheckState(string key)
    {
        bool value;
        return m_states.TryGetValue(key, out value) && value;
    }

    public static void SetState(string key, bool value)
    {
        if (Instance != null)
        {
            Instance.m_states[key] = value;
        }
    }

    // One element "key=1;key=0"; never empty, so the reader can tell it from a missing blob.
    public void Save(XmlWriter writer)
    {
        writer.WriteStartElement("Tutorial");
        writer.WriteString(string.Join(";", m_states.Select(s => s.Key + "=" + (s.Value ? 1 : 0))));
        writer.WriteFullEndElement();
    }

    public void Load(XmlReader reader)
    {
        m_states.Clear();
        reader.MoveToContent();
        foreach (string s in reader.ReadElementContentAsString().Split(';'))
        {
            int i = s.IndexOf('=');
            if (i > 0)
            {
                m_states[s.Substring(0, i)] = s.Substring(i + 1) == "1";
            }
        }
    }

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    private void OnGUI()
    {
        if (WorldUI.Instance == null || !WorldUI.Instance.enabled || CheckState("TutorialDisabled"))
        {
            return;
        }
        int step = System.Array.FindIndex(s_steps, s => !CheckState(s));
        if (step >= 0)
        {
            GameUI.Setup();
            GameUI.Label(160f, 176f, s_hints[step], TextAlignment.Center);
        }
    }
}
