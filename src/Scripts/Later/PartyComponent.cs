using UnityEngine;

/// <summary>
/// The party a dungeon player object carries.
/// </summary>
public class PartyComponent : MonoBehaviour
{
    public Party Party;
}
