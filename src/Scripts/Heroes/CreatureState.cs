/*
 * A value-type stat block: assignment copies all seven fields, which UpdateStats relies on when it
 * builds a new state and writes it back. The + operator adds every field, current HP and MP
 * included.
 */
using System;

/// <summary>
/// A creature's stat block: combat values, current and maximum HP/MP.
/// </summary>
[Serializable]
public struct CreatureState
{
    public int Attack;
    public int Defense;
    public int Dodge;
    public int HP;
    public int MP;
    public int MaxHP;
    public int MaxMP;

    /// <summary>
    /// Adds HP and MP too, so an item's or buff's HP and MP values also enter the sums.
    /// </summary>
    public static CreatureState operator +(CreatureState a, CreatureState b)
    {
        return new CreatureState
        {
            Attack = a.Attack + b.Attack,
            Defense = a.Defense + b.Defense,
            Dodge = a.Dodge + b.Dodge,
            HP = a.HP + b.HP,
            MP = a.MP + b.MP,
            MaxHP = a.MaxHP + b.MaxHP,
            MaxMP = a.MaxMP + b.MaxMP
        };
    }
}
