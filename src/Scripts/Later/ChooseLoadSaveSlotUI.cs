using System;
using UnityEngine;

/// <summary>
/// Picks a save slot (or an autosave when loading). Minimal until "Save and load": three slots and Cancel.
/// </summary>
public class ChooseLoadSaveSlotUI : UIDialog
{
    public bool IsLoading;
    public bool AllowAutoSave;
    public Action<int, bool> OnSlotChosen;

    private void OnGUI()
    {
        GameUI.Setup();
        GUI.depth = -20;
        GUI.Box(new Rect(100, 60, 120, 120), IsLoading ? "Load Game" : "Save Game");
        for (int i = 0; i < 3; i++)
        {
            if (GameUI.TextButton(new Rect(110, 80 + i * 22, 100, 20), "Slot " + (i + 1)))
            {
                Destroy(gameObject);
                if (OnSlotChosen != null)
                {
                    OnSlotChosen(i, false);
                }
                return;
            }
        }
        if (GameUI.Button(180, 150, GameUI.CancelButton))
        {
            Destroy(gameObject);
            if (OnCancel != null)
            {
                OnCancel();
            }
        }
    }
}
