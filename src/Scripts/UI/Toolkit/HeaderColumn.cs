using System;

// A column of GameUIEx.DrawList.
[Serializable]
public class HeaderColumn
{
    public string Name;
    public float Width;     // 0: an equal share of the width the other columns leave
}
