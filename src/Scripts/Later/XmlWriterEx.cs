using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// Writes one value as an element (XmlSerializer's form); an IXmlSerializable value writes its own element.
/// </summary>
public static class XmlWriterEx
{
    private static readonly XmlSerializerNamespaces s_noNamespaces = new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });

    public static void Write<T>(XmlWriter writer, T value)
    {
        IXmlSerializable x = value as IXmlSerializable;
        if (null != x)
        {
            x.WriteXml(writer);
        }
        else
        {
            new XmlSerializer(typeof(T)).Serialize(writer, value, s_noNamespaces);
        }
    }
}
