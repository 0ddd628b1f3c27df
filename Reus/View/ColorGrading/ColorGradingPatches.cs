/*
 * Holds the color grading textures: one per patch type, indexed by the type's integer value, plus
 * a default used when no blend is made and a red war overlay. LoadTextures has to run before
 * TextureForPatch returns anything but null.
 */
namespace Reus.View.ColorGrading
{
	using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.Graphics;
	using Reus.Settings.Model;

	internal class ColorGradingPatches
	{
		public Texture2D[] Textures { get; set; }

		public Texture2D Default { get; set; }

		public Texture2D War { get; set; }

		public ColorGradingPatches()
		{
			Textures = new Texture2D[(int)PatchType.Mountain + 1];
		}

		public void LoadTextures(ContentManager manager)
		{
			// The load order fixes each type's index, so it has to match PatchType's numbering.
			Textures[0] = manager.Load<Texture2D>("Textures/Color Grading/wasteland");
			Textures[1] = manager.Load<Texture2D>("Textures/Color Grading/forest");
			Textures[2] = manager.Load<Texture2D>("Textures/Color Grading/inverted");
			Textures[3] = manager.Load<Texture2D>("Textures/Color Grading/swamp");
			Textures[4] = manager.Load<Texture2D>("Textures/Color Grading/desert");
			Textures[5] = manager.Load<Texture2D>("Textures/Color Grading/ocean");
			Textures[6] = manager.Load<Texture2D>("Textures/Color Grading/mountain");
			Default = manager.Load<Texture2D>("Textures/Color Grading/default");
			War = manager.Load<Texture2D>("Textures/Color Grading/red");
		}

		public Texture2D TextureForPatch(PatchType patchType)
		{
			return Textures[(int)patchType];
		}
	}
}
