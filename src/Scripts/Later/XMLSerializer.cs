using System;
using System.IO;

public static class XMLSerializer
{
    public static void SerializeObject(Stream stream, object value)
    {
        throw new NotImplementedException("Save and load");
    }

    public static T DeserializeObject<T>(string xml)
    {
        throw new NotImplementedException("Save and load");
    }
}
