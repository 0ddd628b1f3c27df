/*
 * Tests the camera, patch picking, ability clicks, the view-to-model map, colour-grading
 * histograms and surface triangulation, using a small planet from NewPlanet. Many view classes are
 * internal, so tests reach them through type and member name strings passed to the static helpers
 * New, Call, Get and Set. MemoryContent serves settings objects from memory, so constructors that
 * load content need no files.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using QuaviBex.Content;
using QuaviBex.Game;
using QuaviBex.Game2D;
using Reus.Actions;
using Reus.Model;
using Reus.Model.Giants;
using Reus.Settings.Model;
using Reus.Settings.View;
using Reus.View.Common;
using Reus.View.Contours;
using Reus.View.Giants;
using Reus.View.Pickers;
using Xunit;
using static Game.Tests.ModelFixture;

namespace Game.Tests
{
    public class ViewTests
    {
        #region Set up: a tiny planet, content read from memory, the view's internal classes

        /// <summary>
        /// Hands out the given settings objects by type, and a new default object for any other.
        /// </summary>
        private class MemoryContent : ReferencedContentManager
        {
            /// <summary>
            /// Keyed by each asset's runtime type. Two assets of the same type make ToDictionary
            /// throw, and a request for a base type does not find a derived asset.
            /// </summary>
            private readonly Dictionary<Type, object> assets;

            public MemoryContent(params object[] assets)
                : base(new GameServiceContainer(), "", new string[0])
            {
                this.assets = assets.ToDictionary(a => a.GetType());
            }

            /// <summary>
            /// The asset name is ignored. Any type not passed in comes back as a new instance,
            /// which needs a public parameterless constructor for
            /// Activator.CreateInstance&lt;T&gt;.
            /// </summary>
            public override T Load<T>(string assetName)
            {
                object asset;
                return this.assets.TryGetValue(typeof(T), out asset) ? (T)asset : Activator.CreateInstance<T>();
            }
        }

        /// <summary>
        /// Settings handed to the camera controller. The zoom test expects MinZoom and MaxZoom to
        /// come back as the camera's zoom at the two ends of ZoomLevel.
        /// </summary>
        private static readonly CameraSettings Camera = new CameraSettings { MinZoom = 2f, MaxZoom = 0.25f, PlanetLevel = 0.7f, ScrollSpeed = 0.1f, ParallaxSettings = new ParallaxSettings() };

        private static PlanetContours Contours(Planet planet)
        {
            var contours = new PlanetContours(planet.Surface, new MemoryContent());
            // The contour is validated here, before any test reads Contour or Underground from it.
            contours.ValidateContour();
            return contours;
        }

        private static object CameraController(Planet planet, out CameraComponent camera)
        {
            var cameraObject = new GameObject();
            cameraObject.Components.AddComponent(new Spatial2D());
            // The camera object gets both components and is initialized before the controller is
            // built on it.
            cameraObject.Components.AddComponent(camera = new CameraComponent { LocalExtends = new Vector2(1000, 1000) });
            cameraObject.Initialize(new GameEnvironment());
            return New("Reus.View.CameraController", planet, new MemoryContent(Camera), cameraObject, Contours(planet).Contour);
        }

        /// <summary>
        /// The representation map test expects each view's Name to equal the model string it was
        /// made for.
        /// </summary>
        public class LabelView : GameObject
        {
            public LabelView(string label)
                : base(label)
            {
            }
        }

        #endregion

        [Fact]
        public void CameraMapsTheTopOfTheScreenOutwardAboveItsPlanetAngle()
        {
            CameraComponent camera;
            var controller = CameraController(NewPlanet(), out camera);
            // One update of 0.1 s, passed as both time spans, lets the controller place the camera
            // before screen points are converted.
            Call(controller, "Update", TimeSpan.FromSeconds(0.1), TimeSpan.FromSeconds(0.1));

            var centre = camera.ConvertToWorld(new Vector2(0.5f, 0.5f));
            var top = camera.ConvertToWorld(new Vector2(0.5f, 0f));
            float angle = (float)Get(controller, "PlanetAngle");
            // This is the outward direction at the planet angle. Angle 0 gives (0, -1), which
            // points up in screen axes, and π/2 gives (1, 0).
            var outward = new Vector2((float)Math.Sin(angle), -(float)Math.Cos(angle));

            Assert.True(top.Length() > centre.Length());
            // A dot product of 1 to three decimals means the top of the screen lies straight
            // outward from the centre, not merely farther from the origin.
            Assert.Equal(1f, Vector2.Dot(Vector2.Normalize(top - centre), outward), 3);
        }

        [Fact]
        public void CameraZoomStaysWithinTheSettingsLimits()
        {
            CameraComponent camera;
            var controller = CameraController(NewPlanet(), out camera);
            var zoomLevel = controller.GetType().GetProperty("ZoomLevel");

            zoomLevel.SetValue(controller, 5f);
            // ZoomLevel is clamped, so 5 reads back as 1. Level 1 gives camera zoom MaxZoom 0.25,
            // and level 0 gives MinZoom 2.
            Assert.Equal(1f, (float)zoomLevel.GetValue(controller));
            Assert.Equal(Camera.MaxZoom, camera.Zoom, 4);

            zoomLevel.SetValue(controller, 0f);
            Assert.Equal(Camera.MinZoom, camera.Zoom, 4);
        }

        [Fact]
        public void PatchPickerTurnsAClickOverAPatchIntoThatPatch()
        {
            var planet = NewPlanet();
            var contours = Contours(planet);
            var picker = new PatchPicker(contours, planet.Surface);
            int index = planet.Surface.Count / 4;
            // This is the fraction of the way round the surface at the middle of patch index. With
            // 40 patches, index is 10 and horizontal is 10.5 / 40 = 0.2625.
            float horizontal = (index + 0.5f) / planet.Surface.Count;
            // The click lies halfway between the humus curve and the surface contour at that
            // fraction, inside the patch's band. The same point scaled by 10 must hit no patch.
            var click = Vector2.Lerp(contours.Underground.Humus.Evaluate(horizontal), contours.Contour.Evaluate(horizontal), 0.5f);

            Assert.Same(planet.Surface[index], picker.GetObjectsAt(click).Single());
            Assert.Empty(picker.GetObjectsAt(click * 10));
        }

        [Fact]
        public void AbilityClickOverAPatchSelectsItAtOnceAndQueuesTheAbilityThere()
        {
            var planet = NewPlanet();
            var giant = new Giant(planet, GiantType.Rock, false);
            // GetUninitializedObject builds the skeletal giant view without running its
            // constructor, so only the Model set next is filled in.
            var view = (GiantRepresentation)RuntimeHelpers.GetUninitializedObject(typeof(SkeletalGiantRepresentation));
            Set(view, "Model", giant);
            // viewActions receives the patch selection, while actions receives the ability.
            UserActionPump actions = new UserActionPump(), viewActions = new UserActionPump();
            var selected = new List<Patch>();
            var done = new List<DoAbilityAction>();
            viewActions.AddSink<SelectPatchAction>(a => selected.Add(a.Patch));
            actions.AddSink<DoAbilityAction>(done.Add);
            var performer = New("Reus.View.Performers.PatchAbilityPerformer", actions, viewActions, planet, view, giant.Abilities[Ability.RaiseMountain], null);

            // The horizontal fraction 12.5 / Count is the middle of patch 12.
            Call(performer, "OnLeftMouseUp", Vector2.Zero, 12.5f / planet.Surface.Count);

            Assert.Same(planet.Surface[12], selected.Single());
            // The selection reaches its sink without any pump. The ability action is held until
            // actions.Pump runs.
            Assert.Empty(done);
            actions.Pump();
            Assert.Same(giant, done.Single().Giant);
            Assert.Equal(planet.Surface[12].RelativeCenterIndex, done.Single().Position);
        }

        [Fact]
        public void RepresentationMapFollowsItsModels()
        {
            var models = new ObservableCollection<string> { "forest" };
            var map = new ModelManager<string, LabelView>(models);
            map.Initialize(new GameEnvironment());

            models.Add("ocean");
            var ocean = map["ocean"];
            // Adding a model to the observed collection creates its view, loads it and adds it to
            // the map. Names are sorted because the map's order is not asserted.
            Assert.Equal(new[] { "forest", "ocean" }, map.Select(v => v.Name).OrderBy(n => n));
            Assert.True(ocean.IsLoaded);

            models.Remove("ocean");
            // Removing the model unloads its view and drops it from the map.
            Assert.False(ocean.IsLoaded);
            Assert.Equal(new[] { "forest" }, map.Select(v => v.Name));
        }

        [Fact]
        public void ColorGradingHistogramRanksThePatchTypesInView()
        {
            var planet = NewPlanet();
            var patches = planet.Surface.Take(3).ToArray();
            // The locks give one desert patch and two forest patches, so the normalized shares are
            // 1/3 and 2/3.
            patches[0].DebugLockPatchType(PatchType.Desert);
            patches[1].DebugLockPatchType(PatchType.Forest);
            patches[2].DebugLockPatchType(PatchType.Forest);

            var histogram = New("Reus.View.ColorGrading.PatchHistogram");
            Call(histogram, "Initialize", new object[] { patches });
            Call(histogram, "Normalize");
            // Initialize, Normalize and Sort run in that order. After sorting, the largest share
            // is first, so forest comes before desert.
            Call(histogram, "Sort");

            // Only the first two entries are read, because the array may also hold entries for
            // other patch types.
            var ranked = ((Array)Get(histogram, "Histogram")).Cast<object>().Take(2).ToArray();
            Assert.Equal(PatchType.Forest, (PatchType)Get(ranked[0], "Key"));
            Assert.Equal(2f / 3f, (float)Get(ranked[0], "Val"), 4);
            Assert.Equal(PatchType.Desert, (PatchType)Get(ranked[1], "Key"));
            Assert.Equal(1f / 3f, (float)Get(ranked[1], "Val"), 4);
        }

        [Fact]
        public void SinglePatchStitchedOnOneSideIsDrawnLikeThatSidesPatch()
        {
            var edge = new SurfaceContour(2)[0];
            edge.Start = new Vector2(0, 100);
            edge.End = new Vector2(20, 100);
            edge.Control = new Vector2(10, 101);
            // Inner points are set at 0.7 and 0.99 of the edge's end points. For Start (0, 100)
            // this gives deep (0, 70) and shallow (0, 99).
            Vector2 deepStart = edge.Start * 0.7f, shallowStart = edge.Start * 0.99f;
            Vector2 deepEnd = edge.End * 0.7f, shallowEnd = edge.End * 0.99f;

            Func<string, object[], int> vertexCount = (method, args) =>
            {
                // Each call builds a fresh triangulator with a 300-slot vertex array, so one
                // method's count never carries into the next. PatchVertex is reached by name, so
                // the array is made with Array.CreateInstance.
                var triangulator = New("Reus.View.SurfacePatchTriangulator", NewPlanet().Surface);
                Set(triangulator, "Vertices", Array.CreateInstance(typeof(Planet).Assembly.GetType("Reus.View.PatchVertex"), 300));
                Call(triangulator, method, args);
                return (int)Get(triangulator, "VertexCount");
            };

            // A left-sided patch must produce as many vertices as a single patch given the same
            // shallow end and deep start.
            Assert.Equal(vertexCount("AddLeftSidedPatch", new object[] { edge, shallowEnd, deepStart }), vertexCount("AddSinglePatch", new object[] { edge, shallowEnd, deepStart }));
            // On the right side, the single patch gets the same two points in swapped order, with
            // the deep end first.
            Assert.Equal(vertexCount("AddRightSidedPatch", new object[] { edge, shallowStart, deepEnd }), vertexCount("AddSinglePatch", new object[] { edge, deepEnd, shallowStart }));
        }
    }
}
