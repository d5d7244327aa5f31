using System;
using System.Globalization;
using System.Reflection;
using System.Xml;

/// <summary>
/// Reads and writes an object's public fields as one element, honouring the SaveLoad attributes:
/// a field newer than the save being read (SaveLoadVersion) or dropped before it (SaveLoadDeprecated) is not in it,
/// a SaveLoadSkipRead field is skipped.
/// </summary>
public static class Serialize
{
    public static void ReadObject(XmlReader reader, Type type, object target)
    {
        reader.ReadStartElement(type.Name);
        foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            SaveLoadVersion v = f.GetCustomAttribute<SaveLoadVersion>();
            SaveLoadDeprecated d = f.GetCustomAttribute<SaveLoadDeprecated>();
            if ((null != v && SaveLoadXml.CurrentLoadingVersion < v.Version) || (null != d && SaveLoadXml.CurrentLoadingVersion >= d.Version))
            {
                continue;
            }
            if (f.IsDefined(typeof(SaveLoadSkipRead)))
            {
                reader.Skip();
                continue;
            }
            string s = reader.ReadElementContentAsString();
            f.SetValue(target, f.FieldType.IsEnum ? Enum.Parse(f.FieldType, s) : Convert.ChangeType(s, f.FieldType, CultureInfo.InvariantCulture));
        }
        reader.ReadEndElement();
    }

    public static void WriteObject(XmlWriter writer, Type type, object source)
    {
        writer.WriteStartElement(type.Name);
        foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (!f.IsDefined(typeof(SaveLoadDeprecated)))
            {
                writer.WriteElementString(f.Name, Convert.ToString(f.GetValue(source), CultureInfo.InvariantCulture));
            }
        }
        writer.WriteEndElement();
    }
}
