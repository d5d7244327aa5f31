namespace Wintellect.PowerCollections
{
	/// <summary>
	/// BinaryPredicate defines a general delegate that tests whether two items are "equal". It
	/// may correspond to some language's "equality" operator, or it may test some other
	/// sort of equivalence.
	/// </summary>
	/// <typeparam name="T">
	/// Defines the types of arguments the delegate compares.
	/// </typeparam>
	/// <param name="item1">
	/// The first item passed to the delegate.
	/// </param>
	/// <param name="item2">
	/// The second item passed to the delegate.
	/// </param>
	/// <returns>
	/// True if the two arguments are considered "equal", false if they are not.
	/// </returns>
	public delegate bool BinaryPredicate<T>(T item1, T item2);
}
