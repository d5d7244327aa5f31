using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is a UI component represents a Tabbed UI in the world.
/// In order to build a new tabbed interface, instanciate it and set TabTypes
/// </summary>
public class TabbedWorldUI : MonoBehaviour
{
	/// <summary>
	/// Called when the procedure should be ended
	/// </summary>
	public Action OnDone;
	/// <summary>
	/// Returning true closes the UI.
	/// </summary>
	public Func<bool> OnGuiCallback;

	/// <summary>
	/// The party that initiated this interchange
	/// </summary>
	public Party InteractingParty;
	/// <summary>
	/// The world object
	/// </summary>
	public InteractiveWorldObject WorldObject;
	/// <summary>
	/// The world object type
	/// </summary>
	public WorldObjectType WorldObjectType;

	/// <summary>
	/// The tabs of the building interface to show
	/// </summary>
	public List<BuildingTab> TabTypes;

	/// <summary>
	/// -1 means no tab has been selected yet.
	/// </summary>
	private int m_currentTab = -1;

	/// <summary>
	/// Gets or sets the building tabs.
	/// </summary>
	public List<BuildingTab> Tabs
	{
		get;
		set;
	}

	/// <summary>
	/// Gets or sets the index of the selected tab
	/// </summary>
	public int CurrentTabIndex
	{
		get 
		{ 
			return m_currentTab; 
		}
		// There is no range check: value must be a valid index into Tabs. -1 would throw, as would
		// an unknown tab passed through CurrentTab.
		set 
		{
			//Disable previous current
			if(m_currentTab != -1)
			{
				Tabs[m_currentTab].enabled = false;
			}
			
			m_currentTab = value;
			//Enable current
			Tabs[m_currentTab].enabled = true;
		}
	}

	/// <summary>
	/// Gets or sets the tab building interface to show
	/// </summary>
	public BuildingTab CurrentTab
	{
		get	
		{
			return m_currentTab== -1 ? null : Tabs[m_currentTab];
		}
		set 
		{
			CurrentTabIndex = Tabs.IndexOf(value);
			CurrentTab.TabSelected();
		}
	}

	private void Start()
	{
		Tabs = new List<BuildingTab>();
		foreach(BuildingTab tabType in TabTypes)
		{
			// Each tab is a fresh disabled copy of its prefab, parented here. TabTypes must not be
			// empty, because tab 0 is selected at once.
			BuildingTab buildingTab = Instantiate(tabType) as BuildingTab;
			buildingTab.enabled = false;
			buildingTab.transform.parent = transform;
			Tabs.Add(buildingTab);
		}

		// Select current tab
		CurrentTabIndex = 0;
		CurrentTab.TabSelected();
	}

	/// <summary>
	/// Close the UI.
	/// </summary>
	public void CloseUI()
	{
		if(OnDone != null)
			OnDone();

		Destroy(gameObject);
	}
	
	private void OnGUI()
	{
		GameUI.Setup();

		const float sideSpacing = 6;

		// A single tab needs no buttons. The active tab's button is disabled.
		if(Tabs.Count > 1)
		{
			float x = sideSpacing, y = GameUI.ButtonSpacing;
			foreach(BuildingTab tab in Tabs)
			{
				if(GameUI.Button(x, y, tab.TabButton, CurrentTab != tab))
				{
					CurrentTab = tab;
					return; //avoids event conflicts when changing tabs
				}
				y += GameUI.ButtonHeight + GameUI.ButtonSpacing;
			}
		}

		// OK is anchored to the bottom-right of a 320x240 area.
		if(GameUI.Button(320 - GameUI.ButtonWidth - sideSpacing, 240 - GameUI.ButtonHeight - sideSpacing, GameUI.OkButton))
		{
			CloseUI();
		}

		if(OnGuiCallback != null && OnGuiCallback())
		{
			CloseUI();
		}
	}
}
