/*
 * Base for world objects that open a dialog when visited. With no party it opens a plain dialog
 * with an icon; with a party it opens the type's own tabbed UI prefab. While either is open,
 * Description shows the interactive text and Interact keeps the world UI disabled, and closing it
 * re-enables both. Cleared and TurnCleared are saved after the base fields for subclasses to use.
 */
using System.Xml;
using UnityEngine;

public class InteractiveWorldObject : WorldObject
{
	public bool Cleared;

	public int TurnCleared;

	private bool m_interacting;

	public InteractiveWorldObject()
	{
	}

	public InteractiveWorldObject(WorldObjectType type, Point pos)
		: base(type, pos)
	{
	}

	public override bool WantInteraction(WorldParty party)
	{
		return true;
	}

	public override void BeginInteraction(WorldParty party)
	{
		base.BeginInteraction(party);
		if (party == null)
		{
			WorldObjectUI worldObjectUI = UIManager.ShowDialog(WorldUI.Instance.WorldObjectUI) as WorldObjectUI;
			worldObjectUI.WorldObject = this;
			worldObjectUI.ShowIcon = true;
			worldObjectUI.OnChoice = delegate(string result)
			{
				// Only an Ok reply ends the interaction in the plain dialog.
				if ("Ok" == result)
				{
					WorldUI.Instance.enabled = true;
					m_interacting = false;
				}
			};
		}
		else
		{
			Transform transform = Object.Instantiate(Type.UI) as Transform;
			TabbedWorldUI tabbedUI = transform.GetComponent<TabbedWorldUI>();
			tabbedUI.InteractingParty = party.Party;
			tabbedUI.WorldObjectType = Type;
			tabbedUI.WorldObject = this;
			tabbedUI.OnDone = delegate
			{
				WorldUI.Instance.enabled = true;
				m_interacting = false;
			};
		}
		// Set after either UI is created; the dialog callbacks clear it later, when the UI closes.
		m_interacting = true;
	}

	public override string Description
	{
		get
		{
			if (m_interacting)
			{
				return Type.InteractiveDescription;
			}
			return base.Description;
		}
	}

	public override bool Interact()
	{
		WorldUI.Instance.enabled = !m_interacting;
		return !m_interacting;
	}

	public override void ReadXml(XmlReader reader)
	{
		base.ReadXml(reader);
		Cleared = XmlReaderEx.Read<bool>(reader);
		TurnCleared = XmlReaderEx.Read<int>(reader);
	}

	public override void WriteXml(XmlWriter writer)
	{
		base.WriteXml(writer);
		XmlWriterEx.Write(writer, Cleared);
		XmlWriterEx.Write(writer, TurnCleared);
	}
}
