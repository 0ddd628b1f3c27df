using Microsoft.Xna.Framework.Content;
using QuaviBex.Game;

namespace Reus.View.Nature
{
	/// <summary>
	/// The icon of a representation, taken from the factory that initialized it.
	/// </summary>
	public class IconComponent : GameComponent, IIconFactory
	{
		private ContentManager content;

		public IconComponentFactory Factory { get; set; }

		protected override void OnLoad()
		{
			base.OnLoad();
			this.content = this.Owner.Environment.Services.GetService<ContentManager>();
		}

		/// <summary>
		/// Valid once the owner is loaded and a factory is set.
		/// </summary>
		public Icon GenerateIcon()
		{
			return this.Factory.CreateIcon(this.content);
		}
	}
}
