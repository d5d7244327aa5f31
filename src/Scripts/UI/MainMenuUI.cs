/*
 * Each GUI pass, while no dialog is open, draws three stacked text buttons on the scaled 320x240
 * screen and acts on the first of them that reports a click. A chosen load slot and its autosave
 * flag are stored on FlowController before the game switches to Intro mode and loads the Intro
 * scene.
 */
using UnityEngine;

// The main menu: New Game (world creation), Load Game (a save slot, then the game scene) and Quit.
public class MainMenuUI : MonoBehaviour
{
    public UIDialog GameCreationDialog;
    public UIDialog SaveSlotDialog;

    private void Start()
    {
        Game.SetMode(GameMode.MainMenu);
    }

    private void OnGUI()
    {
        // Any open dialog hides the menu, so its buttons can't be clicked through the dialog.
        if (UIManager.CurrentDialog != null)
        {
            return;
        }
        GameUI.Setup();
        if (GameUI.TextButton(new Rect(110, 90, 100, 20), "New Game"))
        {
            UIManager.ShowDialog(GameCreationDialog);
        }
        else if (GameUI.TextButton(new Rect(110, 114, 100, 20), "Load Game"))
        {
            ChooseLoadSaveSlotUI dialog = (ChooseLoadSaveSlotUI)UIManager.ShowDialog(SaveSlotDialog);
            dialog.IsLoading = true;
            dialog.AllowAutoSave = true;
            dialog.OnSlotChosen = (slot, autoSave) =>
            {
                FlowController.Instance.LoadGame = true;
                FlowController.Instance.AutoSave = autoSave;
                FlowController.Instance.SaveSlot = slot;
                Game.SetMode(GameMode.Intro);
                Application.LoadLevel("Intro");
            };
        }
        else if (GameUI.TextButton(new Rect(110, 138, 100, 20), "Quit"))
        {
            Application.Quit();
        }
    }
}
