using System;
using System.Xml;

public static class XmlWriterEx
{
    public static void Write<T>(XmlWriter writer, T value)
    {
        throw new NotImplementedException("Save and load");
    }
}
