/*
 * Declares what a UI renderer exposes: shared graphics objects, lookup by name of theme tags,
 * fonts, textures and control templates, and the drawing of controls with a given render context.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Font;
using QuaviBex.Game;
using QuaviBex.UI.Controls;

namespace QuaviBex.UI.Rendering
{
	public interface IUIRenderer
	{
		/// <summary>
		/// Raised when control templates change, so holders of a template can fetch it again.
		/// </summary>
		event EventHandler ControlTemplatesChanged;
		
		Texture2D WhiteTexture { get; }
		
		GraphicsDevice GraphicsDevice { get; }

		SpriteBatch SpriteBatch { get; }

		ThemeTextTag GetTag(string name);

		QuaviBex.Font.Font GetFont(string name);

		Texture2D GetTexture(string name);

		GameObject GetControlTemplate(UIControl control, string style);

		void BeginBatch();

		void EndBatch();

		void Render(UIControl control, RenderContext context);
		
		bool TryGetTexture(string text, out Texture2D tex);

	}
}
