/*
 * Holds a texture and its named pixel regions, finds regions by name, and on enable derives each
 * region's UvRect from its Rect.
 */
using System;
using UnityEngine;

public class TextureAtlas : ScriptableObject
{
    public Texture Texture;
    public TextureAtlasEntry[] Entries;

    public TextureAtlasEntry FindEntry(string name)
    {
        int i = FindIndex(name);
        return i < 0 ? null : Entries[i];
    }

    public int FindIndex(string name)
    {
        // Gives -1 with no entries or no match; on duplicate names the first wins.
        return Entries == null ? -1 : Array.FindIndex(Entries, e => e.Name == name);
    }

    private void OnEnable()
    {
        if (Texture == null || Entries == null || Texture.width == 0 || Texture.height == 0)
        {
            return;
        }
        float w = Texture.width;
        float h = Texture.height;
        foreach (TextureAtlasEntry e in Entries)
        {
            Rect r = e.Rect;
            // UVs count up from the bottom, so a 32-high rect at y 0 on a 256-high texture gets v
            // 0.875.
            e.UvRect = new Rect(r.x / w, 1f - r.yMax / h, r.width / w, r.height / h);
        }
    }
}
