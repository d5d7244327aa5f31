/// <summary>
/// The tabs of the golem factory
/// </summary>
public enum GolemFactoryTabs
{
    Attributes,
    Skills
}
