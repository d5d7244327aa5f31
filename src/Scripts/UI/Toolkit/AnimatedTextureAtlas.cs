/*
 * Finds animations by name; -1 for a null array or no match.
 */
using System;

public class AnimatedTextureAtlas : TextureAtlas
{
    public TextureAnimationEntry[] Animations;

    public int FindAnimationIndex(string name)
    {
        return Animations == null ? -1 : Array.FindIndex(Animations, a => a.Name == name);
    }
}
