/// <summary>
/// Pairs a travel-object data record with an item data record.
/// </summary>
public class ItemInScene 
{
	public TravelObjectData tod;
	public ItemData itemData;
}
