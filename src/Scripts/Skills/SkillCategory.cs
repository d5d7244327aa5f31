using System;

/// <summary>
/// Skill tabs of BattleSkillUI; Any holds every bit.
/// </summary>
[Flags]
public enum SkillCategory
{
    Heal = 1,
    Buff = 2,
    Combat = 4,
    Air = 8,
    Earth = 16,
    Fire = 32,
    Water = 64,
    Light = 128,
    Dark = 256,
    Any = Heal | Buff | Combat | Air | Earth | Fire | Water | Light | Dark,
}
