using System;

/// <summary>
/// Where a skill can be used.
/// </summary>
[Flags]
public enum SkillType
{
    Battle = 1,
    Adventure = 2,
    World = 4,
}
