/*
 * A world-map dungeon site: when a party interacts, a dialog offers entry once enough parties
 * share its tile, then the dungeon scene is reloaded or built, given the parties, and the game
 * switches to adventure mode. ExitDungeon is set as the TurnManager's end-of-adventure callback;
 * it records the outcome, pays loot or revives the beaten members, tears the dungeon down and
 * re-enables the world UI. m_interacting gates Interact and the risk text from dialog open until
 * the dialog is declined or the dungeon is left. While uncleared, NextTurn may send a monster out.
 * A save holds the live dungeon's XML, which ReadXml keeps for the next entry.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;

/// <summary>
/// A dungeon site: parties enter its dungeon (one party per tower); while not cleared it sends out monsters.
/// </summary>
public class DungeonWorldObject : WorldObject
{
    /// <summary>
    /// Zero-based: shown as Level + 1 and compared with the party's average level for risk.
    /// </summary>
    public int Level;
    /// <summary>
    /// Once true, entry is refused, spawning stops and the description only says Cleared.
    /// </summary>
    public bool Cleared;

    /// <summary>
    /// Its monsters now on the map.
    /// </summary>
    public int SpawnCount;

    /// <summary>
    /// Removed from the map once cleared (quest dungeons).
    /// </summary>
    public bool DestroyOnExit;

    /// <summary>
    /// The mission set by a quest; null for the style's default mission.
    /// </summary>
    public DungeonMission Mission;

    /// <summary>
    /// While true, Interact returns false and keeps WorldUI disabled.
    /// </summary>
    private bool m_interacting;
    /// <summary>
    /// Set only between EnterDungeon and ExitDungeon; m_parties[0] is the party that began the
    /// interaction.
    /// </summary>
    private Dungeon m_dungeon;
    private List<WorldParty> m_parties;
    /// <summary>
    /// Raw dungeon XML from a save; the next EnterDungeon consumes and clears it.
    /// </summary>
    private string m_state;

    public DungeonWorldObject()
    {
    }

    public DungeonWorldObject(WorldObjectType type, Point pos)
        : base(type, pos)
    {
        // Fixed at creation from the distance to Towns[0].
        Level = CalculateLevelFromDistance(pos);
    }

    private WorldDungeonType DungeonType
    {
        get { return (WorldDungeonType)Type; }
    }

    private int NumTowers
    {
        // At least 1 even if the style sets zero towers; this many parties must stand on the tile
        // to enter.
        get { return Mathf.Max(1, DungeonType.DungeonStyle.Settings.towers); }
    }

    /// <summary>
    /// Farther from the home town is harder (the difficulty's dungeon distance factor tiles a level).
    /// </summary>
    public static int CalculateLevelFromDistance(Point pos)
    {
        // Integer division: distance 25 with factor 10 gives level 2.
        return Game.World.Towns[0].Position.Distance(pos) / Game.Difficulty.DungeonDistanceFactor;
    }

    public override string Description
    {
        get
        {
            string text = base.Description;
            if (Cleared)
            {
                return text + "\n\nCleared";
            }
            // Risk and the party count only show while this site's interaction is open.
            if (m_interacting && InteractingParty != null)
            {
                text += "\n\nRisk   : " + GetDangerLevel(InteractingParty.Party);
                if (Game.World.FindParties(Position).Count < NumTowers)
                {
                    text += "\n\nYou need " + NumTowers + " parties to enter";
                }
            }
            return text;
        }
    }

    public string ToolTipInfo()
    {
        return Cleared ? "\n Cleared" : "\n Lv " + (Level + 1);
    }

    public string GetDangerLevel(Party party)
    {
        // Average of the active members' TotalLevel, integer-divided; Max(1) keeps a party with no
        // active members from dividing by zero. Level 5 against an average of 3 gives d 2,
        // Challenging.
        int d = Level - party.ActiveMembers.Sum(c => c.TotalLevel) / Mathf.Max(1, party.NumActiveMembers);
        return d < 0 ? "Low" : d == 0 ? "Moderate" : d == 1 ? "High" : d == 2 ? "Challenging" : d <= 4 ? "Deadly" : "Impossible";
    }

    public override bool WantInteraction(WorldParty party)
    {
        return true;
    }

    public override bool ShowPartyUI()
    {
        return true;
    }

    public override void BeginInteraction(WorldParty party)
    {
        base.BeginInteraction(party);
        List<WorldParty> parties = Game.World.FindParties(Position);
        // Decided when the dialog opens: the parties on the tile are counted now, not when Ok is
        // chosen.
        bool canEnter = party != null && !Cleared && parties.Count >= NumTowers;
        WorldObjectUI ui = UIManager.ShowDialog(WorldUI.Instance.WorldObjectUI) as WorldObjectUI;
        ui.WorldObject = this;
        ui.OnChoice = delegate(string result)
        {
            // Cancel, or any choice when entry is impossible, ends the interaction and hands
            // control back to the world UI.
            if (canEnter && "Ok" == result)
            {
                parties.Remove(party);
                // Moves the interacting party to the front so it is always among the NumTowers
                // taken and becomes m_parties[0]; with three parties on the tile and two towers,
                // it goes in with the first of the others.
                parties.Insert(0, party);
                EnterDungeon(parties.GetRange(0, NumTowers), Game.World.Parties.IndexOf(party));
            }
            else
            {
                m_interacting = false;
                WorldUI.Instance.enabled = true;
            }
        };
        if (canEnter)
        {
            // Ok is offered only when entry is possible.
            ui.Buttons = new ButtonInfo[] { GameUI.CancelButton, GameUI.OkButton };
        }
        // Set last; from here Interact keeps the world UI off until the choice resolves.
        m_interacting = true;
    }

    public override bool Interact()
    {
        WorldUI.Instance.enabled = !m_interacting;
        return !m_interacting;
    }

    /// <summary>
    /// Builds the dungeon and puts the parties in it; activeParty indexes World.Parties.
    /// </summary>
    public void EnterDungeon(List<WorldParty> parties, int activeParty)
    {
        // Stays true for the whole adventure, also when entered without BeginInteraction.
        m_interacting = true;
        m_parties = parties;
        m_dungeon = GameObject.Find("Dungeon").GetComponent<Dungeon>();
        // The long sum is cut to int; the same tile and level always give the same seed.
        m_dungeon.Seed = (int)(Position.X * 5463458053L + Position.Y * 5915587277L + Level);
        m_dungeon.Level = Level;
        m_dungeon.Style = DungeonType.DungeonStyle;
        // A quest's mission overrides the style's default.
        m_dungeon.Mission = Mission ?? DungeonType.DungeonStyle.DefaultMission;
        m_dungeon.WorldPosition = Position;
        // A saved dungeon is restored when present and it loads; if not, a fresh one is built for
        // the party count.
        if (null == m_state || !m_dungeon.LoadDungeon(XmlReader.Create(new StringReader(m_state))))
        {
            m_dungeon.BuildDungeon(parties.Count);
        }
        // Cleared so a later entry builds anew instead of reusing old state.
        m_state = null;
        for (int i = 0; i < parties.Count; i++)
        {
            // Dungeon player i gets party i.
            Transform player = m_dungeon.Players[i];
            player.gameObject.AddComponent("PartyComponent");
            player.GetComponent<PartyComponent>().Party = parties[i].Party;
            player.GetComponent<PlayerHud>().Party = parties[i].Party;
            // Only the active party's HUD is on; activeParty indexes World.Parties, not the
            // parties list.
            player.GetComponent<PlayerHud>().enabled = parties[i] == Game.World.Parties[activeParty];
        }
        GameObject manager = GameObject.Find("AdventureManager");
        manager.GetComponent<MissionManager>().CurrentMission = m_dungeon.Mission.Mission;
        TurnManager turnManager = manager.GetComponent<TurnManager>();
        turnManager.OnEndAdventure = ExitDungeon;
        Game.SetMode(GameMode.Adventure);
    }

    private void ExitDungeon(AdventureResult result)
    {
        // Must run before the dungeon is destroyed and m_parties cleared, since DungeonExited
        // reads the treasure and the parties.
        DungeonExited(m_parties[0], result);
        GameObject.Find("AdventureManager").GetComponent<MissionManager>().CurrentMission = MissionType.Clear;
        m_dungeon.DestroyDungeon();
        m_dungeon = null;
        m_parties = null;
        m_interacting = false;
        WorldUI.Instance.enabled = true;
    }

    /// <summary>
    /// Cleared: the loot is shown, the WorldDB notes the dungeon's name and the Forge hears of it.
    /// Lost: the heroes escape with at least 1 HP.
    /// </summary>
    protected virtual void DungeonExited(WorldParty party, AdventureResult success)
    {
        // Any result other than Completed is handled as a defeat.
        if (success == AdventureResult.Completed)
        {
            Cleared = true;
            WorldDB.SetValue(Name, 1);
            // Only the first ForgeWorldObject in the world's objects is told.
            DungeonWorldObject forge = Game.World.Objects.Find(wo => wo is ForgeWorldObject) as DungeonWorldObject;
            if (forge != null)
            {
                forge.PostDungeonCompleted(this);
            }
            if (DestroyOnExit)
            {
                // Removal happens before ShowVictory, which still reads the live dungeon's
                // treasure.
                Alive = false;
                Game.World.RemoveObject(this);
            }
            ShowVictory(m_dungeon.Treasure);
        }
        else
        {
            foreach (WorldParty wp in m_parties)
            {
                foreach (Creature member in wp.Party.ActiveMembers)
                {
                    // Members at 0 HP get 1 and are set Alive; higher HP is left as is. This
                    // covers every party that went in, not only the first.
                    member.Stats.HP = Mathf.Max(member.Stats.HP, 1);
                    member.Status = CreatureStatus.Alive;
                }
            }
            MessageLog.AddMessage("Party defeated!", Color.red);
            ShowDefeat(success, "The monsters overwhelm you.\n\nYou are barely able to escape.");
        }
    }

    /// <summary>
    /// Another dungeon was cleared.
    /// </summary>
    public virtual void PostDungeonCompleted(DungeonWorldObject dungeon)
    {
    }

    /// <summary>
    /// While not cleared, now and then one of its monsters comes out.
    /// </summary>
    public override void NextTurn()
    {
        WorldMonsterType monsterType = DungeonType.MonsterType;
        // Spawns only while uncleared, under MaxSpawnCount, with a monster type set and a roll
        // below SpawnChance.
        if (!Cleared && monsterType != null && SpawnCount < DungeonType.MaxSpawnCount && MyRandom.Value < DungeonType.SpawnChance)
        {
            MonsterWorldObject monster = new MonsterWorldObject(monsterType, Game.World.FindEmptyTile(Position, 2));
            monster.Level = Level;
            monster.Creator = Position;
            // SpawnCount only rises if the world accepts the monster.
            if (Game.World.SpawnObject(monster) != null)
            {
                SpawnCount++;
            }
        }
    }

    /// <summary>
    /// Gives the dungeon's loot to the world and shows it.
    /// </summary>
    public static void ShowVictory(Dungeon.Loot treasure)
    {
        // Loot goes to the treasury and inventory before the dialog shows it.
        Game.World.Resources += treasure.Resources;
        Game.Inventory.AddRange(treasure.Items);
        AdventureDialogUI dialog = UIManager.ShowDialog(WorldUI.Instance.VictoryDialog) as AdventureDialogUI;
        dialog.Title = "Victory!";
        dialog.Text = "You found:\n" + GameUIEx.GetTreasureDescription(treasure.Resources, treasure.Items, 0);
    }

    public static void ShowDefeat(AdventureResult result, string text)
    {
        AdventureDialogUI dialog = UIManager.ShowDialog(WorldUI.Instance.DefeatDialog) as AdventureDialogUI;
        dialog.Title = "Defeat";
        dialog.Text = text;
    }

    public override void ReadXml(XmlReader reader)
    {
        base.ReadXml(reader);
        // Fields are read in the order WriteXml writes them; a change to one must be made to the
        // other.
        Level = XmlReaderEx.Read<int>(reader);
        Cleared = XmlReaderEx.Read<bool>(reader);
        SpawnCount = XmlReaderEx.Read<int>(reader);
        DestroyOnExit = XmlReaderEx.Read<bool>(reader);
        int mission = XmlReaderEx.Read<int>(reader);
        // -1 means no quest mission; only its MissionType survives a save.
        Mission = mission < 0 ? null : new DungeonMission { Mission = (MissionType)mission };
        // A true flag means the dungeon's XML follows; it is kept raw until EnterDungeon loads it.
        m_state = XmlReaderEx.Read<bool>(reader) ? reader.ReadOuterXml() : null;
    }

    public override void WriteXml(XmlWriter writer)
    {
        base.WriteXml(writer);
        XmlWriterEx.Write(writer, Level);
        XmlWriterEx.Write(writer, Cleared);
        XmlWriterEx.Write(writer, SpawnCount);
        XmlWriterEx.Write(writer, DestroyOnExit);
        // -1 stands for the style's default mission.
        XmlWriterEx.Write(writer, Mission == null ? -1 : (int)Mission.Mission);
        // Saved inside it: the dungeon's state.
        XmlWriterEx.Write(writer, null != m_dungeon);
        // m_dungeon is set only during an adventure, so state is saved only then.
        if (null != m_dungeon)
        {
            m_dungeon.SaveDungeon(writer, true);
        }
    }
}
