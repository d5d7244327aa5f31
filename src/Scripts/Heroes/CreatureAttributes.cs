/*
 * Stores one integer per Attribute value, indexed by the enum, so the array length is the count
 * before Attribute._End. The + operator returns a new copy with the values summed element by
 * element and leaves both operands unchanged.
 */
using System;

[Serializable]
public class CreatureAttributes
{
    /// <summary>
    /// Sized by Attribute._End; GetAttribute and SetAttribute index it by the enum's numeric value.
    /// </summary>
    public int[] Values = new int[(int)Attribute._End];

    public int GetAttribute(Attribute attr)
    {
        return Values[(int)attr];
    }

    public void SetAttribute(Attribute attr, int value)
    {
        Values[(int)attr] = value;
    }

    public CreatureAttributes Clone()
    {
        return new CreatureAttributes { Values = (int[])Values.Clone() };
    }

    public static CreatureAttributes operator +(CreatureAttributes a, CreatureAttributes b)
    {
        // The length comes from a; b is indexed the same way, so both must hold one entry per
        // attribute.
        CreatureAttributes r = a.Clone();
        for (int i = 0; i < r.Values.Length; i++)
        {
            r.Values[i] += b.Values[i];
        }
        return r;
    }
}
