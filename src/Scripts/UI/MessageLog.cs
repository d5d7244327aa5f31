/*
 * Keeps a singleton on-screen message log and a separate set of status lines. Static helpers route
 * text to the live instance; each message is stored with colour-formatted text and raised through
 * OnNewMessage. Update drops the head message once it has been at the head for the current
 * lifetime. OnGUI fades that head line and shrinks its spacing so the rest slide up, then draws
 * the status lines centred.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class LogMessage
{
    public float Time;
    public string Text;
    public Color Color;
}

public class MessageLog : MonoBehaviour
{
    public static MessageLog Instance;

    public int          DrawOrder;
    private List<LogMessage> m_messages = new List<LogMessage>();
    public float        Lifetime;
    public float        FadeStart;
    public float LifetimeFadeRate = 0.3f;
    public Vector2      Position;
    public float        LineHeight;
    public float        LineSpacing;
    /// <summary>
    /// When the head message began its lifetime: set when a message arrives in an empty log and
    /// reset each time the head is removed.
    /// </summary>
    private float m_lastMsgTime;
    private List<LogMessage> m_statusMessages;

    public event Action<LogMessage> OnNewMessage;
    
    public static void AddMessage(string text)
    {
        AddMessage( text, Color.white);
    }


    public static void AddMessage(string text, Color color)
    {
        // Messages sent while no instance exists are dropped.
        if (Instance)
        {
            Instance.AddNewMessage(text, color);
        }
    }

    public static void SetStatus(string status)
    {
        List<string> msg = new List<string>();
        msg.Add(status);
        Instance.SetStatusText( msg, Color.white);
    }
    public static void SetStatus(List<string> status)
    {
        Instance.SetStatusText( status, Color.white);
    }

    public static void SetStatus(string status, Color color)
    {
        List<string> msg = new List<string>();
        msg.Add(status);
        Instance.SetStatusText( msg, color);
    }

    public static void ClearStatus()
    {
        Instance.ClearStatusText();
    }
    public static void ClearMessages()
    {
        Instance.m_messages.Clear();
    }

    public void AddNewMessage(string text, Color color)
    {
        if (m_messages.Count == 0)
        {
            m_lastMsgTime = Time.time;
        }
        var logMessage = new LogMessage { Time = Time.time, Text = GameUI.FormatColor( text, color), Color = color };
        m_messages.Add( logMessage);
        if (OnNewMessage != null)
        {
            OnNewMessage(logMessage);
        }
    }

    public void SetStatusText(List<string> msg, Color color)
    {
        // Replaces any earlier status lines with a fresh list, all stamped with the current time
        // and one colour.
        m_statusMessages = new List<LogMessage>();
        foreach (var m in msg)
        {
            m_statusMessages.Add( new LogMessage { Time=Time.time, Text=m, Color=color});
        }
    }
    public void ClearStatusText()
    {
        m_statusMessages = null;
    }


    private void Awake()
    {
        // A later instance destroys its own GameObject, so the first one stays the target of the
        // static helpers.
        if (null != Instance)
        {
            Destroy(gameObject);
        }
        else
        {
            m_messages = new List<LogMessage>();
            Instance = this;
        }
    }

    /// <summary>
    /// Lifetime shrinks once more than two messages wait: Lifetime 6 and rate 0.3 with 5 messages
    /// give 6 / (1 + 3*0.3) ≈ 3.16 seconds.
    /// </summary>
    private float GetLifetime()
    {
        // slowly remove faster the more messages appear
        return Lifetime / (1f + Mathf.Max(0, m_messages.Count - 2) * LifetimeFadeRate);
    }

    private float GetFadeStart()
    {
        // still start fade at halfway
        return GetLifetime() * 0.5f;
    }

    private void Update()
    {
        if (m_messages.Count > 0)
        {
            // At most one message is removed per frame, and the timer restarts for the new head.
            if (Time.time - m_lastMsgTime >= GetLifetime())
            {
                m_messages.RemoveAt(0);
                m_lastMsgTime = Time.time;
            }
        }
    }

    private void OnGUI()
    {
        GameUI.Setup();
        GUI.depth = DrawOrder;
        var pos = Position;
        for (int i = 0; i < m_messages.Count; i++)
        {
            LogMessage msg = m_messages[i];
            float alpha = 1f;
            float msgLineSpacing = LineSpacing;
            if (i == 0)
            {
                // The head's alpha ramps from 1 to 0 over the second half of its lifetime:
                // lifetime 4 with 3 seconds elapsed gives 1 - (3-2)/(4-2) = 0.5, and its spacing
                // shrinks by the same factor.
                alpha = 1f - Mathf.Clamp01( (Time.time - m_lastMsgTime - GetFadeStart()) / (GetLifetime() - GetFadeStart()));
                msgLineSpacing *= alpha;
            }
            pos.y += msgLineSpacing;
            GUI.color = new Color( 1f, 1f, 1f, alpha);
            GameUI.Label(new Rect(pos.x, pos.y, 320f, LineHeight), msg.Text);
        }

        GUI.color = Color.white;
        if (m_statusMessages != null)
        {
            float posy = 120f;
            // During an adventure battle the block is raised so its lines end one spacing above y
            // = 184: two lines with spacing 10 sit at 164 and 174.
            if (Game.CurrentMode == GameMode.Adventure && TurnManager.Instance.Mode == TurnManager.TurnModes.Battle)
            {
                posy = 120f + 64f - LineSpacing * m_statusMessages.Count;
            }
            foreach (var msg in m_statusMessages)
            {
                GameUI.CenteredLabel( 160f, posy, msg.Text);
                posy += LineSpacing;
            }
        }
    }
}
