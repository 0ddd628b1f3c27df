/*
 * Runs the credits screen: credit boxes loaded from content scroll upward over a black background
 * while timed waves of animals and villagers walk across the screen. LoadContent loads the
 * atlases, the villager clip table and the credit list. Start must follow it, because it uses the
 * atlas, sprite batch and keyboard to build the waves, measure the boxes and hook key presses.
 * Draw moves the scroll offset and lays out the boxes. Update tracks the viewport margins and
 * returns to the main menu through BackToMenu once everything has scrolled past, as Escape also
 * does.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Reus.Model;
using Reus.Model.Animals;
using Reus.View;
using Reus.View.Civilizations;
using QuaviBex;
using QuaviBex.Animation;
using QuaviBex.Graphics;
using QuaviBex.Input;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using QuaviBex.Audio;
using Reus.Settings.Controller;
using Reus.MainMenu;
using System.Xml.Serialization;

namespace Reus.Credits
{
    public class CreditComponentList
    {
        /// <summary>
        /// Each XmlArrayItem maps an item element to one of the two concrete box types, so the
        /// serializer can fill a list of the interface type.
        /// </summary>
        [XmlArrayItem(Type = typeof(JobNameCreditBox))]
        [XmlArrayItem(Type = typeof(SingleCreditBox))]
        public List<ICreditComponent> CreditComponents;
    }

    class CreditsComponent : DrawableGameComponent
    {
        private readonly MainMenuComponent mainMenuComponent;
        private ContentManager content;
        private SpriteBatch spriteBatch;
        private IAnimationService animationManager;

        private Application Game { get; set; }

        private List<ICreditComponent> components;
        private List<ICreditAnimation> animationComponents;

        /// <summary>
        /// Draw compares this against gameTime.TotalGameTime in seconds before scrolling begins.
        /// </summary>
        double scrollDelayTime = 1f;
        private float currentYOffset;
        private float scrollSpeed;

        /// <summary>
        /// Update overwrites these whenever minMaxMargin is positive; on a viewport 1920 wide they
        /// become 200 and 1720.
        /// </summary>
        int minX = 800;
        int maxX = 1600;
        int minMaxMargin = 200;

        int animalWaves = 3;
        /// <summary>
        /// Each member of a wave spawns at a random moment within this many seconds after the
        /// wave's start time.
        /// </summary>
        double animalWaveDuration = 1.0;

        int guyWaves = 8;
        double guyWaveDuration = 1.0;
        /// <summary>
        /// Villager Y is NextInt32(guyOffsetY, animalAndGuyHeight) plus the viewport height minus
        /// 100; on a viewport 1080 high that is about 890 to 1080, along the bottom edge.
        /// </summary>
        int animalAndGuyHeight = 100;
        int guyOffsetY = -90;

        int extraBarHeight = 60;

        /// <summary>
        /// Only descriptions whose Name is in this list end up in guyAnimations, which is the pool
        /// the villager waves draw from.
        /// </summary>
        List<String> guyAnimationFiler = new List<string>() { "Walk", "Carry", "Soldier_Walk", "Panic", "Miner_Carry", "Hunter_walk", "Gatherer_Walk" };
        Dictionary<String, GuyAnimation> guyAnimations = new Dictionary<String, GuyAnimation>();

        private int spaceBetweenComponents = 30;
        private TimeSpan startTime;

        TextureAtlas animalAtlas;
        /// <summary>
        /// Start sets this to the viewport height, so the first credit box begins just below the
        /// bottom edge.
        /// </summary>
        private int baseYOffset = -1;
        private int marginLeft = 0;

        private IKeyboard keyboard;

        public CreditsComponent(MainMenuComponent mainMenuComponent) : base(mainMenuComponent.Game)
        {
            this.mainMenuComponent = mainMenuComponent;
            Game = mainMenuComponent.Game;
            components = new List<ICreditComponent>();
            animationComponents = new List<ICreditAnimation>();
        }

        /// <summary>
        /// Each call adds another KeyPressed handler, while BackToMenu removes one.
        /// </summary>
        public void Start(TimeSpan totalGameTime)
        {
            this.startTime = totalGameTime;
            Application.Instance.AudioManager.Music.GetPrompt("Credits").Prompt();
            animationComponents.Clear();

            // Animal waves start 5, 15, 25, 35 and 45 seconds after the call and alternate sides;
            // villager waves fill 10 to 50 seconds between them.
            CreateAnimalWave(animalAtlas, 10, new TimeSpan(0, 0, 5) + totalGameTime, CreditsAnimalAnimation.CreditsDirection.Left);
            CreateAnimalWave(animalAtlas, 10, new TimeSpan(0, 0, 15) + totalGameTime, CreditsAnimalAnimation.CreditsDirection.Right);
            CreateAnimalWave(animalAtlas, 10, new TimeSpan(0, 0, 25) + totalGameTime, CreditsAnimalAnimation.CreditsDirection.Left);
            CreateAnimalWave(animalAtlas, 10, new TimeSpan(0, 0, 35) + totalGameTime, CreditsAnimalAnimation.CreditsDirection.Right);
            CreateAnimalWave(animalAtlas, 10, new TimeSpan(0, 0, 45) + totalGameTime, CreditsAnimalAnimation.CreditsDirection.Left);

            CreateGuyWave(10, new TimeSpan(0, 0, 10) + totalGameTime, CreditsAnimalAnimation.CreditsDirection.Right);
            CreateGuyWave(10, new TimeSpan(0, 0, 20) + totalGameTime, CreditsAnimalAnimation.CreditsDirection.Left);
            CreateGuyWave(10, new TimeSpan(0, 0, 30) + totalGameTime, CreditsAnimalAnimation.CreditsDirection.Right);
            CreateGuyWave(10, new TimeSpan(0, 0, 40) + totalGameTime, CreditsAnimalAnimation.CreditsDirection.Left);
            CreateGuyWave(10, new TimeSpan(0, 0, 50) + totalGameTime, CreditsAnimalAnimation.CreditsDirection.Left);

            animationComponents.ForEach(ac =>
            {
                ac.Initialize(content, animationManager);
                if (ac is CreditsGuyAnimation)
                    ((CreditsGuyAnimation)ac).GuyAnimations = guyAnimations;
            });

            // Sorted by a lower-edge Y (animal top plus height, villager Y), so Draw paints
            // figures nearer the bottom last and on top.
            animationComponents = animationComponents.OrderBy<ICreditAnimation, float>(ac =>
                {
                    if (ac is CreditsAnimalAnimation)
                    {
                        CreditsAnimalAnimation cac = (CreditsAnimalAnimation)ac;
                        return cac.Location.Y + cac.GetHeight(spriteBatch.GraphicsDevice.Viewport.Width, spriteBatch.GraphicsDevice.Viewport.Height);
                    }
                    return ((CreditsGuyAnimation)ac).Location.Y;
                }).ToList();

            components.ForEach(c =>
            {
                // Zero offsets are enough here because this pass only measures height and width;
                // real positions are passed in Draw.
                c.Initialize(spriteBatch, new CreditDrawParameters(0, 0, 0, 0, content));
                c.CalculateHeight();
                c.CalculateWidth();

            });

            baseYOffset = spriteBatch.GraphicsDevice.Viewport.Height;

            currentYOffset = 0;

            
            // A negative speed lowers the offset, so text moves up 90 pixels per second; Up adds
            // 10 (slower), Down subtracts 10 (faster).
            scrollSpeed = -90;

            keyboard.KeyPressed += OnKeyPressed;
        }

        

        protected override void LoadContent()
        {
            content = Game.Content;
            spriteBatch = Singleton<GlobalSpriteBatch>.Instance.SpriteBatch;
            keyboard = Game.InputManager.GetKeyboard();

            animationManager = new AnimationManager();

            InitializeGuyAnimations();

            components = content.Load<List<ICreditComponent>>("Settings/Credits/Credits");

            animalAtlas = content.Load<TextureAtlas>("Textures/Assets/Animals/Animals");
        }

        private void OnKeyPressed(Keys key)
        {
            if (key == Keys.Up)
                scrollSpeed += 10;
            else if (key == Keys.Down)
                scrollSpeed -= 10;
            else if (key == Keys.Escape)
                BackToMenu();
        }

        private void CreateAnimalWave(TextureAtlas animalAtlas, int count, TimeSpan spawnTime, CreditsAnimalAnimation.CreditsDirection direction)
        {
            // One speed and one base height per wave make the animals travel as a group; each
            // animal's height is jittered by up to 20 pixels.
            float globSpeed = 500f + RandomHelper.NextFloat(0f, 20f);
            float globLoc = RandomHelper.NextInt32(50, spriteBatch.GraphicsDevice.Viewport.Height - 50);

            // id only advances when the chosen animal has a walk clip in the atlas; other picks
            // are drawn again.
            for (int id = 0; id < count; )
            {
                Int32 animalIndex = RandomHelper.NextInt32(0, ModelSettings.Instance.AnimalDefinitions.Definitions.Count - 1);
                String animalName = ModelSettings.Instance.AnimalDefinitions.Definitions[animalIndex].Name;
                
                if (animalAtlas.Animations.Contains(animalName + "_Walk"))
                {
                    double spawnSeconds = RandomHelper.NextDouble((float)spawnTime.TotalSeconds, (float)spawnTime.TotalSeconds + animalWaveDuration);

                    var currAC = new CreditsAnimalAnimation()
                    {
                        Animal = animalName,
                        StartTime = TimeSpan.FromSeconds(spawnSeconds),
                        StopTime = TimeSpan.FromSeconds(5000),
                        Location = new Vector2(direction == CreditsAnimalAnimation.CreditsDirection.Left ? -250 : spriteBatch.GraphicsDevice.Viewport.Width + 250, globLoc + RandomHelper.NextFloat(0f, 20f)),
                        Scale = new Vector2(0.5f, 0.5f),
                        SpeedFactor = globSpeed,
                        Direction = direction
                    };

                    animationComponents.Add(currAC);
                    id++;
                }
            }
        }

        private void CreateGuyWave(int count, TimeSpan spawnTime, CreditsAnimalAnimation.CreditsDirection direction)
        {
            float globSpeed = 400f + RandomHelper.NextFloat(0f, 20f);
            float globLoc = RandomHelper.NextInt32(50, spriteBatch.GraphicsDevice.Viewport.Height - 50);
            
            for (int id = 0; id < count; id++)
            {
                double spawnSeconds = RandomHelper.NextDouble((float)spawnTime.TotalSeconds, (float)spawnTime.TotalSeconds + guyWaveDuration);

                // Picks a random entry of the dictionary by position and uses its key as the clip
                // name.
                String guyName = guyAnimations.ElementAt(RandomHelper.NextInt32(0, guyAnimations.Count - 1)).Key;

                var currGC = new CreditsGuyAnimation()
                {
                    Animation = guyName,
                    StartTime = TimeSpan.FromSeconds(spawnSeconds),
                    StopTime = TimeSpan.FromSeconds(5000),
                    Scale = new Vector2(0.5f, 0.5f),
                    Direction = direction,
                    GuyAnimations = guyAnimations,

                    Location = new Vector2(direction == CreditsAnimalAnimation.CreditsDirection.Left ? -250 : spriteBatch.GraphicsDevice.Viewport.Width, RandomHelper.NextInt32(guyOffsetY, animalAndGuyHeight) + spriteBatch.GraphicsDevice.Viewport.Height - animalAndGuyHeight),
                    SpeedFactor = globSpeed
                };

                animationComponents.Add(currGC);
            }
        }

        /// <summary>
        /// Builds a GuyAnimation per description, with clip arrays for each GuyAnimationComponent
        /// value. The base name is OtherName if set, else Name; a special case for the component
        /// can replace the name and the loop and end behaviours. "_" plus the component is
        /// appended. With a variation of Number 3 the atlas is probed for that name plus 01, 02,
        /// 03, and missing ones are skipped. Without a variation the plain name is used if present.
        /// </summary>
        private void InitializeGuyAnimations()
        {
            Reus.Settings.View.GuyAnimationDescriptionDatabase guyDat = content.Load<Reus.Settings.View.GuyAnimationDescriptionDatabase>("Settings/View/GuyAnimations");
            TextureAtlas guyAtl = content.Load<TextureAtlas>("Textures/Villagers/Villagers");

            foreach (var gad in guyDat)
            {
                String name = gad.OtherName ?? gad.Name;
                GuyAnimation ga = new GuyAnimation();
                foreach (var action in Enum.GetValues(typeof(Reus.Settings.View.GuyAnimationComponent)).OfType<Reus.Settings.View.GuyAnimationComponent>())
                {
                    String animName = name;
                    
                    var loopBehavior = gad.LoopBehavior;
                    var endBehavior = gad.EndBehavior;

                    Reus.Settings.View.SpecialCase sc;
                    if ((sc = gad.GetSpecialCase(action)) != null)
                    {
                        if (sc.OtherName != null) animName = sc.OtherName;
                        loopBehavior = sc.LoopBehavior;
                        endBehavior = sc.EndBehavior;
                    }

                    animName += "_" + action;
                    Reus.Settings.View.ComponentVariation rv = gad.GetVariation(action);

                    if (rv != null)
                    {
                        int foundAnimations = 0;

                        List<AnimationClip<TextureAtlasSprite>> anims = new List<AnimationClip<TextureAtlasSprite>>();

                        for (int i = 0; i < rv.Number; i++)
                        {
                            String testName = animName + (i + 1).ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
                            if (guyAtl.Animations.Contains(testName))
                            {
                                anims.Add(new AnimationClip<TextureAtlasSprite>(guyAtl.Animations[testName], loopBehavior));

                                foundAnimations++;
                            }
                        }

                        // Stored even when no numbered clip was found, giving an empty array.
                        ga[action] = anims.ToArray<AnimationClip<TextureAtlasSprite>>();
                    }
                    else if (guyAtl.Animations.Contains(animName))
                    {
                        ga[action] = new AnimationClip<TextureAtlasSprite>[] { new AnimationClip<TextureAtlasSprite>(guyAtl.Animations[animName], loopBehavior) };
                    }

                    // Applied after both branches so every clip of the component gets the resolved
                    // end behaviour.
                    if (ga[action] != null)
                        for (int i = 0; i < ga[action].Length; i++)
                            ga[action][i].EndBehavior = endBehavior;
                          
                    
                }

                // Kept under gad.Name, not OtherName, so the filter and the keys use the
                // description's own name.
                if (guyAnimationFiler.Contains(gad.Name))
                    guyAnimations.Add(gad.Name, ga);
            }
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            GraphicsDevice.Clear(Color.Black);

            TimeSpan timeSinceStart = gameTime.TotalGameTime;

            // At 60 frames per second and speed -90 the offset moves about 1.5 pixels per frame.
            if (timeSinceStart.TotalSeconds > scrollDelayTime)
                currentYOffset += (float)gameTime.ElapsedGameTime.TotalSeconds * scrollSpeed;

            int componentCounter = 0;
            // totalYOffset holds each box's unscrolled top; adding currentYOffset gives its screen
            // Y.
            float totalYOffset = baseYOffset;

            spriteBatch.Begin();

            animationComponents.ForEach(ac =>
            {
                if (ac is CreditsGuyAnimation)
                {
                    CreditsGuyAnimation cga = (CreditsGuyAnimation)ac;
                    cga.Draw(gameTime, spriteBatch);
                }
                else if (ac is CreditsAnimalAnimation)
                {
                    CreditsAnimalAnimation caa = (CreditsAnimalAnimation)ac;
                    caa.Draw(gameTime, spriteBatch);
                }
            });

            CreditDrawParameters parameters = new CreditDrawParameters(currentYOffset + totalYOffset, marginLeft, minX, maxX, content);

            components.ForEach(c =>
                {
                    // Drawn only if the box's span from totalYOffset to totalYOffset plus its
                    // height overlaps the visible band from |currentYOffset| to |currentYOffset|
                    // plus the viewport height.
                    if (Math.Abs(currentYOffset) + spriteBatch.GraphicsDevice.Viewport.Height > totalYOffset && Math.Abs(currentYOffset) < totalYOffset + c.GetHeight())
                    {
                        parameters.YOffset = currentYOffset + totalYOffset;
                        c.Draw(gameTime, spriteBatch,parameters);
                    }
                            
                    // Advanced for every box, drawn or not, so later boxes keep their positions.
                    totalYOffset += c.GetHeight() + spaceBetweenComponents;
                    componentCounter++;
                }
            );

            // The gradient is drawn after the credits, black-tinted, so it covers them along both
            // screen edges.
            var toReuse = Game.Content.Load<Texture2D>("Settings/Credits/creditgradient");

            // The top copy is flipped vertically so it mirrors the bottom one.
            spriteBatch.Draw(toReuse, new Rectangle(0, 0, spriteBatch.GraphicsDevice.Viewport.Width, toReuse.Height), null, new Color(0f, 0f, 0f, 1f), 0.0f, new Vector2(0f, 0f), SpriteEffects.FlipVertically, 0f);
            
            spriteBatch.Draw(toReuse, new Rectangle(0, spriteBatch.GraphicsDevice.Viewport.Height - toReuse.Height, spriteBatch.GraphicsDevice.Viewport.Width, toReuse.Height), new Color(0f, 0f, 0f, 1f));

            spriteBatch.End();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Recomputed each update so the margins follow the current viewport width.
            if (minMaxMargin > 0)
            {
                minX = minMaxMargin;
                maxX = spriteBatch.GraphicsDevice.Viewport.Width - minMaxMargin;
            }

            animationManager.Update(gameTime);

            float totalHeight = 0;

            components.ForEach(c =>
                {
                    totalHeight += c.GetHeight() + spaceBetweenComponents;
                }
            );

            // Ends once the offset has covered all boxes with their spacing plus one screen
            // height, when the last box has left the top.
            if(Math.Abs(currentYOffset) >= totalHeight + spriteBatch.GraphicsDevice.Viewport.Height) {
                BackToMenu();
            }
        }

        private void BackToMenu()
        {
            // Unhooked first so later key presses no longer reach this removed component; the main
            // menu is then put back and faded in.
            keyboard.KeyPressed -= OnKeyPressed;
            Game.Components.Remove(this);
            Game.Components.Add(mainMenuComponent);
            mainMenuComponent.FadeIn();
            mainMenuComponent.Shown();
        }
    }
}
