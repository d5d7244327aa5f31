/// <summary>
/// A patron wizard: only "None", whose power adds nothing to the heroes' base stats.
/// </summary>
public class WizardType
{
    private static readonly WizardType[] s_wizards = { new WizardType() };

    public static WizardType[] GetWizards()
    {
        return s_wizards;
    }

    public CreatureState ApplyPower(CreatureState state)
    {
        return state;
    }
}
