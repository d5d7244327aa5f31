/// <summary>
/// The tabs of the recruit dialog
/// </summary>
public enum PlayerRecruitTabs
{
    /// <summary>
    /// PlayerRecruitUI casts 0 and 1 to these values, so keep this order.
    /// </summary>
    Stats,
    Skills
}
