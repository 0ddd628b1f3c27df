/*
 * Keeps the number of comet objects under the owner equal to the planet's NumComets. On load it
 * fetches the Planet service, subscribes to NumComets changes and creates the starting comets, and
 * on unload it unsubscribes. When the count falls, comets chosen at random are destroyed until
 * there are few enough. When the count rises, new ones are created until there are enough. Each
 * comet gets a randomised circular trajectory, a sprite, a particle system and a rotation
 * animation.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Reus.Model;
using QuaviBex;
using QuaviBex.Animation;
using QuaviBex.Animation.Easing;
using QuaviBex.Game2D;

namespace Reus.View.Components
{
    class CometComponent : GameComponent2D
    {
        private List<GameObject2D> comets = new List<GameObject2D>();
        private Planet planet;

        protected override void OnLoad()
        {
            base.OnLoad();
            // The Planet service must be registered before this component loads, since the
            // subscription and the initial comet loop both use it.
            planet = Owner.Environment.Services.GetService<Planet>();
            planet.PropertyChanged[PlanetProperties.NumComets] += OnPlanetPropertyChanged;
            for (int i = 0; i < planet.NumComets; ++i)
            {
                CreateComet();
            }
        }

        protected override void OnUnload()
        {
            planet.PropertyChanged[PlanetProperties.NumComets] -= OnPlanetPropertyChanged;
            base.OnUnload();
        }

        private void OnPlanetPropertyChanged(object sender, PropertyChangedEventArgs<PlanetProperties> e)
        {
            if (e.Property == PlanetProperties.NumComets)
            {
                OnNumCometsChanged();
            }
        }

        private void OnNumCometsChanged()
        {
            // For example, with 5 comets and a NumComets of 2, three random comets are destroyed.
            // Only one of these two loops does any work for a given change.
            while (planet.NumComets < comets.Count)
            {
                int index = RandomHelper.NextInt32(0, comets.Count);
                comets[index].Destroy();
                // The comet is destroyed and also dropped from the list, so the count used in the
                // next loop test stays accurate.
                comets.RemoveAt(index);
            }
            while (planet.NumComets > comets.Count)
            {
                CreateComet();
            }
        }

        private void CreateComet()
        {
            var comet = new GameObject2D();
            comet.Components.AddComponent(new Spatial2D());
            // The first argument gets a random sign, so comets differ in that value's direction.
            // The second argument is a varied 800 plus 580, and the third is a random angle
            // between 0 and a full turn.
            comet.Components.AddComponent(new CircularTrajectoryComponent(
                    RandomHelper.Variation(250, 100) * (RandomHelper.NextBool() ? -1 : 1),
                    RandomHelper.Variation(800, 150) + 580,
                    RandomHelper.NextFloat(MathHelper.TwoPi)));
            comet.Components.AddComponent(new StaticSpriteComponent(
                          "Textures/Comet", 4001, new Vector2(250, 250)));
            comet.Components.AddComponent(new ParticleSystemComponent(
                          "Particles/cometbling", 4000));
            // This sets the comet's scale to one third on both axes.
            comet.SetValue("Scale", new Vector2(1f / 3f));
            Owner.Children.Add(comet);
            float rotation = RandomHelper.NextFloat(MathHelper.TwoPi);
            // The rotation runs from a random start angle through one full turn, with a varied
            // duration, and loops with Swing behaviour.
            var animation = new AnimationClip<float>(
                new SingleFromToAnimation(rotation, rotation + MathHelper.TwoPi,
                                          RandomHelper.Variation(3, 4)),
                LoopBehavior.Swing);
            AnimationService.StartAnimation(animation, (IAnimatableProperty) comet.Properties.Get<float>(Spatial2D.RotationPropertyMeta).AsAnimatable);
            // The comet is tracked here so that OnNumCometsChanged can later destroy it and remove
            // it.
            comets.Add(comet);
        }
    }
}
