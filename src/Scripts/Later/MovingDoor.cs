using UnityEngine;

public class MovingDoor : MonoBehaviour
{
    public bool IsSecret;
    public bool IsOpen;
}
