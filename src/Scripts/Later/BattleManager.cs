/*
 * Runs one dungeon battle at a time. StartBattle rolls a monster group from the dungeon's style
 * and enables the component; Update and NextTurn then hand out turns in speed order, one per half
 * second. Monsters act through MonsterTurn, while a hero's turn waits for OnGUI, where a monster
 * click or a menu choice passes through Choose and HeroAct to Act. Act uses the skill, rolls
 * dodges, logs and shows the results, and lets a dying monster's OnDeath behaviour act. When every
 * hero or every monster is down, EndBattle clears buffs and returns TurnManager to Idle, and
 * Victory also shares XP and leaves loot.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A dungeon battle: the party against a monster group of the dungeon's style, turn by turn in order of speed.
/// Stage is the round (from 0). Heroes attack a clicked monster or use a skill or item; monsters follow their behaviour sets.
/// </summary>
public class BattleManager : MonoBehaviour
{
    public static BattleManager Instance { get; private set; }

    public int Stage;
    public List<Creature> Monsters;
    public Creature Current;                // whose turn it is

    private Party m_party;
    private PlayerHud m_hud;
    private Transform m_monster;
    /// <summary>
    /// Creatures still to act this round, fastest first; each turn takes the head, and the list is
    /// rebuilt when it runs empty.
    /// </summary>
    private List<Creature> m_order = new List<Creature>();
    private Skill m_skill;                  // a hero's skill waiting for its target
    /// <summary>
    /// Level the waiting skill is used at: the hero's TotalLevel for a skill, the item's SkillLevel
    /// for an item.
    /// </summary>
    private int m_level;
    /// <summary>
    /// Item whose skill is waiting; Act removes it from the inventory instead of calling
    /// PreExecute.
    /// </summary>
    private UsableItem m_item;
    /// <summary>
    /// The open Skill or Item menu; while it is set, monster buttons are hidden and only Cancel is
    /// offered.
    /// </summary>
    private GameObject m_menu;
    /// <summary>
    /// Time.time before which Update does nothing; NextTurn puts it half a second ahead.
    /// </summary>
    private float m_next;

    private void Awake()
    {
        Instance = this;
        // Disabled until StartBattle, so Update and OnGUI do not run outside a battle.
        enabled = false;
    }

    /// <summary>
    /// A dungeon party meets a monster; when done, TurnManager's Mode goes back to Idle.
    /// </summary>
    public void StartBattle(Transform player, Transform monster)
    {
        Dungeon d = Dungeon.Instance;
        // The boss is told apart by the monster object's name, which BuildDungeon takes from the
        // special cell type.
        bool boss = monster.name == "Boss";
        // A boss always comes alone; other groups scale a roll by the difficulty and keep at least
        // one, e.g. a roll of 1 with adjustment 0.4 rounds to 0 and becomes 1.
        int n = boss ? 1 : Mathf.Max(1, Mathf.RoundToInt(MyRandom.Range(1, 4) * Game.Difficulty.MonsterQuantityAdjustment));
        Party group = new Party(n);
        for (int i = 0; i < n; i++)
        {
            // Every monster is created at the dungeon's level.
            group.AddToParty((boss ? d.Style.Boss : d.Style.Monsters.FromArray()).Create(d.Level), i);
        }
        Monsters = group.Members;
        m_party = player.GetComponent<PartyComponent>().Party;
        m_hud = player.GetComponent<PlayerHud>();
        m_monster = monster;
        m_order.Clear();
        // The order is emptied and Stage set to -1, so the first NextTurn starts round 0 with a
        // fresh order.
        Stage = -1;
        enabled = true;
        MessageLog.AddMessage("Monsters attack!", Color.red);
    }

    public static Creature SelectDefaultTarget(Creature self, List<Creature> enemies)
    {
        // Only living enemies are candidates.
        return enemies.Where(Alive).ToList().FromArray();
    }

    private static bool Alive(Creature c)
    {
        return c.Status == CreatureStatus.Alive;
    }

    // Monsters act after a pause; heroes through OnGUI.
    private void Update()
    {
        // On a hero's turn nothing happens here; the turn ends when OnGUI leads to HeroAct.
        if (Time.time < m_next || Current is Character)
        {
            return;
        }
        // With no current creature, as right after StartBattle, only NextTurn runs.
        if (Current != null)
        {
            MonsterTurn(Current);
        }
        NextTurn();
    }

    private void NextTurn()
    {
        if (Current != null)
        {
            // The previous creature is deactivated before the next one is chosen.
            Current.Active = false;
        }
        Current = null;
        m_next = Time.time + 0.5f;
        // Defeat is checked before victory, so if both sides fall together the battle is lost.
        if (m_party.NumLivingMembers == 0)
        {
            EndBattle();
            // Losing to the boss gives its own adventure result.
            TurnManager.Instance.EndAdventure(m_monster.name == "Boss" ? AdventureResult.PartyDestroyedBoss : AdventureResult.PartyDestroyed);
            return;
        }
        if (!Monsters.Exists(Alive))
        {
            Victory();
            return;
        }
        // Creatures that died since the order was built lose their turn.
        m_order.RemoveAll(c => !Alive(c));
        if (m_order.Count == 0)
        {
            // A new round: buffs wear off
            Stage++;
            // OrderByDescending is stable, so creatures with equal Speed keep the list order,
            // heroes before monsters.
            m_order = m_party.LivingMembers.Concat(Monsters.Where(Alive)).OrderByDescending(c => c.Attributes.GetAttribute(Attribute.Speed)).ToList();
            foreach (Creature c in m_order)
            {
                // Each buff loses one Duration per round and goes below 0: a buff at 1 is kept at
                // the next round (0) and removed at the one after (-1); stats are recomputed only
                // when something was removed, and dead creatures' buffs do not tick.
                if (c.Buffs.RemoveAll(b => --b.Duration < 0) > 0)
                {
                    c.UpdateStats();
                }
            }
        }
        Current = m_order[0];
        m_order.RemoveAt(0);
        Current.Active = true;
        // A hero's turn gets a status line; Update then waits for the player.
        if (Current is Character)
        {
            MessageLog.SetStatus(Current.Name + "'s turn");
        }
    }

    /// <summary>
    /// A behaviour whose conditions hold and whose MP the monster has, picked at random by weight.
    /// </summary>
    private void MonsterTurn(Creature m)
    {
        // Heroes here are the party's active members, not only the living ones.
        List<Creature> heroes = m_party.ActiveMembers;
        // A behaviour qualifies when its conditions hold and, if it has a skill, its MP cost
        // (asked with no user) fits the monster's MP.
        List<MonsterBehaviour> able = ((MonsterType)m.Class).Behaviour.AllBehaviours.Where(b => b.ConditionsSatisfied(m, Monsters, heroes)
            && (b.Skill == null || b.Skill.GetMpCost(null) <= m.Stats.MP)).ToList();
        // Weighted pick: with weights 1 and 3 the total is 4, and r = 2.0 passes the first (1.0)
        // and lands on the second (-2.0).
        float r = MyRandom.Value * able.Sum(b => b.Weight);
        // The last behaviour covers r ending exactly on the total; with no qualifying behaviour
        // choice is null and the monster loses its turn.
        MonsterBehaviour choice = able.FirstOrDefault(b => (r -= b.Weight) < 0) ?? able.LastOrDefault();
        if (choice != null)
        {
            // A behaviour without a skill means the monster's plain attack, at its own level.
            Act(m, choice.Skill ?? m.AttackSkill, m.Level, choice.SelectTarget(m, Monsters, heroes), null);
        }
    }

    /// <summary>
    /// Uses a skill (or an item's): a foe dodges by its Dodge; hits and misses flash on the HUD, numbers float up.
    /// </summary>
    private void Act(Creature user, Skill skill, int level, List<Creature> targets, UsableItem item)
    {
        MessageLog.AddMessage(user.Name + " used " + (item != null ? item.BaseName : skill.Name) + (targets.Count == 1 ? " on " + targets[0].Name : ""));
        // An item is used up and skips PreExecute; only a skill gets PreExecute.
        if (item != null)
        {
            Game.Inventory.Remove(item);
        }
        else
        {
            skill.PreExecute(this, level, user, targets);
        }
        // side is true when the user belongs to the party.
        bool side = m_party.Members.Contains(user);
        // HP before the skill, so damage and healing can be read afterwards.
        Dictionary<Creature, int> hp = targets.ToDictionary(t => t, t => t.Stats.HP);
        // Targets on the user's own side are always hit; a foe escapes when the roll is below its
        // Dodge, so Dodge 25 avoids rolls 0 to 24.
        List<Creature> hit = targets.Where(t => side == m_party.Members.Contains(t) || MyRandom.Range(0, 100) >= t.Stats.Dodge).ToList();
        // Execute gets only the targets that were hit, and no user when an item is used.
        skill.Execute(this, level, item != null ? null : user, hit, false);
        foreach (Creature t in targets)
        {
            // Positive is damage, negative is healing: HP 30 falling to 22 gives 8.
            int dmg = hp[t] - t.Stats.HP;
            if (side != m_party.Members.Contains(t))
            {
                // Only foes get the attacked effect, marked with whether they were hit.
                t.Effects.Add(new BattleEffectAttacked { Hit = hit.Contains(t) });
            }
            // A missed target shows Miss (logged as a dodge, as its HP did not change); a hit with
            // no HP change shows and logs nothing.
            string text = !hit.Contains(t) ? "Miss" : dmg != 0 ? Mathf.Abs(dmg).ToString() : null;
            if (text != null)
            {
                GameObject o = (GameObject)Instantiate(Resources.Load("Prefabs/BattleText"));
                o.GetComponent<TextMesh>().text = text;
                MessageLog.AddMessage(t.Name + (dmg > 0 ? " takes " + text + " damage" : dmg < 0 ? " heals " + text : " dodges"));
            }
            // Only targets that had HP before and are not alive now are counted, so a creature
            // already dead is not announced again.
            if (!Alive(t) && hp[t] > 0)
            {
                MessageLog.AddMessage(t.Name + " dies", Color.red);
                // A dead hero counts on the hero; a monster counts only when a hero killed it.
                if (t is Character)
                {
                    ((Character)t).Info.Add("Deaths");
                    Game.Stats.HeroesKilled++;
                }
                else if (user is Character)
                {
                    ((Character)user).Info.Add("MonstersKilled");
                    Game.Stats.MonstersKilled++;
                }
                // A monster with an OnDeath behaviour acts once more through a nested Act, and
                // that act may in turn kill others.
                MonsterBehaviour b = (t.Class as MonsterType)?.Behaviour.OnDeath;
                if (b != null)
                {
                    Act(t, b.Skill ?? t.AttackSkill, t.Level, b.SelectTarget(t, Monsters, m_party.ActiveMembers), null);
                }
            }
        }
    }

    private void HeroAct(Character hero, List<Creature> targets)
    {
        MessageLog.ClearStatus();
        // A plain attack is used at the hero's TotalLevel.
        Act(hero, m_skill ?? hero.AttackSkill, m_skill != null ? m_level : hero.TotalLevel, targets, m_item);
        m_skill = null;
        m_item = null;
        // The turn passes at once; the next monster still waits the half-second pause.
        NextTurn();
    }

    // A skill or item chosen in a menu: a friend is picked through the HUD, a monster by a click, others at once.
    private void Choose(Character hero, Skill skill, int level, UsableItem item)
    {
        // The menu is closed and the choice kept until its target is known.
        Destroy(m_menu);
        m_menu = null;
        m_skill = skill;
        m_level = level;
        m_item = item;
        // An item's targeting is asked with no user, a skill's with the hero.
        SkillTargetingMode t = skill.GetTargeting(item == null ? hero : null);
        // A friendly target is picked on the HUD: CanTarget filters the heroes and the selection
        // callback finishes the turn.
        if (t == SkillTargetingMode.Friend)
        {
            m_hud.Mode = PlayerHudMode.Target;
            m_hud.CanPlayerSelect = skill.CanTarget;
            m_hud.OnPlayerSelected = c =>
            {
                m_hud.Mode = PlayerHudMode.Default;
                HeroAct(hero, new List<Creature> { c });
            };
            m_hud.OnSelectionCancel = Cancel;
        }
        // Enemy targeting waits for a click on a monster button in OnGUI, which hands m_skill to
        // HeroAct.
        if (t == SkillTargetingMode.Friend || t == SkillTargetingMode.Enemy)
        {
            MessageLog.SetStatus(skill.Name + ": Choose Target");
            return;
        }
        // A mode with the Friend bit works on the living heroes, any other on the living monsters.
        List<Creature> all = (t & SkillTargetingMode.Friend) != 0 ? m_party.LivingMembers : Monsters.Where(Alive).ToList();
        if (t == SkillTargetingMode.All)
        {
            all.AddRange(m_party.LivingMembers);
        }
        // Self takes only the hero, a mode with the Random bit one creature drawn from the list,
        // the rest the whole list.
        HeroAct(hero, t == SkillTargetingMode.Self ? new List<Creature> { hero } : (t & SkillTargetingMode.Random) != 0 ? new List<Creature> { all.FromArray() } : all);
    }

    /// <summary>
    /// The waiting choice and any menu are dropped, but the turn stays with the hero.
    /// </summary>
    private void Cancel()
    {
        Destroy(m_menu);
        m_menu = null;
        m_skill = null;
        m_item = null;
        m_hud.Mode = PlayerHudMode.Default;
        MessageLog.SetStatus(Current.Name + "'s turn");
    }

    // The monsters as buttons (a click attacks, or takes the chosen skill); the hero's Skill and Item menus.
    private void OnGUI()
    {
        // Monster buttons are drawn on every turn, but a click acts only on a hero's turn outside
        // HUD targeting.
        GameUI.Setup();
        Character hero = Current as Character;
        for (int i = 0; i < Monsters.Count; i++)
        {
            Creature m = Monsters[i];
            if (Alive(m) && null == m_menu && GUI.Button(new Rect(100, 60 + i * 16, 120, 15), m.Name + " " + m.Stats.HP + "/" + m.Stats.MaxHP)
                && hero != null && m_hud.Mode != PlayerHudMode.Target)
            {
                // A click attacks, or uses a waiting Enemy skill; drawing stops because the turn
                // has moved on.
                HeroAct(hero, new List<Creature> { m });
                return;
            }
        }
        if (hero == null || m_hud.Mode == PlayerHudMode.Target)
        {
            return;
        }
        // While a menu is open or a skill waits for its target, only Cancel is offered.
        if (m_menu || m_skill != null)
        {
            if (GameUI.TextButton(new Rect(136, 212, 48, 16), "Cancel"))
            {
                Cancel();
            }
        }
        else if (GameUI.TextButton(new Rect(110, 212, 48, 16), "Skill"))
        {
            BattleSkillUI ui = (BattleSkillUI)Instantiate(m_hud.SkillMenu);
            ui.Executor = hero;
            ui.SkillMode = SkillType.Battle;
            // A chosen skill is used at the hero's TotalLevel.
            ui.OnUsed += s => Choose(hero, s, hero.TotalLevel, null);
            ui.OnCancel += Cancel;
            m_menu = ui.gameObject;
        }
        else if (GameUI.TextButton(new Rect(162, 212, 48, 16), "Item"))
        {
            BattleItemUI ui = (BattleItemUI)Instantiate(m_hud.ItemMenu);
            ui.Executor = hero;
            ui.ItemFilter = SkillType.Battle;
            // A chosen item casts its own skill at its SkillLevel.
            ui.OnUsed += i => Choose(hero, ((UsableItem)i).Skill, ((UsableItem)i).SkillLevel, (UsableItem)i);
            ui.OnCancel += Cancel;
            m_menu = ui.gameObject;
        }
    }

    // The heroes' buffs end with the battle.
    private void EndBattle()
    {
        enabled = false;
        MessageLog.ClearStatus();
        // Only active members are cleared and recomputed.
        foreach (Creature c in m_party.ActiveMembers)
        {
            c.Buffs.Clear();
            c.UpdateStats();
        }
        TurnManager.Instance.Mode = TurnManager.TurnModes.Idle;
    }

    /// <summary>
    /// The living heroes share the monsters' XP; the group drops an item into the dungeon's treasure; its object goes.
    /// </summary>
    private void Victory()
    {
        EndBattle();
        Dungeon d = Dungeon.Instance;
        List<Creature> living = m_party.LivingMembers;
        // XP is the adjusted sum of each monster's XP times its level, split with integer
        // division: monsters worth 60 and 4 living heroes give 15 each; NextTurn calls Victory
        // only when NumLivingMembers is not 0.
        int xp = Game.Difficulty.AdjustXp(Monsters.Sum(m => ((MonsterType)m.Class).XP * m.Level)) / living.Count;
        MessageLog.AddMessage("Victory! " + xp + " XP each", Color.green);
        foreach (Character c in living)
        {
            c.XP += xp;
            // A class with XpModifier 0 never levels by XP; the loop lets a large gain give
            // several levels.
            while (c.Class.XpModifier > 0 && c.XP >= c.NextLevelXP)
            {
                c.LevelUp(this);
                MessageLog.AddMessage(c.Name + " reached level " + c.Level, Color.yellow);
            }
        }
        // Loot goes to the dungeon's treasure, not straight into the inventory.
        Item loot = ItemGenerator.GenerateRandomItem(d.Level, MyRandom.Value);
        d.Treasure.Items.Add(loot);
        MessageLog.AddMessage("The monsters left " + loot.Name);
        // Destroy is deferred to the end of the frame, so the monster is detached first and
        // searches of the floor's monsters node, such as MonsterAt and SaveDungeon, no longer see
        // it.
        m_monster.parent = null;
        Destroy(m_monster.gameObject);
        TurnManager.Instance.UserActed();
    }
}
