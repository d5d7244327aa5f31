using System;

/// <summary>
/// Who a skill hits. All alone is everybody; the combined modes carry the Friend or Enemy bit
/// and All (every one of that side) or Random (one of that side at random).
/// </summary>
[Flags]
public enum SkillTargetingMode
{
    Self = 1,
    Friend = 2,
    Enemy = 4,
    All = 8,
    Random = 16,
    AllFriends = Friend | All,
    AllEnemies = Enemy | All,
    RandomFriend = Friend | Random,
    RandomEnemy = Enemy | Random,
}
