/// <summary>
/// A row of PlayerAttributeList: the base value of an attribute and the points added to it
/// </summary>
public class ModifiedAttribute
{
    public Attribute Attribute;
    public int Base;
    public int Mod;
}
