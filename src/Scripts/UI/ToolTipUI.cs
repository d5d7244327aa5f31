/*
 * Single-instance tooltip display fed by SetToolTip, which UI code calls every GUI pass for each
 * hoverable area. A hovered call records the message and region and refreshes m_messageTime.
 * LastTime restarts only when the message or region changes, so the delay runs from when the hover
 * began. Update clears the message once no call has arrived for 0.1 seconds, and OnGUI draws it
 * near the mouse after TimeLimit seconds, clearing it as soon as the mouse leaves the region.
 */
using System;
using System.Linq;
using UnityEngine;

public class ToolTipUI : MonoBehaviour {
    private float m_messageTime;

    /// <summary>
    /// Set by the first Awake; later copies destroy their own GameObject.
    /// </summary>
    public static ToolTipUI Instance;
    public float TimeLimit;
    // ToolRegion is in game coordinates, not local UI coordinates
    public Rect ToolRegion;
    public string Message;
    public float LastTime;
    public Vector2 Offset;
    public int GUIDepth = -1;

    public bool BoxEnabled;
    public Color BoxColor;
    public bool DebugShowTips;

    public static void SetToolTip(Rect area, string msg) {
        if (area.Contains(GameUI.MousePosition)) {
            // Only restart the timer for a new message or region
            bool sameMessage = Instance.Message == msg
                && Instance.ToolRegion == GameUI.ToGame(area);
            if (!sameMessage) {
                Instance.LastTime = Time.time;
            }
            Instance.ToolRegion = GameUI.ToGame(area);
            Instance.Message = msg;
            Instance.m_messageTime = Time.time;
        }
        // Debug mode draws a faint box over every registered area, hovered or not.
        if (Instance.DebugShowTips) {
            GUI.color = new Color(1f, 1f, 1f, 0.4f);
            GUI.Box(area, string.Empty);
            GUI.color = Color.white;
        }
    }

    private void Awake() {
        if (Instance != null) {
            Destroy(gameObject);
        }
        else {
            Instance = this;
        }
    }

    private void Update() {
        float deltaTime = Time.time - m_messageTime;
        if (deltaTime > 0.1f) {
            Message = string.Empty;
        }
    }

    private void OnGUI() {
        GUI.depth = GUIDepth;
        if (string.Empty == Message) {
            return;
        }
        if (ToolRegion.Contains(GameUI.MousePosition)) {
            float messageTime = Time.time - LastTime;
            if (messageTime > TimeLimit) {
                GameUI.Setup();
                Vector2 msgSize = GameUI.MeasureText(Message);
                // Wrap if too long
                while (msgSize.x > 240f) {
                    msgSize.x = Mathf.Max(240f, msgSize.x - 240f);
                    msgSize.y += 14f;
                }
                // Keeps the tooltip inside a 320 by 240 area, offset from the mouse by Offset.
                float left = Mathf.Clamp(GameUI.MousePosition.x + Offset.x, 0f, 320f - msgSize.x);
                float top = Mathf.Clamp(GameUI.MousePosition.y + Offset.y, 0f, 240f - msgSize.y);
                if (BoxEnabled) {
                    GUI.color = BoxColor;
                    GUI.Box(new Rect(left - 2f, top - 1f, msgSize.x + 4f, msgSize.y + 2f), string.Empty);
                    GUI.color = Color.white;
                }
                // The label skin's wrap setting is shared, so it is saved and restored around the
                // label.
                bool wordWrap = GUI.skin.label.wordWrap;
                GUI.skin.label.wordWrap = true;
                GameUI.Label(new Rect(left, top, msgSize.x, msgSize.y), Message);
                GUI.skin.label.wordWrap = wordWrap;
            }
        }
        else {
            Message = string.Empty;
        }
    }
}
