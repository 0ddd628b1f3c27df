/*
 * Sets up the game process and switches between its screens. The constructor runs before the
 * graphics device exists. It picks a per-user data folder, loads global settings, settles the
 * language and fills in the graphics device manager's preferences from the video settings.
 * Initialize then builds the content manager, the shared sprite batch, the cursor, input, audio
 * and unlock data, and adds either an intro screen or a loading component as the first game
 * component. Preload queues every asset and setup step a play session needs, ending with creating
 * and initializing the gameplay component. RestartGame and ReturnToMainMenu remove that component
 * and put a new one in its place. Update and Draw run the components only while the graphics
 * device is usable, but input and audio are pumped on every Update.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Reus.Controller;
using Reus.LoadingScreen;
using Reus.Localization;
using Reus.Model;
using Reus.Model.Giants.Abilities;
using Reus.View;
using Reus.View.UI;
using QuaviBex;
using QuaviBex.Audio;
using QuaviBex.Content;
using QuaviBex.Graphics;
using QuaviBex.Input;
using QuaviBex.UI.Rendering;
using Steamworks;
using Mouse = Microsoft.Xna.Framework.Input.Mouse;
using Color = Microsoft.Xna.Framework.Color;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using Particles = QuaviBex.Particles;
using Reus.Settings.View;
using Reus.Achievement;

#endregion Using Directives

namespace Reus
{
    /// <summary>
    /// Root Game object for the process. Its constructor stores itself in Instance, and later code
    /// reaches the running game through that property. The constructor fills in preferences on the
    /// GraphicsDeviceManager, which the framework applies when it creates the device. Initialize
    /// comes after that, so it is the first place that can touch GraphicsDevice, the sprite batch
    /// or loaded textures.
    /// </summary>
    public class Application : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Cleared by TakeScreenshot once the image has been written.
        /// </summary>
        private bool takeScreenshot = false;
        /// <summary>
        /// Set the first time Preload runs. It makes sure the four controller-settings and
        /// reflectory load items are queued only once per process, so a restart that calls Preload
        /// again skips them.
        /// </summary>
        private bool singletonsLoaded = false;

        /// <summary>
        /// Reads the product name from the AssemblyProductAttribute of the executing assembly. It
        /// gives an empty string rather than null when the attribute is missing, so it can go
        /// straight into Path.Combine, which rejects null.
        /// </summary>
        public string AssemblyProduct
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                // Only the first attribute found is used.
                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        /// <summary>
        /// Copies the current back buffer into a new texture and writes it as a PNG in a folder
        /// named after the product, under the user's Pictures folder. The texture is created and
        /// disposed within this call; only the file remains afterwards.
        /// </summary>
        private void TakeScreenshot()
        {
            // The back buffer size, not the window's client size, decides the image size and the
            // pixel array length.
            int width = this.GraphicsDevice.PresentationParameters.BackBufferWidth;
            int height = this.GraphicsDevice.PresentationParameters.BackBufferHeight;

            string screenshotDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), this.AssemblyProduct);

            // Builds candidate names lazily and keeps the first one that is not already on disk.
            // Index 0 gives "Screenshot_<filetime>.png", index 1 gives
            // "Screenshot_<filetime>_1.png", and so on. For example, if the plain name already
            // exists and the "_1" name does not, the "_1" name is used. DateTime.Now is read again
            // for each candidate. The invariant culture keeps the suffix digits plain.
            string screenshotPath =
                Enumerable
                .Range(0, int.MaxValue)
                .Select(i => (i == 0 ? "" : "_" + i.ToString(CultureInfo.InvariantCulture)))
                .Select(str => Path.Combine(screenshotDirectory, "Screenshot_" + DateTime.Now.ToFileTime() + str + ".png"))
                .FirstOrDefault(str => !File.Exists(str));

            // Uses the back buffer's own format and size so the copied pixels fit the texture one
            // to one.
            using (Texture2D screenshot = new Texture2D(
                this.GraphicsDevice,
                width, height,
                false, // Don't create a mipmap.
                this.GraphicsDevice.PresentationParameters.BackBufferFormat))
            {
                // One entry per pixel, row by row. For example, a 1920 by 1080 back buffer gives
                // 2,073,600 entries.
                Color[] pixels = new Color[width * height];
                this.GraphicsDevice.GetBackBufferData(pixels);

                // Set each pixel's alpha to full.
                for (int i = 0; i < pixels.Length; ++i)
                {
                    // Forces every pixel opaque. The PNG then looks like the screen did, not like
                    // whatever alpha values rendering left in the buffer.
                    pixels[i].A = 255;
                }

                screenshot.SetData(pixels);

                // The folder may not exist before the first screenshot. CreateDirectory also
                // creates any missing parent folders.
                string saveDirectory = Path.GetDirectoryName(screenshotPath);
                if (!Directory.Exists(saveDirectory))
                {
                    Directory.CreateDirectory(saveDirectory);
                }

                // File.Create would overwrite an existing file, but the name chosen above was
                // checked to be free.
                using (Stream s = File.Create(screenshotPath))
                {
                    // Writes the PNG at full size, with no scaling.
                    screenshot.SaveAsPng(s, width, height);
                }
            }

            this.takeScreenshot = false;
        }
        


        /// <summary>
        /// Builds a loading screen and queues everything a play session needs. It returns the
        /// component without adding it to Components, so the caller adds it, as Initialize and
        /// RestartGame do. No loading happens here: each item only wraps a content path or a
        /// delegate that runs later. The mode, tutorialIndex, timeLimit, save entry and settings
        /// are captured and only reach the GameplayComponent constructor when its queued item runs.
        /// tutorialIndex also goes to the loading screen itself.
        /// </summary>
        internal LoadingScreenComponent Preload(GameMode mode, int tutorialIndex = -1, TimeSpan? timeLimit = null, ISaveGameEntry entry = null, GameSettings settings = null)
        {
            var loadingComponent = new VisualLoadingScreenComponent(this, tutorialIndex);

            // Sort out idempotent load items.
            if (!this.singletonsLoaded)
            {
                // Each delegate constructs an object from the shared content manager when the item
                // runs. The object is not stored here, so only what its constructor does has any
                // effect.
                loadingComponent.Add(new CustomLoadItem(() => new Controller.ControllerSettings(this.Content)));
                loadingComponent.Add(new CustomLoadItem(() => new Model.Giants.Abilities.AbilityReflectory(this.Content)));
                loadingComponent.Add(new CustomLoadItem(() => new Model.Civilizations.Tasks.TaskReflectory(this.Content)));
                loadingComponent.Add(new CustomLoadItem(() => new Model.Civilizations.Thoughts.ThoughtReflectory(this.Content)));

                // The flag is set as soon as the items are queued, not once they have run.
                this.singletonsLoaded = true;
            }

            // Each LoadContentItem names the type the asset is read as and its path relative to
            // the content manager's root. All of them go through the same Content instance.
            loadingComponent.Add(new LoadContentItem<Reus.View.Nature.Animals.AnimalVisualDescriptionDatabase>(this.Content, "Settings/View/Animals"));
            loadingComponent.Add(new LoadContentItem<Reus.View.Nature.Mines.MineVisualDescriptionDatabase>(this.Content, "Settings/View/Mines"));
            loadingComponent.Add(new LoadContentItem<Reus.View.UI.AspectDescriptionCollection>(this.Content, "Settings/View/AspectsI18n"));
            loadingComponent.Add(new LoadContentItem<Reus.Model.Flora.FloraAssetDefinitionDatabase>(this.Content, "Settings/Model/FloraI18n")); // for UI
            loadingComponent.Add(new LoadContentItem<Reus.Model.Animals.AnimalDefinitionDatabase>(this.Content, "Settings/Model/AnimalsI18n")); // for UI
            loadingComponent.Add(new LoadContentItem<Reus.Model.Mines.MineDefinitionDatabase>(this.Content, "Settings/Model/MinesI18n")); // for UI
            loadingComponent.Add(new LoadContentItem<Reus.Model.Aspects.AspectDefinitionDatabase>(this.Content, "Settings/Model/Aspects")); // for UI
            loadingComponent.Add(new LoadContentItem<Reus.Model.Civilizations.Challenges.CivChallengeDefinitionDatabase>(this.Content, "Settings/Model/CivChallengesI18n"));
            loadingComponent.Add(new LoadContentItem<Reus.Settings.Model.Ambassadors.AmbassadorDefinitionDatabase>(this.Content, "Settings/Model/Ambassadors"));
            loadingComponent.Add(new LoadContentItem<Reus.Settings.Model.Parameters>(this.Content, "Settings/Model/Parameters"));
            loadingComponent.Add(new LoadContentItem<Reus.Settings.Model.Giants.GiantAbilityParameters>(this.Content, "Settings/Model/Giants/AbilityParameters"));
            loadingComponent.Add(new LoadContentItem<Reus.Settings.Model.CivilizationParameters>(this.Content, "Settings/Model/Civilizations"));
            loadingComponent.Add(new LoadContentItem<Reus.Model.Civilizations.Conversations.TopicList>(this.Content, "Settings/Model/Topics"));
            loadingComponent.Add(new LoadContentItem<Reus.Settings.Model.Giants.GiantSettings>(this.Content, "Settings/Model/Giants/Forest"));
            loadingComponent.Add(new LoadContentItem<Reus.Settings.Model.Giants.GiantSettings>(this.Content, "Settings/Model/Giants/Ocean"));
            loadingComponent.Add(new LoadContentItem<Reus.Settings.Model.Giants.GiantSettings>(this.Content, "Settings/Model/Giants/Rock"));
            loadingComponent.Add(new LoadContentItem<Reus.Settings.Model.Giants.GiantSettings>(this.Content, "Settings/Model/Giants/Swamp"));
            // This is the same unlock description asset that Initialize reads directly to set up
            // the unlock manager.
            loadingComponent.Add(new LoadContentItem<UnlockDescription[]>(this.Content, "Settings/View/UnlocksI18n")); // for UI
            loadingComponent.Add(new LoadContentItem<Reus.Settings.View.GuyAnimationDescriptionDatabase>(this.Content, "Settings/View/GuyAnimations"));

            loadingComponent.Add(new LoadContentItem<Reus.View.Nature.RepresentationFactoryDatabase>(this.Content, "Settings/View/Flora"));
            loadingComponent.Add(new LoadContentItem<Reus.View.Nature.Animals.AnimalVisualDescriptionDatabase>(this.Content, "Settings/View/Animals"));
            loadingComponent.Add(new LoadContentItem<Reus.View.Nature.Mines.MineVisualDescriptionDatabase>(this.Content, "Settings/View/Mines"));
            loadingComponent.Add(new LoadContentItem<Reus.View.Nature.ChallengeRepresentationSettingsDatabase>(this.Content, "Settings/View/ChallengesI18n"));
            loadingComponent.Add(new LoadContentItem<Reus.View.Nature.Mines.MineVisualDescriptionDatabase>(this.Content, "Settings/View/Mines"));
            loadingComponent.Add(new LoadContentItem<Reus.View.Nature.Mines.MineVisualDescriptionDatabase>(this.Content, "Settings/View/Mines"));
            loadingComponent.Add(new LoadContentItem<Reus.View.Nature.Mines.MineVisualDescriptionDatabase>(this.Content, "Settings/View/Mines"));
            loadingComponent.Add(new LoadContentItem<Dictionary<string, string>>(this.Content, "Settings/View/DevNameToVisual"));
            loadingComponent.Add(new LoadContentItem<Reus.Settings.View.ThoughtSchedulerSettings>(this.Content, "Settings/View/Thoughts"));
            loadingComponent.Add(new LoadContentItem<global::Game.Settings.Grammar.Ruleset>(this.Content, "Settings/Controller/NameGenerator/Wars"));
            loadingComponent.Add(new LoadContentItem<global::Game.Settings.Grammar.Ruleset>(this.Content, "Settings/Controller/NameGenerator/CityNames"));

            // Plain textures for message boxes, thought icons, portraits and cursors. The white
            // no-circle cursor texture is also loaded directly in Initialize when the custom
            // cursor is enabled.
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Textures/Icons/MessageBox/NO_icon")); // for UI
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Textures/Icons/MessageBox/OK_icon")); // for UI
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Textures/Icons/Thoughts/thought_food_evil"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Textures/Icons/Thoughts/thought_food_happy"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Textures/Icons/Thoughts/thought_gianthunt"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Textures/Icons/Thoughts/thought_tech_evil"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Textures/Icons/Thoughts/thought_tech_happy"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Textures/Icons/Thoughts/thought_war"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Textures/Icons/Thoughts/thought_wealth_evil"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Textures/Icons/Thoughts/thought_wealth_happy"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Textures/DebugGiantPlaceholder")); // for UI
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Textures/Icons/ocean_giant_portrait")); // for UI
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Textures/Icons/swamp_giant_portrait")); // for UI
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Textures/Icons/forest_giant_portrait")); // for UI
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Textures/Icons/rock_giant_portrait")); // for UI
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Textures/Icons/smiley_sad")); // for UI
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Textures/star")); // for UI
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Textures/gamecolor")); // for UI
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Textures/Cursors/cursor_nocircle_white")); // for UI
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Textures/Cursors/cursor_circle_white")); // for UI
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Textures/Cursors/cross")); // for UI
            // Texture atlases for icons, villagers, buildings, assets and environment art.
            loadingComponent.Add(new LoadContentItem<TextureAtlas>(this.Content, "Textures/Icons/Achievements/Icons")); // for UI
            loadingComponent.Add(new LoadContentItem<TextureAtlas>(this.Content, "Textures/Icons/Ability Icons/AbilityIcons")); // for UI
            loadingComponent.Add(new LoadContentItem<TextureAtlas>(this.Content, "Textures/Icons/Portraits/Icons")); // for UI
            loadingComponent.Add(new LoadContentItem<TextureAtlas>(this.Content, "Textures/Icons/Notifications/Notification_Icons")); // for UI
            loadingComponent.Add(new LoadContentItem<TextureAtlas>(this.Content, "Textures/Icons/Buffs/Icons")); // for UI
            loadingComponent.Add(new LoadContentItem<TextureAtlas>(this.Content, "Textures/Icons/Ambassadors/Icons")); // for UI
            loadingComponent.Add(new LoadContentItem<TextureAtlas>(this.Content, "Textures/Icons/Conversation/Conversation")); // for UI
            loadingComponent.Add(new LoadContentItem<TextureAtlas>(this.Content, "Textures/Icons/Indicators/Indicators")); // for UI
            loadingComponent.Add(new LoadContentItem<TextureAtlas>(this.Content, "Textures/Icons/Aspect_Patch Icons/Icons")); // for UI
            loadingComponent.Add(new LoadContentItem<TextureAtlas>(this.Content, "Textures/Villagers/Villagers")); // for UI
            loadingComponent.Add(new LoadContentItem<TextureAtlas>(this.Content, "Textures/Assets/Assets")); // for UI
            loadingComponent.Add(new LoadContentItem<TextureAtlas>(this.Content, "Textures/Assets/Animals/Animals")); // for UI
            loadingComponent.Add(new LoadContentItem<TextureAtlas>(this.Content, "Textures/Assets/Animals/AnimalSources")); // for UI
            loadingComponent.Add(new LoadContentItem<TextureAtlas>(this.Content, "Textures/AssetShadows/Assets")); // for UI
            loadingComponent.Add(new LoadContentItem<TextureAtlas>(this.Content, "Textures/Buildings/Buildings")); // for UI
            loadingComponent.Add(new LoadContentItem<TextureAtlas>(this.Content, "Textures/Environment/Backdrop")); // for UI
            loadingComponent.Add(new LoadContentItem<TextureAtlas>(this.Content, "Textures/Environment/BackdropMasks")); // for UI
            loadingComponent.Add(new LoadContentItem<TextureAtlas>(this.Content, "Textures/Support/Support")); // for UI
            loadingComponent.Add(new LoadContentItem<TextureAtlas>(this.Content, "Textures/Environment/Overhang")); // for UI
            loadingComponent.Add(new LoadContentItem<TextureAtlas>(this.Content, "Textures/Buildings/Projects")); // for UI
            loadingComponent.Add(new LoadContentItem<TextureAtlas>(this.Content, "Textures/Aspect Icons/Icons")); // for UI
            loadingComponent.Add(new LoadContentItem<TextureAtlas>(this.Content, "Textures/Support/Support")); // for UI
            loadingComponent.Add(new LoadContentItem<TextureAtlas>(this.Content, "Textures/Villagers/Ambassadors")); // for UI
            loadingComponent.Add(new LoadContentItem<TextureAtlas>(this.Content, "Textures/Particles/particlesprites"));
            // The UI theme and the four giant skeleton collections are queued with the exact asset
            // names given.
            loadingComponent.Add(new LoadContentItem<Theme>(this.Content, "UI/Theme")); // for UI
            loadingComponent.Add(new LoadContentItem<QuaviBex.SkeletalAnimation.SkeletonCollection>(this.Content, "Skeletons/giant_forest!!")); // for UI
            loadingComponent.Add(new LoadContentItem<QuaviBex.SkeletalAnimation.SkeletonCollection>(this.Content, "Skeletons/giant_ocean")); // for UI
            loadingComponent.Add(new LoadContentItem<QuaviBex.SkeletalAnimation.SkeletonCollection>(this.Content, "Skeletons/giant_rock!!")); // for UI
            loadingComponent.Add(new LoadContentItem<QuaviBex.SkeletalAnimation.SkeletonCollection>(this.Content, "Skeletons/giant_swamp!!")); // for UI
            // Particle effect definitions. The particle textures queued further down are kept as
            // separate texture items.
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/assetglow"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/aurora"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/aurora_nonesting"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/blumchen"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/checkmeout"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/dustimpact"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/dustimpact_high"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/dustimpact_mild"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/earthrumble"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/generise"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/glowanimal"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/glowanimal_2"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/glowfruit"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/leaves"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/magic_multidot_burst"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/magicrising"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/magicrising_blue"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/magicrising_green"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/magicrising_purple"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/magicrising_red"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/muckbomb"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/muckbomb_high"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/sidewaves"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/branding"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/oceanray"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/createeffect_plant"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/buildingdamage"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/fire"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/rubblemoke"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/createeffect_animal"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/aspect_silverorb_leaf"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/aspect_impact"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/update_ready"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/patchpotential"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/swampmist"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/assetorb_silverorb3"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/muckbomb_high"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/minicloud2"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/peaceglobe"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/rizing_urt"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/waterimpact"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/sandstorm"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/glowfruit_2"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/sandstorm"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/smellysmoke"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/splort"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/burningacid"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/aurora_tail"));
            loadingComponent.Add(new LoadContentItem<Particles.ParticleEffect>(this.Content, "Particles/Particles/createeffect_mineral"));
            // Shader effects are loaded here as Effect assets by path.
            loadingComponent.Add(new LoadContentItem<Effect>(this.Content, "Effects/UI"));
            loadingComponent.Add(new LoadContentItem<Effect>(this.Content, "Effects/Sprite"));
            loadingComponent.Add(new LoadContentItem<Effect>(this.Content, "Effects/Shadows"));
            loadingComponent.Add(new LoadContentItem<Effect>(this.Content, "Effects/AdditiveMaskSprite"));
            loadingComponent.Add(new LoadContentItem<Effect>(this.Content, "Effects/GiantSprite"));
            loadingComponent.Add(new LoadContentItem<Effect>(this.Content, "Effects/Sky"));
            loadingComponent.Add(new LoadContentItem<Effect>(this.Content, "Effects/Curve"));
            loadingComponent.Add(new LoadContentItem<Effect>(this.Content, "Effects/Surface"));
            loadingComponent.Add(new LoadContentItem<Effect>(this.Content, "Effects/Water"));
            loadingComponent.Add(new LoadContentItem<Effect>(this.Content, "Effects/HighlightSurface"));
            loadingComponent.Add(new LoadContentItem<Effect>(this.Content, "Effects/Blur"));
            loadingComponent.Add(new LoadContentItem<Effect>(this.Content, "Effects/PostProcessing/WeightedGrayscale"));
            loadingComponent.Add(new LoadContentItem<Effect>(this.Content, "Effects/Underline"));
            // Textures under the Particles folder. The list after it uses the same file names
            // under the Skeletons folder, and those are separate assets with their own paths.
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/multiray"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/arrow2"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/boule"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/furrypurryyiffpawwrawr"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/boule_small"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/plethoraeadot"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/wave"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/branding2"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/oceanray"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/ray"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/leaves"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/swampmist"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/blumchen"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/newleaves"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/lightspot"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/circle"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/rocksandstones"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/radialglow"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/aspect_leaf"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/golddot"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/absorborb"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/lightburst"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/rocklich"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/rockert"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/splort_shade"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/mudball1"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/splort"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/fire2"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Particles/Particles/Textures/ray_small"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Skeletons/Particles/Textures/bubble"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Skeletons/Particles/Textures/fire2"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Skeletons/Particles/Textures/boule"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Skeletons/Particles/Textures/lightspot"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Skeletons/Particles/Textures/circle"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Skeletons/Particles/Textures/radialglow"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Skeletons/Particles/Textures/golddot"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Skeletons/Particles/Textures/newleaves"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Skeletons/Particles/Textures/glob1"));
            loadingComponent.Add(new LoadContentItem<Texture2D>(this.Content, "Skeletons/Particles/Textures/rocksandstones"));
            // Reorders the items queued so far. The two gameplay items are added after this call,
            // so they are queued after every asset item.
            loadingComponent.Shuffle();
            // The GameplayComponent is created only when this item runs, not when Preload is
            // called. It is stored on the loading component, which is how the next item finds it.
            loadingComponent.Add(new CustomLoadItem(() => loadingComponent.GameplayComponent = new GameplayComponent(this, entry, tutorialIndex, mode, timeLimit, settings)));
            // This reads the GameplayComponent that the item before it assigns, so these two items
            // must stay in this order.
            loadingComponent.Add(new CustomLoadItem(() => loadingComponent.GameplayComponent.Initialize()));
            return loadingComponent;
        }

        /// <summary>
        /// Created in Initialize, so it is null while the constructor runs. Update calls it without
        /// a null check.
        /// </summary>
        public InputManager InputManager { get; private set; }

        /// <summary>
        /// Created in Initialize and set back to null in Dispose. OnActivated and OnDeactivated use
        /// null-conditional calls because they can run outside that window.
        /// </summary>
        public AudioManager AudioManager { get; private set; }

        /// <summary>
        /// Must be created in the Game constructor, which the framework requires before it can
        /// build the graphics device.
        /// </summary>
        private readonly GraphicsDeviceManager graphicsManager;

        /// <summary>
        /// Has the same name as the base Game.Content property. Code that holds the object as
        /// Application gets this ReferencedContentManager, while code going through the Game type
        /// still sees the base property. It is null until Initialize assigns it.
        /// </summary>
        public ReferencedContentManager Content { get; private set; }

        /// <summary>
        /// Assigned as the first statement of the constructor, so it is already set while the rest
        /// of construction runs.
        /// </summary>
        public static Application Instance { get; private set; }

        /// <summary>
        /// The adapter's display mode, captured in the constructor before any mode change. The
        /// automatic and windowed back buffer sizes are taken from it.
        /// </summary>
        public DisplayMode DesktopDisplayMode { get; private set; }

        public GraphicsDeviceManager GraphicsDeviceManager
        {
            get { return this.graphicsManager; }
        }

        /// <summary>
        /// The window's client size, taken in the constructor and updated by OnWindowSizeChanged
        /// only while the game is windowed.
        /// </summary>
        public int WindowedWidth { get; private set; }
        public int WindowedHeight { get; private set; }

        /// <summary>
        /// Stays null when DisableFancyMouse is set, because the custom cursor is then never
        /// created.
        /// </summary>
        public MouseCursor DefaultCursor { get; private set; }

        /// <summary>
        /// The per-user folder for the game's data, always created by the constructor. Saves are
        /// kept in its Saves subfolder.
        /// </summary>
        public string UserDataFolder { get; private set; }

        /// <summary>
        /// Steam-backed achievement tracker, built in the constructor with Achievements.None and
        /// exposed through the Achievements property.
        /// </summary>
        private readonly IAchievementManager<Model.Achievements> achievements;
        private readonly PrestigeAchievement goldAchievement;
        internal IAchievementManager<Model.Achievements> Achievements { get { return this.achievements; } }

        /// <summary>
        /// The steps run in a fixed order. The data folder is settled before the save database uses
        /// it. Settings are loaded before the language and video settings are read. The display
        /// mode is captured before the back buffer sizes are chosen from it.
        /// </summary>
        public Application()
        {
            Instance = this;

            // Treats the machine as a Mac either when the runtime reports MacOSX or when it is not
            // Windows and a /Users/ directory exists. The second check matters because Mono
            // reports macOS as Unix.
            if (Environment.OSVersion.Platform == PlatformID.MacOSX || (Environment.OSVersion.Platform != PlatformID.Win32NT && Directory.Exists("/Users/")))
            {
                // On a Mac the base is HOME plus /Library/Application Support. If HOME is unset or
                // empty, it falls back to the current directory.
                this.UserDataFolder = Environment.GetEnvironmentVariable("HOME");
                if (string.IsNullOrEmpty(this.UserDataFolder))
                {
                    this.UserDataFolder = ".";
                }
                else
                {
                    this.UserDataFolder += "/Library/Application Support";
                }
            }
            else if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // On other Unix systems XDG_DATA_HOME is used as it stands. If that is empty, the
                // base becomes HOME/.local/share, and if HOME is empty too, the current directory.
                // For example, with only HOME=/home/user set, the folder becomes
                // /home/user/.local/share/Reus.
                this.UserDataFolder = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
                if (string.IsNullOrEmpty(this.UserDataFolder))
                {
                    this.UserDataFolder = Environment.GetEnvironmentVariable("HOME");
                    if (string.IsNullOrEmpty(this.UserDataFolder))
                    {
                        this.UserDataFolder = ".";
                    }
                    else
                    {
                        this.UserDataFolder += "/.local/share";
                    }
                }
            }
            else
            {
                // On Windows the base is the user's Personal (Documents) folder.
                this.UserDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            // Every branch ends with the same "Reus" subfolder.
            this.UserDataFolder = Path.Combine(this.UserDataFolder, "Reus");

            // CreateDirectory also creates any missing parents. For example, it creates
            // .local/share when that folder does not exist yet.
            if (!Directory.Exists(this.UserDataFolder))
            {
                Directory.CreateDirectory(this.UserDataFolder);
            }

            // Setting the window border to be resizable.
            this.Window.AllowUserResizing = true;

            // The window's own resize event keeps the windowed size and the minimum size.
            this.Window.ClientSizeChanged += this.OnWindowSizeChanged;

            // Load settings.
            GlobalSettings.Load();

            // Auto-detect the game language if the player has not overridden the automatic setting from a previous play session.
            var currentSteamLanguage = Steamworks.Steam.GetCurrentGameLanguage();
            // Maps the Steam language name to a localization folder code. For example, "german"
            // becomes "de" and "brazilian" becomes "pt-BR". Any name not listed, including an
            // empty one, becomes "en".
            var language = "";
            switch (currentSteamLanguage)
            {
                case "german": currentSteamLanguage = "de"; break;
                case "dutch": currentSteamLanguage = "nl"; break;
                case "brazilian": currentSteamLanguage = "pt-BR"; break;
                case "french": currentSteamLanguage = "fr"; break;
                case "italian": currentSteamLanguage = "it"; break;
                case "spanish": currentSteamLanguage = "es-ES"; break;
                default: currentSteamLanguage = "en"; break;
            }
            // A language the player has overridden wins; otherwise the Steam language is used. For
            // example, with an overridden "fr" and Steam on "german", the game runs in French and
            // the override stays set.
            if (GlobalSettings.Instance.Language.Overridden)
            {
                language = GlobalSettings.Instance.Language.Language;
            }
            else
            {
                language = currentSteamLanguage;
            }
            // If the stored language matches the Steam language, the override flag is cleared, so
            // later Steam language changes are followed again. For example, with an overridden
            // "de" and Steam on "german", the flag becomes false. The check uses the value stored
            // before this run's choice is written back below.
            if (GlobalSettings.Instance.Language.Language == currentSteamLanguage)
            {
                GlobalSettings.Instance.Language.Overridden = false;
            }
            GlobalSettings.Instance.Language.Language = language;

            // Load the static language file.
            Singleton<L>.Instance.Load("Settings/Localization/" + language + "/Language.csv");

            // Load the current display mode into a static value.
            // Captured before any mode change, so it reflects the desktop resolution used for the
            // automatic back buffer size.
            this.DesktopDisplayMode = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;

            // The preferences below only take effect when the framework creates the device, or
            // when ApplyChanges is called, as OnWindowSizeChanged does.
            this.graphicsManager = new GraphicsDeviceManager(this);
            this.graphicsManager.PreferMultiSampling = Settings<Settings.View.VideoSettings>.Global.PreferMultisampling;
            // Requests a depth buffer with an 8-bit stencil. HiDef is the profile asked for below.
            this.graphicsManager.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;
            this.graphicsManager.SynchronizeWithVerticalRetrace = Settings<Settings.View.VideoSettings>.Global.SynchronizeWithVerticalRetrace;
            this.graphicsManager.IsFullScreen = Settings<Settings.View.VideoSettings>.Global.Fullscreen;
            this.graphicsManager.GraphicsProfile = GraphicsProfile.HiDef;

            // Set up windowed resolution.
            this.WindowedWidth = this.Window.ClientBounds.Width;
            // Initial windowed size before any resize; OnWindowSizeChanged updates it later.
            this.WindowedHeight = this.Window.ClientBounds.Height;

            // Picks the back buffer size. Fullscreen without the automatic setting uses the
            // desired size from the video settings. The automatic setting uses the desktop size.
            // The windowed check below then overrides both. For example, a windowed game with a
            // desired size of 1280 by 720 still gets the desktop size.
            if (this.graphicsManager.IsFullScreen && !Settings<VideoSettings>.Global.UseAutomaticBackBufferSize)
            {
                this.graphicsManager.PreferredBackBufferWidth = Settings<VideoSettings>.Global.DesiredBackbufferWidth;
                this.graphicsManager.PreferredBackBufferHeight = Settings<VideoSettings>.Global.DesiredBackbufferHeight;
            }
            else if (Settings<VideoSettings>.Global.UseAutomaticBackBufferSize)
            {
                this.graphicsManager.PreferredBackBufferWidth = this.DesktopDisplayMode.Width;
                this.graphicsManager.PreferredBackBufferHeight = this.DesktopDisplayMode.Height;
            }
            
            if (!this.graphicsManager.IsFullScreen)
            {
                // Maximized: the window fills the desktop.
                this.graphicsManager.PreferredBackBufferWidth = this.DesktopDisplayMode.Width;
                this.graphicsManager.PreferredBackBufferHeight = this.DesktopDisplayMode.Height;
            }
            
            // The mouse stays hidden until Initialize has set the cursor and turns it on.
            this.IsMouseVisible = false;
            // With no sleep when the window is inactive and no fixed time step, the framework
            // calls Update and Draw once per frame with the real elapsed time, even while the game
            // is in the background.
            this.InactiveSleepTime = TimeSpan.Zero;
            this.IsFixedTimeStep = false;

            // Asks for PreserveContents, so a render target keeps what was drawn on it when
            // another target is bound. The framework's default discards it.
            this.graphicsManager.PreparingDeviceSettings += (s, e) =>
            {
                e.GraphicsDeviceInformation.PresentationParameters.RenderTargetUsage = RenderTargetUsage.PreserveContents;
            };

            // set the title of the window
            this.Window.Title = "Reus";

            // set context
            this.Services.AddService(typeof(ISaveGameDatabase), new SaveGameDatabase(Path.Combine(this.UserDataFolder, "Saves")));
            // The save database registered just above stores its files in the Saves folder under
            // UserDataFolder and is reached through Services as ISaveGameDatabase.
            this.achievements = new SteamAchievementManager<Model.Achievements>(Model.Achievements.None);
            // Built over the same achievement manager, with Genesis_Titan as its achievement.
            this.goldAchievement = new PrestigeAchievement(this.achievements, Model.Achievements.Genesis_Titan);

            // Prioritise main thread.
            Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
        }

        /// <summary>
        /// Keeps the windowed size and a minimum back buffer size of 1034 by 798. The null check
        /// matters because the handler is attached before the graphics manager is created in the
        /// constructor. In fullscreen nothing is recorded. When both sides are already at least the
        /// minimum, the back buffer is left to the framework.
        /// </summary>
        private void OnWindowSizeChanged(object sender, System.EventArgs e)
        {
            if (this.GraphicsDeviceManager != null && !this.GraphicsDeviceManager.IsFullScreen)
            {
                WindowedWidth = this.Window.ClientBounds.Width;
                WindowedHeight = this.Window.ClientBounds.Height;
                // Smallest window it can be resized to. The UI is laid out for at least this
                // client area.
                if (WindowedWidth < 1034 || WindowedHeight < 798)
                {
                    // Each side is raised only as far as the minimum. For example, an 800 by 900
                    // window gives a 1034 by 900 back buffer. ApplyChanges makes the new size take
                    // effect right away.
                    this.GraphicsDeviceManager.PreferredBackBufferWidth = Math.Max(WindowedWidth, 1034);
                    this.GraphicsDeviceManager.PreferredBackBufferHeight = Math.Max(WindowedHeight, 798);
                    this.GraphicsDeviceManager.ApplyChanges();
                }
            }
        }

        /// <summary>
        /// Runs after the graphics device exists. Content is created first because the cursor, the
        /// unlock data and any Preload all load through it. base.Initialize runs before the first
        /// screen component is added, and that component's Initialize is then called explicitly.
        /// </summary>
        protected override void Initialize()
        {
            // Initialize the content manager
            this.Content = new ReferencedContentManager(this.Services, "", new[] { "Textures/", "UI/", "Settings/", "Effects/", "Skeletons/", "Particles/", "MainMenu/" });

            // The sprite batch is shared through a singleton and needs the device, which is why it
            // is created here and not in the constructor.
            Singleton<GlobalSpriteBatch>.Instance.SpriteBatch = new SpriteBatch(this.GraphicsDevice);

            // Load cursor
            if (!Settings<VideoSettings>.Global.DisableFancyMouse)
            {
                // The cursor texture is loaded directly from Content, outside any loading screen,
                // and used as the hardware cursor with CursorManager's hotspot.
                var cursor_nocircle = this.Content.Load<Texture2D>("Textures/Cursors/cursor_nocircle_white");
                this.DefaultCursor = CursorManager.CreateCursor(cursor_nocircle, CursorManager.CursorHotspot.X, CursorManager.CursorHotspot.Y);
                Mouse.SetCursor(this.DefaultCursor);
            }
            // The mouse becomes visible either way. With fancy mouse disabled, the system cursor
            // is shown.
            this.IsMouseVisible = true;

            // Input is read through the window handle. F10 is handled by OnKeyPressed.
            this.InputManager = new InputManager(this.Services, this.Window.Handle);
            this.InputManager.GetKeyboard().KeyPressed += this.OnKeyPressed;

            // Audio
            this.AudioManager = new AudioManager("Audio/");
            // Both audio event projects are loaded from the Audio folder before any screen can
            // play sound.
            this.AudioManager.LoadEventProject("GNT_Sounds.fev");
            this.AudioManager.LoadEventProject("Music.fev");

            // These objects are constructed and not kept here, so only what their constructors do
            // has any effect. ModelSettings receives the unlock manager singleton.
            new ModelSettings(this.Content, Singleton<UnlockManager>.Instance);
            new GloballyLockedData();
            new GloballyUnlockedData();

            // The unlock manager is given the unlock descriptions before any screen component
            // exists.
            Singleton<UnlockManager>.Instance.Initialize(Content.Load<Reus.Settings.View.UnlockDescription[]>("Settings/View/UnlocksI18n"));

            this.InitializeDevelopmentEnvironment();

            base.Initialize();

            // Exactly one component is added and initialized in either case.
            GameComponent component;
            // A non-zero "newgame" command-line argument skips the intro and goes straight to
            // loading a Freeplay session.
            if (CommandLineArgs.GetArg<int>("newgame", 0) != 0)
            {
                // Preload returns a loading component for Freeplay; the gameplay component is
                // created later, when its queued item runs.
                component = this.Preload(GameMode.Freeplay);
            }
            else
            {
                component = new IntroScreen(this);
            }
            this.Components.Add(component);
            component.Initialize();
        }

        /// <summary>
        /// F10 restarts the current play session through RestartGame.
        /// </summary>
        private void OnKeyPressed(Keys key)
        {
            if (key == Keys.F10)
            {
                this.RestartGame();
            }
        }

        /// <summary>
        /// Does nothing when no gameplay component is present, for example on the main menu or
        /// during the intro. Only the loaded save carries over: the new session always uses
        /// Freeplay, with the default tutorial index, time limit and settings.
        /// </summary>
        public void RestartGame()
        {
            var gameplayComponent = this.Components.OfType<GameplayComponent>().FirstOrDefault();
            if (gameplayComponent == null)
            {
                return;
            }
            // The save is read before the component is disposed.
            var save = gameplayComponent?.LoadedSaveGame;
            this.Components.Remove(gameplayComponent);
            gameplayComponent.Dispose();
            // Queues a full reload. Preload skips the singleton items because singletonsLoaded is
            // already true.
            this.Components.Add(this.Preload(GameMode.Freeplay, entry: save));
        }

        /// <summary>
        /// Does nothing when no gameplay component is present. Otherwise it disposes the gameplay
        /// component and shows the main menu on the given page. Shown is called after the menu has
        /// been added to Components.
        /// </summary>
        internal void ReturnToMainMenu(MainMenu.MainMenuComponent.Menus menu)
        {
            var gameplayComponent = this.Components.OfType<GameplayComponent>().FirstOrDefault();
            if (gameplayComponent == null)
            {
                return;
            }
            this.Components.Remove(gameplayComponent);
            gameplayComponent.Dispose();
            var mainMenuComponent = new MainMenu.MainMenuComponent(this, menu);
            this.Components.Add(mainMenuComponent);
            mainMenuComponent.Shown();
        }

        /// <summary>
        /// The base class runs first. The audio manager is disposed once and set to null, so a
        /// later call skips it. Global settings are saved on every call, whatever the value of
        /// disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (this.AudioManager != null)
            {
                this.AudioManager.Dispose();
                this.AudioManager = null;
            }

            GlobalSettings.Instance.Save();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            // Update volume.
            this.AudioManager.EffectsVolume = Settings<Settings.View.AudioSettings>.Global.SFXVolume;
            // Volumes are pushed from settings on each Update, so changes in the options take
            // effect on the next frame.
            this.AudioManager.MusicVolume = Settings<Settings.View.AudioSettings>.Global.ActualMusicVolume;

            // Run callbacks.
            Steamworks.Steam.Update();

            // Components are updated only while the device is normal and not disposed. For
            // example, while the device is lost, no game logic runs, but input and audio below are
            // still pumped.
            if (this.GraphicsDevice.GraphicsDeviceStatus == GraphicsDeviceStatus.Normal && !this.GraphicsDevice.IsDisposed)
            {
                base.Update(gameTime);
            }
            
            // update the input 
            this.InputManager.Update();

            // the audio manager has to be updated each frame.
            this.AudioManager.Update(gameTime.ElapsedGameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Uses the same device check as Update. After the components draw, any render target
            // still bound is reset to the back buffer, so the frame that is presented is the back
            // buffer.
            if (this.GraphicsDevice.GraphicsDeviceStatus == GraphicsDeviceStatus.Normal && !this.GraphicsDevice.IsDisposed)
            {
                base.Draw(gameTime);
                if (this.GraphicsDevice.GetRenderTargets().Length > 0)
                {
                    this.GraphicsDevice.SetRenderTargets(null);
                }
            }
        }

        protected override void OnActivated(object sender, System.EventArgs args)
        {
            base.OnActivated(sender, args);

            // Audio fades back in only in fullscreen; in a window, sound keeps playing when focus
            // changes.
            if (this.GraphicsDevice != null && this.GraphicsDevice.PresentationParameters.IsFullScreen)
            {
                this.AudioManager?.FadeIn();
            }
        }

        protected override void OnDeactivated(object sender, System.EventArgs args)
        {
            base.OnDeactivated(sender, args);

            // The counterpart of OnActivated: audio fades out on losing focus only in fullscreen.
            if (this.GraphicsDevice != null && this.GraphicsDevice.PresentationParameters.IsFullScreen)
            {
                this.AudioManager?.FadeOut();
            }
        }

        protected void InitializeDevelopmentEnvironment()
        {
        }
    }
}
