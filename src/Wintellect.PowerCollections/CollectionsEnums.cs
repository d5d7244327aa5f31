namespace Wintellect.PowerCollections
{
	/// <summary>
	/// Used to tell a collection what to do when an item inserted into the collection
	/// duplicates an item already in the collection.
	/// </summary>
	internal enum DuplicatePolicy
	{
		/// <summary>
		/// When an item is added to the collection that is equal to an item in the collection,
		/// insert the new item before the old item in the data store.
		/// </summary>
		InsertFirst,
	
		/// <summary>
		/// When an item is added to the collection that duplicates an item in the collection,
		/// insert the new item after the old one in the underlying data store.
		/// </summary>
		InsertLast,
	
		/// <summary>
		/// When an item is added to the collection that duplicates an item in the collection,
		/// replace the old one in the underlying data store with the new one.
		/// </summary>
		ReplaceFirst,
	
		/// <summary>
		/// When an item is added to the collection that duplicates an item in the collection,
		/// remove the old one from the underlying data store before adding the new one.
		/// </summary>
		ReplaceLast,
		
		/// <summary>
		/// When an item is added to a collection and it duplicates an item in the collection,
		/// then don't change the underlying data store at all.
		/// </summary>
		DoNothing
	}
}
