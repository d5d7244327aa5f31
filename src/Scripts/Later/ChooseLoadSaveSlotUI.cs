using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks a save slot: the quick slot (-1, a new game's) and NumSlots more, each with what it holds; when
/// AllowAutoSave, the autosaves of those slots too. Loading offers only slots that hold a save.
/// </summary>
public class ChooseLoadSaveSlotUI : UIDialog
{
    public bool IsLoading;
    public bool AllowAutoSave;
    public Action<int, bool> OnSlotChosen;
    public int NumSlots = 3;

    private readonly List<string> m_labels = new List<string>();
    private readonly List<bool> m_used = new List<bool>();

    private void Start()
    {
        for (int a = 0; a < (AllowAutoSave ? 2 : 1); a++)
        {
            for (int i = -1; i < NumSlots; i++)
            {
                string info = SaveLoadXml.GetSaveInfo(SaveLoadXml.GetFile(a == 0 ? "save" : "autosave", i));
                m_labels.Add((a == 0 ? "" : "Auto: ") + (i < 0 ? "Quick" : "Slot " + (i + 1)) + "  " + (info ?? "Empty"));
                m_used.Add(null != info);
            }
        }
    }

    private void OnGUI()
    {
        GameUI.Setup();
        GUI.depth = -1100;
        GUI.Box(new Rect(40, 10, 240, 220), IsLoading ? "Load Game" : "Save Game");
        for (int i = 0; i < m_labels.Count; i++)
        {
            if (GameUI.TextButton(new Rect(50, 30 + i * 20, 220, 18), m_labels[i], m_used[i] || !IsLoading))
            {
                Destroy(gameObject);
                if (OnSlotChosen != null)
                {
                    OnSlotChosen(i % (NumSlots + 1) - 1, i > NumSlots);
                }
                return;
            }
        }
        if (GameUI.Button(244, 200, GameUI.CancelButton))
        {
            Destroy(gameObject);
            if (OnCancel != null)
            {
                OnCancel();
            }
        }
    }
}
