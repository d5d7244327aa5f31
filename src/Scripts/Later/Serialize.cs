using System;
using System.Xml;

/// <summary>
/// Reads and writes an object's public fields, honouring the SaveLoad attributes.
/// </summary>
public static class Serialize
{
    public static void ReadObject(XmlReader reader, Type type, object target)
    {
        throw new NotImplementedException("Save and load");
    }

    public static void WriteObject(XmlWriter writer, Type type, object source)
    {
        throw new NotImplementedException("Save and load");
    }
}
