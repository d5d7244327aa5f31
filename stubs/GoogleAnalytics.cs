// Stand-in for the Google Analytics component of the game (it sent usage events to Google Analytics):
// each event is written with Debug.Log instead.
using UnityEngine;

public class GoogleAnalytics : MonoBehaviour
{
    public string AppVersion = "1.0";

    public static GoogleAnalytics Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    public static void LogEvent(string category, string action, string label = null)
    {
        Debug.Log("Analytics: " + category + " " + action + (null == label ? string.Empty : " " + label));
    }
}
