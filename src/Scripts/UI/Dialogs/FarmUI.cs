/*
 * Building info dialog: type name above a GetDescription text area, closing when OnGuiCallback
 * returns true.
 */
using UnityEngine;

public class FarmUI : BuildingDialogUI
{
	public Rect InfoRect;
	
	public System.Func<string> GetDescription;
	
	private void OnGUI()
	{
		GameUI.Setup();
		
		GUI.Box(InfoRect, string.Empty);
		GameUI.Label(new Rect(InfoRect.x+4.0f, InfoRect.y + 4.0f, InfoRect.width - 8.0f, 20.0f), Building.Type.Name);
		
		Rect infoRect = new Rect(InfoRect.x+2.0f, InfoRect.y+22.0f, InfoRect.width-4.0f, InfoRect.height-24.0f);
		// GetDescription is called every frame, so it must be assigned first.
		GUI.TextArea(infoRect, GetDescription());
       
		if(OnGuiCallback != null && OnGuiCallback())
		{
			if(OnDone != null)
				OnDone();

            Destroy(gameObject);
            return;
		}
	}
}
