/*
 * Stores one integer per damage type, indexed by DamageTypes, with the array sized to the count
 * before DamageTypes._End. The + operator clones the left operand and adds the right one to it
 * element by element, leaving both inputs unchanged.
 */
using System;

/// <summary>
/// Resistance (percent of damage removed) per damage type.
/// </summary>
[Serializable]
public class CreatureResistances
{
    public int[] Values = new int[(int)DamageTypes._End];

    public int GetResistance(DamageTypes type)
    {
        return Values[(int)type];
    }

    public CreatureResistances Clone()
    {
        return new CreatureResistances { Values = (int[])Values.Clone() };
    }

    public static CreatureResistances operator +(CreatureResistances a, CreatureResistances b)
    {
        // Summing never clamps, so a total can go past 100 or below 0.
        CreatureResistances r = a.Clone();
        for (int i = 0; i < r.Values.Length; i++)
        {
            r.Values[i] += b.Values[i];
        }
        return r;
    }
}
