using UnityEngine;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Layer masks of the dungeon objects.
    /// </summary>
    public static class Layers
    {
        public const int AnyItemMask = 1 << 8;
    }
}
