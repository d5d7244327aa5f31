using UnityEngine;

public static class RectEx
{
    public static Rect Union(Rect a, Rect b)
    {
        float x = Mathf.Min(a.xMin, b.xMin);
        float y = Mathf.Min(a.yMin, b.yMin);
        return new Rect(x, y, Mathf.Max(a.xMax, b.xMax) - x, Mathf.Max(a.yMax, b.yMax) - y);
    }

    // Keeps the centre; a negative amount grows the rect.
    public static Rect ShrinkHeight(Rect r, float amount)
    {
        return new Rect(r.x, r.y + amount * 0.5f, r.width, r.height - amount);
    }
}
