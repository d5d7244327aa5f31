using System.Xml;
using UnityEngine;

/// <summary>
/// An outpost: it is owned while its alliance (-100..100) is Allied. EnemyIndex is its rival in World.Towns.
/// </summary>
public class CapturableTown : Town
{
    public int Alliance;
    public int EnemyIndex;

    public CapturableTown()
    {
    }

    public CapturableTown(WorldObjectType type, Point pos)
        : base(type, pos)
    {
    }

    public static TownAllianceLevel GetAllianceLevel(int alliance)
    {
        return (TownAllianceLevel)Mathf.Clamp((alliance + 100) / 40, 0, 4);
    }

    /// <summary>
    /// Favour won here is half lost with the rival.
    /// </summary>
    public void AdjustAlliance(int amount)
    {
        AdjustAllianceDirect(amount);
        CapturableTown enemy = Game.World.Towns[EnemyIndex] as CapturableTown;
        if (amount > 0 && enemy != null)
        {
            enemy.AdjustAllianceDirect(-amount / 2);
        }
    }

    public void AdjustAllianceDirect(int amount)
    {
        Alliance = Mathf.Clamp(Alliance + amount, -100, 100);
        Owned = GetAllianceLevel(Alliance) == TownAllianceLevel.Allied;
    }

    public override void ReadXml(XmlReader reader)
    {
        base.ReadXml(reader);
        Alliance = XmlReaderEx.Read<int>(reader);
        EnemyIndex = XmlReaderEx.Read<int>(reader);
    }

    public override void WriteXml(XmlWriter writer)
    {
        base.WriteXml(writer);
        XmlWriterEx.Write(writer, Alliance);
        XmlWriterEx.Write(writer, EnemyIndex);
    }
}
