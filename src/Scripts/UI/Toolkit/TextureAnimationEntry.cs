using System;

[Serializable]
public class TextureAnimationEntry
{
    public string Name;
    public int[] Frames;        // entry indices
    public float FrameRate;     // seconds per frame

    public int NumFrames
    {
        get { return Frames.Length; }
    }
}
