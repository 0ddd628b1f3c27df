/*
 * Drives the game's controllers on a small test planet and checks what whole session steps
 * produce: a giant's abilities reshaping patches, villages taking tasks, mines changing owner,
 * hostile animals attacking, unlock conditions firing, challenges moving through their states, and
 * actions passing through a UserActionPump. The constructor rebuilds the process-wide Application
 * instance and global settings and makes a fresh planet before each test. Do queues an ability on
 * the controller's receive pump. Run then advances the controller in fixed 0.1 second steps, which
 * carries out the queued ability.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using QuaviBex.Audio;
using QuaviBex.Coroutines;
using Reus;
using Reus.Actions;
using Reus.Controller;
using Reus.Controller.Civilizations.Policies;
using Reus.IO;
using Reus.Model;
using Reus.Model.Animals.Behaviors;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Challenges;
using Reus.Model.Civilizations.Tasks;
using Reus.Model.Giants;
using Reus.Model.Giants.Abilities;
using Reus.Model.Giants.Settings;
using Reus.Settings.Model;
using Reus.Unlock.UnlockConditions;
using Xunit;
using static Game.Tests.ModelFixture;

namespace Game.Tests
{
    public class ControllerTests
    {
        #region Set up

        /// <summary>
        /// Looked up by name in the assembly that holds PlanetController. The last test reads its
        /// non-public static ActionPump property and its public static Show method through this
        /// type.
        /// </summary>
        private static readonly Type GameType = typeof(PlanetController).Assembly.GetType("Reus.Game");

        /// <summary>
        /// The model's and the program's parts a session reads are process-wide, so each test sets them anew:
        /// the sound (the FMOD stand-in) and hints off.
        /// </summary>
        public ControllerTests()
        {
            // GetUninitializedObject skips Application's constructor, so none of its fields are
            // set except the AudioManager written on the next line.
            var app = (Application)RuntimeHelpers.GetUninitializedObject(typeof(Application));
            Set(app, "AudioManager", new AudioManager("Audio/"));
            // Installed as the static Instance, so Application.Instance, which the
            // PlanetController constructors below receive, is this object.
            typeof(Application).GetProperty("Instance").SetValue(null, app);
            var global = new GlobalSettings();
            global.Hints.Hints = false;
            // MakeGlobal comes after the change, so the settings a session reads already carry the
            // disabled hints.
            global.MakeGlobal();
            // Built last, once Application and the global settings are in place.
            planet = NewPlanet(true);
        }

        #endregion

        /// <summary>
        /// Run advances by this step, so ten seconds of Run is about a hundred controller updates.
        /// </summary>
        private static readonly TimeSpan Step = TimeSpan.FromSeconds(0.1);

        /// <summary>
        /// A tiny planet taken as loaded, so the normal session starts without its scripted opening.
        /// </summary>
        private readonly Planet planet;

        /// <summary>
        /// Each step hands the controller a GameTime whose total is planet.GameTime and whose
        /// elapsed time is Step. If the giant has a last animation event, the step reports that
        /// animation as ended to its context, so an ability step waiting on an animation can move
        /// on.
        /// </summary>
        private void Run(PlanetController controller, Giant giant, double seconds)
        {
            for (var t = 0.0; t < seconds; t += Step.TotalSeconds)
            {
                controller.Update(new GameTime(planet.GameTime, Step));
                if (giant.Animation.LastAnimationEvent != null)
                    giant.Animation.LastAnimationEvent.Context.OnAnimationEnded(new AnimationEndEventArgs(false));
            }
        }

        private static void Do(PlanetController controller, Giant giant, Ability ability, Patch patch)
        {
            // AbilityReflectory maps the enum value to its implementation. The cast to
            // IActivePatchAbility throws InvalidCastException for an ability that is not
            // patch-targeted. The state is created for this giant and patch.
            var state = ((IActivePatchAbility)AbilityReflectory.Instance[ability]).CreateState(giant, patch);
            // Only queued here; it takes effect when a controller Update pumps the receive pump,
            // which is why every Do is followed by Run.
            controller.ReceiveActionPump.Queue(new DoAbilityAction(giant, giant.Abilities[ability].Description, state, patch.RelativeCenterIndex));
        }

        [Fact]
        public void SessionStepsLetAGiantRaiseAMountainAndAPlantThatTheVillageNearbyGathersFrom()
        {
            var controller = new PlanetController(Application.Instance, planet, Token.Null, -1);
            // The giant stands on patch 10, the village sits on 14 and the target is patch 12
            // between them.
            var giant = new Giant(planet, GiantType.Rock, false) { Position = planet.Surface[10].RelativeCenterIndex };
            planet.Giants.Add(giant);
            var village = new Civilization(planet, planet.Surface[14], 0.5f, "Village");
            planet.Civilizations.Add(village);

            ((AbilitySettingsContainer<AbilitySettingsLevel, RaiseMountainSettings>)AbilityReflectory.Instance[Ability.RaiseMountain].Settings).Settings.Radius = 0;
            Do(controller, giant, Ability.RaiseMountain, planet.Surface[12]);
            // Ten seconds of steps lets the queued action run to its end before the patch type is
            // checked.
            Run(controller, giant, 10);
            Assert.Equal(PatchType.Mountain, planet.Surface[12].Type);

            // Added first because Do reads giant.Abilities[ability].Description, which needs the
            // ability in the giant's set.
            giant.Abilities.Add(Ability.PlantFruitTree);
            Do(controller, giant, Ability.PlantFruitTree, planet.Surface[12]);
            Run(controller, giant, 10);
            // IsAssignableFrom returns the asset already cast to FloraAsset.
            var plant = Assert.IsAssignableFrom<FloraAsset>(planet.Surface[12].SpecialAsset);
            Assert.Same(Blueberry, plant.Definition);

            // Five more seconds give the nearby village's session updates time to create a collect
            // task aimed at this plant.
            Run(controller, giant, 5);
            Assert.Contains(village.TaskList.OfType<CollectFromNatureTask>(), t => t.Asset == plant);
        }

        [Fact]
        public void AspectAbilityPlantsAnAspectOfItsLevelThatTheSessionActivates()
        {
            var controller = new PlanetController(Application.Instance, planet, Token.Null, -1);
            var giant = new Giant(planet, GiantType.Rock, false) { Position = planet.Surface[10].RelativeCenterIndex };
            planet.Giants.Add(giant);
            ((AbilitySettingsContainer<CreateMineSettingsLevel, AspectAbilitySettings>)AbilityReflectory.Instance[Ability.PreciousMetals].Settings).Levels[0].MineTypes = new[] { "Gold" };
            var deep = (IActivePatchAbility)AbilityReflectory.Instance[Ability.AspectOfTheDeep];
            ((AspectAbilitySettingsLevel)deep.Settings.Levels[0]).Aspects = new[] { "Deep" };
            // Checked before any mine exists on patch 10, so the aspect planted later depends on
            // the PreciousMetals step.
            Assert.Equal(AbilityEffectiveness.NoEffect, deep.CalculateEffectiveness(giant, planet.Surface[10]));
            Do(controller, giant, Ability.PreciousMetals, planet.Surface[10]);
            Run(controller, giant, 10);

            Do(controller, giant, Ability.AspectOfTheDeep, planet.Surface[10]);
            Run(controller, giant, 10);

            // Single also proves that exactly one aspect was added to the mine.
            var aspect = Assert.Single(planet.Surface[10].Mine.Aspects);
            Assert.Equal("Deep", aspect.Logic.Name);
            Assert.True(aspect.IsActive);
        }

        [Fact]
        public void CollectPolicyTakesThePlantAndLeavesAMineThatIsNotInUse()
        {
            var village = new Civilization(planet, planet.Surface[14], 0.5f, "Village");
            planet.Civilizations.Add(village);
            var plant = planet.Flora.SpawnFloraAsset(Blueberry, planet.Surface[12], null, null, null, false);
            var mine = planet.Mines.PlaceMine(Gold, planet.Surface[16], null);
            Assert.False(mine.InUse);
            // Each Update below passes TickRate + 0.2 seconds, more than one tick interval per
            // call.
            var policy = new CollectPolicy(village);

            // A second tick would take the mine if the rule let it through: the plant already has its task.
            for (int i = 0; i < 2; i++)
                policy.Update(new GameTime(planet.GameTime, TimeSpan.FromSeconds(policy.TickRate + 0.2)));

            // Single shows that the second call added no task for the unused mine, and IsType
            // shows that the task kind matches the plant.
            var task = Assert.Single(village.TaskList.OfType<CollectFromNatureTask>());
            Assert.IsType<CollectFromPlantTask>(task);
            Assert.Same(plant, task.Asset);
        }

        [Fact]
        public void MineHandedStraightToAnotherVillageFollowsOnlyTheNewOwner()
        {
            var first = new Civilization(planet, planet.Surface[14], 0.5f, "First");
            planet.Civilizations.Add(first);
            // A second village with high technology, placed on patch 19, on the other side of the
            // mine from the first village.
            var second = new Civilization(planet, planet.Surface[19], 0.5f, "Second") { Technology = 1000 };
            planet.Civilizations.Add(second);
            var mine = planet.Mines.PlaceMine(Gold, planet.Surface[16], null);
            Assert.False(mine.InUse);

            // Widening the second village's reach gives it the mine's patch while the first
            // village still exists, so the mine passes straight from one village to the other.
            second.ReachRight.Span = 3;
            Assert.Same(second, mine.Patch.Owner);
            Assert.True(mine.InUse);

            // Changing the first village afterwards leaves InUse true, so the mine now depends
            // only on its new owner.
            first.Technology = 5;
            Assert.True(mine.InUse);
        }

        [Fact]
        public void DangerousAnimalsOfAHostileVillageGoForItsVillagersWhileTheOnlySoldierIsFarAway()
        {
            var village = new Civilization(planet, planet.Surface[10], 0.5f, "Village") { DangerState = CivilizationDangerStates.Hostile };
            planet.Civilizations.Add(village);
            // Positions are given as fractions of the planet, so 10.5 / PlanetPatchCount places
            // the villager in the middle of patch 10; with 40 patches that would be 0.2625.
            village.Guys.Add(new Guy(village, 10.5f / planet.PlanetPatchCount, 0.5f, false));
            var rival = new Civilization(planet, planet.Surface[30], 0.5f, "Rival");
            planet.Civilizations.Add(rival);
            // The rival's only soldier is on patch 30, far from the animals that spawn on patch
            // 12.
            rival.Guys.Add(new MilitaryGuy(rival, 30.5f / planet.PlanetPatchCount));
            var source = planet.Animals.SpawnAnimalSource(ModelSettings.Instance.AnimalDefinitions["Chicken"], planet.Surface[12], null);
            // A danger of 1 makes the chicken spawned next dangerous.
            source.Danger.InitialValue = 1;
            source.SpawnAnimal();
            var chicken = source.Animals.Last();

            // AnimalController is built by name with the planet and a fresh pump, and a single
            // Update of one Step is enough to change the chicken's behavior.
            Call(New("Reus.Controller.AnimalController", planet, new UserActionPump()), "Update", new GameTime(planet.GameTime, Step));

            Assert.IsType<AttackBehavior>(chicken.Behavior);
        }

        [Fact]
        public void PatchConditionLooksAtThePlanetItIsInitializedWith()
        {
            var controller = new PlanetController(Application.Instance, planet, Token.Null, -1);
            // The condition is built by name with two delegates: one accepts an index below 5, the
            // other accepts only the patch whose Index is 3.
            var condition = (TickableUnlockCondition)New("Reus.Unlock.UnlockConditions.InGame.PatchEvaluationCondition",
                (Func<Patch, int, bool>)((p, i) => i < 5), (Func<Patch, bool>)(p => p.Index == 3));
            var fired = 0;
            condition.Fullfilled += c => fired++;
            // Initialize gives the condition the controller, and so the planet it evaluates. The
            // Fullfilled handler above counts how often it fires.
            condition.Initialize(controller);

            condition.Tick();
            Assert.Equal(1, fired);
        }

        /// <summary>
        /// A level 1 project built in a second, whose mission (a village of episode 5) must be met within two seconds.
        /// </summary>
        private static CivChallengeDescription NewGranary()
        {
            var granary = new CivChallengeDescription();
            // Each name and value pair is passed to Set. The empty arrays leave no patch-type
            // limit, no start or loss requirements, and no rewards or penalties.
            foreach (var (name, value) in new (string, object)[] { ("Name", "Granary"), ("Level", 1), ("SelectionWeight", 1f), ("BuildDuration", 1f), ("MissionDuration", 2f),
                ("AllowedPatchTypes", new PatchType[0]), ("StartRequirements", new ICivChallengeRequirement[0]), ("MissionRequirements", new ICivChallengeRequirement[] { new EpisodeRequirement { Episode = 5 } }),
                ("LossRequirements", new ICivChallengeRequirement[0]), ("Rewards", new ICivChallengeEffectDescription[0]), ("Penalties", new ICivChallengeEffectDescription[0]) })
                Set(granary, name, value);
            return granary;
        }

        [Fact]
        public void ChallengeIsBuiltThenCompletedWhenItsMissionIsMet()
        {
            var village = new Civilization(planet, planet.Surface[14], 0.5f, "Village") { Episode = 5 };
            planet.Civilizations.Add(village);
            var challenges = new CivChallengeController(planet);

            // Spawn is non-public and is called by name with the village and the description.
            var granary = (CivChallenge)Call(challenges, "Spawn", village, NewGranary());
            Assert.Same(village, granary.Patch.Owner);
            // 1.2 seconds is more than the one-second BuildDuration, so the build is finished and
            // the mission is accepted.
            challenges.Update(new GameTime(planet.GameTime, TimeSpan.FromSeconds(1.2)));
            Assert.Equal(CivChallengeState.ChallengeAccepted, granary.State);
            // The village was made with Episode 5, which meets the EpisodeRequirement within the
            // two-second mission.
            challenges.Update(new GameTime(planet.GameTime, TimeSpan.FromSeconds(0.6)));

            Assert.Equal(CivChallengeState.Completed, granary.State);
            // A completed challenge stays in planet.Challenges, unlike a failed one in the next
            // test.
            Assert.Contains(granary, planet.Challenges);
        }

        [Fact]
        public void ChallengeFailsAndLeavesThePlanetWhenItsTimeRunsOut()
        {
            var village = new Civilization(planet, planet.Surface[14], 0.5f, "Village");
            planet.Civilizations.Add(village);
            var challenges = new CivChallengeController(planet);

            var granary = (CivChallenge)Call(challenges, "Spawn", village, NewGranary());
            challenges.Update(new GameTime(planet.GameTime, TimeSpan.FromSeconds(1.2)));
            // This village keeps its default episode, so the requirement is not met. After 1.5
            // more seconds the two-second mission still has time left.
            challenges.Update(new GameTime(planet.GameTime, TimeSpan.FromSeconds(1.5)));
            Assert.Equal(CivChallengeState.ChallengeAccepted, granary.State);
            // One more second passes the mission limit, so the challenge fails and is removed from
            // the planet.
            challenges.Update(new GameTime(planet.GameTime, TimeSpan.FromSeconds(1)));

            Assert.Equal(CivChallengeState.Failed, granary.State);
            Assert.DoesNotContain(granary, planet.Challenges);
        }

        [Fact]
        public void QueuedActionRunsOnPumpInOrderAndCompletesItsFuture()
        {
            var pump = new UserActionPump();
            var seen = new List<string>();
            // The sink records each action's text and answers it with Yes through its Result.
            pump.AddSink<DialogBoxAction>(a => { seen.Add(a.Text); a.Result.OnResult(DialogBoxResult.Yes); });
            var first = new DialogBoxAction("first", true, DialogBoxButtons.YesNo);
            pump.Queue(first);
            pump.Queue(new DialogBoxAction("second", true, DialogBoxButtons.Ok));
            // Queue only stores the action, so its future stays unfinished until Pump delivers it.
            Assert.False(first.Result.IsFinished);

            // A single Pump delivers both queued actions, in the order they were queued.
            pump.Pump();

            Assert.Equal(new[] { "first", "second" }, seen);
            Assert.True(first.Result.IsFinished);
            Assert.Equal(DialogBoxResult.Yes, first.Result.Value);
        }

        [Fact]
        public void SinkOnlyReceivesTheActionsItsSelectionAccepts()
        {
            var pump = new UserActionPump();
            var paused = new List<bool>();
            // The second argument selects which PauseActions reach the handler, here only those
            // with IsPaused true.
            pump.AddSink<PauseAction>(a => paused.Add(a.IsPaused), a => a.IsPaused);

            pump.Queue(new PauseAction(false));
            pump.Queue(new PauseAction(true));
            // A Message matches no sink's type and reaches no handler.
            pump.Queue(new Message("{0}", 1));
            pump.Pump();

            Assert.Equal(new[] { true }, paused);
        }

        [Fact]
        public void DialogBoxShownThroughGameIsAnsweredThroughItsFuture()
        {
            var pump = new UserActionPump();
            // The pump is written into Game's non-public static ActionPump, so Game.Show queues
            // its dialog on it.
            GameType.GetProperty("ActionPump", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, pump);
            DialogBoxAction shown = null;
            pump.AddSink<DialogBoxAction>(a => shown = a);

            // GetMethod picks the Show overload whose parameters are exactly (string, bool,
            // DialogBoxButtons). Show returns the dialog's future.
            var result = (IFuture<DialogBoxResult>)GameType.GetMethod("Show", new[] { typeof(string), typeof(bool), typeof(DialogBoxButtons) })
                .Invoke(null, new object[] { "Harmony?", true, DialogBoxButtons.YesNo });
            pump.Pump();
            // Answering through the delivered action completes the future that Show returned, so
            // both share one Result.
            shown.Result.OnResult(DialogBoxResult.No);

            Assert.Equal("Harmony?", shown.Text);
            Assert.True(shown.IsModal);
            Assert.Null(shown.Image);
            Assert.Equal(DialogBoxResult.No, result.Value);
        }
    }
}
