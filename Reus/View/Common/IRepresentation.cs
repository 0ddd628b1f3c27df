namespace Reus.View.Common
{
	/// <summary>
	/// A view object that shows one model object.
	/// </summary>
	public interface IRepresentation<out T>
	{
		T Model { get; }
	}
}
