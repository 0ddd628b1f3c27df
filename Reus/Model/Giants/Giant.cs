using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Reus.IO;
using Reus.Model.Buffs;
using Reus.Model.Giants.States;
using Reus.Model.Giants.Thought;
using Reus.Settings.Model;
using Reus.Settings.Model.Giants;

namespace Reus.Model.Giants
{
    /// <summary>
    /// A giant walking the planet's surface: its position is relative, 0 to 1 around the planet; it
    /// runs one state at a time, casts its abilities and carries up to four ambassadors, whose
    /// buffs change its stats and whose types raise its ability levels.
    /// </summary>
    public class Giant : INotifyPropertyChanged<GiantProperties>, ITriggerable, IBuffableProperties, ISerializable
    {
        public const int MaxAmbassadors = 4;

        private readonly PropertyChangedEventCollection<GiantProperties> propertyChangedEvents = new PropertyChangedEventCollection<GiantProperties>();
        private float position;
        private float direction = 1;
        private float velocity;
        private float? targetPosition;
        private float health;
        private bool isDead;
        private NatureAsset migrationAsset;
        private IState state;
        private IState activeState;

        public Giant(Planet planet, GiantType type, bool awaken)
        {
            Planet = planet;
            Type = type;
            Settings = ModelSettings.Instance.GiantType2Settings[type];
            Animation = new GiantAnimation(planet);
            Abilities = new GiantAbilityCollection(this);
            Ambassadors = new ObservableCollection<Ambassador>();
            Buffs = new ObservableCollection<IGiantBuff>();
            Thoughts = new ObservableCollection<IThought>();
            MaxHealth = new ValueChain(Settings.BaseHP);
            MovementSpeed = new ValueChain(Settings.BaseSpeed);
            CooldownReduction = new ValueChain(Settings.BaseCooldownReduction);
            HPRegen = new ValueChain(Settings.HPRegen);
            PopA = new ValueChain(); PopB = new ValueChain();
            WealthA = new ValueChain(); WealthB = new ValueChain();
            TechA = new ValueChain(); TechB = new ValueChain();
            MaxHealth.PropertyChanged += (s, e) => propertyChangedEvents.InvokePropertyChanged(this, GiantProperties.MaxHealth);
            health = MaxHealth;

            foreach (var ability in new[] { Ability.Move, Ability.PickupAmbassador, Settings.AbilitySignature, Settings.AbilityRedSun, Settings.AbilityRedMoon,
                Settings.AbilityYellowSun, Settings.AbilityYellowMoon, Settings.AbilityBlueSun, Settings.AbilityBlueMoon }.Where(a => a != Ability.Void).Distinct())
                Abilities.Add(ability);
            UpdateAbilityLevels();

            if (awaken)
                State = new AwakeState();
        }

        /// <summary>
        /// Reads a giant written by Serialize.
        /// </summary>
        public Giant(Planet planet, Token token)
            : this(planet, (GiantType)token.GetValue<int>("Type"), false)
        {
            position = token.GetValue<float>("Position");
            direction = token.GetValue<float>("Direction", 1f);
            health = token.GetValue<float>("Health", health);
            foreach (var ambassador in token["Ambassadors"].GetValues<Token>())
                AddAmbassador(new Ambassador(ambassador, planet));
            foreach (var ability in token["Abilities"].GetValues<Token>())
            {
                GiantAbility giantAbility;
                if (Abilities.TryGetValue((Ability)ability.GetValue<int>("Ability"), out giantAbility))
                {
                    giantAbility.NumCharges = ability.GetValue<int>("NumCharges", giantAbility.NumCharges);
                    giantAbility.CurrentCooldownTime = ability.GetValue<float>("CurrentCooldownTime", 0f);
                }
            }
            var saved = token.GetValue<IState>("State", null);
            if (saved != null)
            {
                saved.Deserialize(token["StateData"], this, planet);
                state = activeState = saved;
                saved.Enter(this, planet.GameTime);
            }
        }

        public Planet Planet { get; private set; }
        public GiantType Type { get; private set; }
        public GiantSettings Settings { get; private set; }
        public string Name { get { return Type.ToString(); } }
        public GiantAnimation Animation { get; private set; }
        public GiantAbilityCollection Abilities { get; private set; }
        public ObservableCollection<Ambassador> Ambassadors { get; private set; }
        public ObservableCollection<IGiantBuff> Buffs { get; private set; }
        public ObservableCollection<IThought> Thoughts { get; private set; }

        public ValueChain MaxHealth { get; private set; }
        public ValueChain MovementSpeed { get; private set; }
        public ValueChain CooldownReduction { get; private set; }
        public ValueChain HPRegen { get; private set; }
        public ValueChain PopA { get; private set; }
        public ValueChain PopB { get; private set; }
        public ValueChain WealthA { get; private set; }
        public ValueChain WealthB { get; private set; }
        public ValueChain TechA { get; private set; }
        public ValueChain TechB { get; private set; }

        public bool IsDying { get; set; }
        public bool IsAsleep { get; set; }
        public bool IsGoingToSleep { get; set; }
        public bool Venerable { get; set; }

        public bool IsDead
        {
            get { return isDead; }
            set
            {
                if (isDead == value) return;
                isDead = value;
                if (isDead && Died != null)
                    Died(this, EventArgs.Empty);
            }
        }

        public bool AcceptsAmbassadors { get { return Ambassadors.Count < MaxAmbassadors; } }

        public IPropertyChangedEventCollection<GiantProperties> PropertyChanged { get { return propertyChangedEvents; } }

        public event EventHandler<TriggeredEventArgs> Triggered;
        public event EventHandler<GiantHurtEventArgs> GiantHurt;
        public event EventHandler Died;

        /// <summary>
        /// Wraps into 0 to 1; leaving a patch also reports a Patch change.
        /// </summary>
        public float Position
        {
            get { return position; }
            set
            {
                value -= (float)Math.Floor(value);
                if (position == value) return;
                var oldPatch = Patch;
                position = value;
                propertyChangedEvents.InvokePropertyChanged(this, GiantProperties.Position);
                if (Patch != oldPatch)
                    propertyChangedEvents.InvokePropertyChanged(this, GiantProperties.Patch);
            }
        }

        public Patch Patch { get { return Planet.Surface.GetPatchAt(position); } }

        /// <summary>
        /// -1 facing left, 1 facing right.
        /// </summary>
        public float Direction
        {
            get { return direction; }
            set { if (direction != value) { direction = value; propertyChangedEvents.InvokePropertyChanged(this, GiantProperties.Direction); } }
        }

        /// <summary>
        /// Signed speed in relative position per second.
        /// </summary>
        public float Velocity
        {
            get { return velocity; }
            set { if (velocity != value) { velocity = value; propertyChangedEvents.InvokePropertyChanged(this, GiantProperties.Velocity); } }
        }

        public float? TargetPosition
        {
            get { return targetPosition; }
            set { if (targetPosition != value) { targetPosition = value; propertyChangedEvents.InvokePropertyChanged(this, GiantProperties.TargetPosition); } }
        }

        public float Health
        {
            get { return health; }
            set
            {
                if (health == value) return;
                var old = health;
                health = value;
                propertyChangedEvents.InvokePropertyChanged(this, GiantProperties.Health);
                if (GiantHurt != null)
                    GiantHurt(this, new GiantHurtEventArgs(old, value));
            }
        }

        /// <summary>
        /// The asset the giant carries while migrating it to another patch.
        /// </summary>
        public NatureAsset MigrationAsset
        {
            get { return migrationAsset; }
            set { if (migrationAsset != value) { migrationAsset = value; propertyChangedEvents.InvokePropertyChanged(this, GiantProperties.MigrationAsset); } }
        }

        /// <summary>
        /// Setting a state exits the current one and enters the new one, unless the current one may
        /// not be overridden.
        /// </summary>
        public IState State
        {
            get { return state; }
            set
            {
                if (state == value || (state != null && !state.IsOverridable)) return;
                SwitchState(value);
            }
        }

        /// <summary>
        /// The innermost running state: the sub-state of a stacked state, or the state itself.
        /// </summary>
        public IState ActiveState { get { return activeState; } }

        /// <summary>
        /// Runs the current state one step; the state it returns replaces it, null leaving the giant
        /// idle.
        /// </summary>
        public void ProcessState(TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            if (state == null) return;
            var next = state.Process(this, totalGameTime, elapsedGameTime);
            if (next != state)
                SwitchState(next);
            else
                UpdateActiveState();
        }

        private void SwitchState(IState value)
        {
            var old = state;
            state = value;
            if (old != null) old.Exit(this, Planet.GameTime, value);
            if (value != null) value.Enter(this, Planet.GameTime);
            UpdateActiveState();
        }

        private void UpdateActiveState()
        {
            var active = state;
            while (active is IStackedState && ((IStackedState)active).SubTask != null)
                active = ((IStackedState)active).SubTask;
            if (activeState == active) return;
            activeState = active;
            propertyChangedEvents.InvokePropertyChanged(this, GiantProperties.ActiveState);
        }

        /// <summary>
        /// Whether the giant's width, in patches, overlaps a span of the given relative width
        /// around center.
        /// </summary>
        public bool HasCollision(float center, float width)
        {
            var distance = Math.Abs(center - position);
            distance = Math.Min(distance, 1 - distance);
            return distance < (Settings.GiantWidth / Planet.Surface.Count + width) / 2;
        }

        /// <summary>
        /// Damage from something thrown from the given position; health does not go below zero.
        /// </summary>
        public void Hurt(float damage, float fromPosition)
        {
            Health = Math.Max(0, Health - damage);
        }

        /// <summary>
        /// Carries the ambassador: it leaves its patch, its buffs apply to this giant and the
        /// giant's ability levels are recalculated.
        /// </summary>
        public void AddAmbassador(Ambassador ambassador)
        {
            if (!AcceptsAmbassadors || Ambassadors.Contains(ambassador)) return;
            ambassador.PickUp(this);
            Ambassadors.Add(ambassador);
            foreach (var buff in ambassador.Definition.AmbassadorBuffs ?? new Reus.Settings.Model.Ambassadors.AmbassadorBuff[0])
            {
                var chain = GetBuff(buff.Property);
                if (chain != null)
                    chain.Add(new AdditiveValueChainModifier(buff.Modifier, ValueChainModifierPriority.Aspect));
            }
            UpdateAbilityLevels();
        }

        /// <summary>
        /// An ability's level is the number of its levels, from the first, whose required
        /// ambassador types the carried ambassadors cover; Any takes any ambassador left over. In
        /// max mode four ambassadors give every ability its highest level.
        /// </summary>
        private void UpdateAbilityLevels()
        {
            foreach (var ability in Abilities)
            {
                var container = ability.Description.AbilityFactory.Settings;
                var level = 0;
                if (Planet.Settings.MaxMode && Ambassadors.Count >= MaxAmbassadors)
                    level = container.MaxLevel;
                else
                    while (level < container.MaxLevel && CanPay(container.Levels[level].RequiredAmbassadorTypes))
                        level++;
                ability.Level = level;
            }
        }

        private bool CanPay(Reus.Settings.Model.Ambassadors.AmbassadorType[] required)
        {
            var available = Ambassadors.ToList();
            int any = 0;
            foreach (var type in required)
            {
                var match = available.FirstOrDefault(a => a.Definition.Type == type);
                if (type == Reus.Settings.Model.Ambassadors.AmbassadorType.Any) any++;
                else if (match != null) available.Remove(match);
                else return false;
            }
            return any <= available.Count;
        }

        /// <summary>
        /// Gives the giant a buff; the buff controller starts it and removes it when it runs out.
        /// </summary>
        public void AddBuff(IGiantBuff buff)
        {
            buff.Target = this;
            Buffs.Add(buff);
        }

        /// <summary>
        /// The stat a buff name from GiantBuffs changes, or null for a name the giant lacks.
        /// </summary>
        public ValueChain GetBuff(string name)
        {
            switch (name)
            {
                case GiantBuffs.Movement: return MovementSpeed;
                case GiantBuffs.MaxHealth: return MaxHealth;
                case GiantBuffs.CooldownReduction: return CooldownReduction;
                case GiantBuffs.HPRegen: return HPRegen;
                case GiantBuffs.PopA: return PopA;
                case GiantBuffs.PopB: return PopB;
                case GiantBuffs.WealthA: return WealthA;
                case GiantBuffs.WealthB: return WealthB;
                case GiantBuffs.TechA: return TechA;
                case GiantBuffs.TechB: return TechB;
                default: return null;
            }
        }

        public void Trigger(string name)
        {
            Trigger(new TriggeredEventArgs(name));
        }

        public void Trigger(TriggeredEventArgs args)
        {
            var handler = Triggered;
            if (handler != null) handler(this, args);
        }

        /// <summary>
        /// The state is kept only when it can be made again on load, that is, when its type has a
        /// parameterless constructor.
        /// </summary>
        public Token Serialize()
        {
            var token = new TokenDictionary();
            token.Add("Type", (int)Type);
            token.Add("Position", position);
            token.Add("Direction", direction);
            token.Add("Health", health);
            token.Add("Ambassadors", new TokenList(Ambassadors));
            token.Add("Abilities", new TokenList(((System.Collections.Generic.IEnumerable<GiantAbility>)Abilities).Select(a =>
            {
                var t = new TokenDictionary();
                t.Add("Ability", (int)a.Ability);
                t.Add("NumCharges", a.NumCharges);
                t.Add("CurrentCooldownTime", a.CurrentCooldownTime);
                return t;
            })));
            if (state is ISerializable && state.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null) != null)
            {
                token.Add("State", state);
                token.Add("StateData", ((ISerializable)state).Serialize());
            }
            return token;
        }
    }
}
