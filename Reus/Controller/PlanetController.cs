/*
 * Builds and owns the per-system controllers for one planet and advances them each frame with a
 * time-scaled game time. Incoming user actions arrive on ReceiveActionPump, which is pumped once
 * per update before any controller runs, while SendActionPump is published as Game.ActionPump.
 * Four pause flags combine into IsPaused, which freezes planet time, stops the controllers and
 * pauses the game sound category; a gameplay pause from a modal dialog still lets
 * GameplayController update. Only the civilization challenge state goes through Serialize and
 * Deserialize.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Reus.Actions;
using Reus.Controller.Civilizations;
using Reus.Controller.Giants;
using Reus.IO;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Giants;
using QuaviBex;
using QuaviBex.Audio;
using QuaviBex.Extensions;
using QuaviBex.Input;
using Patch = Reus.Model.Patch;

namespace Reus.Controller
{
    public class PlanetController : IController, ISerializable
    {
        private readonly AuraController auraController;
        private readonly BuffController buffController;

        private readonly FloraController floraController;

        private readonly WaterController waterController;

        private readonly WarController warController;

        private readonly GiantCollectionController giantsController;

        private readonly Government government;

        private CivChallengeController civChallenges;

        private readonly GuyReactionManager guyReactions;

        private readonly EggController eggTimer;

        private readonly BoulderController boulders;

        private readonly ViewItemController viewItems;

        private readonly AuroraController auroras;

        private readonly AnimalController animals;

        private readonly PatchItemController patchItemController;
        private readonly TickGenesController tickGenesController;
        private readonly TickRulesController tickRulesController;
        private readonly MineController mineController;
        private readonly MoveableController _moveableController;
        private readonly FertilityBoostController fertilityBoostController;

        private readonly GameplayController gameplay;
        private Boolean _isSystemPaused = false;
        private AudioController audioController;

        public FloraController Flora { get { return floraController; } }

        public Model.Planet Planet { get; private set; }

        public UserActionPump ReceiveActionPump { get; private set; }
        public UserActionPump SendActionPump { get; private set; }

        public NotificationHandler Notifications { get; private set; }

        public GiantCollectionController Giants { get { return giantsController; } }

        /// <summary>
        /// Multiplier on elapsed real ticks per update, set to 1 in the constructor; at 2 planet
        /// time runs twice as fast, at 0 it stands still while controllers keep updating.
        /// </summary>
        public Single TimeScale { get; set; }

        private Boolean isGameplayPaused;
        private Boolean isUserPaused;
        private Boolean isSteamPaused;
        /// <summary>
        /// True while any of the four pause sources is set; clearing one source doesn't resume play
        /// while another is still set.
        /// </summary>
        public bool IsPaused
        {
            get { return IsGameplayPaused || IsUserPaused || IsSystemPaused || IsSteamPaused; }
        }

        public Boolean IsGameplayPaused
        {
            get { return isGameplayPaused; }
            set
            {
                if (isGameplayPaused == value) return;

                isGameplayPaused = value;
                // After the change, the flag equals IsPaused whenever it was just set, or when it
                // was cleared and no other pause flag remains. So sound is re-synced in those
                // cases, and not when another pause still holds. The other three pause setters
                // follow the same rule.
                if (isGameplayPaused == IsPaused) OnPausedChanged();
            }
        }

        public Boolean IsUserPaused
        {
            get { return isUserPaused; }
            set
            {
                if (isUserPaused == value) return;

                isUserPaused = value;
                if (isUserPaused == IsPaused) OnPausedChanged();
            }
        }

        public Boolean IsSystemPaused
        {
            get { return _isSystemPaused; }
            set
            {
                if (_isSystemPaused == value) return;

                _isSystemPaused = value;
                if (_isSystemPaused  == IsPaused) OnPausedChanged();
            }
        }

        public GameplayController Gameplay { get { return gameplay; } }

        public Boolean IsSteamPaused
        {
            get { return isSteamPaused; }
            set
            {
                if (isSteamPaused == value) return;

                isSteamPaused = value;
                if (isSteamPaused == IsPaused) OnPausedChanged();
            }
        }

        public Boolean HasDeadGiant
        {
            get { return Planet.Giants.Any(g => g.IsDead); }
        }

        /// <summary>
        /// Pauses or resumes the game sound effect category to match the combined pause state.
        /// </summary>
        private void OnPausedChanged()
        {
            Application.Instance.AudioManager.PauseCategory("SFX/GameSounds", IsPaused);
        }

        public PlanetController(Application app, Model.Planet planet, Token save, Int32 tutorialIndex)
        {
            // The static Game references are set first, so they are already in place when the
            // sub-controllers below are constructed.
            Game.Controller = this;
            ReceiveActionPump = new UserActionPump();
            SendActionPump = new UserActionPump();
            Game.ActionPump = SendActionPump;
            Game.Application = app;

            Planet = planet;
            auraController = new AuraController(planet);
            buffController = new BuffController(planet);
            floraController = new FloraController(planet, ReceiveActionPump);
            waterController = new WaterController(planet);
            warController = new WarController(planet);
            government = new Government(planet);
            civChallenges = new CivChallengeController(planet);
            giantsController = new GiantCollectionController(planet, ReceiveActionPump);
            viewItems = new ViewItemController(planet);
            auroras = new AuroraController(planet);
            animals = new AnimalController(planet, ReceiveActionPump);
            patchItemController = new PatchItemController(planet);
            tickGenesController = new TickGenesController(planet);
            tickRulesController = new TickRulesController(planet);
            mineController = new MineController(planet, ReceiveActionPump);
            fertilityBoostController = new FertilityBoostController(planet);
            // AudioController subscribes to GiantAction on the incoming pump and to the planet's
            // war and prosperity events.
            audioController = new AudioController(ReceiveActionPump, planet);

            gameplay = new GameplayController(planet, this, civChallenges, government.NomadController,tutorialIndex);
            _moveableController = new MoveableController(planet);

            ReceiveActionPump.AddSink<HiderPickedAction>(action =>
            {
                planet.Hiders.PickUpHider(action.Hider);
            });
            // The filter lets only events from modal dialogs reach the handler; non-modal dialogs
            // never pause gameplay.
            ReceiveActionPump.AddSink<DialogBoxEventAction>(OnModalDialogBoxEvent, 
                evt => evt.OpenAction.IsModal);

            ReceiveActionPump.AddSink<MissionNextClickedAction>(OnMissionNextClicked);

            TimeScale = 1;

            // All pause flags start false, so this leaves the game sound category unpaused.
            Application.Instance.AudioManager.PauseCategory("SFX/GameSounds", IsPaused);
        }

        private void OnMissionNextClicked(MissionNextClickedAction obj)
        {            
            // With no mission, the click is ignored.
            if(Planet.Mission != null)
                Planet.Mission.IsNextPressed = true;
        }

        /// <summary>
        /// A modal dialog pauses gameplay while open and resumes it on close; other event types
        /// leave the flag unchanged.
        /// </summary>
        private void OnModalDialogBoxEvent(DialogBoxEventAction evt)
        {
            if (evt.Event == DialogBoxEventAction.EventType.Opened)
            {
                IsGameplayPaused = true;
            }
            if (evt.Event == DialogBoxEventAction.EventType.Closed)
            {
                IsGameplayPaused = false;
            }
        }

        /// <summary>
        /// Only the civilization challenge state is saved: its own token, plus the controller
        /// object itself under "__Data".
        /// </summary>
        public Token Serialize()
        {
            var root = new TokenDictionary();

            var civChallengeToken = (TokenDictionary) civChallenges.Serialize();
            civChallengeToken.Add("__Data", civChallenges);
            root.Add("CivChallengeController", civChallengeToken);
            
            return root;
        }

        public void Deserialize(Token token)
        {
            // A missing or null token, or one without a challenge entry, keeps the challenge
            // controller built in the constructor.
            if (token == null || token == Token.Null) return;

            var civToken = token.GetValue("CivChallengeController", null as TokenDictionary);
            if (civToken == null) return;

            // Replaces the constructor's challenge controller with the stored object, then lets it
            // restore its state against the current planet.
            civChallenges = civToken.GetValue("__Data", null as CivChallengeController);
            civChallenges.Deserialize(civToken, Planet);
        }

        /// <summary>
        /// Prosperity is the sum of population, wealth and technology over all civilizations; civs
        /// with 10+5+3 and 4+2+1 give 25, and no civilizations give 0.
        /// </summary>
        private void UpdateProsperity()
        {
            Planet.Prosperity = Planet.Civilizations.Aggregate(0f,
                (sum, civ) => sum + civ.Population + civ.Wealth + civ.Technology);
        }

        public void RandomGenerate()
        {
            for (int i = 0; i < Planet.Surface.Count; i++)
            {
                // Every surface patch gets an elevation of 1.5 plus one RandomHelper.NextFloat()
                // value.
                Planet.Surface.GetPatchUnsafe(i).Elevation = 1.5f + RandomHelper.NextFloat();
            }
        }

        public void Update(GameTime gameTime)
        {
            // Real elapsed ticks times TimeScale, truncated to whole ticks; 16 ms at scale 2
            // becomes 32 ms.
            var scaledElapsedTime = new TimeSpan((long) (gameTime.ElapsedGameTime.Ticks*TimeScale));

            // While paused, the planet clock stays put with zero elapsed time; otherwise it
            // advances by the scaled elapsed time.
            var scaledGameTime = IsPaused
                                     ? new GameTime(Planet.GameTime, TimeSpan.Zero)
                                     : new GameTime(Planet.GameTime + scaledElapsedTime, scaledElapsedTime);
            Planet.GameTime = scaledGameTime.TotalGameTime;

            

            // Actions are dispatched after this frame's time is fixed but before the pause checks
            // below, so a dialog opened or closed here already affects which controllers run.
            ReceiveActionPump.Pump();


            // Gameplay keeps updating whenever IsGameplayPaused is set, even if another pause flag
            // is also set; every other controller stops for any pause.
            if (!IsPaused || IsGameplayPaused )
            {
                Gameplay.Update(scaledGameTime);
            }

            if (!IsPaused)
            {
                // Prosperity is recomputed before the controllers run; AudioController listens for
                // its changes to drive the music parameter.
                UpdateProsperity();

                auraController.Update(scaledGameTime);
                buffController.Update(scaledGameTime);
                waterController.Update(scaledGameTime);
               
                warController.Update(scaledGameTime);

                giantsController.Update(scaledGameTime);

                floraController.Update(scaledGameTime);

                government.Update(scaledGameTime);
                civChallenges.Update(scaledGameTime);

                auroras.Update(scaledGameTime);

                animals.Update(scaledGameTime);

                patchItemController.Update(scaledGameTime);

                tickGenesController.Update(scaledGameTime);
                tickRulesController.Update(scaledGameTime);
                mineController.Update(scaledGameTime);
                _moveableController.Update(scaledGameTime);
                
                viewItems.Update(scaledGameTime);

                fertilityBoostController.Update(scaledGameTime);
            }
        }

        /// <summary>
        /// Runs every controller, gameplay included, once at the current planet time with zero
        /// elapsed time. It ignores the pause flags and doesn't pump actions or recompute
        /// prosperity.
        /// </summary>
        public void TickOnce()
        {
            var scaledGameTime = new GameTime(Planet.GameTime, TimeSpan.Zero);
            Gameplay.Update(scaledGameTime);
            auraController.Update(scaledGameTime);
            buffController.Update(scaledGameTime);
            waterController.Update(scaledGameTime);

            warController.Update(scaledGameTime);

            giantsController.Update(scaledGameTime);

            floraController.Update(scaledGameTime);

            government.Update(scaledGameTime);
            civChallenges.Update(scaledGameTime);

            auroras.Update(scaledGameTime);

            animals.Update(scaledGameTime);

            patchItemController.Update(scaledGameTime);

            tickGenesController.Update(scaledGameTime);
            tickRulesController.Update(scaledGameTime);
            mineController.Update(scaledGameTime);
            _moveableController.Update(scaledGameTime);

            viewItems.Update(scaledGameTime);

            fertilityBoostController.Update(scaledGameTime);
        }
    }
}
