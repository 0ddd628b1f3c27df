/*
 * Base class for items the view updates each frame until they report themselves finished through
 * Done.
 */
namespace Reus.Model
{
	public abstract class ViewItem : IViewItem
	{
		private ItemKind kind;
		
		/// <summary>
		/// Derived classes return true once finished and are expected to set Done.
		/// </summary>
		public abstract bool Update(Microsoft.Xna.Framework.GameTime gameTime);

		#region IViewItem members

		public bool Done { get; protected set; }

		public ViewItem(ItemKind kind)
		{
			this.kind = kind;
			this.Done = false;
		}
		public ItemKind Kind
		{
			get
			{
				return kind;
			}
		}


		#endregion
	}
}
