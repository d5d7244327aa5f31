/*
 * Shows five stats of a character as rows, with "+" and "-" columns that hand the clicked row to
 * the increment or decrement callback. ApplyMods moves each change of a row's Mod into the
 * character's BaseStats and then calls UpdateStats. It runs before the list is drawn and again
 * after, so a Mod changed by a click during DrawList is applied in the same frame. m_applied holds
 * the Mod already applied for each stat, so only the difference is added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lists a character's stats; a click in the "+" or "-" column raises or lowers one.
/// The points added (ModifiedState.Mod) go into the character's base stats.
/// </summary>
public class PlayerStateList
{
    /// <summary>
    /// Each name's position is the stat code used by GetStat and AddStat: 0 max HP, 1 max MP, 2
    /// attack, 3 defence, 4 dodge.
    /// </summary>
    private static readonly string[] StatNames = { "HP", "MP", "ATK", "DEF", "EVD" };

    public List<ModifiedState> States = new List<ModifiedState>();
    public Character m_player;
    private int m_firstItem;
    private HeaderColumn[] m_columns;
    private Character m_appliedTo;
    /// <summary>
    /// m_applied[i] is the Mod of stat i already added into m_appliedTo's base stats.
    /// </summary>
    private int[] m_applied = new int[StatNames.Length];

    public Action<ModifiedState> OnIncrementAttribute;
    public Action<ModifiedState> OnDecrementAttribute;
    public Func<HeaderColumn, ModifiedState, TextureAtlasEntry> IconFormatter;

    public PlayerStateList(Character player, HeaderColumn[] columns)
    {
        m_player = player;
        m_appliedTo = player;
        m_columns = columns;
        for (int i = 0; i < StatNames.Length; i++)
            States.Add(new ModifiedState { Name = StatNames[i], Stat = i });
    }

    private static int GetStat(CreatureState s, int stat)
    {
        switch (stat)
        {
            case 0: return s.MaxHP;
            case 1: return s.MaxMP;
            case 2: return s.Attack;
            case 3: return s.Defense;
            // Any code above 3 reads Dodge.
            default: return s.Dodge;
        }
    }

    private static void AddStat(ref CreatureState s, int stat, int amount)
    {
        switch (stat)
        {
            case 0: s.MaxHP += amount; break;
            case 1: s.MaxMP += amount; break;
            case 2: s.Attack += amount; break;
            case 3: s.Defense += amount; break;
            // As in GetStat, any code above 3 goes to Dodge.
            default: s.Dodge += amount; break;
        }
    }

    // Puts the change of each Mod into the base stats (all of them again for a new character)
    private void ApplyMods()
    {
        // When m_player has been set to another character, nothing has been applied to the new one
        // yet. Resetting m_applied means each row's whole Mod is added to it.
        if (m_appliedTo != m_player)
        {
            m_applied = new int[StatNames.Length];
            m_appliedTo = m_player;
        }

        // The stats are copied out, changed through AddStat's ref parameter, and assigned back as
        // a whole below.
        CreatureState stats = m_player.BaseStats;
        bool changed = false;
        foreach (ModifiedState state in States)
        {
            // Example: Mod 3 with 1 already applied adds 2 and records 3. Lowering Mod to 0
            // afterwards adds -3.
            int amount = state.Mod - m_applied[state.Stat];
            if (amount != 0)
            {
                AddStat(ref stats, state.Stat, amount);
                m_applied[state.Stat] = state.Mod;
                changed = true;
            }
        }

        // Base stats are written and UpdateStats runs only when some Mod changed.
        if (changed)
        {
            m_player.BaseStats = stats;
            m_player.UpdateStats();
        }
    }

    public void Show(Rect rect)
    {
        ApplyMods();
        GameUIEx.DrawList(GameUIEx.ListOptions.Default, rect, m_columns
                          , (column, state) =>
                          {
                              switch (column.Name)
                              {
                                  case "+":
                                  case "-":
                                      return string.Empty;
                                  case "Value":
                                      return GetStat(m_player.Stats, state.Stat).ToString();
                                  default:
                                      return state.Name;
                              }
                          }
                          , IconFormatter, States, ref m_firstItem, -1, null, item =>
                          {
                              int index = GameUIEx.GetHeaderIndex(rect, m_columns, GameUI.MousePosition);
                              string name = index >= 0 && index < m_columns.Length ? m_columns[index].Name : null;
                              Action<ModifiedState> action = name == "+" ? OnIncrementAttribute : name == "-" ? OnDecrementAttribute : null;
                              if (action != null)
                                  action(States[item]);
                          }, item => true, null);
        // Applies any Mod changed by a click callback during DrawList in this same frame.
        ApplyMods();
    }
}
