/*
 * Models one settlement and keeps its derived state in step with the world. Its territory runs
 * from the centre patch through the city centre to two reach spans. UpdateReach gives those
 * patches their owner and subscribes to their value chains, so any change re-sums the totals. Stat
 * setters go through Set, which raises the named property events only on a real change. A
 * settlement is either founded, which ends in Place, or loaded: the protected constructor leaves
 * it empty, and Deserialize fills the fields, calls Place, then restores buildings, guys, tasks,
 * challenges, junk and war marks in that order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Reus.IO;
using Reus.Model.Buffs;
using Reus.Model.Civilizations.Challenges;
using Reus.Model.Civilizations.Conversations;
using Reus.Model.Civilizations.Tasks;
using Reus.Model.Civilizations.Thoughts;
using Reus.Model.Wars;
using Reus.Settings.Model;
using QuaviBex;

namespace Reus.Model.Civilizations
{
    /// <summary>
    /// A village or city: a centre patch with the city-centre patches around it and a reach that
    /// grows to either side. It owns the patches of its reach and sums their food, valuables,
    /// mechanics and danger; it holds its buildings, people, tasks, stats, projects and war state.
    /// </summary>
    public class Civilization : INotifyAndInvokePropertyChanged<CivilizationProperties>, ISpearThrower, ISharedSerializableObject
    {
        /// <summary>
        /// Holds one event list per property; Set and the change-checking setters fire into it.
        /// </summary>
        private readonly PropertyChangedEventCollection<CivilizationProperties> propertyChangedEvents = new PropertyChangedEventCollection<CivilizationProperties>();
        /// <summary>
        /// Starts empty so that the first UpdateReach treats every patch as joining.
        /// </summary>
        private Patch[] reach = new Patch[0];
        /// <summary>
        /// Backing fields for stats whose setters raise events; Deserialize writes several of them
        /// directly, so loading raises no events for those.
        /// </summary>
        private float population, wealth, technology, hp, maxHP, army, maxArmy, penalty, dangerAcceptance, dangerPatrollingLevel;
        /// <summary>
        /// Cached sums over the reach, rewritten only by RecalculateTotals.
        /// </summary>
        private float totalFood, totalValuables, totalMechanics, totalDanger, totalFlora;
        private CivilizationDangerStates dangerState;
        private PatchType civilizationType;
        private int numberOfPanicingGuys;
        /// <summary>
        /// Created on the first read of TalkOfTheDay.
        /// </summary>
        private ConversationManager talkOfTheDay;

        /// <summary>
        /// Number of patches from the centre to the city wall; the city centre holds the patches
        /// strictly closer than this.
        /// </summary>
        public static int Radius { get; set; }
        /// <summary>
        /// The span a new settlement gets on each side, and the default when a save lacks one; it
        /// stays 0 unless set.
        /// </summary>
        public static int MinimumReach { get; set; }
        public static bool AllowBeggars { get; set; }

        /// <summary>
        /// With Radius 1 the city centre is the centre patch alone.
        /// </summary>
        static Civilization()
        {
            Radius = 1;
            AllowBeggars = true;
        }

        /// <summary>
        /// For loading: the token tree creates the object, Deserialize fills it.
        /// </summary>
        protected Civilization()
        {
            // Every collection and chain is made here, so founding and loading both start with
            // them in place.
            Guys = new ObservableCollection<Guy>();
            TaskList = new TaskList();
            Junk = new ObservableCollection<Junk>();
            Happenings = new List<Happening>();
            Challenges = new ObservableCollection<CivChallenge>();
            WarMarks = new ObservableCollection<WarMark>();
            Truces = new List<KeyValuePair<Civilization, TimeSpan>>();
            Buffs = new ObservableCollection<ICivilizationBuff>();
            Semantics = new SemanticState();
            CitySquareObstacle = new GenericObstacle();
            AllowedNoGuys = new ValueChain();
            PopulationEfficiency = new ValueChain(1);
            WealthEfficiency = new ValueChain(1);
            TechnologyEfficiency = new ValueChain(1);
            // The efficiency chains scale the food, valuables and mechanics totals, so a change to
            // one re-sums just as a patch change does.
            PopulationEfficiency.PropertyChanged += OnPatchValueChanged;
            WealthEfficiency.PropertyChanged += OnPatchValueChanged;
            TechnologyEfficiency.PropertyChanged += OnPatchValueChanged;
            // Each chain raises its own property. Apathy, Greed and Toxicity also raise
            // Irrisponsibility, because Irresponsibility is their sum.
            PopulationGrowth = Chain(CivilizationProperties.PopulationGrowth);
            WealthGrowth = Chain(CivilizationProperties.WealthGrowth);
            TechnologyGrowth = Chain(CivilizationProperties.TechnologyGrowth);
            ApathyGrowth = Chain(CivilizationProperties.ApathyGrowth);
            GreedGrowth = Chain(CivilizationProperties.GreedGrowth);
            ToxicityGrowth = Chain(CivilizationProperties.ToxicityGrowth);
            Apathy = Chain(CivilizationProperties.Apathy, CivilizationProperties.Irrisponsibility);
            Greed = Chain(CivilizationProperties.Greed, CivilizationProperties.Irrisponsibility);
            Toxicity = Chain(CivilizationProperties.Toxicity, CivilizationProperties.Irrisponsibility);
            ApathyRR = Chain(CivilizationProperties.ApathyRR);
            GreedRR = Chain(CivilizationProperties.GreedRR);
            ToxicityRR = Chain(CivilizationProperties.ToxicityRR);
            // Direction 1 is the left side (higher index) and -1 the right; GetReach(bool)
            // multiplies its offsets by it.
            ReachLeft = new Reach(this, 1);
            ReachRight = new Reach(this, -1);
            // StatStrength counts the war marks, so any change to the collection changes it too.
            WarMarks.CollectionChanged += (s, e) =>
            {
                InvokePropertyChanged(CivilizationProperties.WarMarks);
                InvokePropertyChanged(CivilizationProperties.StatStrength);
            };
        }

        /// <summary>
        /// Founds a settlement on the given centre patch; each main stat starts at initialStat.
        /// </summary>
        public Civilization(Planet planet, Patch center, float initialStat, string name) : this()
        {
            Planet = planet;
            Center = center;
            Name = name;
            // Seed and colour are drawn once here and saved, so a loaded settlement keeps them.
            RandomSeed = RandomHelper.NextInt32(0, int.MaxValue);
            Color = new Color(RandomHelper.NextFloat(), RandomHelper.NextFloat(), RandomHelper.NextFloat());
            // Wealth and technology are written straight to their fields. Population goes through
            // its setter so AllowedNoGuys is set: initialStat 20 gives 1 + 20 / 10 = 3.
            wealth = technology = initialStat;
            Population = initialStat;
            civilizationType = center.Type;
            // MaxHP comes first because HP clamps to it; with maxHP still 0, HP would become 0.
            MaxHP = Parameters.Growth.BaseHP;
            HP = MaxHP;
            // The spans must be set before Place, which reads them for NextPatch and the reach.
            ReachLeft.Span = ReachRight.Span = MinimumReach;
            Place();
        }

        private ValueChain Chain(params CivilizationProperties[] properties)
        {
            var chain = new ValueChain();
            // Raises the given properties in order on every change the chain reports.
            chain.PropertyChanged += (s, e) => properties.ToList().ForEach(InvokePropertyChanged);
            return chain;
        }

        /// <summary>
        /// Sets the reach's start patches, the buildings and the city-square obstacle from Center.
        /// </summary>
        private void Place()
        {
            // NextPatch is the first patch just beyond each span. With Radius 1 and spans of 2, it
            // is centre index + 3 on the left and centre index - 3 on the right.
            ReachLeft.NextPatch = Planet.Surface[Center.Index + Radius + ReachLeft.Span];
            ReachRight.NextPatch = Planet.Surface[Center.Index - Radius - ReachRight.Span];
            // Made here and not in the constructor because it needs Planet and Center; Deserialize
            // restores the buildings into it after Place.
            MyRealEstate = new RealEstate(this);
            Spears = new SpearThrowingElement(Planet);
            // The square sits at the middle of the centre patch in planet units, half way up the
            // patch.
            CitySquareObstacle.ObstaclePosition = new Vector2((Center.Index + 0.5f) / Planet.PlanetPatchCount, 0.5f);
            // In patch widths: RandomFreePositionInCenter divides obstacle radii by the patch
            // count.
            CitySquareObstacle.ObstacleRadius = 0.3f;
            // Takes over the reach patches and computes the first totals.
            UpdateReach();
        }

        #region Identity
        public Planet Planet { get; private set; }
        public Patch Center { get; private set; }
        public string Name { get; set; }
        public int RandomSeed { get; private set; }
        public Color Color { get; private set; }
        public int Episode { get; set; }
        public bool Harmonious { get; set; }
        public bool IsTypeGrounded { get; set; }
        /// <summary>
        /// Read from the shared settings on every access; it is not stored per settlement.
        /// </summary>
        public CivilizationParameters Parameters { get { return ModelSettings.Instance.CivParams; } }

        public PatchType CivilizationType
        {
            get { return civilizationType; }
            // The left operand is read before the assignment, so the test compares the old value
            // with the new one and raises CivType only on a change.
            set { if (civilizationType != (civilizationType = value)) InvokePropertyChanged(CivilizationProperties.CivType); }
        }

        public RealEstate MyRealEstate { get; private set; }
        public GenericObstacle CitySquareObstacle { get; private set; }
        public SemanticState Semantics { get; private set; }

        /// <summary>
        /// What the settlement talks about, picked by how well topics fit its semantics.
        /// </summary>
        public ConversationManager TalkOfTheDay { get { return talkOfTheDay ?? (talkOfTheDay = new ConversationManager(this)); } }
        public SpearThrowingElement Spears { get; private set; }
        public float RealEstate { get; set; }
        #endregion

        #region Territory
        /// <summary>
        /// The city-centre patches in order of index, so the right-hand one comes first.
        /// </summary>
        public Patch[] CityCenter
        {
            // Uses offsets 1 - Radius to Radius - 1. Radius 1 gives the centre alone; Radius 2
            // gives centre - 1, centre and centre + 1.
            get { return Enumerable.Range(1 - Radius, 2 * Radius - 1).Select(i => Planet.Surface[Center.Index + i]).ToArray(); }
        }

        public Reach ReachLeft { get; private set; }
        public Reach ReachRight { get; private set; }
        public float ReachPoints { get; set; }

        /// <summary>
        /// Returns the array cached by UpdateReach; nothing is recomputed.
        /// </summary>
        public IEnumerable<Patch> Reach { get { return reach; } }

        public Patch[] GetReach()
        {
            return reach;
        }

        /// <summary>
        /// The reach widened by extra patches to either side.
        /// </summary>
        public Patch[] GetReach(int extra)
        {
            // Runs from the far end of the right span to the far end of the left. Radius 1, left
            // span 2, right span 3 and extra 0 give offsets -3 to 2, which is six patches.
            return Enumerable.Range(-Radius + 1 - ReachRight.Span - extra, 2 * Radius - 1 + ReachLeft.Span + ReachRight.Span + 2 * extra)
                .Select(i => Planet.Surface[Center.Index + i]).ToArray();
        }

        /// <summary>
        /// The reach on one side of the city centre, nearest patch first.
        /// </summary>
        public IEnumerable<Patch> GetReach(bool left)
        {
            var side = left ? ReachLeft : ReachRight;
            // Starts at offset Radius, the first patch outside the city centre: Radius 1 and span
            // 2 give offsets 1 and 2, times Direction.
            return Enumerable.Range(Radius, side.Span).Select(i => Planet.Surface[Center.Index + side.Direction * i]);
        }

        public bool IsDisrupted { get { return ReachLeft.IsDisrupted || ReachRight.IsDisrupted; } }

        public bool IsDangerous(Patch patch)
        {
            // Strictly above: a patch at exactly the acceptance level is not dangerous.
            return patch.Danger > DangerAcceptance;
        }

        public int GetSignedDistance(int patchIndex)
        {
            // The sign comes from Center.GetSignedDistance; GetDistance drops it.
            return Center.GetSignedDistance(Planet.Surface[patchIndex]);
        }

        public int GetDistance(int patchIndex)
        {
            return Math.Abs(GetSignedDistance(patchIndex));
        }

        /// <summary>
        /// Distance in relative planet units from the centre patch's middle to a horizontal position.
        /// </summary>
        public float GetDistance(float position)
        {
            // Both points are put at height 0, so only the horizontal separation counts.
            return Planet.Distance(new Vector2((Center.Index + 0.5f) / Planet.PlanetPatchCount, 0), new Vector2(position, 0));
        }

        /// <summary>
        /// The nearest settlement on the left (higher index) or right side, or null when alone.
        /// </summary>
        public Civilization GetNeighbour(bool left)
        {
            int side = left ? 1 : -1;
            // The key is side times signed distance, minus one, wrapped by the patch count. With
            // 40 patches and side 1, a settlement at +3 gets 2 and one at -3 gets 36, so those on
            // the chosen side come first, nearest first. One that shares the centre gets 39.
            return Planet.Civilizations.Where(c => c != this)
                .OrderBy(c => (side * GetSignedDistance(c.Center.Index) + Planet.PlanetPatchCount - 1) % Planet.PlanetPatchCount)
                .FirstOrDefault();
        }

        public bool HasCollision(float position, float width)
        {
            // Checks the middle of each city-centre patch. With 40 patches and width 0.05, the
            // limit is (0.05 + 0.025) / 2 = 0.0375.
            return CityCenter.Any(p => Math.Abs(Planet.Distance(new Vector2((p.Index + 0.5f) / Planet.PlanetPatchCount, 0), new Vector2(position, 0))) < (width + 1f / Planet.PlanetPatchCount) / 2);
        }

        public Vector2 RandomPositionInCenter()
        {
            var patch = RandomHelper.RandomElement(CityCenter);
            // Height is kept between 0.2 and 0.8 of the patch.
            return new Vector2((patch.Index + RandomHelper.NextFloat()) / Planet.PlanetPatchCount, RandomHelper.NextFloat(0.2f, 0.8f));
        }

        /// <summary>
        /// A random spot in the city centre outside the city square and the buildings.
        /// </summary>
        public Vector2 RandomFreePositionInCenter()
        {
            // Empty plots are no obstacle; only plots with a building, plus the city square, are.
            var obstacles = MyRealEstate.Where(b => b.BuildingProperty != BuildingProperties.None).Cast<IObstacle>().Concat(new[] { CitySquareObstacle }).ToArray();
            var position = RandomPositionInCenter();
            // Redraws at most ten times after the first try; if every try hits an obstacle, the
            // last position is returned anyway.
            for (int i = 0; i < 10 && obstacles.Any(o => Planet.Distance(o.ObstaclePosition, position) < o.ObstacleRadius / Planet.PlanetPatchCount); i++)
                position = RandomPositionInCenter();
            return position;
        }

        /// <summary>
        /// Recomputes the reach from the spans, hands the patches that join or leave it their
        /// owner, and follows their values.
        /// </summary>
        internal void UpdateReach()
        {
            // GetReach(0) is the whole territory, city centre included.
            var newReach = GetReach(0);
            // Except leaves patches that are in both arrays alone, so none is subscribed twice or
            // loses its listeners.
            foreach (var patch in reach.Except(newReach))
            {
                Follow(patch, false);
                // Clears the owner only while it still points here, so a patch already taken by
                // another settlement keeps its new owner.
                if (patch.Owner == this) patch.Owner = null;
            }
            foreach (var patch in newReach.Except(reach))
            {
                Follow(patch, true);
                patch.Owner = this;
            }
            // Stored before the totals are summed, because RecalculateTotals reads reach.
            reach = newReach;
            InvokePropertyChanged(CivilizationProperties.Reach);
            RecalculateTotals();
        }

        private void Follow(Patch patch, bool follow)
        {
            // Seven chains: the four summed into totals and the three RR values.
            foreach (var chain in new[] { patch.Abundance, patch.Valuables, patch.Mechanics, patch.Danger, patch.ApathyRR, patch.GreedRR, patch.ToxicityRR })
            {
                if (follow) chain.PropertyChanged += OnPatchValueChanged;
                else chain.PropertyChanged -= OnPatchValueChanged;
            }
            // A type change alters the climate, so it raises ClimateChanged as well as re-summing.
            if (follow) patch.PropertyChanged[PatchProperties.Type] += OnPatchTypeChanged;
            else patch.PropertyChanged[PatchProperties.Type] -= OnPatchTypeChanged;
        }

        /// <summary>
        /// A change in any followed chain re-sums every total, not just the one that moved.
        /// </summary>
        private void OnPatchValueChanged(object sender, PropertyChangedEventArgs e)
        {
            RecalculateTotals();
        }

        private void OnPatchTypeChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
        {
            // Climate listeners run before the totals are re-summed.
            OnClimateChanged();
            RecalculateTotals();
        }

        public event EventHandler ClimateChanged;

        private void OnClimateChanged()
        {
            // ClimateChanged fires before the Climate property event.
            ClimateChanged?.Invoke(this, EventArgs.Empty);
            InvokePropertyChanged(CivilizationProperties.Climate);
        }

        /// <summary>
        /// Sums the resources of the reach: food, valuables and mechanics are scaled by their
        /// efficiency, danger and the RR values are plain sums, flora counts the plants.
        /// </summary>
        private void RecalculateTotals()
        {
            // Set raises a total's event only when the sum moved: reach abundance 12 with
            // efficiency 1.5 gives 18.
            Set(ref totalFood, reach.Sum(p => p.Abundance.Value) * PopulationEfficiency, CivilizationProperties.TotalFood);
            Set(ref totalValuables, reach.Sum(p => p.Valuables.Value) * WealthEfficiency, CivilizationProperties.TotalValuables);
            Set(ref totalMechanics, reach.Sum(p => p.Mechanics.Value) * TechnologyEfficiency, CivilizationProperties.TotalMechanics);
            Set(ref totalDanger, reach.Sum(p => p.Danger.Value), CivilizationProperties.TotalDanger);
            // Counts the patches whose special asset is a plant; their values play no part.
            Set(ref totalFlora, reach.Count(p => p.SpecialAsset is FloraAsset), CivilizationProperties.TotalFlora);
            // The sums go into InitialValue, so modifiers on the settlement's own RR chains apply
            // on top of them.
            ApathyRR.InitialValue = reach.Sum(p => p.ApathyRR.Value);
            GreedRR.InitialValue = reach.Sum(p => p.GreedRR.Value);
            ToxicityRR.InitialValue = reach.Sum(p => p.ToxicityRR.Value);
        }

        public float TotalFood { get { return totalFood; } }
        public float TotalValuables { get { return totalValuables; } }
        public float TotalMechanics { get { return totalMechanics; } }
        public float TotalDanger { get { return totalDanger; } }
        public float TotalFlora { get { return totalFlora; } }
        #endregion

        #region Stats
        /// <summary>
        /// Every ten people make room for one more villager.
        /// </summary>
        public float Population
        {
            get { return population; }
            set
            {
                // Also raises StatStrength, which takes the highest main stat.
                Set(ref population, value, CivilizationProperties.Population, CivilizationProperties.StatStrength);
                // Runs even when the value is unchanged: 35 people give 1 + 3.5 = 4.5.
                AllowedNoGuys.InitialValue = 1 + population / 10;
            }
        }
        public float Wealth { get { return wealth; } set { Set(ref wealth, value, CivilizationProperties.Wealth, CivilizationProperties.StatStrength); } }
        public float Technology { get { return technology; } set { Set(ref technology, value, CivilizationProperties.Technology, CivilizationProperties.StatStrength); } }

        public ValueChain PopulationGrowth { get; private set; }
        public ValueChain WealthGrowth { get; private set; }
        public ValueChain TechnologyGrowth { get; private set; }
        public ValueChain PopulationEfficiency { get; private set; }
        public ValueChain WealthEfficiency { get; private set; }
        public ValueChain TechnologyEfficiency { get; private set; }

        public ValueChain Apathy { get; private set; }
        public ValueChain Greed { get; private set; }
        public ValueChain Toxicity { get; private set; }
        public ValueChain ApathyGrowth { get; private set; }
        public ValueChain GreedGrowth { get; private set; }
        public ValueChain ToxicityGrowth { get; private set; }
        public ValueChain ApathyRR { get; private set; }
        public ValueChain GreedRR { get; private set; }
        public ValueChain ToxicityRR { get; private set; }
        public ValueChain AllowedNoGuys { get; private set; }

        /// <summary>
        /// Prosperity is the sum of the three main stats.
        /// </summary>
        public float Propsperity { get { return population + wealth + technology; } }

        /// <summary>
        /// How far the settlement has strayed: apathy, greed and toxicity together.
        /// </summary>
        public float Irresponsibility { get { return Apathy + Greed + Toxicity; } }

        /// <summary>
        /// Clamped to 0..1: with a cap of 100, irresponsibility 150 gives 1 and 25 gives 0.25.
        /// </summary>
        public float IrresponsibilityRatio { get { return MathHelper.Clamp(Irresponsibility / Parameters.Growth.IrresponsibilityCap, 0, 1); } }

        /// <summary>
        /// Apathy alone has reached half of the irresponsibility cap.
        /// </summary>
        public bool IsHighlyApathetic { get { return Apathy >= Parameters.Growth.IrresponsibilityCap / 2; } }

        /// <summary>
        /// Military strength: the highest main stat, plus the bonus of the war marks won.
        /// </summary>
        public float StatStrength { get { return Math.Max(population, Math.Max(wealth, technology)) + WarMarks.Count * Parameters.War.WarMarkerArmyBonus; } }

        /// <summary>
        /// The city's own defence: its strength scaled by its remaining health.
        /// </summary>
        public float CivilizationDefenseStrength { get { return maxHP > 0 ? StatStrength * hp / maxHP : 0; } }

        /// <summary>
        /// Maps a challenge variable to a stat, and any variable not listed reads TotalFlora.
        /// GetProperty must keep the same cases so the event it names matches the value read here.
        /// </summary>
        public float this[CivilizationVariable variable]
        {
            get
            {
                switch (variable)
                {
                    // The InUse variables read the main stats and the Greed ones the three
                    // irresponsibility chains, while Awe reads ApathyRR.
                    case CivilizationVariable.FoodInUse: return Population;
                    case CivilizationVariable.WealthInUse: return Wealth;
                    case CivilizationVariable.TechnologyInUse: return Technology;
                    case CivilizationVariable.FoodGreed: return Apathy;
                    case CivilizationVariable.WealthGreed: return Greed;
                    case CivilizationVariable.TechGreed: return Toxicity;
                    case CivilizationVariable.Greed: return Irresponsibility;
                    case CivilizationVariable.Danger: return TotalDanger;
                    case CivilizationVariable.Awe: return ApathyRR;
                    default: return TotalFlora;
                }
            }
        }

        /// <summary>
        /// The property that reports changes of a variable read through the indexer.
        /// </summary>
        public static CivilizationProperties GetProperty(CivilizationVariable variable)
        {
            // Has the same cases as the indexer; the default gives TotalFlora, matching the
            // indexer's default.
            switch (variable)
            {
                case CivilizationVariable.FoodInUse: return CivilizationProperties.Population;
                case CivilizationVariable.WealthInUse: return CivilizationProperties.Wealth;
                case CivilizationVariable.TechnologyInUse: return CivilizationProperties.Technology;
                case CivilizationVariable.FoodGreed: return CivilizationProperties.Apathy;
                case CivilizationVariable.WealthGreed: return CivilizationProperties.Greed;
                case CivilizationVariable.TechGreed: return CivilizationProperties.Toxicity;
                case CivilizationVariable.Greed: return CivilizationProperties.Irrisponsibility;
                case CivilizationVariable.Danger: return CivilizationProperties.TotalDanger;
                case CivilizationVariable.Awe: return CivilizationProperties.ApathyRR;
                default: return CivilizationProperties.TotalFlora;
            }
        }

        /// <summary>
        /// Raises a main stat by an amount, or by a fraction of itself as a multiplier; the stat
        /// stays within the settlement's stat maximum unless allowed past it.
        /// </summary>
        public void IncreaseStatInstantly(CivMainStat stat, float amount, bool isMultiplier, bool allowAboveMax = true)
        {
            // Any stat other than Population or Wealth means Technology.
            float current = stat == CivMainStat.Population ? population : stat == CivMainStat.Wealth ? wealth : technology;
            // As a multiplier, 0.25 on 40 gives 50; as an amount, it gives 40.25.
            float value = isMultiplier ? current * (1 + amount) : current + amount;
            // The cap is the larger of the current value and StatMax, so a stat already above the
            // max is never lowered. With StatMax 100, 90 plus 20 gives 100, and 120 plus 10 stays
            // 120.
            if (!allowAboveMax) value = Math.Min(value, Math.Max(current, Parameters.Housing.StatMax));
            if (stat == CivMainStat.Population) Population = value;
            else if (stat == CivMainStat.Wealth) Wealth = value;
            else Technology = value;
        }
        #endregion

        #region Health, army and danger
        /// <summary>
        /// Clamped to 0..MaxHP, with a negative MaxHP treated as 0.
        /// </summary>
        public float HP { get { return hp; } set { Set(ref hp, MathHelper.Clamp(value, 0, Math.Max(maxHP, 0)), CivilizationProperties.HP); } }
        public float MaxHP { get { return maxHP; } set { Set(ref maxHP, value, CivilizationProperties.MaxHP); } }

        /// <summary>
        /// A settlement whose health is gone lies in ruins.
        /// </summary>
        public bool Ruined { get { return hp <= 0; } }

        public event EventHandler IsHurt;

        public void Hurt(float damage)
        {
            // The clamp stops HP at 0; IsHurt fires even when HP was already 0.
            HP -= damage;
            IsHurt?.Invoke(this, EventArgs.Empty);
        }

        public float Army { get { return army; } set { Set(ref army, value, CivilizationProperties.Army); } }
        public float MaxArmy { get { return maxArmy; } set { Set(ref maxArmy, value, CivilizationProperties.MaxArmy); } }
        public float Penalty { get { return penalty; } set { Set(ref penalty, value, CivilizationProperties.Penalty); } }
        public float MaxPenalty { get; set; }
        public float PenalizedCooldown { get; set; }
        public float GiantHate { get; set; }
        public float GiantTolerance { get; set; }
        public bool IsGiantHunting { get; set; }

        public CivilizationDangerStates DangerState
        {
            get { return dangerState; }
            set { if (dangerState != (dangerState = value)) InvokePropertyChanged(CivilizationProperties.DangerState); }
        }

        public float DangerAcceptance { get { return dangerAcceptance; } set { Set(ref dangerAcceptance, value, CivilizationProperties.DangerAcceptance); } }
        public float DangerPatrollingLevel { get { return dangerPatrollingLevel; } set { Set(ref dangerPatrollingLevel, value, CivilizationProperties.DangerPatrollingLevel); } }

        /// <summary>
        /// Kept by the panic tasks as their workers start and stop panicking.
        /// </summary>
        public int NumberOfPanicingGuys
        {
            get { return numberOfPanicingGuys; }
            set { if (numberOfPanicingGuys != (numberOfPanicingGuys = value)) InvokePropertyChanged(CivilizationProperties.NumberOfPanicingGuys); }
        }
        #endregion

        #region People and work
        public ObservableCollection<Guy> Guys { get; private set; }

        /// <summary>
        /// The villagers: everyone but the soldiers.
        /// </summary>
        public IEnumerable<Guy> WorkingGuys { get { return Guys.Where(g => !(g is MilitaryGuy)); } }

        /// <summary>
        /// The guys that are MilitaryGuy; together with WorkingGuys they cover all of Guys.
        /// </summary>
        public IEnumerable<MilitaryGuy> MilitaryUnits { get { return Guys.OfType<MilitaryGuy>(); } }

        public TaskList TaskList { get; private set; }
        public ObservableCollection<Junk> Junk { get; private set; }
        public List<Happening> Happenings { get; private set; }
        /// <summary>
        /// The thoughts that hold for the settlement now.
        /// </summary>
        public IEnumerable<IThought> Thoughts
        {
            // Empty until the reflectory exists; thoughts are filtered again on every read.
            get { return ThoughtReflectory.Instance == null ? Enumerable.Empty<IThought>() : ThoughtReflectory.Instance.Where(t => t.IsValid(this)); }
        }
        public ObservableCollection<ICivilizationBuff> Buffs { get; private set; }

        public void CreateTask(AbstractTask task, float priority)
        {
            // The priority is set before the task enters the list.
            task.Priority = priority;
            TaskList.Add(task);
        }

        public int GetFreeWorkers()
        {
            // Counts only villagers that have no task, are not dying and are not dedicated.
            return WorkingGuys.Count(g => g.Task == null && !g.Dying && !g.IsDedicated);
        }

        /// <summary>
        /// Raises a soldier and his group in the city centre and gives him the task.
        /// </summary>
        public void SendMilitaryGuy(MilitaryTask task)
        {
            // The soldier starts at a random horizontal spot in the city centre.
            var guy = new MilitaryGuy(this, RandomPositionInCenter().X);
            // The worker is set before RaiseGroup, and the task is marked Appointed before the guy
            // and task go into their lists.
            task.Worker = guy;
            task.RaiseGroup();
            guy.Task = task;
            task.Progress = AbstractTask.TaskProgress.Appointed;
            Guys.Add(guy);
            TaskList.Add(task);
        }

        public event EventHandler<RumbleBuildingsEventArgs> BuildingRumbled;

        public void RumbleBuildings(float duration)
        {
            // Only raises the event with the duration; no model state changes.
            BuildingRumbled?.Invoke(this, new RumbleBuildingsEventArgs(duration));
        }
        #endregion

        #region Projects and wars
        public ObservableCollection<CivChallenge> Challenges { get; private set; }
        public ObservableCollection<WarMark> WarMarks { get; private set; }
        public List<KeyValuePair<Civilization, TimeSpan>> Truces { get; private set; }
        public Civilization WarTargetCivilization { get; set; }
        public bool WarTargetOverriden { get; set; }

        public IEnumerable<War> Wars { get { return Planet.Wars[this]; } }

        /// <summary>
        /// The winner of a war takes a share of the loser's wealth as loot.
        /// </summary>
        public void ReceiveWarSpoils(Civilization loser)
        {
            // Loot is a share of the loser's wealth: 200 wealth at 0.1 gives 20. The loser's own
            // wealth is not changed here.
            Wealth += loser.Wealth * Parameters.War.WarCityLoot;
        }

        /// <summary>
        /// Records a war won against the loser.
        /// </summary>
        public void AddWarMark(Civilization loser)
        {
            // Adding to WarMarks raises WarMarks and StatStrength through the constructor's
            // handler.
            WarMarks.Add(new WarMark(Planet.GameTime, loser.Name, Name));
        }
        #endregion

        #region Events and notification
        public event EventHandler Destroyed;

        public void OnDestroyed(EventArgs e)
        {
            Destroyed?.Invoke(this, e);
        }

        public IPropertyChangedEventCollection<CivilizationProperties> PropertyChanged { get { return propertyChangedEvents; } }

        public void InvokePropertyChanged(CivilizationProperties property)
        {
            propertyChangedEvents.InvokePropertyChanged(this, property);
        }

        private void Set(ref float field, float value, params CivilizationProperties[] properties)
        {
            // Uses exact float comparison: any difference counts as a change and raises every
            // given property in order.
            if (field == value) return;
            field = value;
            foreach (var property in properties) InvokePropertyChanged(property);
        }
        #endregion

        #region Serialization
        public Token Serialize()
        {
            var t = new TokenDictionary();
            // Center is saved as an index and looked up on the planet's surface on load.
            t.Add("Center", Center.Index);
            t.Add("Name", Name);
            t.Add("RandomSeed", RandomSeed);
            // The packed colour is stored as an int and turned back into a uint on load.
            t.Add("Color", (int)Color.PackedValue);
            t.Add("Type", (int)civilizationType);
            t.Add("TypeGrounded", IsTypeGrounded);
            t.Add("Episode", Episode);
            t.Add("Harmonious", Harmonious);
            t.Add("ReachLeft", ReachLeft.Span);
            t.Add("ReachRight", ReachRight.Span);
            t.Add("ReachPoints", ReachPoints);
            t.Add("Population", population);
            t.Add("Wealth", wealth);
            t.Add("Technology", technology);
            // Only the base values of these chains are saved; their modifiers are not.
            t.Add("Apathy", Apathy.InitialValue);
            t.Add("Greed", Greed.InitialValue);
            t.Add("Toxicity", Toxicity.InitialValue);
            t.Add("HP", hp);
            t.Add("MaxHP", maxHP);
            t.Add("Army", army);
            t.Add("Penalty", penalty);
            t.Add("GiantHate", GiantHate);
            t.Add("DangerState", (int)dangerState);
            t.Add("RealEstate", RealEstate);
            t.Add("Buildings", MyRealEstate.Serialize());
            // Each guy is saved as a shared object reference with its data beside it; loading
            // takes the object from Guy and fills it from GuyData.
            t.Add("Guys", new TokenList(Guys.Select(g => (Token)new TokenDictionary { { "Guy", (ISharedSerializableObject)g }, { "GuyData", g.Serialize() } })));
            // Only the soldiers' tasks, which carry a Guid, are saved; villagers pick new work.
            t.Add("Tasks", new TokenList(TaskList.Where(task => task.Worker != null && task.GetType().IsDefined(typeof(GuidAttribute), false))
                .Select(task => (Token)new TokenDictionary { { "Type", task.GetType().GUID }, { "Data", task.Serialize() } })));
            // The challenge object itself goes under __Data, next to its own serialized fields;
            // loading reads both from the same dictionary.
            t.Add("Challenges", new TokenList(Challenges.Select(c =>
            {
                var data = (TokenDictionary)c.Serialize();
                data.Add("__Data", c);
                return (Token)data;
            })));
            t.Add("Junk", new TokenList(Junk));
            t.Add("WarMarks", new TokenList(WarMarks));
            return t;
        }

        public void Deserialize(Token token, Planet planet)
        {
            Planet = planet;
            // Center and the spans are set before Place, which needs them.
            Center = planet.Surface[token.GetValue("Center", 0)];
            Name = token.GetValue("Name", "");
            RandomSeed = token.GetValue("RandomSeed", 0);
            Color = new Color { PackedValue = (uint)token.GetValue("Color", -1) };
            // Falls back to the centre patch's type when the key is missing.
            civilizationType = (PatchType)token.GetValue("Type", (int)Center.Type);
            IsTypeGrounded = token.GetValue("TypeGrounded", false);
            Episode = token.GetValue("Episode", 0);
            Harmonious = token.GetValue("Harmonious", false);
            ReachLeft.Span = token.GetValue("ReachLeft", MinimumReach);
            ReachRight.Span = token.GetValue("ReachRight", MinimumReach);
            ReachPoints = token.GetValue("ReachPoints", 0f);
            // Population uses its setter to refresh AllowedNoGuys; the other stats are written to
            // fields and raise no events.
            Population = token.GetValue("Population", 0f);
            wealth = token.GetValue("Wealth", 0f);
            technology = token.GetValue("Technology", 0f);
            Apathy.InitialValue = token.GetValue("Apathy", 0f);
            Greed.InitialValue = token.GetValue("Greed", 0f);
            Toxicity.InitialValue = token.GetValue("Toxicity", 0f);
            maxHP = token.GetValue("MaxHP", 0f);
            // HP defaults to MaxHP, which is why MaxHP is read first.
            hp = token.GetValue("HP", maxHP);
            army = token.GetValue("Army", 0f);
            penalty = token.GetValue("Penalty", 0f);
            GiantHate = token.GetValue("GiantHate", 0f);
            dangerState = (CivilizationDangerStates)token.GetValue("DangerState", 0);
            RealEstate = token.GetValue("RealEstate", 0f);
            // Place builds MyRealEstate and the reach, so buildings can only be restored after it.
            Place();
            MyRealEstate.Deserialize(this, token["Buildings"]);
            // Guys are restored before tasks, because each loaded task sets its Worker's Task.
            foreach (var g in token["Guys"].GetValues<Token>())
            {
                var guy = g.GetValue<Guy>("Guy");
                guy.Deserialize(g["GuyData"], this);
                Guys.Add(guy);
            }
            foreach (var t in token["Tasks"].GetValues<Token>())
            {
                var guid = t.GetValue("Type", Guid.Empty);
                // Finds the task type by GUID among the Guid-marked types in AbstractTask's
                // assembly; First throws when none matches.
                var task = (AbstractTask)Activator.CreateInstance(typeof(AbstractTask).Assembly.GetTypes().First(type => type.GUID == guid && type.IsDefined(typeof(GuidAttribute), false)));
                task.Deserialize(t["Data"]);
                // The coroutine is not saved: an appointed task is started again from Execute.
                task.Progress = AbstractTask.TaskProgress.Appointed;
                task.Worker.Task = task;
                TaskList.Add(task);
            }
            foreach (var c in token["Challenges"].GetValues<Token>())
            {
                // The challenge object comes from __Data and then reads its fields from the same
                // token.
                var challenge = c.GetValue<CivChallenge>("__Data", null);
                challenge.Deserialize(c, planet, this);
                Challenges.Add(challenge);
            }
            foreach (var j in token["Junk"].GetValues<Token>()) Junk.Add(new Junk(j));
            // War marks are added one by one, and each addition raises StatStrength.
            foreach (var w in token["WarMarks"].GetValues<Token>()) WarMarks.Add(new WarMark(w));
        }
        #endregion
    }
}
