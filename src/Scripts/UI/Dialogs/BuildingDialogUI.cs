using System;

/// <summary>
/// Base of the dialogs of town buildings
/// </summary>
public class BuildingDialogUI : UIDialog
{
    public Building Building;
    public Func<bool> OnGuiCallback;

    // A dialog holding only tabs (its children) closes on the town screen's Ok
    private void OnGUI()
    {
        if (OnGuiCallback != null && OnGuiCallback())
        {
            if (OnDone != null)
                OnDone();
            Destroy(gameObject);
        }
    }
}
