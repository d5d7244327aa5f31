using System;
using UnityEngine;

[Serializable]
public class TextureAtlasEntry
{
    public string Name;
    public Rect Rect;       // pixels, from the top left of the texture
    public Rect UvRect;     // set by the atlas from Rect
}
