using System;

/// <summary>
/// Base of the dialogs of town buildings
/// </summary>
public class BuildingDialogUI : UIDialog
{
    public Building Building;
    public Func<bool> OnGuiCallback;
}
