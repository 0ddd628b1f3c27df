/*
 * Models one villager on the planet surface, built on Moveable, who holds at most one task, a
 * thought and an animation state. Changes to task, thought and death are announced through a
 * per-guy property-changed collection keyed by GuyProperties. Sounds, mine entries and plant
 * gathering are only raised as events for listeners to act on. Dying is a countdown:
 * StartDyingSlowly arms it, and the caller polls DieSlowly each frame until it reports the end.
 * Only position, sex, dedication and item are saved to a token; Deserialize rebuilds the rest with
 * defaults.
 */
using System;
using Microsoft.Xna.Framework;
using Reus.IO;
using Reus.Model.Civilizations.Tasks;
using QuaviBex;

namespace Reus.Model.Civilizations
{
    /// <summary>
    /// A villager: walks the surface of his settlement, does one task at a time, shows a thought
    /// and an animation state, and asks the view for his sounds.
    /// </summary>
    public class Guy : Moveable, INotifyAndInvokePropertyChanged<GuyProperties>, ISharedSerializableObject
    {
        /// <summary>
        /// Walking speed in patches per second.
        /// </summary>
        public const float BaseSpeed = 0.5f;

        /// <summary>
        /// Backs the PropertyChanged property; every notification from InvokePropertyChanged goes
        /// through this one collection.
        /// </summary>
        private readonly PropertyChangedEventCollection<GuyProperties> propertyChangedEvents = new PropertyChangedEventCollection<GuyProperties>();
        private AbstractTask task;
        private string thought = GuyThought.None;
        /// <summary>
        /// Seconds left in the death countdown; set by StartDyingSlowly and lowered by DieSlowly.
        /// </summary>
        private float dyingTime;

        /// <summary>
        /// For loading: the token tree creates the object, Deserialize fills it.
        /// </summary>
        protected Guy()
        {
        }

        /// <summary>
        /// A new guy stands at horizontal position x and height y of the surface band.
        /// </summary>
        public Guy(Civilization civilization, float x, float y, bool isDedicated) : base(civilization.Planet)
        {
            Civilization = civilization;
            IsDedicated = isDedicated;
            Male = RandomHelper.NextBool();
            // Only the initial value is set, so speed starts at BaseSpeed.
            MaxSpeed.InitialValue = BaseSpeed;
            Position = new Vector2(x, y);
            // Goal equals the start point, so the guy has no distance left to cover when created.
            GoalPosition = Position;
            IdleAnimationName = StandardIdleAnimationName;
            WalkAnimationName = StandardWalkAnimationName;
        }

        public Civilization Civilization { get; private set; }
        public bool Male { get; private set; }
        public bool IsDedicated { get; private set; }
        public Item Item { get; set; }
        public Vector2 Direction { get; set; }
        public int FacingDirection { get; set; }
        public double GoalChangeAlarm { get; set; }

        /// <summary>
        /// True only while the current task is a FollowLeaderTask; subclasses may override this.
        /// </summary>
        public virtual bool IsSoldier { get { return Task is FollowLeaderTask; } }

        /// <summary>
        /// The patch is looked up from the horizontal coordinate alone; height plays no part.
        /// </summary>
        public Patch Patch { get { return Planet.Surface.GetPatchAt(Position.X); } }
        public int PatchIndex { get { return Patch.Index; } }

        /// <summary>
        /// Relative horizontal distance to a position, the short way round the planet.
        /// </summary>
        public float GetSignedDistance(float position)
        {
            // The target is placed at the guy's own height, so only the horizontal part of the
            // result is taken.
            return Planet.SignedDistance(Position, new Vector2(position, Position.Y)).X;
        }

        public Vector2 GetSignedDistance(Vector2 position)
        {
            return Planet.SignedDistance(Position, position);
        }

        public float GetSignedDistance(int patchIndex)
        {
            // Aims at the patch centre as a fraction of the planet: patch 3 of 40 gives 3.5 / 40 =
            // 0.0875.
            return GetSignedDistance((patchIndex + 0.5f) / Planet.PlanetPatchCount);
        }

        public float GetDistance(float position)
        {
            return Math.Abs(GetSignedDistance(position));
        }

        #region Task and thought
        public AbstractTask Task
        {
            get { return task; }
            // The old value is compared before the new one is stored, so the event fires only when
            // a different task object is assigned.
            set { if (task != (task = value)) InvokePropertyChanged(GuyProperties.Task); }
        }

        /// <summary>
        /// Voids the current task and takes the new one at once.
        /// </summary>
        public void ReplaceTask(AbstractTask newTask)
        {
            // A finished task keeps its Finished state; any other old task is marked Voided so it
            // is not resumed.
            if (task != null && task.Progress != AbstractTask.TaskProgress.Finished) task.Progress = AbstractTask.TaskProgress.Voided;
            newTask.Worker = this;
            // Worker and progress are set before assignment, so anyone reacting to the Task change
            // already sees an appointed task owned by this guy.
            newTask.Progress = AbstractTask.TaskProgress.Appointed;
            Task = newTask;
            // The new task is also registered with the civilization's task list.
            Civilization.TaskList.Add(newTask);
        }

        public string Thought
        {
            get { return thought; }
            // String inequality compares text, so setting the same thought again raises nothing.
            set { if (thought != (thought = value)) InvokePropertyChanged(GuyProperties.Thought); }
        }
        #endregion

        #region Dying
        public bool Dying { get; private set; }

        /// <summary>
        /// Starts a death that takes the given seconds; DieSlowly tells when it is over.
        /// </summary>
        public void StartDyingSlowly(float seconds = 2f)
        {
            // Repeated calls do nothing, so the countdown is not restarted.
            if (Dying) return;
            Dying = true;
            dyingTime = seconds;
            StandStill();
            SetAnimationState("Death", seconds);
            InvokePropertyChanged(GuyProperties.Dead);
        }

        /// <summary>
        /// Advances the death; true once it is over and the guy can be removed.
        /// </summary>
        public bool DieSlowly(GameTime gameTime)
        {
            // Nothing here checks Dying; without StartDyingSlowly the time is 0 and the first call
            // returns true. With 2 seconds and 0.5 seconds per frame it returns true on the fourth
            // call.
            dyingTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            return dyingTime <= 0;
        }
        #endregion

        #region Animation and sound
        public string StandardIdleAnimationName { get { return "Idle"; } }
        public string StandardWalkAnimationName { get { return "Walk"; } }
        /// <summary>
        /// Start as the standard names but can be replaced or overridden.
        /// </summary>
        public virtual string IdleAnimationName { get; set; }
        public virtual string WalkAnimationName { get; set; }
        public string IdleSound { get; set; }
        public string AnimationState { get; private set; }

        public event EventHandler<AnimationStateChangedEventArgs> AnimationStateChanged;

        public void SetAnimationState(string state, double duration = 0)
        {
            // The previous state is passed along with the new one so listeners see the transition.
            var old = AnimationState;
            AnimationState = state;
            // With no subscribers the state still changes but nobody is told.
            AnimationStateChanged?.Invoke(this, new AnimationStateChangedEventArgs(old, state, duration, 1f));
        }

        public event EventHandler<EmitSoundEventArgs> EmitSound;
        public event EventHandler<EmitSoundEventArgs> StopSound;
        public event EventHandler StopAllSounds;
        public event EventHandler<MineEnteredEventArgs> EnteredMine;
        public event EventHandler<GatherFromPlantEventArgs> GatherFromPlant;

        public void PlaySound(string name)
        {
            // Sounds are only requested through events; nothing plays unless a listener handles
            // them.
            EmitSound?.Invoke(this, new EmitSoundEventArgs(name));
        }

        public void KillSound(string name)
        {
            StopSound?.Invoke(this, new EmitSoundEventArgs(name));
        }

        public void KillAllSounds()
        {
            StopAllSounds?.Invoke(this, EventArgs.Empty);
        }

        public void OnGatherFromPlant(GatherFromPlantEventArgs e)
        {
            GatherFromPlant?.Invoke(this, e);
        }

        public void OnEnteredMine(MineEnteredEventArgs e)
        {
            EnteredMine?.Invoke(this, e);
        }
        #endregion

        /// <summary>
        /// Hides the inherited PropertyChanged with one keyed by GuyProperties.
        /// </summary>
        public new IPropertyChangedEventCollection<GuyProperties> PropertyChanged { get { return propertyChangedEvents; } }

        public void InvokePropertyChanged(GuyProperties property)
        {
            propertyChangedEvents.InvokePropertyChanged(this, property);
        }

        /// <summary>
        /// Task, thought, animation and dying state are not written; the item enum is stored as its
        /// integer.
        /// </summary>
        public virtual Token Serialize()
        {
            var t = new TokenDictionary();
            t.Add("Position", Position);
            t.Add("Male", Male);
            t.Add("Dedicated", IsDedicated);
            t.Add("Item", (int)Item);
            return t;
        }

        public virtual void Deserialize(Token token, Civilization civilization)
        {
            // The civilization and planet come from the caller, not the token.
            Civilization = civilization;
            Planet = civilization.Planet;
            MaxSpeed.InitialValue = BaseSpeed;
            // Missing keys fall back to male, not dedicated, item 0 and a random central position.
            Male = token.GetValue("Male", true);
            IsDedicated = token.GetValue("Dedicated", false);
            Item = (Item)token.GetValue("Item", 0);
            Position = token.GetValue("Position", civilization.RandomPositionInCenter());
            GoalPosition = Position;
            IdleAnimationName = StandardIdleAnimationName;
            WalkAnimationName = StandardWalkAnimationName;
        }
    }
}
