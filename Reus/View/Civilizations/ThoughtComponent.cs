/*
 * Puts a view object at a civilization's center and drives a repeating thought timer from it.
 * ThoughtRepresentation positions itself with a SurfacePositionComponent and adds a
 * ThoughtScheduler behavior. On load, the scheduler reads its timing settings from content and
 * starts a coroutine. That coroutine waits a randomized span of planet game time, then picks a
 * random thought if the civilization has any, and repeats. CreateThought builds a cloud object
 * with two stacked sprites, an icon chosen by GetIconForThought over a base image, and parents it
 * to the owner.
 */
using Reus.View.Components;
using Microsoft.Xna.Framework;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Thoughts;
using Reus.View.Civilizations;
using Reus.Settings.View;
using QuaviBex;
using QuaviBex.Animation;
using QuaviBex.Extensions;
using QuaviBex.Game;
using QuaviBex.Game2D;
using QuaviBex.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Reus.View.Civilizations
{
    class ThoughtRepresentation : GameObject
    {
        private readonly Model.Civilizations.Civilization model;
        public ThoughtRepresentation(Civilization model)
        {
            this.model = model;          
            Components.AddComponent(new SurfacePositionComponent(model.Center, 0, 1, true));
            Components.AddComponent(new ThoughtScheduler(model));
        }
    }

    class ThoughtScheduler : Behavior
    {
        ThoughtSchedulerSettings settings;
        Model.Civilizations.Civilization model;
        public ThoughtScheduler(Model.Civilizations.Civilization model)
        {
            this.model = model;
        }

        protected override void OnLoad()
        {
            base.OnLoad();
            // Settings must be loaded before the coroutine starts, because its first step reads
            // SpawnTime and SpawnTimeVariation.
            settings = Owner.Environment.Services.GetService<Microsoft.Xna.Framework.Content.ContentManager>().Load<ThoughtSchedulerSettings>("Settings/View/Thoughts");
            StartCoroutine(ShowThoughts());
        }

        System.Collections.IEnumerator ShowThoughts()
        {
            // The loop has no exit, so the coroutine keeps cycling for as long as the behavior
            // drives it.
            while (true)
            {
                // The deadline is measured in planet game time, not wall time, so while game time
                // stands still the wait never ends.
                TimeSpan showTime = model.Planet.GameTime + TimeSpan.FromSeconds(RandomHelper.Variation(settings.SpawnTime, settings.SpawnTimeVariation));
                while (model.Planet.GameTime < showTime)
                    yield return null;
                // The Any check keeps RandomElement from being called on an empty thought
                // collection.
                if (model.Thoughts.Any())
                {
                    RandomHelper.RandomElement(model.Thoughts);
                }
            }
        }

        GameObject CreateThought(ThoughtType thoughtType)
        {
            GameObject cloud = new GameObject("Thought.Cloud");
            // The cloud sits at (0, 80) relative to its owner at one sixth scale. The base sprite
            // is 250 units and the icon is 128 units, both at the cloud's origin.
            cloud.Components.AddComponent(new Spatial2D(new Vector2(0, 80), scale: new Vector2(1f / 6)));
            cloud.Components.AddComponent(new CompositRenderableComponent(RenderLayers.Units));
            {
                GameObject go = new GameObject();
                go.Components.AddComponent(new Spatial2D());
                go.Components.AddComponent(new StaticSpriteComponent("Textures/Icons/speakS", RenderLayers.Units, new Vector2(250)));
                cloud.Children.Add(go);
            }
            {
                GameObject go = new GameObject();
                go.Components.AddComponent(new Spatial2D());
                go.Components.AddComponent(new StaticSpriteComponent(GetIconForThought(thoughtType), RenderLayers.Units, new Vector2(128)));
                cloud.Children.Add(go);
            }
            Owner.Children.Add(cloud);
            return cloud;
        }

        string GetIconForThought(ThoughtType thoughtType)
        {
            switch (thoughtType)
            {
                case ThoughtType.FoodEvil:
                    return "Textures/Icons/Thoughts/thought_food_evil";
                case ThoughtType.FoodHappy:
                    return "Textures/Icons/Thoughts/thought_food_happy";
                case ThoughtType.GiantHunt:
                    return "Textures/Icons/Thoughts/thought_gianthunt";
                case ThoughtType.TechEvil:
                    return "Textures/Icons/Thoughts/thought_tech_evil";
                case ThoughtType.TechHappy:
                    return "Textures/Icons/Thoughts/thought_tech_happy";
                case ThoughtType.War:
                    return "Textures/Icons/Thoughts/thought_war";
                case ThoughtType.WealthEvil:
                    return "Textures/Icons/Thoughts/thought_wealth_evil";
                case ThoughtType.WealthHappy:
                    return "Textures/Icons/Thoughts/thought_wealth_happy";
            }
            // Any ThoughtType without a case falls out of the switch and ends here.
            throw new ArgumentOutOfRangeException("thoughtType");
        }
    }
}
