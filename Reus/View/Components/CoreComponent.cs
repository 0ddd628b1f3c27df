/*
 * Draws the planet's core texture at the world origin as a renderable in layer 3500. The texture
 * and the planet contours are fetched on load. On every render the radius is recomputed from the
 * bed rock, so the core grows or shrinks with its deepest point.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Game2D;
using QuaviBex.Graphics;
using Reus.View.Contours;

namespace Reus.View.Components
{
	/// <summary>
	/// The glowing core of the planet, filling the centre up to the deepest point of the bed rock.
	/// </summary>
	public class CoreComponent : GameComponent2D, IRenderable2D
	{
		private PlanetContours contours;
		private Texture2D texture;
		private uint renderEntry;

		public int Layer
		{
			get { return 3500; }
		}

		public Vector3 Position
		{
			get { return Vector3.Zero; }
		}

		public float Angle
		{
			get { return 0f; }
		}

		public event EventHandler BeforeRender;

		protected override void OnLoad()
		{
			base.OnLoad();
			this.contours = Owner.Environment.Services.GetService<PlanetContours>();
			this.texture = Content.Load<Texture2D>("Textures/Environment/Core");
			this.renderEntry = RenderManager.RegisterRenderable(this);
		}

		protected override void OnUnload()
		{
			RenderManager.RemoveRenderable(this.renderEntry);
			base.OnUnload();
		}

		public void PreRender(ISceneCamera2D camera)
		{
		}

		public void Render(ISceneCamera2D camera)
		{
			var handler = this.BeforeRender;
			if (handler != null)
				handler(this, EventArgs.Empty);

			// The radius is the shortest distance from the centre to any bed rock control point:
			// for distances 90, 85 and 88 it is 85, so the core is 170 units across. Min throws on
			// an empty bed rock contour.
			float radius = this.contours.Underground.BedRock.Min(edge => edge.Control.Length());
			// The origin is set to the texture's centre, so the core is centred on the planet.
			RenderManager.SpriteBatch.Draw(this.texture, Vector2.Zero, null, new Vector2(radius * 2),
				0f, new Vector2(this.texture.Width, this.texture.Height) * 0.5f, Color.White);
		}
	}
}
