/*
 * Builds and maintains the visual dressing of a single planet patch as GameObjects anchored to it:
 * decals, backdrop and mask sprites, particle effects and an optional ambassador-upgrade marker.
 * The constructor subscribes to property changes on the patch and its two neighbours and to the
 * patch's Triggered event, then calls DecoratePatch once. Persistent decoration is recorded in
 * beautyBox. A type or tint change runs Clear and then DecoratePatch to rebuild it, while an
 * elevation change only rescales the existing mountain masks. Triggered events spawn one-off
 * effects, and those created with patchCleanup false survive a rebuild. LocalRandomAmount turns an
 * integer plus a probability into a count for each decal and sprite batch.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Reus.Model;
using Reus.Settings.Model;
using Reus.Settings.Model.Ambassadors;
using Reus.View.Components;
using Reus.View.Contours;
using QuaviBex;
using QuaviBex.Audio;
using QuaviBex.Extensions;
using QuaviBex.Game;
using QuaviBex.Game2D;
using Reus.View.Common;
using Reus.View.Components;
using PatchType = Reus.Settings.Model.PatchType;
using RandomHelper = QuaviBex.RandomHelper;

namespace Reus.View.Nature {
    /// <summary>
    /// One instance decorates one Patch. It holds the patch, the environment used to initialize
    /// every GameObject it creates, and the list of objects it destroys on a rebuild.
    /// </summary>
    public class PatchDecoration {
        /// <summary>
        /// Objects created for the current decoration. Clear destroys and empties this list, so
        /// anything not added here survives a type change.
        /// </summary>
        private readonly List<GameObject> beautyBox = new List<GameObject>();
        private readonly GameEnvironment environment;
        private readonly Patch patch;
        /// <summary>
        /// Taken from the environment's services once in the constructor and used for the
        /// fire-and-forget 3D sounds in OnTriggered.
        /// </summary>
        private AudioManager audioManager;
        /// <summary>
        /// The ambassador-upgrade marker, or null when the patch has none. AmbassadorUpgradeChanged
        /// replaces or removes it.
        /// </summary>
        private GameObject upgrade;
        /// <summary>
        /// Type seen at the last rebuild. It starts at NumPatchTypes, which matches no real type,
        /// and the constructor's DecoratePatch call overwrites it; OnPatchTypeChanged compares
        /// against it to skip repeated Type notifications.
        /// </summary>
        private Settings.Model.PatchType lastType = Settings.Model.PatchType.NumPatchTypes;
        /// <summary>
        /// Neighbour types recorded by OnNeighborTypeChanged, so it can ignore notifications that
        /// changed neither neighbour.
        /// </summary>
        private PatchType oldPatchTypePrevious;
        private PatchType oldPatchTypeNext;

        /// <summary>
        /// Placement patterns for DistributeParticleSystems. The two Random variants draw free
        /// positions, while the Even variants take fixed grids of exactly 12, 6 or 2 points.
        /// </summary>
        public enum PatchDistribution {
            Random,
            RandomMargin,
            Even12,
            Even12Random,
            Even6,
            Even2
        }

        /// <summary>
        /// A 3 by 4 grid of cell centres in patch-relative coordinates. x is 2/12, 6/12 or 10/12
        /// (1/6, 1/2, 5/6), and y is 3/24, 9/24, 15/24 or 21/24 (0.125, 0.375, 0.625, 0.875).
        /// </summary>
        public static readonly Vector2[] EvenPlaces12 = {
            new Vector2(1f/(12f)*2, 1f/(24f)*3),
            new Vector2(1f/(12f)*6, 1f/(24f)*3),
            new Vector2(1f/(12f)*10, 1f/(24f)*3),

            new Vector2(1f/(12f)*2, 1f/(24f)*9),
            new Vector2(1f/(12f)*6, 1f/(24f)*9),
            new Vector2(1f/(12f)*10, 1f/(24f)*9),

            new Vector2(1f/(12f)*2, 1f/(24f)*15),
            new Vector2(1f/(12f)*6, 1f/(24f)*15),
            new Vector2(1f/(12f)*10, 1f/(24f)*15),

            new Vector2(1f/(12f)*2, 1f/(24f)*21),
            new Vector2(1f/(12f)*6, 1f/(24f)*21),
            new Vector2(1f/(12f)*10, 1f/(24f)*21)
        };

        /// <summary>
        /// A 2 by 3 grid of cell centres: x is 0.25 or 0.75, and y is 1/6, 1/2 or 5/6.
        /// </summary>
        public static readonly Vector2[] EvenPlaces6 = {
            new Vector2(1f/(4f)*1, 1f/(6f)*1),
            new Vector2(1f/(4f)*3, 1f/(6f)*1),

            new Vector2(1f/(4f)*1, 1f/(6f)*3),
            new Vector2(1f/(4f)*3, 1f/(6f)*3),

            new Vector2(1f/(4f)*1, 1f/(6f)*5),
            new Vector2(1f/(4f)*3, 1f/(6f)*5)
        };

        /// <summary>
        /// Two points on the patch's vertical centre line at x 0.5, one at y 0.25 and one at y
        /// 0.75. AttachDustWithAppropriateColor uses them through Even2.
        /// </summary>
        public static readonly Vector2[] EvenPlaces2 = {
            new Vector2(1f/(2f), 1f/(2f)*0.5f),
            new Vector2(1f/(2f), 1f/(2f)*1.5f),
        };

        /// <summary>
        /// Handlers are attached before the first DecoratePatch. The upgrade marker is built only
        /// when the patch already has one, because CreateAmbassadorUpgrade throws for None.
        /// </summary>
        public PatchDecoration(Patch patch, GameEnvironment environment) {
            this.patch = patch;
            this.environment = environment;

            audioManager = environment.Services.GetService<AudioManager>();

            patch.PropertyChanged[PatchProperties.Type] += OnPatchTypeChanged;
            // Both neighbours report into the same handler. Only ocean patches react, since their
            // shore effects depend on whether the neighbours are ocean.
            patch.Previous.PropertyChanged[PatchProperties.Type] += OnNeighborTypeChanged;
            patch.Next.PropertyChanged [PatchProperties.Type] += OnNeighborTypeChanged;
            // A tint change reuses the type handler, so it always triggers a full rebuild with
            // freshly computed decal colours.
            patch.PropertyChanged[PatchProperties.TintColor] += OnPatchTypeChanged;
            patch.PropertyChanged[PatchProperties.Elevation] += OnPatchElevationChanged;
            patch.Triggered += OnTriggered;
            patch.PropertyChanged[PatchProperties.AmbassadorLevelUpgrade] += AmbassadorUpgradeChanged;

            if (patch.AmbassadorLevelUpgrade != AmbassadorLevelUpgrade.None) {
                CreateAmbassadorUpgrade();
            }
            DecoratePatch();
        }

        public void Destroy() {
        }

        /// <summary>
        /// Point on a circle through the patch centre. RelativeCenterIndex is scaled by 2π into an
        /// angle, and the unit direction is stretched by elevation plus sea level. For
        /// RelativeCenterIndex 0.25 the angle is π/2, giving (0, Elevation + SeaLevel, 0).
        /// </summary>
        public Vector3 SoundPosition {
            get {
                float angle = patch.RelativeCenterIndex * MathHelper.TwoPi;
                return new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle), 0)*(patch.Elevation + patch.Planet.SeaLevel);
            }
        }

        /// <summary>
        /// None removes the marker. Any other value destroys the existing marker, if there is one,
        /// and builds a new sprite with the new colour.
        /// </summary>
        private void AmbassadorUpgradeChanged(object sender, PropertyChangedEventArgs<PatchProperties> e) {
            if (patch.AmbassadorLevelUpgrade == AmbassadorLevelUpgrade.None) {
                upgrade.Destroy();
                upgrade = null;
            }
            else {
                if (upgrade != null) {
                    upgrade.Destroy();
                }
                // A new sprite is created on each change; the earlier one is destroyed first.
                CreateAmbassadorUpgrade();
            }
        }

        /// <summary>
        /// Builds a GameObject above the patch centre (x 0.5, VerticalDisplacement 1.5) with a 128
        /// by 128 static sprite, tinted by the upgrade colour.
        /// </summary>
        private void CreateAmbassadorUpgrade() {
            upgrade = new GameObject();

            upgrade.Components.AddComponent(new SurfacePositionComponent(patch, 0.5f, 0f, true) {
                VerticalDisplacement = 1.5f
            });
            upgrade.Components.AddComponent(new StaticSpriteComponent("Textures/bal", 3000,
                new Vector2(128, 128)));


            // Only Red, Blue and Yellow map to a tint. None or any other value throws, which is
            // why callers check for None first.
            switch (patch.AmbassadorLevelUpgrade) {
                case AmbassadorLevelUpgrade.Red:
                    upgrade.SetValue(SpriteComponent.TintColorPropertyMeta, Color.Red);
                    break;
                case AmbassadorLevelUpgrade.Blue:
                    upgrade.SetValue(SpriteComponent.TintColorPropertyMeta, Color.Blue);
                    break;
                case AmbassadorLevelUpgrade.Yellow:
                    upgrade.SetValue(SpriteComponent.TintColorPropertyMeta, Color.Yellow);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // 0.0666... is 1/15, applied to both axes.
            upgrade.SetValue(Spatial2D.ScalePropertyMeta, new Vector2(0.0666666666666667f));
            // Initialize comes after the components and values above are set, so they are in place
            // when the object joins the environment.
            upgrade.Initialize(environment);
        }

        /// <summary>
        /// Destroys every tracked decoration object. Objects created with patchCleanup false, the
        /// birds and the aspect impacts are not in the list, so they keep running.
        /// </summary>
        private void Clear () {
            foreach (GameObject gameObject in beautyBox) {
                gameObject.Destroy();
            }
            beautyBox.Clear();
        }

        private void OnPatchElevationChanged(object sender, PropertyChangedEventArgs<PatchProperties> e) {
            UpdateElevatedMountain();
        }

        /// <summary>
        /// Resizes the mountain's mask sprites from the current elevation; any other patch type
        /// returns at once. Masks are found by the Name strings that SpreadSprites assigns, so
        /// those names must stay in step.
        /// </summary>
        private void UpdateElevatedMountain() {
            if (patch.Type != Settings.Model.PatchType.Mountain) {
                return;
            }

            foreach (GameObject go in beautyBox) {
                if (!go.Components.HasComponent<SurfacePositionComponent>()) {
                    continue;
                }

                if (go.Name == "surfacemask") {
                    // Surface masks stay at a base of 0.3 up to elevation 8 and grow by 0.03 per
                    // unit above it. The vertical term falls as elevation rises and is clamped to
                    // 0..1. At elevation 10 the base is 0.36, vertical is 0.2 and the scale
                    // becomes (0.468, 0.2776); at elevation 4 vertical clamps from 1.4 to 1 and
                    // the scale becomes (0.39, 0.398).
                    Vector2 scale = new Vector2(0.3f + Math.Max(0, (patch.Elevation - 8f) * 0.03f));
                    float vertical = -2 * ((patch.Elevation - 5) / 10f) + 1.2f;
                    vertical = MathHelper.Clamp(vertical, 0, 1);
                    go.SetValue("Scale", new Vector2(scale.X * 1.3f, scale.Y * 0.66f + 0.2f * vertical));
                }
                else if (go.Name == "backmask") {
                    // Back masks grow half as fast: 0.015 per unit above elevation 8, from a base
                    // of 0.18. At elevation 10 this gives 0.21 and a final scale of (0.273,
                    // 0.1386).
                    Vector2 scale = new Vector2(0.18f + Math.Max(0, (patch.Elevation - 8f) * 0.015f));
                    go.SetValue("Scale", new Vector2(scale.X * 1.3f, scale.Y * 0.66f));
                }
            }
        }

        /// <summary>
        /// This handler also receives TintColor changes. The early return applies only to a Type
        /// notification whose type equals the one last decorated, so a tint change always clears
        /// and redecorates.
        /// </summary>
        private void OnPatchTypeChanged(object sender, PropertyChangedEventArgs<PatchProperties> e) {
            if (patch.Type == lastType && e.Property == PatchProperties.Type) {
                return;
            }

            lastType = patch.Type;
            Clear();
            DecoratePatch();
        }

        private void OnNeighborTypeChanged(object sender, PropertyChangedEventArgs<PatchProperties> e) {
            // Skips notifications that left both neighbours' types as recorded.
            if (oldPatchTypeNext == patch.Next.Type && oldPatchTypePrevious == patch.Previous.Type) {
                return;
            }

            // Only ocean decoration depends on the neighbours, through the shore emitters at x 0
            // and x 1, so other types keep their sprites. The recorded types are still updated
            // below.
            if (patch.Type == Settings.Model.PatchType.Ocean) {
                Clear();
                DecoratePatch();
            }

            oldPatchTypeNext = patch.Next.Type;
            oldPatchTypePrevious = patch.Previous.Type;
        }

        /// <summary>
        /// Builds every persistent decoration for the current type from scratch. Rebuild callers
        /// run Clear first, since this method only adds to beautyBox. Counts and sprite choices are
        /// random, so two rebuilds of the same patch differ.
        /// </summary>
        private void DecoratePatch() {
            // City centres get an extra decal layer tinted 40% of the way from the terrain side
            // colour to the default HUD colour. The type blocks below then skip their own ground
            // decals for city centres but still add sprites.
            if (patch.IsCityCenter) {
                DropDecals(new[] {
                    "Whites/decals_07",
                    "Whites/decals_15",
                    "Whites/decals_23",
                    "Whites/decals_31",

                    "Whites/decals_39",
                    "Whites/decals_47",
                    "Whites/decals_55",
                    "Whites/decals_63"
                }, new LocalRandomAmount(1, 0.5f), new Vector2(1.0f / 16.0f),
                    Color.Lerp(
                        GameColor.Get(patch, TerrainColorIndex.Side),
                        GameColor.Get(ColorIndex.OnHudDefault),
                        0.4f
                    )
                );
            }

            // Each land type follows the same pattern. Unless the patch is a city centre, it gets
            // tinted ground decals and untinted detail decals; it then always gets backdrop,
            // back-mask and surface-mask sprites spread evenly across the patch.
            if (patch.Type == Settings.Model.PatchType.Wasteland) {
                if (!patch.IsCityCenter) {
                    DropDecals(new[] {
                        "Whites/decals_08",
                        "Whites/decals_16",
                        "Whites/decals_24",
                        "Whites/decals_32",

                        "Whites/decals_40",
                        "Whites/decals_48",
                        "Whites/decals_56",
                        "Whites/decals_64"
                    }, new LocalRandomAmount(2, 0.3f), new Vector2(1.0f / 16.0f), GameColor.Get(patch, TerrainColorIndex.Side));

                    DropDecals(new[] {
                        "wastetland_rock_1",
                        "wastetland_rock_2",
                        "wastetland_rock_3",
                        "wastetland_rock_4",
                        "wastetland_rock_5",
                        "wasteland_crater_1"
                    }, new LocalRandomAmount(1, 0.3f), new Vector2(1.0f / 16.0f));
                }
                SpreadSprites(new[] {
                    "backdrop_wasteland_blackrock1",
                    "backdrop_wasteland_blackrock2",
                    "backdrop_wasteland_blackrock3",
                    "backdrop_wasteland_blackrock4"
                }, DecorationType.Backdrop, new LocalRandomAmount(2, 0.0f), new Vector2(1.0f/15.0f), 0.99f);

                // autorotate true makes these back masks follow the surface curve; the surface
                // masks below keep the default false.
                SpreadSprites(new [] {
                    "wasteland_backmask_1",
                    "wasteland_backmask_2",
                    "wasteland_backmask_3"
                }, DecorationType.BackMask, new LocalRandomAmount( 2, 0.0f ), new Vector2( 0.8f/9f ), 1f, true);

                // LocalRandomAmount(0, 1/3) gives one surface mask when the random draw falls
                // below 1/3, and none otherwise.
                SpreadSprites(new [] { 
                    "forest_far_backmask_1",
                    "forest_far_backmask_2",
                    "forest_far_backmask_3"
                }, DecorationType.SurfaceMask, new LocalRandomAmount( 0, 1f/3f ), MScale * 0.9f, 0.25f);
            }

            if (patch.Type == Settings.Model.PatchType.Forest) {
                if (!patch.IsCityCenter) {
                    DropDecals(new[] {
                        "Whites/decals_33",
                        "Whites/decals_41",
                        "Whites/decals_49",
                        "Whites/decals_57"
                    }, new LocalRandomAmount(2, 0.3f), new Vector2(1.0f/16.0f), GameColor.Get(patch, TerrainColorIndex.Side));

                    DropDecals(new[] {
                        "mforest_leaves_01",
                        "mforest_leaves_02"
                    }, new LocalRandomAmount(2), new Vector2(1.0f/9.0f));
                }

                SpreadSprites(new[] {
                    "backdrop_forest_1",
                    "backdrop_forest_2",
                    "backdrop_forest_3"
                }, DecorationType.Backdrop, new LocalRandomAmount(2, 0.0f), new Vector2(1.0f/12.0f), 0.99f);

                SpreadSprites(new[] {
                    "forest_backmask_1",
                    "forest_backmask_2",
                    "forest_backmask_3"
                }, DecorationType.BackMask, new LocalRandomAmount(3, 0.0f), new Vector2(1f/18f), 1.0f, true);

                SpreadSprites(new[] {
                    "forest_backgroundmask_1",
                    "forest_backgroundmask_2"
                }, DecorationType.SurfaceMask, new LocalRandomAmount(0, 1f/3f), MScale * 0.9f, 0.25f);

                //The birds have to fly somewhere
                new BirdRepresentation(Vector2.Zero, false).Initialize(environment);
            }

            // Swamp reuses the forest back-mask and surface-mask sprites, with its own decals and
            // backdrops.
            if (patch.Type == Settings.Model.PatchType.Swamp) {
                if (!patch.IsCityCenter) {
                    DropDecals(new[] {
                        "Whites/decals_03",
                        "Whites/decals_11",
                        "Whites/decals_19",
                        "Whites/decals_27",

                        "Whites/decals_35",
                        "Whites/decals_43",
                        "Whites/decals_51",
                        "Whites/decals_59"
                    }, new LocalRandomAmount(2, 0.3f), new Vector2(1.0f / 16.0f), GameColor.Get(patch, TerrainColorIndex.Side));

                    DropDecals(new[] {
                        "swampleaves_1",
                        "swampleaves_2"
                    }, new LocalRandomAmount(1, 0.5f), new Vector2(1.0f / 9.0f));
                }

                SpreadSprites(new[] {
                    "backdrop_swamp_1",
                    "backdrop_swamp_2",
                    "backdrop_swamp_3"
                }, DecorationType.Backdrop, new LocalRandomAmount(2, 0.0f), new Vector2(1.0f/12.0f), 0.99f);

                SpreadSprites(new[] {
                    "forest_backmask_1",
                    "forest_backmask_2",
                    "forest_backmask_3"
                }, DecorationType.BackMask, new LocalRandomAmount(3, 0.0f), new Vector2(1f/18f), 1.0f, true);

                SpreadSprites(new[] {
                    "forest_backgroundmask_1",
                    "forest_backgroundmask_2"
                }, DecorationType.SurfaceMask, new LocalRandomAmount(0, 1f/3f), MScale * 0.9f, 0.25f);

                // Three mist emitters at random points kept 10% inside each edge. Positive
                // infinity makes AttachParticleSystem set no DisableTime, so they run until Clear
                // destroys them.
                for (int i = 0; i < 3; i++) {
                    float x = RandomHelper.NextFloat(0.1f, 0.9f);
                    float y = RandomHelper.NextFloat(0.1f, 0.9f);
                    AttachParticleSystem("swampmist", x, y, new Vector2(0.5f), destroyAfter: float.PositiveInfinity);
                }

                //The birds have to fly somewhere
                new BirdRepresentation(Vector2.Zero, false).Initialize(environment);
            }

            if (patch.Type == Settings.Model.PatchType.Desert) {
                if (!patch.IsCityCenter) {
                    DropDecals(new[] {
                        "Whites/decals_05",
                        "Whites/decals_13",
                        "Whites/decals_21",
                        "Whites/decals_29",

                        "Whites/decals_37",
                        "Whites/decals_45",
                        "Whites/decals_53",
                        "Whites/decals_61"
                    }, new LocalRandomAmount(2, 0.3f), new Vector2(1.0f / 16.0f), GameColor.Get(patch, TerrainColorIndex.Side));
                }

                // A fraction of 4/3 is above any draw below one, so Get returns 2 here and two
                // long rocks are placed.
                SpreadSprites(new[] {
                    "backdrop_desert_longrock_1",
                    "backdrop_desert_longrock_2"
                }, DecorationType.Backdrop, new LocalRandomAmount(1, 4.0f/3.0f), MScale*0.6f, 0.87f);

                SpreadSprites(new[] {
                    "backdrop_desert_bigrock_1",
                    "backdrop_desert_bigrock_2",
                    "backdrop_desert_bigrock_3",
                    "backdrop_desert_bigrock_4",
                    "backdrop_desert_bigrock_5",
                    "backdrop_desert_bigrock_6"
                }, DecorationType.Backdrop, new LocalRandomAmount(0, 1.0f/5.0f), MScale * 0.3f, 0.865f);

                // The same six rock sprites serve as back masks here and as surface masks below,
                // with different count, scale and y.
                SpreadSprites(new[] {
                    "desertrock__0000_Layer-6",
                    "desertrock__0001_Layer-5",
                    "desertrock__0002_Layer-4",
                    "desertrock__0003_Layer-3",
                    "desertrock__0004_Layer-2",
                    "desertrock__0005_Layer-1"
                }, DecorationType.BackMask, new LocalRandomAmount(0, 0.5f), MScale * 1.2f, 0.4f);

                SpreadSprites(new[] {
                    "desertrock__0000_Layer-6",
                    "desertrock__0001_Layer-5",
                    "desertrock__0002_Layer-4",
                    "desertrock__0003_Layer-3",
                    "desertrock__0004_Layer-2",
                    "desertrock__0005_Layer-1"
                }, DecorationType.SurfaceMask, new LocalRandomAmount(0, 0.25f), MScale * 0.8f, -0.45f);

                // The sandstorm appears with probability 0.33, and only when the patch three steps
                // back along Previous is also desert.
                if (RandomHelper.NextDouble(0, 1) < 0.33 && patch.Previous.Previous.Previous.Type == Settings.Model.PatchType.Desert) {
                    AttachParticleSystem("sandstorm", 0.5f, (float) RandomHelper.NextDouble(0.3, 0.7), new Vector2(1.2f), destroyAfter: float.PositiveInfinity);
                }
            }

            if (patch.Type == Settings.Model.PatchType.Mountain) {
                if (!patch.IsCityCenter) {
                    DropDecals(new[] {
                        "Whites/decals_05",
                        "Whites/decals_13",
                        "Whites/decals_21",
                        "Whites/decals_29",

                        "Whites/decals_37",
                        "Whites/decals_45",
                        "Whites/decals_53",
                        "Whites/decals_61"
                    }, new LocalRandomAmount( 3, 0.6f), new Vector2( 0.0625f ), GameColor.Get( patch, TerrainColorIndex.Side ));
                }

                // Both rock batches always place three sprites at x 1/6, 1/2 and 5/6, so each
                // overhang sprite lines up with a backdrop rock.
                SpreadSprites(new[] {
                    "mountain_rock_new_01",
                    "mountain_rock_new_02",
                    "mountain_rock_new_03",
                    "mountain_rock_new_04",
                    "mountain_rock_new_05",
                    "mountain_rock_new_06"
                }, DecorationType.Backdrop, new LocalRandomAmount(3), new Vector2(1.0f/36.0f), 0.8f, true);

                SpreadSprites(new[] {
                    "mountain_rock_new_01_f",
                    "mountain_rock_new_02_f",
                    "mountain_rock_new_03_f",
                    "mountain_rock_new_04_f",
                    "mountain_rock_new_05_f",
                    "mountain_rock_new_06_f",
                }, DecorationType.Overhang, new LocalRandomAmount(3), new Vector2(1.0f/18.0f) , 0f, true);

                SpreadSprites(new[] {
                    "backmask_mountain_1",
                    "backmask_mountain_2",
                    "backmask_mountain_3"
                }, DecorationType.BackMask,  new LocalRandomAmount(1, 0.8f), new Vector2(0.22f), -0.5f);

                // The random offset is drawn once for the whole call, so every peak in this batch
                // shares the same y: -1.2 raised by up to 0.5.
                SpreadSprites(new[] {
                    "mountainpeak01",
                    "mountainpeak02",
                    "mountainpeak03"
                }, DecorationType.SurfaceMask, new LocalRandomAmount(1), new Vector2(0.3f), -1.2f + RandomHelper.NextFloat(0.5f), false);
            }

            // Runs for every type but acts only on mountains. It sits after the mountain block so
            // freshly spread masks start at the scale for the current elevation.
            UpdateElevatedMountain();

            if (patch.Type == Settings.Model.PatchType.Ocean) {
                // "Ocean_decal_plant01" is listed twice among nine entries, so with a uniform pick
                // it is chosen twice as often as each other decal. underwater true sets
                // DepthInOcean to 0.
                DropDecals(new[] {
                    "Ocean_decal_plant01",
                    "Ocean_decal_plant01",
                    "Ocean_decal_plant02",

                    "Ocean_decal_reef01",
                    "Ocean_decal_reef02",
                    "Ocean_decal_reef03",

                    "Ocean_decal_rubble01",
                    "Ocean_decal_rubble02",
                    "Ocean_decal_rubble03"
                }, new LocalRandomAmount(3, 0.4f ), new Vector2(0.09f), Color.White, true);

                var oceanInfo = patch.Planet.GetOceanInfoAtPatch(patch).Value;
                var contours = environment.Services.GetService<PlanetContours>();
                // Two wave emitters: one on the patch surface at patch coordinates (0.5, 1), and
                // one placed by angle on a circle whose radius is the planet's HumusAtSeaHeight.
                AttachWaterParticleSystem("sidewaves", 0.5f, 1f, new Vector2(0.75f));
                AttachWaterParticleSystemFixed("sidewaves", patch.Planet.HumusAtSeaHeight, new Vector2(0.55f));

                // Shore columns. When the previous neighbour is not ocean, four emitters go on the
                // left edge (x 0) at y 0.2 to 0.8. The next-neighbour check below does the same on
                // the right edge, with a negative X scale that mirrors them.
                if (patch.Previous.Type != Settings.Model.PatchType.Ocean) {
                    AttachParticleSystem("branding", 0f, 0.2f, new Vector2(0.48f));
                    AttachParticleSystem("branding", 0f, 0.4f, new Vector2(0.48f));
                    AttachParticleSystem("branding", 0f, 0.6f, new Vector2(0.48f));
                    AttachParticleSystem("branding", 0f, 0.8f, new Vector2(0.45f));
                }
                AttachWaterParticleSystem("oceanray", 0.5f, 0f, new Vector2(0.55f));
                if (patch.Next.Type != Settings.Model.PatchType.Ocean) {
                    AttachParticleSystem("branding", 1f, 0.2f, new Vector2(-0.45f,0.48f));
                    AttachParticleSystem("branding", 1f, 0.4f, new Vector2(-0.45f, 0.48f));
                    AttachParticleSystem("branding", 1f, 0.6f, new Vector2(-0.45f, 0.48f));
                    AttachParticleSystem("branding", 1f, 0.8f, new Vector2(-0.45f, 0.48f));
                }
            }

            // Recorded here so OnPatchTypeChanged can ignore a later Type notification that
            // carries the same type.
            lastType = patch.Type;
        }

        /// <summary>
        /// Creates one emitter on the patch surface at patch coordinates (x, y), raised by height,
        /// and initializes it. A finite positive destroyAfter becomes the emitter's DisableTime;
        /// zero, negative and infinite values leave it unset. patchCleanup decides whether Clear
        /// will destroy it.
        /// </summary>
        private ParticleSystemComponent AttachParticleSystem(string file, float x, float y, Vector2 scale, float height = 0f, float destroyAfter = 0f, bool patchCleanup = true) {
            ParticleSystemComponent particleSystem = new ParticleSystemComponent("Particles/Particles/" + file, 2500);
            GameObject particleGO = new GameObject();
            var surfc = new SurfacePositionComponent(patch, x, y) { VerticalDisplacement = height };

            particleGO.Components.AddComponent(surfc);
            particleGO.SetValue("Scale", scale);
            // For example, destroyAfter 0.5 gives a 0.5 second DisableTime, while the default 0
            // and the -1 used for dust set none.
            if (destroyAfter > 0 && destroyAfter < float.PositiveInfinity) {
                particleSystem.DisableTime = TimeSpan.FromSeconds(destroyAfter);
            }

            particleGO.Components.AddComponent(particleSystem);
            particleGO.Initialize(environment);

            // Left out of beautyBox, the object survives rebuilds and has to end on its own.
            if (patchCleanup) {
                beautyBox.Add(particleGO);
            }

            // Returned so callers can tint the emitter or read its owner's position.
            return particleSystem;
        }

        /// <summary>
        /// Same as AttachParticleSystem without a height parameter. It also turns on
        /// DestroyOnEmpty, with a one second delay, for any destroyAfter below positive infinity.
        /// </summary>
        private ParticleSystemComponent AttachWaterParticleSystem(string file, float x, float y, Vector2 scale, float destroyAfter = 0, bool patchCleanup = true) {
            ParticleSystemComponent particleSystem = new ParticleSystemComponent("Particles/Particles/" + file, 2500);
            GameObject particleGO = new GameObject();
            var surfPos = new SurfacePositionComponent(patch, x, y);

            particleGO.Components.AddComponent(surfPos);
            particleGO.SetValue("Scale", scale);

            // The default 0 therefore turns DestroyOnEmpty on; only positive infinity turns it
            // off.
            particleSystem.DestroyOnEmpty = destroyAfter < float.PositiveInfinity;
            particleSystem.DestroyOnEmptyAfter = TimeSpan.FromSeconds(1);
            if (destroyAfter > 0 && destroyAfter < float.PositiveInfinity) {
                particleSystem.DisableTime = TimeSpan.FromSeconds(destroyAfter);
            }
            particleGO.Components.AddComponent(particleSystem);

            particleGO.Initialize(environment);

            if (patchCleanup) {
                beautyBox.Add(particleGO);
            }

            return particleSystem;
        }

        /// <summary>
        /// Places the emitter by angle instead of through a surface position. RelativeIndex times
        /// 2π gives the angle, height gives the radius, and the rotation is that angle plus π/2.
        /// For RelativeIndex 0.5 and height h, the position is (-h, 0).
        /// </summary>
        private ParticleSystemComponent AttachWaterParticleSystemFixed(string file, float height, Vector2 scale, float destroyAfter = 0, bool patchCleanup = true) {
            ParticleSystemComponent particleSystem = new ParticleSystemComponent("Particles/Particles/" + file, 2500);
            GameObject particleGO = new GameObject();

            float winkel = MathHelper.TwoPi * patch.RelativeIndex;

            particleGO.Components.AddComponent(new Spatial2D(new Vector2((float) (Math.Cos(winkel) * height), (float) (Math.Sin(winkel) * height)), winkel + MathHelper.PiOver2, Vector2.One, 10));
            particleGO.SetValue("Scale", scale);
            particleSystem.DestroyOnEmpty = (destroyAfter < float.PositiveInfinity);
            particleSystem.DestroyOnEmptyAfter = TimeSpan.FromSeconds(1);
            if (destroyAfter > 0 && destroyAfter < float.PositiveInfinity) {
                particleSystem.DisableTime = TimeSpan.FromSeconds(destroyAfter);
            }

            particleGO.Components.AddComponent(particleSystem);

            particleGO.Initialize(environment);

            if (patchCleanup) {
                beautyBox.Add(particleGO);
            }

            return particleSystem;
        }

        /// <summary>
        /// Like AttachWaterParticleSystemFixed, with three differences. x shifts the angle within
        /// the patch by x divided by the planet's surface count, y goes to Spatial2D where the
        /// fixed variant passes 10, and the rotation is the angle minus π/2. With 40 surface
        /// entries, x 0.5 adds 0.5/40 of a full turn.
        /// </summary>
        private ParticleSystemComponent AttachFixedHeightParticleSystem(string file, float height, float x, float y, Vector2 scale, float destroyAfter = 0, bool patchCleanup = true) {
            ParticleSystemComponent particleSystem = new ParticleSystemComponent("Particles/Particles/" + file, 2500);
            GameObject particleGO = new GameObject();

            float winkel = MathHelper.TwoPi * (patch.RelativeIndex + x / patch.Planet.Surface.Count);

            particleGO.Components.AddComponent(new Spatial2D(new Vector2((float) (Math.Cos(winkel) * height), (float) (Math.Sin(winkel) * height)), winkel - MathHelper.PiOver2, Vector2.One, y));
            particleGO.SetValue("Scale", scale);
            particleSystem.DestroyOnEmpty = (destroyAfter < float.PositiveInfinity);
            particleSystem.DestroyOnEmptyAfter = TimeSpan.FromSeconds(1);
            if (destroyAfter > 0 && destroyAfter < float.PositiveInfinity) {
                particleSystem.DisableTime = TimeSpan.FromSeconds(destroyAfter);
            }

            particleGO.Components.AddComponent(particleSystem);

            particleGO.Initialize(environment);

            if (patchCleanup) {
                beautyBox.Add(particleGO);
            }

            return particleSystem;
        }

        /// <summary>
        /// Computes the points for the chosen pattern, creates one AttachParticleSystem emitter per
        /// point, and returns them in point order. Even patterns require amount to equal their grid
        /// size and throw otherwise; the Random patterns accept any amount, including 0.
        /// </summary>
        private ParticleSystemComponent[] DistributeParticleSystems(string file, int amount, PatchDistribution distribution, Vector2 scale, float destroyAfter = 0 , bool patchCleanup = true) {

            List<ParticleSystemComponent> rv = new List<ParticleSystemComponent>();
            
            Vector2[] points = new Vector2[amount];

            // Random spans the whole patch, while RandomMargin keeps 10% clear at each edge.
            if (distribution == PatchDistribution.Random) {
                for (int i = 0; i < amount; i++) {
                    points[i] = new Vector2(RandomHelper.NextFloat(), RandomHelper.NextFloat());
                }
            }

            if (distribution == PatchDistribution.RandomMargin) {
                for (int i = 0; i < amount; i++) {
                    points[i] = new Vector2(RandomHelper.NextFloat(0.1f, 0.9f), RandomHelper.NextFloat(0.1f, 0.9f));
                }
            }

            // The grid is shuffled, so callers that read the returned array in order get the grid
            // points in random order.
            if (distribution == PatchDistribution.Even12 || distribution == PatchDistribution.Even12Random) {
                if (amount == 12) {
                    points = (Vector2[]) EvenPlaces12.Shuffle();
                }
                else {
                    throw new Exception("Cannot distribute " + amount + " particle systems in a \"EvenPlaces12\" configuration.");
                }

                if (distribution == PatchDistribution.Even12Random) {
                    // Even12Random jitters each grid point by up to ±1/12 in x and ±1/16 in y: the
                    // offset is twelth*3/4 and the span twelth*3/2. The point (0.5, 0.375) ends up
                    // with x in about 5/12..7/12 and y in 0.3125..0.4375.
                    for (int i = 0; i < amount; i++) {
                        float twelth = (1 / 12f);
                        points[i] = new Vector2(points[i].X - twelth + RandomHelper.NextFloat(twelth*2), points[i].Y - twelth*3/4 + RandomHelper.NextFloat(twelth*3/2));
                    }
                }
            }

            if (distribution == PatchDistribution.Even6) {
                if (amount == 6) {
                    points = (Vector2[]) EvenPlaces6.Shuffle();
                }
                else {
                    throw new Exception("Cannot distribute " + amount + " particle systems in a \"EvenPlaces6\" configuration.");
                }
            }

            if (distribution == PatchDistribution.Even2) {
                if (amount == 2) {
                    points = (Vector2[]) EvenPlaces2.Shuffle();
                }
                else {
                    throw new Exception("Cannot distribute " + amount + " particle systems in a \"EvenPlaces2\" configuration.");
                }
            }

            // For the Random variants the points array was sized to amount. The Even variants
            // replaced it with the shuffled grid, so the loop runs once per grid point.
            foreach (var point in points) {
                rv.Add(AttachParticleSystem(file, point.X, point.Y, scale , destroyAfter : destroyAfter, patchCleanup: patchCleanup));
            }

            return rv.ToArray();
        }

        /// <summary>
        /// Spawns amount one-off impact emitters at random points kept 10% inside the patch edges.
        /// Each destroys itself one second after it runs empty, and none is put in beautyBox.
        /// </summary>
        private void AddAspectImpacts( int amount ) {
            for ( int i = 0; i < amount; i++ ) {
                GameObject particleGo = new GameObject();
                particleGo.Components.AddComponent( new SurfacePositionComponent( patch, RandomHelper.NextFloat( 0.1f, 0.9f ), RandomHelper.NextFloat( 0.1f, 0.9f ) ));
                particleGo.SetValue( "Scale", new Vector2( GameScale.AspectParticle ) );

                ParticleSystemComponent particleSystem = new ParticleSystemComponent( "Particles/Particles/aspect_impact", 2500, -1.8f - RandomHelper.NextFloat( 2.5f ) );
                particleSystem.DestroyOnEmpty = true;
                particleSystem.DestroyOnEmptyAfter = TimeSpan.FromSeconds( 1 );

                particleGo.Components.AddComponent( particleSystem );

                particleGo.Initialize( environment );
            }
        }

        /// <summary>
        /// Untinted overload; the decals keep Color.White.
        /// </summary>
        private void DropDecals(string[] decals, LocalRandomAmount amount, Vector2 scale) {
            DropDecals( decals, amount, scale, Color.White);
        }

        /// <summary>
        /// Draws a count from amount and places that many decals, each tracked in beautyBox. Each
        /// decal gets a random x across the full patch width and a y kept between 0.1 and 0.9. It
        /// also gets a randomly chosen atlas entry, the given tint and scale, and rotation that
        /// follows the surface curve.
        /// </summary>
        private void DropDecals(string[] decals, LocalRandomAmount amount, Vector2 scale, Color tintcolor, bool underwater = false) {
            int toDrop = amount.Get();
            for (int i = 0; i < toDrop; i++) {
                GameObject sg = new GameObject();
                // DepthInOcean is 0 for decals meant to sit under water and 1 otherwise.
                sg.Components.AddComponent(new SurfacePositionComponent(patch, RandomHelper.NextFloat(0, 1), RandomHelper.NextFloat(0.1f, 0.9f)) { DepthInOcean = underwater ? 0 : 1 });
                string filename = decals[RandomHelper.NextInt32(0, decals.Length)];

                sg.Components.AddComponent(new TextureAtlasSpriteComponent("Textures/Environment/Decals/Decals", filename, 1501));
                sg.SetValue("TintColor", tintcolor);
                sg.SetValue("Scale", scale);
                sg.SetValue(SurfacePositionComponent.RotateWithCurvePropertyMeta, true);
                sg.Initialize(environment);
                beautyBox.Add(sg);
            }
        }

        /// <summary>
        /// Unlike decals, these sprites are spaced evenly: the i-th of n sits at x = (i + 0.5) / n,
        /// so three sprites land at 1/6, 1/2 and 5/6. y is the same for every sprite in the call,
        /// and a count of 0 skips the loop. The sprite file is picked at random for each object.
        /// </summary>
        private void SpreadSprites(string[] sprites, DecorationType type, LocalRandomAmount amount, Vector2 scale, float y, bool autorotate = false) {
            int toDrop = amount.Get();
            for (int i = 0; i < toDrop; i++) {
                GameObject decoGameObject = new GameObject();
                float x = 1f / toDrop * (i + 0.5f);

                string spriteFilename = sprites[RandomHelper.NextInt32(0, sprites.Length)];

                // The type decides the position component, the sprite component and the Name.
                // UpdateElevatedMountain looks up "backmask" and "surfacemask" by these names.
                switch (type) {
                    case DecorationType.Backdrop:
                        decoGameObject.Components.AddComponent(new SurfacePositionComponent(patch, x, y));
                        decoGameObject.Components.AddComponent(new TextureAtlasSpriteComponent("Textures/Environment/Backdrop", spriteFilename, 1499));
                        decoGameObject.Name = "backdrop";
                        break;
                    case DecorationType.BackMask:
                        decoGameObject.Components.AddComponent(new BackDropSurfacePositionComponent(patch, x, y));
                        decoGameObject.Components.AddComponent(new AdditiveSurfaceMask(spriteFilename, false, patch));
                        decoGameObject.Name = "backmask";
                        break;
                    case DecorationType.SurfaceMask:
                        decoGameObject.Components.AddComponent(new BackgroundSurfacePositionComponent(patch, x, y));
                        decoGameObject.Components.AddComponent(new AdditiveSurfaceMask(spriteFilename, true, patch));
                        decoGameObject.Name = "surfacemask";
                        break;
                    case DecorationType.Overhang:
                        decoGameObject.Components.AddComponent(new SurfacePositionComponent(patch, x, y));
                        decoGameObject.Components.AddComponent(new TextureAtlasSpriteComponent("Textures/Environment/Overhang", spriteFilename, 3301));
                        decoGameObject.Name = "overhang";
                        break;
                }

                decoGameObject.SetValue("Scale", scale);
                decoGameObject.SetValue(SurfacePositionComponent.RotateWithCurvePropertyMeta, autorotate);
                decoGameObject.Initialize(environment);
                beautyBox.Add(decoGameObject);
            }
        }

        /// <summary>
        /// A count with a random extra one. Get returns integer + 1 when RandomHelper.NextFloat()
        /// is below fraction, and integer otherwise. (2, 0.3) gives 3 for draws under 0.3 and 2
        /// otherwise, and a fraction of 0 always gives integer. Each call draws afresh, so the same
        /// value can yield different counts on each rebuild.
        /// </summary>
        public struct LocalRandomAmount {
            public int integer;
            public float fraction;

            public LocalRandomAmount(int integer, float fraction) {
                this.integer = integer;
                this.fraction = fraction;
            }

            public LocalRandomAmount(float fraction) {
                integer = 0;
                this.fraction = fraction;
            }

            public LocalRandomAmount(int integer) {
                this.integer = integer;
                fraction = 0;
            }

            public int Get() {
                if (RandomHelper.NextFloat() < fraction) {
                    return integer + 1;
                }
                return integer;
            }
        }

        /// <summary>
        /// One ninth on both axes, the base scale that several sprite batches multiply by 0.9, 0.6,
        /// 0.3, 1.2 or 0.8.
        /// </summary>
        private static readonly Vector2 MScale = new Vector2(1f / 9f);

        /// <summary>
        /// Selects the placement component and sprite source in SpreadSprites.
        /// </summary>
        public enum DecorationType {
            Backdrop,
            BackMask,
            SurfaceMask,
            Overhang,
        }

        /// <summary>
        /// Picks the dust effect strength for land patches in AttachDustWithAppropriateColor; ocean
        /// patches use the water effect regardless.
        /// </summary>
        public enum DustType {
            Mild,
            Default,
            High,
        }

        /// <summary>
        /// Maps named patch events to one-off effects. Unlisted names and several listed ones do
        /// nothing. Effects created with patchCleanup false outlive a rebuild set off by the same
        /// event, and the rest are destroyed by the next Clear.
        /// </summary>
        private void OnTriggered(object sender, TriggeredEventArgs e) {
            switch (e.Name) {
                case "CreateMine_Created":
                    AttachDustWithAppropriateColor(1f, DustType.Mild);
                    break;

                case "CreateMountain_HeightIncrease":
                    // Two rumble emitters at y 0.75 and 0.25, tinted with the terrain dust colour
                    // and disabled after half a second.
                    ParticleSystemComponent ps1 = AttachParticleSystem("earthrumble", 0.5f, 0.75f, new Vector2(1), destroyAfter: 0.5f, patchCleanup: false);
                    ps1.TintColor = GameColor.Get(patch, TerrainColorIndex.Dust);
                    ParticleSystemComponent ps2 = AttachParticleSystem("earthrumble", 0.5f, 0.25f, new Vector2(1), destroyAfter: 0.5f, patchCleanup: false);
                    ps2.TintColor = GameColor.Get(patch, TerrainColorIndex.Dust);
                    break;

                case "CreateMountain_FirstHeightIncrease":
                    AttachParticleSystem("rizing_urt", 0.5f, 0.5f, new Vector2(0.5f), destroyAfter: 6, patchCleanup: false);
                    break;

                case "CreateFlora_Created":
                    AttachParticleSystem("glowfruit_2", 0.5f, 0.5f, new Vector2(0.7f));
                    break;

                case "Boost":
                    AttachParticleSystem("patchpotential", 0.5f, 0.5f, new Vector2(0.3f));
                    break;

                case "CreateAnimal_Created":
                    AttachParticleSystem("glowanimal_2", 0.5f, 0.5f, new Vector2(0.7f));
                    break;

                case "CreateAnimal_Spawning":
                    break;

                case "CreateForest_MakeForest":
                    ParticleSystemComponent psfo = AttachParticleSystem("magicrising", 0.5f, 0.5f, new Vector2(0.5f));
                    psfo.TintColor = GameColor.Magic.Green;
                    AttachDustWithAppropriateColor(1f);
                    // The sound is placed at SoundPosition, the patch centre at its current
                    // elevation.
                    audioManager.PlayEventFireAndForget3D("GNT_Sounds", "Giants/ForestGiant/CreateForest_GroundExplotion", SoundPosition,
                        Vector3.Zero);
                    break;

                case "CreateForest_Growth":
                    break;

                case "CreateSwamp_MakeSwamp":
                    ParticleSystemComponent psso = AttachParticleSystem("magicrising", 0.5f, 0.5f, new Vector2(0.5f), patchCleanup:true);
                    psso.TintColor = GameColor.Magic.Purple;
                    AttachDustWithAppropriateColor(1f);
                    audioManager.PlayEventFireAndForget3D("GNT_Sounds", "Giants/ForestGiant/CreateForest_GroundExplotion", SoundPosition,
                        Vector3.Zero);
                    break;

                case "CreateSwamp_Growth":
                    break;

                case "CreateOcean_GroundRemoved":
                    AttachDustWithAppropriateColor(1f, DustType.Mild);
                    break;

                case "CreateOcean_WaterCreated":
                    AttachDustWithAppropriateColor(0.8f, DustType.High);
                    break;

                case "ChannelOcean_HeightDecrease":
                    AttachDustWithAppropriateColor(1f, DustType.High);
                    break;

                case "CreateOcean_FirstWater":
                    AttachDustWithAppropriateColor(1.5f, DustType.High);
                    break;

                case "CreateOcean_Initial":
                    break;

                case "Earthquake_Damage":
                    AttachDustWithAppropriateColor(1f, DustType.High);
                    break;

                case "Aurora_Moved":
                    break;

                case "Aurora_Start":
                    break;

                case "SpiritRock_Effect":
                    var gespirst_ps = AttachParticleSystem("bibbersteen", 0.5f, 0.5f, new Vector2(1), destroyAfter: 0.5f);
                    gespirst_ps.TintColor = GameColor.Get(patch, TerrainColorIndex.Dust);

                    break;

                case "RumbleRock5":
                    // Six emitters on the 2 by 3 grid, each with the dust tint, disabled after
                    // five seconds and kept out of beautyBox.
                    var gerumble_ps = DistributeParticleSystems("rumblerock", 6, PatchDistribution.Even6, new Vector2(0.07f), 5, false);
                    foreach (ParticleSystemComponent pscomp in gerumble_ps) {
                        pscomp.TintColor = GameColor.Get(patch, TerrainColorIndex.Dust);
                    }
                    break;

                case "SpiritRock_Damage":

                    break;

                case "NaturesRest_CenterPatchStart":

                    AttachParticleSystem("peaceglobe", 0.5f, 2.5f, new Vector2(1.3f), destroyAfter: 4);
                    break;

                case "AspectOfTheFruit_Planted":
                    AttachAspect( "fruit" );
                    break;

                case "AspectOfTheFruit_Heal":
                    break;

                case "AspectOfTheGrowth_Planted":
                    AttachAspect( "growth" );
                    break;

                case "AspectOfTheHerd_Planted":
                    AttachAspect("herd");
                    break;

                case "AspectOfTheHerd_PopulationBoost":

                    break;

                case "AspectOfTheHunt_Planted":
                    AttachAspect("hunt");
                    break;

                case "AspectOfTheLeaf_Planted":
                    AttachAspect( "leaf" );
                    break;

                case "PatchEvents.AspectOfTheLeaf_Heal":
                    break;

                case "AspectOfTheToxic_Planted":
                    AttachAspect( "toxic" );
                    break;

                case "AspectOfTheNoble_Planted":
                    AttachAspect("noble");
                    break;

                case "AspectOfTheCrystal_Planted":
                    AttachAspect("crystal");
                    break;

                case "AspectOfTheHide_Planted":
                    AttachAspect("hide");
                    break;

                case "AspectOfTheSeismic_Planted":
                    AttachAspect("seismic");
                    break;

                case "AspectOfThePredator_Planted":
                    AttachAspect("predator");
                    break;

                case "AspectOfTheReaction_Planted":
                    AttachAspect("reaction");
                    break;

                case "MuckBomb_HitBomb_Left":
                    // The negative X scale mirrors the effect; the Right case below uses the
                    // positive scale.
                    AttachParticleSystem("muckbomb_big", 0.5f, 0.5f, new Vector2(-0.5f, 0.5f));
                    break;

                case "MuckBomb_HitBomb_Right":
                    AttachParticleSystem("muckbomb_big", 0.5f, 0.5f, new Vector2(0.5f, 0.5f));
                    break;

                case "MuckBomb_PatchAcid":
                    var acidps = DistributeParticleSystems("burningacid", 6, PatchDistribution.Even6, new Vector2(0.07f), 7, false);
                    break;

                case "MuckBomb_Hit":
                    var psmb = AttachParticleSystem("splort", 0.5f, 0.3f, new Vector2(0.4f), patchCleanup : true);
                    // The emitter is already initialized when AttachParticleSystem returns, so its
                    // owner's transform gives the world position for both sounds.
                    audioManager.PlayEventFireAndForget3D("GNT_Sounds", "Giants/SwampGiant/MudSlap_Impact", new Vector3(psmb.Owner.Components.FindComponent<ITransformProvider>().WorldPosition, 0), Vector3.Zero);
                    audioManager.PlayEventFireAndForget3D("GNT_Sounds", "Giants/SwampGiant/MudSlap_After", new Vector3(psmb.Owner.Components.FindComponent<ITransformProvider>().WorldPosition, 0), Vector3.Zero);
                    break;

                case "Monsoon_Start":
                    // Positional arguments: height 100, destroyAfter 8 seconds, patchCleanup
                    // false.
                    AttachParticleSystem("raincloud", 0.5f, 0.5f, new Vector2( 0.25f ), 100, 8, false);
                    break;

                case "ForceCity":
                    AttachDustWithAppropriateColor(0.6f, DustType.Mild);
                    break;

                case "ForceSmall":
                    AttachDustWithAppropriateColor(0.8f, DustType.Mild );
                    break;

                case "ForceMedium":
                    AttachDustWithAppropriateColor(1f);
                    break;

                case "ForceLarge":
                    AttachDustWithAppropriateColor(1, DustType.High );
                    break;
                case "WaterSplash":
                    // The override forces the water effect and also makes
                    // AttachDustWithAppropriateColor skip the dust tint, even on land.
                    AttachDustWithAppropriateColor(1, DustType.Default, overrideEffect:"waterimpact");
                    break;
                case "CreatePlantEffect":
                    // Skipped on ocean patches. Otherwise it makes six small emitters on the Even6
                    // grid, tracked for cleanup.
                    if (patch.Type != PatchType.Ocean) {
                        DistributeParticleSystems("createeffect_plant", 6, PatchDistribution.Even6, new Vector2(0.05f), destroyAfter: 0f);
                    }
                    break;
                case "CreateAnimalEffect":
                    if (patch.Type != PatchType.Ocean) {
                        DistributeParticleSystems("createeffect_animal", 6, PatchDistribution.Even6, new Vector2(0.05f), destroyAfter: 0f);
                    }
                    break;
                case "CreateMineralEffect":
                    if (patch.Type != PatchType.Ocean) {
                        DistributeParticleSystems("createeffect_mineral", 6, PatchDistribution.Even6, new Vector2(0.05f), destroyAfter: 0f);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// An orb above the patch centre at y 1.05, with height 0 and a two second DisableTime,
        /// plus ten random impact bursts.
        /// </summary>
        private void AttachAspect(string name) {
            AttachParticleSystem("aspect_silverorb_" + name, 0.5f, 1.05f , new Vector2( GameScale.AspectParticle ), 0, 2);
            AddAspectImpacts(10);
        }

        /// <summary>
        /// Chooses an effect name, then places two emitters through Even2 at (0.5, 0.25) and (0.5,
        /// 0.75). It tints them with the terrain dust colour unless water is involved. destroyAfter
        /// -1 sets no DisableTime, and patchCleanup false keeps them out of beautyBox.
        /// </summary>
        public ParticleSystemComponent[] AttachDustWithAppropriateColor(float scale, DustType type = DustType.Default, bool unhack = true, string overrideEffect = null) {
            string particlename;
            // Without an override, ocean patches always use "waterimpact". Land patches use
            // "dustimpact", or its "_high" or "_mild" variant for High and Mild.
            if (overrideEffect == null) {
                if (patch.Type == PatchType.Ocean) {
                    particlename = "waterimpact";
                } else {
                    particlename = "dustimpact";
                    if (type == DustType.High) {
                        particlename = "dustimpact_high";
                    } else if (type == DustType.Mild) {
                        particlename = "dustimpact_mild";
                    }
                }
            } else {
                particlename = overrideEffect;
            }
            
            var rv = DistributeParticleSystems(particlename, 2, PatchDistribution.Even2, new Vector2(scale), destroyAfter : -1, patchCleanup:false);
            // Water effects keep their own colour, so they are returned untinted.
            if (patch.Type == PatchType.Ocean || (overrideEffect != null && overrideEffect == "waterimpact")) {
                return rv;
            }
            foreach (var ps in rv) {
                ps.TintColor = GameColor.Get(patch, TerrainColorIndex.Dust);
            }

            return rv;
        }
    }
}
