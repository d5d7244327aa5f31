using System;

/// <summary>
/// Holds when the WorldDB value Key is at least Value.
/// </summary>
[Serializable]
public class WorldEventCondition
{
    public string Key;
    public int Value = 1;

    public bool Evaluate()
    {
        return WorldDB.GetValue(Key) >= Value;
    }
}
