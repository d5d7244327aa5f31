using UnityEngine;

// The scenes: each creates the root objects the scene would hold, mostly from prefabs (Resources "Prefabs/<name>").
public static class Scenes
{
    public static void Load(string name)
    {
        switch (name)
        {
            case "Main":
                Spawn("FlowController");
                Spawn("UIManager");
                Spawn("ToolTipUI");
                Spawn("MessageLog");
                new GameObject("TutorialManager").AddComponent<TutorialManager>();
                Spawn("MainMenu");
                break;
            case "Intro":
                Spawn("World Renderer");
                Spawn("WorldUI");
                GameObject dungeon = new GameObject("Dungeon");
                dungeon.AddComponent<Dungeon>();
                dungeon.AddComponent<BlockGridManager>();
                GameObject adventure = new GameObject("AdventureManager");
                adventure.AddComponent<TurnManager>().enabled = false; // idle until a dungeon is entered
                adventure.AddComponent<MissionManager>();
                adventure.AddComponent<BattleManager>();
                Spawn("UIManager");
                Spawn("MessageLog");
                Spawn("ToolTipUI");
                // The start: a new world or the chosen save, before WorldUI's Start (next frame).
                FlowController.Instance.StartGame();
                break;
            default:
                throw new System.ArgumentException("No scene " + name);
        }
    }

    static void Spawn(string prefab)
    {
        Object.Instantiate(Resources.Load("Prefabs/" + prefab)).name = prefab;
    }
}
