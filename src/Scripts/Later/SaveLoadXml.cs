using System;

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
        throw new NotImplementedException("Save and load");
    }

    public static void LoadGame(int slot)
    {
        throw new NotImplementedException("Save and load");
    }

    // End Turn calls it; until "Save and load" it saves nothing.
    public static void AutoSaveGame(int slot)
    {
    }

    public static void LoadAutoSaveGame(int slot)
    {
        throw new NotImplementedException("Save and load");
    }

    public static string GetSaveFolder()
    {
        throw new NotImplementedException("Save and load");
    }

    public static string GetDefaultSaveFolder()
    {
        throw new NotImplementedException("Save and load");
    }
}
