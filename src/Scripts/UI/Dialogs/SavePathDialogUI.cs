/*
 * Lets the player edit the save-game folder path, starting from the current one. Reset fills in
 * the default, and only OK stores the text under the "SaveGameFolder" preference key, then fires
 * OnDone and destroys the dialog.
 */
using UnityEngine;

public class SavePathDialogUI : UIDialog {
    public Rect TitleRect;
    public Rect TextRectBG;
    public Rect TextRect;
    public Rect ButtonRect;

    private string m_path;

    private void Start() {
        m_path = SaveLoadXml.GetSaveFolder();
    }

    private void SetPath() {
        PlayerPrefs.SetString("SaveGameFolder", m_path);
    }

    private void OnGUI() {
        GameUI.Setup();
        GUI.Box(TitleRect, string.Empty);
        GameUI.Label(TitleRect.x + TitleRect.width*0.5f, TitleRect.y + 2f, "Save Game Location", TextAlignment.Center);
        GameUI.Label(TitleRect.x + TitleRect.width*0.5f, TitleRect.y + 2f + 20f, "Existing save games will not be copied\n", TextAlignment.Center);
        GameUI.Label(TitleRect.x + TitleRect.width*0.5f, TitleRect.y + 2f + 30f, "if changed!", TextAlignment.Center);

        GUI.Box(TextRectBG, string.Empty);
        // The edit is held in m_path; nothing is stored until OK.
        m_path = GUI.TextArea(TextRect, m_path);

        if (GameUI.TextButton(
                new Rect(TextRect.center.x - 40f, TextRect.yMax + 2f, 80f, 16f),
                "Reset", true)) {
            // Only replaces the text; the preference is still written by OK.
            m_path = SaveLoadXml.GetDefaultSaveFolder();
        }

        GUI.Box(ButtonRect, string.Empty);
        float x = ButtonRect.x + ButtonRect.width/2f;
        x -= (2f * GameUI.ButtonWidth + GameUI.ButtonSpacing)/2f;
        float y = ButtonRect.y + (ButtonRect.height - GameUI.ButtonHeight)*0.5f;
        if (GameUI.Button(x, y, GameUI.OkButton)) {
            SetPath();
            if (OnDone != null) {
                OnDone();
            }
            GameObject.Destroy(gameObject);
        }
    }
}
