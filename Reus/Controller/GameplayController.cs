namespace Reus.Controller
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using Reus.Actions;
    using Reus.Controller.Civilizations.High_Level;
    using QuaviBex.Extensions;
    using Reus.Localization;
    using Reus.Model;
    using Reus.Model.Animals;
    using Reus.Model.Civilizations;
    using Reus.Model.Civilizations.Challenges;
    using Reus.Model.Giants;
    using Reus.Model.MissionBoard;
    using Reus.Model.Mines;
    using Reus.Model.Missions;
    using QuaviBex.Coroutines;
    using QuaviBex.Content;
    using Microsoft.Xna.Framework;
    using Reus.Model.Wars;
    using Reus.Settings.Controller;
    using Reus.Settings.Model;
    using Reus.Settings.Model.Ambassadors;
    using Game = Reus.Game;

    /// <summary>
    /// Controls a gameplay session.
    /// </summary>
    public partial class GameplayController : StepController
    {
        /// <summary>
        /// The planet the gameplay is played on.
        /// </summary>
        readonly Planet planet;

        /// <summary>
        /// The Nomad controller.
        /// </summary>
        readonly NomadController nomadController;

        public CivChallengeController civChallengeController;

        public int GiantCount;

        public int ChallengesCompleted;

        public Civilization[] EpisodeList;
        public Dictionary<int, string> Missions;

        public TimeSpan lastCoolEvent;

        /// <summary>
        /// A list containing some delayed actions.
        /// </summary>
        readonly LinkedList<KeyValuePair<TimeSpan, Action>> delayedAction = new LinkedList<KeyValuePair<TimeSpan, Action>>();

        /// <summary>
        /// Provides methods to run and stop coroutines.
        /// </summary>
        readonly CoroutineCollection coroutines = new CoroutineCollection();

        /// <summary>
        /// Defines the unlockables.
        /// </summary>
        AssetHandle<UnlockSettings> settings;

        /// <summary>
        /// The amount of time the gameplay has been running.
        /// </summary>
        TimeSpan totalGameTime;

        /// <summary>
        /// The ocean giant.
        /// </summary>
        Giant oceanGiant;

        /// <summary>
        /// The forest giant.
        /// </summary>
        Giant forestGiant;

        /// <summary>
        /// The rock giant.
        /// </summary>
        Giant rockGiant;

        /// <summary>
        /// The swamp giant.
        /// </summary>
        Giant swampGiant;

        /// <summary>
        /// Indicates whether the debug function has already been called.
        /// </summary>
        bool debugFired;

        public event Action<GameTime> stepAction;

        public bool MultipleCivs
        {
            // This is true once the planet has at least two civilizations. It stops enumerating
            // after the second one.
            get { return this.planet.Civilizations.Skip(1).Any(); }
        }

        /// <summary>
        /// The planet controller.
        /// </summary>
        public PlanetController PlanetController { get; set; }

        /// <summary>
        /// Gets a value indicating whether the tutorial was finished.
        /// </summary>
        public bool TutorialFinished { get; private set; }

        /// <summary>
        /// Gets or sets the index of the current tutorial.
        /// </summary>
        public int Episode { get { return planet.TutorialIndex; } set { planet.TutorialIndex = value; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="GameplayController"/> class.
        /// </summary>
        /// <param name="planet">
        /// The planet the gameplay is played on.
        /// </param>
        /// <param name="tutorialIndex">
        /// The index of the tutorial to run. If this value is below zero, normal cot planet gameplay is run.
        /// </param>
        /// <param name="planetController">The planet controller.</param>
        /// <param name="civChallengeController">The civ challenge controller.</param>
        /// <param name="nomadController">The Nomad controller.</param>
        public GameplayController(Planet planet, PlanetController planetController, CivChallengeController civChallengeController, NomadController nomadController, int tutorialIndex)
        {
            this.PlanetController = planetController;
            this.civChallengeController = civChallengeController;
            this.planet = planet;
            this.nomadController = nomadController;

            this.settings = ControllerSettings.Instance.UnlockSettings;

            // Hook up our reactions.
            planet.Giants.Foreach(g => this.GiantAdded(g));
            planet.Giants.CollectionChanged += this.OnGiantCollectionChanged;
            planet.Civilizations.CivilizationAdded += this.OnCivilizationAdded;
            planet.Wars.WarAdded += this.OnWarAdded;
            planet.Challenges.CollectionChanged += this.OnChallengeAdded;

            // -1 marks normal play, and the handlers test for it directly. The value is set before
            // the branch so that anything reading Episode during the first tick sees a defined
            // value.
            Episode = -1;
            if (tutorialIndex >= 0)
            {
                // Run the desired tutorial.
                Episode = tutorialIndex + 1;
                switch (this.Episode)
                {
                    // Tick runs the coroutine's first step right away, inside the constructor,
                    // before it returns.
                    case 1: this.coroutines.StartCoroutine(this.TutorialOne()).Tick(); break;
                    case 2: this.coroutines.StartCoroutine(this.TutorialTwo()).Tick(); break;
                    case 3: this.coroutines.StartCoroutine(this.TutorialThree()).Tick(); break;
                    default:
                        // Throwing here leaves every planet handler above already attached to the
                        // planet.
                        throw new NotImplementedException(string.Format("Tutorial {0} is not implemented.", this.Episode));
                }
            }
            else
            {
                Episode = -1;
                this.coroutines.StartCoroutine(this.NormalGameplay()).Tick();
            }

            // This subscription comes after the first coroutine tick. Any civilization removed
            // during that synchronous first step is neither announced nor counted as a tutorial
            // failure.
            planet.Civilizations.CivilizationRemoved += this.OnCivilizationRemoved;
        }

        /// <summary>
        /// Reacts on a civilization added to the planet.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event args.
        /// </param>
        void OnCivilizationAdded(object sender, CivilizationEventArgs e)
        {
            // Increase the city counter.
            planet.CityCount++;

            var civ = e.Civilization;
            if (Episode != -1)
            {
                // In a tutorial, civilizations default to episode 0. In episode 1, the first
                // founded civilizations take the free EpisodeList slots in order. Once every slot
                // is filled, later ones stay at 0. EpisodeList must be assigned before a
                // civilization is founded in episode 1.
                civ.Episode = 0;

                if (Episode == 1)
                {
                    bool slotTaken = false;
                    // The flag stops the loop after the first empty slot, so one civilization
                    // fills exactly one slot.
                    for (int i = 0; !slotTaken && i < EpisodeList.Length; ++i)
                        if (EpisodeList[i] == null)
                        {
                            EpisodeList[i] = civ;
                            civ.Episode = 1;
                            slotTaken = true;
                        }
                }
            }

            string notice = L.Get(LK.NS_CityFounded, civ.Name);
            Game.Notify(NotificationType.good, civ.Center, notice, notice);

            // Hint dialogs appear only in normal play and only while hints are globally on. The
            // hint timestamp is also set only in that case.
            if (GlobalSettings.Instance.Hints.Hints && Episode == -1)
            {
                // This marks the founding as the latest notable event in planet game time.
                this.lastCoolEvent = this.planet.GameTime;

                this.coroutines.StartCoroutine(this.CivHints(e));
            }
        }

        private IEnumerator CivHints(CivilizationEventArgs e)
        {
            IFuture<DialogBoxResult> hints;

            if (e.Civilization.CivilizationType == PatchType.Forest && GlobalSettings.Instance.Hints.HintForest)
            {
                // Gameplay stays paused until the player answers. Accept turns this hint off for
                // good. Any answer clears the intro flag, and the settings are saved right away so
                // the choice persists.
                Game.Controller.IsGameplayPaused = true;
                hints = Game.Show(L.Get(LK.Hint_Forest_Intro), true, DialogBoxButtons.NoAckNeeded);
                yield return hints.Wait();
                if (hints.Value == DialogBoxResult.Accept) GlobalSettings.Instance.Hints.HintForest = false;
                GlobalSettings.Instance.Hints.HintsIntro = false;
                GlobalSettings.Instance.Save();
                Game.Controller.IsGameplayPaused = false;
            }
            else if (e.Civilization.CivilizationType == PatchType.Desert && GlobalSettings.Instance.Hints.HintDesert)
            {
                Game.Controller.IsGameplayPaused = true;
                hints = Game.Show(L.Get(LK.Hint_Desert_Intro), true, DialogBoxButtons.NoAckNeeded);
                yield return hints.Wait();
                if (hints.Value == DialogBoxResult.Accept) GlobalSettings.Instance.Hints.HintDesert = false;
                GlobalSettings.Instance.Hints.HintsIntro = false;
                GlobalSettings.Instance.Save();
                Game.Controller.IsGameplayPaused = false;
            }
            else if (e.Civilization.CivilizationType == PatchType.Swamp && GlobalSettings.Instance.Hints.HintSwamp)
            {
                Game.Controller.IsGameplayPaused = true;
                hints = Game.Show(L.Get(LK.Hint_Swamp_Intro), true, DialogBoxButtons.NoAckNeeded);
                yield return hints.Wait();
                if (hints.Value == DialogBoxResult.Accept) GlobalSettings.Instance.Hints.HintSwamp = false;
                GlobalSettings.Instance.Hints.HintsIntro = false;
                GlobalSettings.Instance.Save();
                Game.Controller.IsGameplayPaused = false;
            }
            yield return null;
        }

        /// <summary>
        /// Reacts on a civilization removed from the planet.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event args.
        /// </param>
        void OnCivilizationRemoved(object sender, CivilizationEventArgs e)
        {
            var civ = e.Civilization;
            // This is updated on every removal, including removals that fail a tutorial.
            planet.LastCityDestroyed = planet.GameTime;

            // In normal play every removal is an ordinary destroyed city. In a tutorial, only
            // civilizations marked 100 may be lost. Removing any other civilization ends the
            // tutorial as failed, with no notice and no destroyed-city count.
            if (Episode == -1 || civ.Episode == 100)
            {
                string notice = L.Get(LK.NS_CityDestroyed, civ.Name);
                planet.NumDestroyedCities++;
                Game.Notify(NotificationType.bad, civ.Center, notice, notice);
            }
            else
                this.coroutines.StartCoroutine(this.Lose(LoseReason.TutorialFailed));
        }

        /// <summary>
        /// Tracks all incoming challenges.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event args.
        /// </param>
        void OnChallengeAdded(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the collection counts as a notable event, including removals.
            this.lastCoolEvent = this.planet.GameTime;
            // A Replace change carries both new and old items. Hooking the new ones before
            // unhooking the old ones keeps every challenge in the collection subscribed exactly
            // once.
            if (e.NewItems != null)
                foreach (CivChallenge civChallenge in e.NewItems)
                    civChallenge.PropertyChanged[CivChallengeProperties.State] += this.OnChallengeStateChanged;
            if (e.OldItems != null)
                foreach (CivChallenge civChallenge in e.OldItems)
                    civChallenge.PropertyChanged[CivChallengeProperties.State] -= this.OnChallengeStateChanged;
        }

        private void OnChallengeStateChanged(object sender, PropertyChangedEventArgs<CivChallengeProperties> e)
        {
            var challenge = (CivChallenge)sender;

            // The count rises each time the State property changes and ends up at Completed. A
            // challenge counted once is not counted again unless its state changes again.
            if (challenge.State == CivChallengeState.Completed)
            {
                this.lastCoolEvent = this.planet.GameTime;
                ChallengesCompleted++;

                if (GlobalSettings.Instance.Hints.Hints && Episode == -1)
                    this.coroutines.StartCoroutine(this.AmbaHints(challenge.Civilization.CivilizationType));
            }
        }

        private IEnumerator AmbaHints(PatchType e)
        {
            IFuture<DialogBoxResult> hints;

            if (e == PatchType.Forest && GlobalSettings.Instance.Hints.HintForestAmba)
            {
                // If an ambassador of the matching type already exists, the second hint is shown,
                // and it can be switched off. Otherwise the first hint is shown and the flag stays
                // set, so the hint can appear again at the next completion.
                if (this.planet.Ambassadors.Count(a => a.Definition.Type == AmbassadorType.Forest) >= 1)
                {
                    Game.Controller.IsGameplayPaused = true;
                    hints = Game.Show(HintHelper(LK.Hint_ForestAmba_Intro2), true, DialogBoxButtons.NoAckNeeded);
                    yield return hints.Wait();
                    if (hints.Value == DialogBoxResult.Accept) GlobalSettings.Instance.Hints.HintForestAmba = false;
                    GlobalSettings.Instance.Save();
                    Game.Controller.IsGameplayPaused = false;
                }
                else
                {
                    Game.Controller.IsGameplayPaused = true;
                    hints = Game.Show(HintHelper(LK.Hint_ForestAmba_Intro1), true, DialogBoxButtons.NoAckNeeded);
                    yield return hints.Wait();
                    Game.Controller.IsGameplayPaused = false;
                }
            }
            else if (e == PatchType.Desert && GlobalSettings.Instance.Hints.HintDesertAmba)
            {
                if (this.planet.Ambassadors.Count(a => a.Definition.Type == AmbassadorType.Desert) >= 1)
                {
                    Game.Controller.IsGameplayPaused = true;
                    hints = Game.Show(HintHelper(LK.Hint_DesertAmba_Intro2), true, DialogBoxButtons.NoAckNeeded);
                    yield return hints.Wait();
                    if (hints.Value == DialogBoxResult.Accept) GlobalSettings.Instance.Hints.HintDesertAmba = false;
                    GlobalSettings.Instance.Save();
                    Game.Controller.IsGameplayPaused = false;
                }
                else
                {
                    Game.Controller.IsGameplayPaused = true;
                    hints = Game.Show(HintHelper(LK.Hint_ForestAmba_Intro1), true, DialogBoxButtons.NoAckNeeded);
                    yield return hints.Wait();
                    Game.Controller.IsGameplayPaused = false;
                }
            }
            else if (e == PatchType.Swamp && GlobalSettings.Instance.Hints.HintSwampAmba)
            {
                if (this.planet.Ambassadors.Count(a => a.Definition.Type == AmbassadorType.Swamp) >= 1)
                {
                    Game.Controller.IsGameplayPaused = true;
                    hints = Game.Show(HintHelper(LK.Hint_SwampAmba_Intro2), true, DialogBoxButtons.NoAckNeeded);
                    yield return hints.Wait();
                    if (hints.Value == DialogBoxResult.Accept) GlobalSettings.Instance.Hints.HintSwampAmba = false;
                    GlobalSettings.Instance.Save();
                    Game.Controller.IsGameplayPaused = false;
                }
                else
                {
                    Game.Controller.IsGameplayPaused = true;
                    hints = Game.Show(HintHelper(LK.Hint_ForestAmba_Intro1), true, DialogBoxButtons.NoAckNeeded);
                    yield return hints.Wait();
                    Game.Controller.IsGameplayPaused = false;
                }
            }
            // The coroutine always yields twice before ending, even when no hint was shown.
            yield return null;
            yield return null;
        }

        /// <summary>
        /// Reacts when the giants of the planet changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event args.
        /// </param>
        void OnGiantCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Hook up to added giants.
            if (e.NewItems != null)
            {
                e.NewItems.OfType<Giant>().Foreach(this.GiantAdded);
            }

            // Let the player lose on removal of a giant.
            if (e.OldItems != null)
            {
                // Removing any giant starts a loss, no matter how many giants remain. A giant that
                // both dies and is removed starts Lose twice.
                this.coroutines.StartCoroutine(this.Lose(LoseReason.GiantDied));
            }
        }

        /// <summary>
        /// Hooks up a giant instance.
        /// </summary>
        /// <param name="giant">
        /// The giant to receive events from.
        /// </param>
        void GiantAdded(Giant giant)
        {
            // Nothing shown here decreases the count, so it records how many giants were hooked,
            // not how many are alive.
            this.GiantCount++;
            // Track giant death.
            giant.Died += this.OnGiantDeath;
        }

        /// <summary>
        /// Reaction on any giant's death.
        /// </summary>
        /// <param name="sender">
        /// The instance that fires the event.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        void OnGiantDeath(object sender, EventArgs e)
        {
            // Make the player lose.
            this.coroutines.StartCoroutine(this.Lose(LoseReason.GiantDied));
        }

        /// <summary>
        /// Announces a war between two civilizations.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// Event arguments.
        /// </param>
        void OnWarAdded(object sender, WarEventArgs e)
        {
            var war = e.War;

            // announce the war
            string notice = L.Get(LK.NS_WarAnnounced, war.Offender.Name, war.Defender.Name);
            string noticeLong = L.Get(LK.NS_WarAnnouncedLong, war.Offender.Name, war.Defender.Name);

            // Defensive wars get the short text and all other wars get the long one. Both are
            // placed at the offender's center.
            if (war.IsDefensive)
            {
                Game.Notify(NotificationType.warAttack, e.War.Offender.Center, notice, notice);
            }
            else
            {
                Game.Notify(NotificationType.warAttack, e.War.Offender.Center, noticeLong, noticeLong);
            }
        }

        /// <summary>
        /// Sets the mission board mission.
        /// </summary>
        /// <param name="header">
        /// The mission header.
        /// </param>
        /// <param name="body">
        /// The mission body.
        /// </param>
        /// <param name="hintHeader">
        /// The hint header.
        /// </param>
        /// <param name="hintBody">
        /// The hint body.
        /// </param>
        /// <param name="hasNext">
        /// The has next.
        /// </param>
        private void SetMission(LK header, LK body, LK hintHeader = LK.Null, LK hintBody = LK.Null, bool hasNext = true)
        {
            Hint hint;
            // hintBody alone decides whether the hint has an action. When hintBody is Nothing,
            // hintHeader is ignored and a plain Hint is used.
            if (hintBody == LK.Null)
            {
                hint = new Hint();
            }
            else
            {
                hint = new ActionHint(
                        L.Get(hintHeader),
                        new DialogBoxAction(L.Get(hintBody), true, DialogBoxButtons.Ok, null, DialogBoxImagePosition.Left));
            }

            // This replaces the planet's current mission with a single-hint mission.
            this.planet.Mission = new Mission(L.Get(header), L.Get(body), hasNext, new[] { hint });
        }

        public string HintHelper(LK key)
        {
            // The localized text for the key receives the "click here" text as its first format
            // argument.
            return L.Get(key, L.Get(LK.MB_ClickHere));
        }

        public void MakeMissionList()
        {
            // A fresh dictionary is built on every call, so calling this again does not fail on
            // duplicate keys. The keys run from 0 to 17.
            this.Missions = new Dictionary<int, String>();

            this.Missions.Add(0, "[MB:Lonely Planet:] Have only one city");
            this.Missions.Add(1, "[MB:A living place:] Have 2 or 3 cities");
            this.Missions.Add(2, "[MB:Crowded Planet:] Have 4 or more cites");
            this.Missions.Add(3, "[MB:King of Beta:] Total Prosperity was at least 450");
            this.Missions.Add(4, "[MB:Peaceful Civilizations:] No surviving village has won a war");
            this.Missions.Add(5, "[MB:Veterans:] A surviving village has won at least 3 wars");
            this.Missions.Add(6, "[MB:Genesis Age:] Total Prosperity was at least 150");
            this.Missions.Add(7, "[MB:Classic Age:] Total Prosperity was at least 300");
            this.Missions.Add(8, "[MB:Built on Sand and Stone:] All cities were on deserts");
            this.Missions.Add(9, "[MB:Built with Wood:] All cities were on forests");
            this.Missions.Add(10, "[MB:Built on Poles:] All cities were on Swamps");
            this.Missions.Add(11, "[MB:Multi-cultural:] There is a city on a Swamp, a Forest and a Desert");
            this.Missions.Add(12, "[MB:Mathematics:] Your most advanced city had more than 150 Technology in Use");
            this.Missions.Add(13, "[MB:Goverment:] Your most populous city had more than 150 Food in Use");
            this.Missions.Add(14, "[MB:Trading Town:] Your most wealthy city had more than 150 Food in Use");
            this.Missions.Add(15, "[MB:Savage:] Your most advanced city had at most 50 Technology in Use");
            this.Missions.Add(16, "[MB:Economy-Free:] Your most wealthy city had at most 50 Wealth in Use");
            this.Missions.Add(17, "[MB:Tribal:] Your most populous city had at most 50 Food in Use");
        }
    }
}
