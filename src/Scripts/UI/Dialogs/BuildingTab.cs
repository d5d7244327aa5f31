using UnityEngine;

/// <summary>
/// One tab of a TabbedWorldUI, or of a town building dialog
/// </summary>
public class BuildingTab : MonoBehaviour
{
    public Rect TitleRect;
    public Rect TabRegion;
    public string Title = string.Empty;
    public ButtonInfo TabButton;

    // The UI this tab is a child of
    private MonoBehaviour Host
    {
        get
        {
            Transform parent = transform.parent;
            if (parent == null)
                return null;
            MonoBehaviour ui = parent.GetComponent<TabbedWorldUI>();
            return ui != null ? ui : parent.GetComponent<BuildingDialogUI>();
        }
    }

    public WorldObject WorldObject
    {
        get { return Host is TabbedWorldUI ui ? ui.WorldObject : Town; }
    }

    public Party InteractingParty
    {
        get { return Host is TabbedWorldUI ui ? ui.InteractingParty : null; }
    }

    public bool IsTown
    {
        get { return Host is BuildingDialogUI; }
    }

    public Town Town
    {
        get { return Building != null ? Building.GetTown() : null; }
    }

    // The town building hosting this tab
    protected Building Building
    {
        get { return Host is BuildingDialogUI ui ? ui.Building : null; }
    }

    public virtual void TabSelected()
    {
    }

    // Shows or hides the hosting UI
    protected void EnableUI(bool enable)
    {
        MonoBehaviour host = Host;
        if (host != null)
            host.enabled = enable;
    }
}
