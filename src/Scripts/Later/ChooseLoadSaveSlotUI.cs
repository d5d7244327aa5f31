using System;

/// <summary>
/// Picks a save slot (or an autosave when loading); drawn by the "Save and load" issue.
/// </summary>
public class ChooseLoadSaveSlotUI : UIDialog
{
    public bool IsLoading;
    public bool AllowAutoSave;
    public Action<int, bool> OnSlotChosen;
}
