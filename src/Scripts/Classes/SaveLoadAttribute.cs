/*
 * Declares three attributes: two store an integer Version set by their constructor, and the third
 * carries no data.
 */
using System;



public class SaveLoadVersion : System.Attribute
{
	public int Version;
	
	public SaveLoadVersion(int version)
	{
		Version = version;
	}
}

public class SaveLoadDeprecated : System.Attribute
{
	public int Version;	
	
	public SaveLoadDeprecated(int version)
	{
		Version = version;
	}
}

public class SaveLoadSkipRead : System.Attribute
{
	public SaveLoadSkipRead()
	{
	}
}
