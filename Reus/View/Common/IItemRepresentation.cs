namespace Reus.View.Common
{
	/// <summary>
	/// The representation of an item on the planet that can be hovered, highlighted and picked.
	/// </summary>
	public interface IItemRepresentation<out T> : IRepresentation<T>, IHitTestable
	{
		void Highlight(bool highlight);
	}
}
