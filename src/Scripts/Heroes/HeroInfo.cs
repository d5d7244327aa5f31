/*
 * Counts named events per hero in a dictionary; a key that was never added reads as 0. The counts
 * cannot be serialized directly, so they are saved through Saved as "key=value" strings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

/// <summary>
/// Per-hero counters shown in the Info tab (e.g. MonstersKilled).
/// </summary>
public class HeroInfo
{
    [XmlIgnore]
    public Dictionary<string, int> State = new Dictionary<string, int>();

    public int GetValue(string key)
    {
        int value;
        // On a missing key TryGetValue leaves value at 0, so Add starts a new key at 1.
        State.TryGetValue(key, out value);
        return value;
    }

    public void Add(string key)
    {
        State[key] = GetValue(key) + 1;
    }

    public string[] Saved
    {
        get { return State.Select(p => p.Key + "=" + p.Value).ToArray(); }
        // Each entry must be "key=number"; a non-number makes int.Parse throw, and a repeated key
        // makes ToDictionary throw.
        set { State = value.Select(s => s.Split('=')).ToDictionary(s => s[0], s => int.Parse(s[1])); }
    }
}
