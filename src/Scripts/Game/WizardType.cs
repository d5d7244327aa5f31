/// <summary>
/// A patron wizard; his power is added to the heroes' base stats.
/// </summary>
public class WizardType
{
    public string Name;
    public CreatureState Power;

    private static readonly WizardType[] s_wizards = { new WizardType { Name = "None" } };

    public static WizardType[] GetWizards()
    {
        return s_wizards;
    }

    public CreatureState ApplyPower(CreatureState state)
    {
        return state + Power;
    }
}
