/*
 * Describes a serializable button whose icon comes from an explicit atlas entry, or from the
 * shared GameUI icons looked up by IconType when no atlas is set.
 */
using System;
using UnityEngine;

[Serializable]
public class ButtonInfo
{
  // Common to all buttons
  public string Name;
  public string ToolInfo;
  public IconTypes IconType;
  public TextureAtlas Atlas;
  public int AtlasEntry;
  public KeyCommand Key;
  public GameUI.ButtonOptions Options;

  // For drawing
  public bool HasIcon
  {
    get { return (null != Atlas && -1 != AtlasEntry) || IconType != IconTypes.None; }
  }
  public TextureAtlas AtlasTexture
  {
    get { return null != Atlas ? Atlas : GameUI.Icons; }
  }
  public TextureAtlasEntry TextureEntry
  {
    get
    {
      if (null != Atlas)
        return Atlas.Entries[AtlasEntry];
      else
        return GameUI.FindIcon(IconType);
    }
  }
}
