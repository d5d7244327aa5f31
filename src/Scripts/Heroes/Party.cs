/*
 * Keeps creatures in a fixed number of slots, with null in empty slots; the Active and Living
 * lists filter those slots in slot order. Members are saved through SavedMembers, whose setter
 * links each loaded creature back to this party.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

/// <summary>
/// A group of creatures in fixed slots; empty slots hold null.
/// </summary>
public class Party
{
    /// <summary>
    /// Set only by the sized constructor; loading restores it separately from the member array.
    /// </summary>
    public int NumMembers;

    [XmlIgnore]
    public List<Creature> Members = new List<Creature>();

    public Party()
    {
    }

    public Party(int size)
    {
        NumMembers = size;
        // Fills the list with size nulls, so AddToParty can assign any slot from 0 to size - 1.
        Members.AddRange(new Creature[size]);
    }

    /// <summary>Members in the slots, dead or alive.</summary>
    [XmlIgnore]
    public List<Creature> ActiveMembers
    {
        get { return Members.Where(c => c != null).ToList(); }
    }

    [XmlIgnore]
    public List<Creature> LivingMembers
    {
        get { return Members.Where(c => c != null && c.Status == CreatureStatus.Alive).ToList(); }
    }

    public int NumActiveMembers
    {
        get { return ActiveMembers.Count; }
    }

    public int NumLivingMembers
    {
        get { return LivingMembers.Count; }
    }

    public Creature Leader
    {
        // The first filled slot, whether that creature is alive or dead; null when every slot is
        // empty.
        get { return ActiveMembers.FirstOrDefault(); }
    }

    public bool IsEmpty
    {
        get { return NumActiveMembers == 0; }
    }

    public void AddToParty(Creature creature, int index)
    {
        // Overwrites whatever was in the slot; the displaced creature keeps its Party link.
        Members[index] = creature;
        creature.Party = this;
    }

    // Save form of Members: restores each member's Party on load.
    [XmlArray("Members")]
    public Creature[] SavedMembers
    {
        // Nulls are kept, so slot positions survive the save.
        get { return Members.ToArray(); }
        set
        {
            // Replaces the whole list with the loaded array, empty slots included.
            Members = new List<Creature>(value);
            foreach (Creature c in ActiveMembers)
            {
                c.Party = this;
            }
        }
    }
}
