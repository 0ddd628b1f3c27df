/*
 * Builds a wall at a patch border as four sprite pieces, two upper and two lower, each in its own
 * child object. The constructor turns a patch coordinate into a surface fraction, places the
 * pieces symmetrically above and below mid-height near that point, and picks textures by patch
 * type. The left flag mirrors both the horizontal offsets and the sprites, so left and right walls
 * are reflections of each other.
 */
using Reus.View.Components;
using Microsoft.Xna.Framework;
using Reus.Model;
using Reus.Settings.Model;
using QuaviBex.Game;
using QuaviBex.Game2D;

namespace Reus.View.Civilizations
{
	class WallRepresentation : GameObject
	{
		private GameObject go1;
		private GameObject go2;
		private GameObject go3;
		private GameObject go4;

		public WallRepresentation(Planet planet, float hor, bool left, PatchType type)
		{
			// Dividing by PlanetPatchCount turns a patch coordinate into a fraction of the
			// surface, e.g. patch 10 of 40 gives 0.25.
			var x = hor / planet.PlanetPatchCount;
			var y = 0.5f;

			// Offsets are fractions of one patch width. With 40 patches and left true, c1 sits
			// 0.46/40 = 0.0115 before x; with left false it sits the same distance after. The
			// outer pieces (0.46, ±0.45) and inner pieces (0.40, ±0.38) form the upper half (+)
			// and lower half (-).
			SurfacePositionComponent c1 = new SurfacePositionComponent(x - 0.46f / planet.PlanetPatchCount * (left ? 1 : -1), y + 0.45f, true, 0f);
			SurfacePositionComponent c2 = new SurfacePositionComponent(x - 0.40f / planet.PlanetPatchCount * (left ? 1 : -1), y + 0.38f, true, 0f);
			SurfacePositionComponent c3 = new SurfacePositionComponent(x - 0.40f / planet.PlanetPatchCount * (left ? 1 : -1), y - 0.38f, true, 0f);
			SurfacePositionComponent c4 = new SurfacePositionComponent(x - 0.46f / planet.PlanetPatchCount * (left ? 1 : -1), y - 0.45f, true, 0f);

			// Forest textures are both the default and the Grass choice; only Swamp and Desert
			// select other sets, and any other patch type keeps the forest wall.
			TextureAtlasSpriteComponent lowerwallimage1 = new TextureAtlasSpriteComponent("Textures/Buildings/Buildings", "Forest/Forest_walls/lower_wall1", 2500);
			TextureAtlasSpriteComponent lowerwallimage2 = new TextureAtlasSpriteComponent("Textures/Buildings/Buildings", "Forest/Forest_walls/lower_wall2", 2500);
			TextureAtlasSpriteComponent upperwallimage2 = new TextureAtlasSpriteComponent("Textures/Buildings/Buildings", "Forest/Forest_walls/upper_wall2", 2500);
			TextureAtlasSpriteComponent upperwallimage1 = new TextureAtlasSpriteComponent("Textures/Buildings/Buildings", "Forest/Forest_walls/upper_wall1", 2500);

			switch (type)
			{
				case PatchType.Grass:
					lowerwallimage1 = new TextureAtlasSpriteComponent("Textures/Buildings/Buildings", "Forest/Forest_walls/lower_wall1", 2500);
					lowerwallimage2 = new TextureAtlasSpriteComponent("Textures/Buildings/Buildings", "Forest/Forest_walls/lower_wall2", 2500);
					upperwallimage2 = new TextureAtlasSpriteComponent("Textures/Buildings/Buildings", "Forest/Forest_walls/upper_wall2", 2500);
					upperwallimage1 = new TextureAtlasSpriteComponent("Textures/Buildings/Buildings", "Forest/Forest_walls/upper_wall1", 2500);
					break;
				case PatchType.Swamp:
					lowerwallimage1 = new TextureAtlasSpriteComponent("Textures/Buildings/Buildings", "Swamp/Swamp_wall/New_mockup_wall_lower1", 2500);
					lowerwallimage2 = new TextureAtlasSpriteComponent("Textures/Buildings/Buildings", "Swamp/Swamp_wall/New_mockup_wall_lower2", 2500);
					upperwallimage2 = new TextureAtlasSpriteComponent("Textures/Buildings/Buildings", "Swamp/Swamp_wall/New_mockup_wall_up2", 2500);
					upperwallimage1 = new TextureAtlasSpriteComponent("Textures/Buildings/Buildings", "Swamp/Swamp_wall/New_mockup_wall_up1", 2500);
					break;
				case PatchType.Desert:
					lowerwallimage1 = new TextureAtlasSpriteComponent("Textures/Buildings/Buildings", "Desert/Desert_wall/Lower_desertwall1", 2500);
					lowerwallimage2 = new TextureAtlasSpriteComponent("Textures/Buildings/Buildings", "Desert/Desert_wall/Lower_desertwall2", 2500);
					upperwallimage2 = new TextureAtlasSpriteComponent("Textures/Buildings/Buildings", "Desert/Desert_wall/upper_desertwall2", 2500);
					upperwallimage1 = new TextureAtlasSpriteComponent("Textures/Buildings/Buildings", "Desert/Desert_wall/upper_desertwall1", 2500);
					break;
			}

			go1 = new GameObject();
			go2 = new GameObject();
			go3 = new GameObject();
			go4 = new GameObject();

			// Each piece is drawn at 1/25 scale. For a left wall the X scale is -1/25, which
			// mirrors the sprite to match the mirrored offsets.
			go1.SetValue(Spatial2D.ScalePropertyMeta, new Vector2(1.0f / 25.0f) * (left ? new Vector2(-1, 1) : Vector2.One));
			go2.SetValue(Spatial2D.ScalePropertyMeta, new Vector2(1.0f / 25.0f) * (left ? new Vector2(-1, 1) : Vector2.One));
			go3.SetValue(Spatial2D.ScalePropertyMeta, new Vector2(1.0f / 25.0f) * (left ? new Vector2(-1, 1) : Vector2.One));
			go4.SetValue(Spatial2D.ScalePropertyMeta, new Vector2(1.0f / 25.0f) * (left ? new Vector2(-1, 1) : Vector2.One));

			// go1 and go4 take the outer positions with the "1" images, and go2 and go3 take the
			// inner positions with the "2" images. The two above mid-height use upper images, and
			// the two below use lower images.
			go1.Components.AddComponent(c1);
			go1.Components.AddComponent(upperwallimage1);

			go2.Components.AddComponent(c2);
			go2.Components.AddComponent(upperwallimage2);

			go3.Components.AddComponent(c3);
			go3.Components.AddComponent(lowerwallimage2);

			go4.Components.AddComponent(c4);
			go4.Components.AddComponent(lowerwallimage1);

			Children.Add(go1);
			Children.Add(go2);
			Children.Add(go3);
			Children.Add(go4);
		}
	}
}
