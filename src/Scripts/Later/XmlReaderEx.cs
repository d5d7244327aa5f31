using System;
using System.Xml;

public static class XmlReaderEx
{
    public static T Read<T>(XmlReader reader)
    {
        throw new NotImplementedException("Save and load");
    }
}
