using UnityEngine;

// Base of every dialog; the opener sets the callbacks, the dialog calls them and destroys itself.
public class UIDialog : MonoBehaviour
{
    public System.Action OnDone;
    public System.Action OnCancel;
}
