/*
 * Builds a case-insensitive table of guy animations from the animation description database and a
 * texture atlas, then serves them by name as IGuyAnimationService. For each description and each
 * GuyAnimationComponent value, it works out an atlas name and applies any per-component special
 * case. It then collects one clip or a set of numbered variation clips and sets the chosen end
 * behavior on them. Afterwards it adds body-only Idle and Walk entries for every dedicated
 * villager named in the challenge definitions. The manager registers itself as the service in its
 * constructor.
 */
namespace Reus.View.Civilizations
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Reus.Model;
    using Reus.Model.Civilizations.Challenges;
    using Reus.Settings.View;
    using QuaviBex.Animation;
    using QuaviBex.Content;
    using QuaviBex.Game;
    using QuaviBex.Graphics;

    /// <summary>
    /// Manages guy animation.
    /// </summary>
    internal class GuyAnimationManager : GameObject, IGuyAnimationService
    {
        private readonly Dictionary<string, GuyAnimation> animations;

        private readonly TextureAtlas atlas;

        private readonly GameEnvironment environment;

        /// <summary>
        /// Initializes a new instance of the <see cref="GuyAnimationManager"/> class.
        /// </summary>
        /// <param name="environment">The environment.</param>
        /// <param name="atlas">The atlas.</param>
        public GuyAnimationManager(GameEnvironment environment, TextureAtlas atlas)
        {
            // Keys ignore case, so "walk" and "Walk" find the same entry, and two names that
            // differ only in case collide on Add.
            this.animations = new Dictionary<string, GuyAnimation>(StringComparer.OrdinalIgnoreCase);

            this.environment = environment;
            this.environment.Services.AddService<IGuyAnimationService>(this);

            this.atlas = atlas;
            GuyAnimationDescriptionDatabase db =
                this.environment.Services.GetService<ReferencedContentManager>().Load<GuyAnimationDescriptionDatabase>(
                    "Settings/View/GuyAnimations");

            foreach (GuyAnimationDescription guyAnimationDescription in db)
            {
                // OtherName lets a description reuse another animation's atlas sprites, while the
                // result is still stored under its own Name.
                string animationName = guyAnimationDescription.OtherName ?? guyAnimationDescription.Name;

                GuyAnimation guyAnimation = new GuyAnimation();

                foreach (GuyAnimationComponent component in Enum.GetValues(typeof(GuyAnimationComponent)))
                {
                    string realAnimationName = animationName;
                    LoopBehavior loopBehavior = guyAnimationDescription.LoopBehavior;

                    EndBehavior endBehavior = guyAnimationDescription.EndBehavior;

                    // A special case always replaces the loop and end behaviors for this
                    // component, but it replaces the sprite name only when its OtherName is set.
                    SpecialCase specialCase = guyAnimationDescription.GetSpecialCase(component);

                    if (specialCase != null)
                    {
                        if (specialCase.OtherName != null)
                        {
                            realAnimationName = specialCase.OtherName;
                        }

                        loopBehavior = specialCase.LoopBehavior;
                        endBehavior = specialCase.EndBehavior;
                    }

                    realAnimationName = realAnimationName + "_" + component.ToString();

                    ComponentVariation variation = guyAnimationDescription.GetVariation(component);

                    if (variation != null)
                    {
                        int number = 0;
                        List<AnimationClip<TextureAtlasSprite>> clips = new List<AnimationClip<TextureAtlasSprite>>();

                        for (int i = 0; i < variation.Number; i++)
                        {
                            // Variation names add a two-digit suffix from 01 up, e.g. Walk_Body01
                            // to Walk_Body03 for Number 3. Names missing from the atlas are
                            // skipped, so the array can be shorter than Number or empty.
                            string locName = realAnimationName
                                             + (i + 1).ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');

                            if (this.atlas.Animations.Contains(locName))
                            {
                                clips.Add(new AnimationClip<TextureAtlasSprite>(this.atlas.Animations[locName], loopBehavior));
                                number++;
                            }
                        }

                        guyAnimation[component] = clips.ToArray();
                    }
                    else
                    {
                        // Without variations, the component gets one clip only when the exact
                        // name, such as Walk_Body, exists. Otherwise it stays unassigned and the
                        // end-behavior pass below skips it.
                        if (this.atlas.Animations.Contains(realAnimationName))
                        {
                            guyAnimation[component] = new[]
                                { new AnimationClip<TextureAtlasSprite>(this.atlas.Animations[realAnimationName], loopBehavior) };
                        }
                    }

                    if (guyAnimation[component] != null)
                    {
                        for (int i = 0; i < guyAnimation[component].Length; i++)
                        {
                            guyAnimation[component][i].EndBehavior = endBehavior;
                        }
                    }
                }

                // Dictionary.Add throws on a duplicate key, so description names must be unique
                // ignoring case.
                this.animations.Add(guyAnimationDescription.Name, guyAnimation);
            }

            // Distinct with the same comparer adds a villager shared by several challenges only
            // once. These keys still throw if they match a database name.
            foreach (var animationName in ModelSettings.Instance.ChallengeDefinitions.SelectMany(
                cc => cc.DedicatedVillagers).Select(c => c.Name).Distinct(StringComparer.OrdinalIgnoreCase).ToArray())
            {
                GuyAnimation newGuyAnim = new GuyAnimation();
                GuyAnimation newGuyWalk = new GuyAnimation();
                var animationNameIdle = animationName + "_Idle";
                var animationNameWalk = animationName + "_Walk";

                // Dedicated villagers get a single looping Body clip, from the <name>_Idle and
                // <name>_Walk atlas animations.
                newGuyAnim[GuyAnimationComponent.Body] = new[]
                { new AnimationClip<TextureAtlasSprite>(this.atlas.Animations[animationNameIdle], LoopBehavior.Loop) };

                newGuyWalk[GuyAnimationComponent.Body] = new[]
                { new AnimationClip<TextureAtlasSprite>(this.atlas.Animations[animationNameWalk], LoopBehavior.Loop) };

                this.animations.Add(animationNameIdle, newGuyAnim);
                this.animations.Add(animationNameWalk, newGuyWalk);
            }
        }

        /// <summary>
        /// Retrieves the animation.
        /// </summary>
        /// <param name="animationState">State of the animation.</param>
        /// <returns>A pointer to an existing GuyAnimation object.</returns>
        public GuyAnimation RetrieveAnimation(string animationState)
        {
            // Throws KeyNotFoundException for a name that was never added.
            return this.animations[animationState];
        }
    }
}
