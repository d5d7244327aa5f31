using System;
using UnityEngine;

// A message box: title, text and a strip of buttons (OK when none are given).
public class AdventureDialogUI : UIDialog
{
    public string Title;
    public string Text;
    public ButtonInfo[] Buttons;
    public Action<string> OnChoice;    // the name of the chosen button

    public int GUIDepth = -10;
    public Rect TitleRect = new Rect(40, 30, 240, 20);
    public Rect TextRect = new Rect(40, 52, 240, 120);
    public Rect ButtonRect = new Rect(40, 174, 240, 32);

    private void OnGUI()
    {
        GameUI.Setup();
        GUI.depth = GUIDepth;
        GUI.Box(TitleRect, string.Empty);
        GameUI.CenteredLabel(TitleRect.center.x, TitleRect.center.y, Title);
        GUI.TextArea(TextRect, Text);
        GUI.Box(ButtonRect, string.Empty);
        GameUIEx.ButtonStrip(ButtonRect, Buttons ?? new ButtonInfo[] { GameUI.OkButton }, b =>
        {
            if (OnChoice != null)
            {
                OnChoice(b.Name);
            }
            if (OnDone != null)
            {
                OnDone();
            }
            Destroy(gameObject);
        });
    }
}
