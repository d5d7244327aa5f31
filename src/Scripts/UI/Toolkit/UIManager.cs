using System.Collections.Generic;
using UnityEngine;

// Opens dialogs. Dialogs stack: the newest one is shown, the ones below wait disabled until it closes.
public class UIManager : MonoBehaviour
{
    public static UIManager Instance;

    public UIDialog QuestMenu;
    public UIDialog HelpMenu;
    public UIDialog GameMenu;

    private static readonly List<UIDialog> s_dialogs = new List<UIDialog>();

    public static UIDialog CurrentDialog
    {
        get
        {
            Refresh();
            // none while the newest is hidden (a town building's trial)
            return s_dialogs.Count > 0 && s_dialogs[s_dialogs.Count - 1].enabled ? s_dialogs[s_dialogs.Count - 1] : null;
        }
    }

    public static UIDialog ShowDialog(UIDialog prefab)
    {
        if (prefab == null)
        {
            return null;
        }
        return Open((UIDialog)Instantiate(prefab));
    }

    internal static UIDialog Open(UIDialog dialog)
    {
        UIDialog current = CurrentDialog;
        if (current != null)
        {
            current.enabled = false;
        }
        s_dialogs.Add(dialog);
        return dialog;
    }

    // Drops closed dialogs and wakes the top one.
    private static void Refresh()
    {
        if (s_dialogs.RemoveAll(d => d == null) > 0 && s_dialogs.Count > 0)
        {
            s_dialogs[s_dialogs.Count - 1].enabled = true;
        }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        Refresh();
    }
}
