using System;

/// <summary>
/// What a world is generated from: its seed and size.
/// </summary>
[Serializable]
public class GameWorldSettings
{
    public int Id;
    public GameWorldSize WorldSize = GameWorldSize.Normal;
}
