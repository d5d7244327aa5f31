using System.IO;
using System.Xml.Serialization;

/// <summary>
/// XmlSerializer in one call (FlowController's universe file).
/// </summary>
public static class XMLSerializer
{
    public static void SerializeObject(Stream stream, object value)
    {
        new XmlSerializer(value.GetType()).Serialize(stream, value);
    }

    public static T DeserializeObject<T>(string xml)
    {
        return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));
    }
}
