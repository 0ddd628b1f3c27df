namespace Reus.IO
{
	/// <summary>
	/// Stored by reference: every place in one saved tree that holds the object reads back the same
	/// instance, made on load with its parameterless constructor (which may be protected or private);
	/// its owner's Deserialize then fills it from the data saved beside it.
	/// </summary>
	public interface ISharedSerializableObject
	{
	}
}
