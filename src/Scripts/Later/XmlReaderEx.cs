using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// Reads one value written by XmlWriterEx and leaves the reader on the node after it.
/// </summary>
public static class XmlReaderEx
{
    public static T Read<T>(XmlReader reader)
    {
        reader.MoveToContent();
        return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
    }
}
