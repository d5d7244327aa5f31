using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A world event asset (Resources/WorldEvents): title, text, choices, when it may happen, and its dialog.
/// </summary>
public class WorldEventType : ScriptableObject
{
    public string Description;
    public string Details;
    public WorldEventChoice[] Choices = new WorldEventChoice[0];
    public bool NonRandom;
    public WorldEventPriority Priority;
    public WorldEventCondition[] Conditions = new WorldEventCondition[0];
    public WorldEventCondition[] AntiConditions = new WorldEventCondition[0];
    public WorldEventUI Dialog;

    public static IEnumerable<WorldEventType> WorldEventTypes()
    {
        return Array.ConvertAll(Resources.LoadAll("WorldEvents", typeof(WorldEventType)), o => o as WorldEventType);
    }

    /// <summary>
    /// Opens the event's dialog, which holds the world screen; null when the event cannot happen now.
    /// </summary>
    public static WorldEventUI CreateEvent(WorldEventType type)
    {
        if (!type.CanCreate())
        {
            return null;
        }
        WorldEventUI ui = UIManager.ShowDialog(type.Dialog) as WorldEventUI;
        ui.EventType = type;
        type.Setup(ui);
        WorldUI world = WorldUI.Instance;
        if (world != null)
        {
            world.enabled = false;
            world.StartCoroutine(EnableWhenDone(world, ui));
        }
        return ui;
    }

    // The world screen comes back once the event's dialog and any it opened (a recruit) are closed.
    private static IEnumerator EnableWhenDone(WorldUI world, WorldEventUI ui)
    {
        while (ui != null || UIManager.CurrentDialog != null)
        {
            yield return null;
        }
        world.enabled = true;
    }

    protected virtual bool CanCreate()
    {
        return true;
    }

    protected virtual void Setup(WorldEventUI ui)
    {
    }
}
