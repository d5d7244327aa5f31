using System;



public class SaveLoadVersion : Attribute
{
	public int Version;
	
	public SaveLoadVersion(int version)
	{
		Version = version;
	}
}

public class SaveLoadDeprecated : Attribute
{
	public int Version;	
	
	public SaveLoadDeprecated(int version)
	{
		Version = version;
	}
}

public class SaveLoadSkipRead : Attribute
{
	public SaveLoadSkipRead()
	{
	}
}
