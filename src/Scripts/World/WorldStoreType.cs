/// <summary>
/// A shop and the kind of items it sells.
/// </summary>
public class WorldStoreType : WorldObjectType
{
    public StoreItemType ItemType;
}
