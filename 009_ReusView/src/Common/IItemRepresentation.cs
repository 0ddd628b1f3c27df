using Reus.Model;

namespace Reus.View.Common
{
	/// <summary>
	/// The representation of an item on the planet that can be hovered, highlighted and picked.
	/// </summary>
	public interface IItemRepresentation<out T> : IRepresentation<T>, IHitTestable
	{
		Patch Patch { get; }

		void Highlight(bool highlight);
	}
}
