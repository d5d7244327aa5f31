using System;

/// <summary>
/// Adds Value to the WorldDB value Key when its choice is taken.
/// </summary>
[Serializable]
public class WorldEventAction
{
    public string Key;
    public int Value = 1;

    public void Apply()
    {
        WorldDB.AdjustValue(Key, Value);
    }
}
