/*
 * Models one patch of a planet's surface as a ring of patches: it stores terrain inputs
 * (elevation, water, swampiness, wasteland flag), ownership, assets, buffs and several value
 * chains, and raises per-property change events through a shared event collection. The terrain
 * type is derived lazily in two cached stages: CalculatedType comes from this patch's own terrain,
 * and Type adjusts it using the CalculatedType of both neighbours. Setters that touch terrain call
 * InvalidateType, which clears these caches here and on nearby patches. Because of that, Next and
 * Previous must be linked before any such setter or Deserialize runs. Serialize and Deserialize
 * move the persistent state through a token dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Reus.Model.Animals;
using Reus.Model.Aspects;
using Reus.Model.Buffs;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Challenges;
using Reus.Model.Mines;
using Reus.Settings.Model;
using QuaviBex;
using QuaviBex.Extensions;
using Reus.IO;
using Reus.Settings.Model.Ambassadors;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Reus.Model
{
    public class Patch : INotifyPropertyChanged<PatchProperties>, ITriggerable, ISerializable, IDeserializeInto
    {
        /// <summary>
        /// Elevations above this value make CalculatedType a mountain; exactly 6 still counts as
        /// land.
        /// </summary>
        public const float MountainHeightThreshold = 6f;
        public const float MaxPatchHeight = 20f;

        public event EventHandler<TriggeredEventArgs> Triggered;

        /// <summary>
        /// Copying the delegate to a local first means a handler that unsubscribes between the null
        /// check and the call cannot cause a null invocation.
        /// </summary>
        private void OnTriggered(TriggeredEventArgs args)
        {
            EventHandler<TriggeredEventArgs> evt = Triggered;
            if (evt != null) evt(this,args);
        }

        #region Fields
        /// <summary>
        /// Changes to mechanics, valuables, abundance and danger are forwarded as patch property
        /// events by the constructor; flora is handled differently, through the Flora setter.
        /// </summary>
        private readonly ValueChain abundance;
        private readonly ValueChain mechanics;
        private readonly ValueChain valuables;
        private readonly ValueChain danger;
        private readonly ValueChain flora;
        private readonly int index;
        private readonly SlotManager slotManager;

        /// <summary>
        /// Second cache stage: CalculatedType adjusted by the neighbours' types, valid only while
        /// actualTypeValid is set.
        /// </summary>
        private PatchType actualType;
        private volatile bool actualTypeValid;

        /// <summary>
        /// First cache stage: the type derived from this patch's own elevation, water and wasteland
        /// flag.
        /// </summary>
        private PatchType calculatedPatchType;
        private volatile bool calculatedTypeValid;

        private bool isWasteland;
        private bool isPatchLocked;
        private float elevation;
        /// <summary>
        /// Last seen value of Water &gt; 0, kept so InvalidateFertility can detect the moment water
        /// appears or disappears.
        /// </summary>
        private bool fertile;
        private int lakeLevel;
        private Civilization owner;
        private AnimalSourceAsset source;
        private CivChallenge challenge;
        private int water;
        private float swampiness;
        private readonly List<IPatchItem> patchItems;
        /// <summary>
        /// Fixed at construction, for example index 3 of 40 patches gives 0.075 here and 3.5 / 40 =
        /// 0.0875 for the centre index.
        /// </summary>
        private readonly float relativeIndex;
        private readonly float relativeCenterIndex;
        private MineAsset mine;
        private FloraAsset floraAsset;
        private PatchType fertileType;
        private AmbassadorLevelUpgrade upgrade = AmbassadorLevelUpgrade.None;
        private readonly PropertyChangedEventCollection<PatchProperties> propertyChangedEvents = new PropertyChangedEventCollection<PatchProperties>();
        private Ambassador ambassador;
        private FertilityBoost boost;
        private TimeSpan lastEvolutionTime = TimeSpan.Zero;
        /// <summary>
        /// Animal sources and flora assets whose influence reaches this patch; the flora list
        /// drives the Flora value.
        /// </summary>
        private readonly ObservableCollection<AnimalSourceAsset> influencingAnimalSources = new ObservableCollection<AnimalSourceAsset>();
        private readonly ObservableCollection<FloraAsset> influencingFloraAssets = new ObservableCollection<FloraAsset>();
        private ObservableCollection<IPatchBuff> buffs = new ObservableCollection<IPatchBuff>();
        #endregion

        /// <summary>
        /// The constructor writes fields directly where it can, because the property setters call
        /// InvalidateType, which would dereference Next and Previous before they are linked.
        /// </summary>
        public Patch(Surface surface, int index) {
            Surface = surface;
            this.index = index;
            this.slotManager = new SlotManager(this);
            // Set through the field, not the property, so no invalidation runs while the
            // neighbours are still null.
            isWasteland = true;
            Owner = null;
            // Float division, so a Surface.Count of zero yields Infinity, or NaN for index 0,
            // rather than throwing.
            relativeIndex = (float)index / Surface.Count;
            relativeCenterIndex = (index + 0.5f)/Surface.Count;
            GrowthSpeed = 1.0f;

            flora = new ValueChain(0);
            mechanics = new ValueChain(0);
            valuables = new ValueChain(0);
            abundance = new ValueChain(0);
            danger = new ValueChain(0);
            ApathyRR = new ValueChain(0);
            GreedRR = new ValueChain(0);
            ToxicityRR = new ValueChain(0);

            patchItems = new List<IPatchItem>();
            Obstacles = new List<IObstacle>();
            fertileType = PatchType.Wasteland;
            // Flora is not wired here; its changes are raised by the Flora setter when the
            // influencing flora assets change.
            this.mechanics.PropertyChanged += (o,e) =>  this.propertyChangedEvents.InvokePropertyChanged(this, PatchProperties.Mechanics);
            this.valuables.PropertyChanged += (o, e) => this.propertyChangedEvents.InvokePropertyChanged(this, PatchProperties.Valuables);
            this.abundance.PropertyChanged += (o, e) => this.propertyChangedEvents.InvokePropertyChanged(this, PatchProperties.Abundance);
            this.danger.PropertyChanged += (o, e) => this.propertyChangedEvents.InvokePropertyChanged(this, PatchProperties.Danger);

            // Watching its own Boost property lets the patch subscribe to the buff list of each
            // newly assigned boost.
            this.PropertyChanged[PatchProperties.Boost] += OnBoostChanged;
            this.influencingFloraAssets.CollectionChanged += OnInfluencingFloraAssetsChanged;
        }

        /// <summary>
        /// Runs after Boost changes and hooks the new boost's buff collection, so that emptying it
        /// can drop the boost.
        /// </summary>
        public void OnBoostChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
        {
            if (Boost != null)
            {
                boost.Buffs.CollectionChanged += OnFertilityBuffCollectionChanged;

            }
        }

        public void OnFertilityBuffCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // For example, if the last buff is removed from a boost with RemoveWhenNoBuffs set,
            // Boost becomes null and raises a Boost change.
            if (boost != null && boost.Buffs.Count == 0 && boost.RemoveWhenNoBuffs) Boost = null;
        }

        /// <summary>
        /// Enums are stored as bytes and the evolution time as ticks. BoostData is written only
        /// when a boost exists. Each buff's own token also carries the buff object under "__Data",
        /// so Deserialize can get the instance back and let it read its fields.
        /// </summary>
        public Token Serialize()
        {
            TokenDictionary token = new TokenDictionary();
            token.Add("Elevation", Elevation);
            token.Add("Water", Water);
            token.Add("Slots", this.slotManager);
            token.Add("FertileType", (byte)FertileType);
            token.Add("IsWasteland", IsWasteland);
            token.Add("Upgrade", (byte)this.upgrade);
            token.Add("LastEvolutionTime", lastEvolutionTime.Ticks);
            if (Boost != null) token.Add("BoostData", Boost.Serialize());
            token.Add("Buffs", new TokenList(Buffs.Select(b =>
                {
                    TokenDictionary t = (TokenDictionary) b.Serialize();
                    t.Add("__Data", b);
                    return t;
                })));
            return token;
        }

        /// <summary>
        /// Elevation and water are written to the fields directly, so no events fire, and fertile
        /// is synced to water so that a later InvalidateFertility sees no false transition. Missing
        /// optional keys fall back to defaults: Upgrade None, evolution time zero, FertileType
        /// Wasteland and IsWasteland true.
        /// </summary>
        public void Deserialize(Token token)
        {
            elevation = token["Elevation"].GetValue<float>();
            water = token["Water"].GetValue<int>();
            fertile = water > 0;

            upgrade = (AmbassadorLevelUpgrade)token.GetValue<byte>("Upgrade",(byte)AmbassadorLevelUpgrade.None);
            lastEvolutionTime = TimeSpan.FromTicks(token.GetValue<long>("LastEvolutionTime", 0));
            fertileType = (PatchType)token.GetValue<byte>("FertileType", (byte)PatchType.Wasteland);
            // Uses the property, so a change here already calls InvalidateType, which needs the
            // neighbours linked.
            IsWasteland = token.GetValue<bool>("IsWasteland", true);
            slotManager.Deserialize(token["Slots"]);

            // A boost is rebuilt only when BoostData holds values; assigning it through Boost also
            // hooks its buff list via OnBoostChanged.
            if (token["BoostData"].HasValues)
            {
                FertilityBoost boost = new FertilityBoost();
                boost.Deserialize(token["BoostData"]);
                Boost = boost;
            }

            // Entries under "BoostBuffs" are restored the same way as "Buffs": the stored buff
            // object reads its own fields, receives this patch, and is added to Buffs.
            token["BoostBuffs"].GetValues<Token>().Foreach(b =>
            {
                IPatchBuff buff = b.GetValue<IPatchBuff>("__Data");
                buff.Deserialize(b, this);
                Buffs.Add(buff);
            });

            token["Buffs"].GetValues<Token>().Foreach(b =>
            {
                IPatchBuff buff = b.GetValue<IPatchBuff>("__Data");
                buff.Deserialize(b, this);
                Buffs.Add(buff);
            });
            // Clears the cached types so they are recomputed from the loaded fields on the next
            // read.
            InvalidateType();
        }

        #region Events

        /// <summary>
        /// Subscribes to the flora chain of each added asset and unsubscribes from each removed
        /// one, then recomputes Flora, so later changes to an asset's flora keep this patch
        /// current.
        /// </summary>
        private void OnInfluencingFloraAssetsChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (e.NewItems != null) {
                e.NewItems.Cast<FloraAsset>().Foreach(a => a.Flora.PropertyChanged += OnFloraAssetFloraChanged);
            }
            if (e.OldItems != null) {
                e.OldItems.Cast<FloraAsset>().Foreach(a => a.Flora.PropertyChanged -= OnFloraAssetFloraChanged);
            }
            InvalidateFlora();
        }

        private void OnFloraAssetFloraChanged(object sender, PropertyChangedEventArgs e) {
            InvalidateFlora();
        }

        /// <summary>
        /// Takes the highest flora value among influencing assets, truncated to int. For example,
        /// values 2.7 and 4.2 give 4, and no assets give 0.
        /// </summary>
        private void InvalidateFlora() {
            Flora = InfluencingFloraAssets.Any()
                        ? (int)InfluencingFloraAssets.Max(f => f.Flora.Value)
                        : 0;
        }
        #endregion

        #region Properties

        public Surface Surface {
            get; private set;
        }

        public ObservableCollection<IPatchBuff> Buffs {
            get { return buffs; }
            private set { buffs = value; }
        }

        public Planet Planet {
            get { return Surface.Planet; }
        }

        /// <summary>
        /// SpecialAsset is derived from this value, so a change raises both properties; the Mine
        /// and FloraAsset setters do the same.
        /// </summary>
        public AnimalSourceAsset AnimalSource {
            get { return source; }
            internal set {
                if (source != value) {
                    source = value;
                    propertyChangedEvents.InvokePropertyChanged(this, PatchProperties.AnimalSource);
                    propertyChangedEvents.InvokePropertyChanged(this, PatchProperties.SpecialAsset);
                }
            }
        }

        /// <summary>
        /// One change raises both the AmbassadorLevelUpgrade and the Upgrade property ids.
        /// </summary>
        public AmbassadorLevelUpgrade AmbassadorLevelUpgrade
        {
            get { return upgrade; }
            set {
                if (upgrade != value) {
                    upgrade = value;
                    propertyChangedEvents.InvokePropertyChanged(this, PatchProperties.AmbassadorLevelUpgrade);
                    propertyChangedEvents.InvokePropertyChanged(this, PatchProperties.Upgrade);
                }
            }
        }

        public Ambassador Ambassador {
            get { return ambassador; }
            internal set {
                if (ambassador != value) {
                    ambassador = value;
                    propertyChangedEvents.InvokePropertyChanged(this, PatchProperties.Ambassador);
                }
            }
        }

        public MineAsset Mine {
            get { return mine; }
            internal set {
                if (mine != value) {
                    mine = value;
                    propertyChangedEvents.InvokePropertyChanged(this, PatchProperties.Mine);
                    propertyChangedEvents.InvokePropertyChanged(this, PatchProperties.SpecialAsset);
                }
            }
        }

        public FloraAsset FloraAsset {
            get { return floraAsset; }
            internal set {
                if (floraAsset != value) {
                    floraAsset = value;
                    propertyChangedEvents.InvokePropertyChanged(this, PatchProperties.FloraAsset);
                    propertyChangedEvents.InvokePropertyChanged(this, PatchProperties.SpecialAsset);
                }
            }
        }

        /// <summary>
        /// Precedence is flora asset, then mine, then animal source, so a patch holding both a
        /// flora asset and a mine reports the flora asset.
        /// </summary>
        public NatureAsset SpecialAsset {
            get {
                return FloraAsset as NatureAsset ?? Mine as NatureAsset ?? AnimalSource;
            }
        }

        public bool HasSpecialAsset {
            get { return SpecialAsset != null; }
        }

        [ContentSerializerIgnore]
        public ObservableCollection<AnimalSourceAsset> InfluencingAnimalSources {
            get { return this.influencingAnimalSources; }
        }

        [ContentSerializerIgnore]
        public ObservableCollection<FloraAsset> InfluencingFloraAssets {
            get { return this.influencingFloraAssets; }
        }

        /// <summary>
        /// Obstacles combined with those of the direct neighbours by ObstaclesInRange.
        /// </summary>
        public List<IObstacle> Obstacles { get; set; }

        public SlotManager Slots {
            get { return slotManager; }
        }

        public Civilization Owner
        {
            get {
                return owner;
            }
            set {
                if (owner != value) {
                    owner = value;
                    propertyChangedEvents.InvokePropertyChanged(this, PatchProperties.Owner);
                }
            }
        }

        /// <summary>
        /// True when the owner's signed distance to this index lies strictly inside
        /// ±Civilization.Radius. With a radius of 2, distances -1, 0 and 1 qualify.
        /// </summary>
        public bool IsCityCenter {
            get {
                if (Owner == null)
                    return false;

                int distance = this.Owner.GetSignedDistance(Index);

                return distance < Civilization.Radius && distance > -Civilization.Radius;
            }
        }

        public TimeSpan LastEvolutionTime {
            get { return lastEvolutionTime; }
            set { lastEvolutionTime = value; }
        }

        /// <summary>
        /// Type and InvalidateType dereference Next and Previous, and their own neighbours, with no
        /// null checks.
        /// </summary>
        public Patch Next {
            get; internal set;
        }

        public Patch Previous {
            get; internal set;
        }

        public float GrowthSpeed {
            get; set;
        }

        public int Index {
            get { return index; }
        }

        public float RelativeIndex {
            get { return relativeIndex; }
        }

        public float RelativeCenterIndex {
            get { return relativeCenterIndex; }
        }

        /// <summary>
        /// Order matters: the caches are cleared first, then InvalidateFertility may reset
        /// FertileType when water starts, and only then is Water raised.
        /// </summary>
        public int Water {
            get { return water; }
            set {
                if (water == value) return;

                water = value;
                InvalidateType();
                InvalidateFertility();
                propertyChangedEvents.InvokePropertyChanged(this, PatchProperties.Water);
            }
        }

        public float Swampiness {
            get { return swampiness; }
            set {
                // The assignment inside the comparison stores the new value first. A change under
                // 0.01 is kept but raises no event and no invalidation; for example, going from
                // 0.5 to 0.505 is stored silently.
                if (Math.Abs(swampiness - (swampiness = value)) < 0.01f) return;

                InvalidateType();
                propertyChangedEvents.InvokePropertyChanged(this, PatchProperties.Swampiness);
            }
        }

        /// <summary>
        /// A locked patch returns its locked type. Otherwise the cached value is reused until
        /// InvalidateType clears it. The neighbours' CalculatedType is read, not their Type, so
        /// evaluating it does not recurse around the ring.
        /// </summary>
        public PatchType Type {
            get {
                if (isPatchLocked) return actualType;

                if (actualTypeValid) return actualType;
                actualTypeValid = true;

                // A patch between ocean and mountains is considered a mountain too
                if ((Next.CalculatedType == PatchType.Ocean && Previous.CalculatedType == PatchType.Mountain) || (Next.CalculatedType == PatchType.Mountain && Previous.CalculatedType == PatchType.Ocean))
                    return actualType = PatchType.Mountain;

                return actualType = CalculatedType;
            }
        }

        /// <summary>
        /// With water present, the value is taken, the caches are invalidated on a real change, and
        /// FertileType is raised even if unchanged. Without water, the value is ignored and the
        /// field silently becomes Wasteland or Grass depending on IsWasteland.
        /// </summary>
        public PatchType FertileType {
            get { return fertileType; }
            set {
                if (Water > 0) {
                    if (fertileType != value) {
                        fertileType = value;
                        InvalidateType();
                    }
                    propertyChangedEvents.InvokePropertyChanged(this, PatchProperties.FertileType);
                }
                else {
                    if (IsWasteland) fertileType = PatchType.Wasteland;
                    else fertileType = PatchType.Grass;
                }
            }
        }

        public float Elevation {
            get { return elevation; }
            set {
                // WaterSplash fires when the patch goes from zero or above to below zero, before
                // the new elevation is stored.
                if (elevation >= 0 && value < 0)
                    Trigger("WaterSplash");

                // Stores the value; invalidation and the event happen only for a change larger
                // than 0.001.
                if (Math.Abs(elevation - (elevation = value)) > 0.001f) {
                    InvalidateType();
                    propertyChangedEvents.InvokePropertyChanged(this, PatchProperties.Elevation);
                }
            }
        }

        /// <summary>
        /// Sets both cache stages and the lock, so Type and CalculatedType then return this type
        /// whatever the terrain does.
        /// </summary>
        public void DebugLockPatchType(PatchType type) {
            actualType = type;
            actualTypeValid = true;

            calculatedPatchType = type;
            calculatedTypeValid = true;

            this.isPatchLocked = true;
        }

        public int Flora {
            get {
                return (int)flora;
            }
            private set {
                // Only the chain's InitialValue is replaced, so modifiers applied to the flora
                // chain stay in place.
                if (this.flora.InitialValue != value) {
                    flora.InitialValue = value;
                    propertyChangedEvents.InvokePropertyChanged(this, PatchProperties.Flora);
                }
            }
        }

        public ValueChain FloraChain {
            get { return flora; }
        }

        /// <summary>
        /// Target is set before the add, so the buff already points at this patch when Buffs raises
        /// its change.
        /// </summary>
        public void AddBuff(IPatchBuff buff) {
            buff.Target = this;
            Buffs.Add(buff);
        }

        /// <summary>
        /// Checks run in order: below zero is Ocean, above the threshold is Mountain, any water
        /// uses FertileType, then Wasteland if still flagged, otherwise Desert. InvalidateFertility
        /// runs first so that FertileType matches the current water.
        /// </summary>
        public PatchType CalculatedType {
            get {
                if (isPatchLocked) return actualType;

                if (calculatedTypeValid) return calculatedPatchType;
                calculatedTypeValid = true;

                this.InvalidateFertility();

                if (Elevation < 0) calculatedPatchType = PatchType.Ocean;
                else if (Elevation > MountainHeightThreshold) calculatedPatchType = PatchType.Mountain;
                else if (Water > 0) calculatedPatchType = FertileType;
                else if (IsWasteland) calculatedPatchType = PatchType.Wasteland;
                else calculatedPatchType = PatchType.Desert;

                // Leaving wasteland is one-way. For example, a wasteland at elevation 7 becomes
                // Mountain and loses the flag, so when lowered to 3 with no water it is Desert.
                // The setter's invalidation also marks the value just returned as stale.
                if (IsWasteland && calculatedPatchType != PatchType.Wasteland) IsWasteland = false;
                return calculatedPatchType;
            }
        }

        /// <summary>
        /// Acts only when Water &gt; 0 flips. When water appears, FertileType resets to Wasteland
        /// or Grass according to IsWasteland; for example, water going from 0 to 3 on a
        /// non-wasteland gives Grass. When water disappears, nothing is done here.
        /// </summary>
        private void InvalidateFertility() {
            if (fertile != (fertile = (Water > 0)))
                if (fertile)
                    if (IsWasteland) FertileType = PatchType.Wasteland;
                    else FertileType = PatchType.Grass;
        }

        public bool IsWasteland {
            get { return isWasteland; }
            set {
                if (isWasteland != value) {
                    isWasteland = value;
                    InvalidateType();
                }
            }
        }

        public ValueChain Danger {
            get { return this.danger; }
        }

        public ValueChain Valuables {
            get { return this.valuables; }
        }

        public ValueChain Mechanics {
            get { return this.mechanics; }
        }

        public ValueChain Abundance {
            get { return this.abundance; }
        }

        public ValueChain ApathyRR { get; private set; }

        public ValueChain GreedRR { get; private set; }

        public ValueChain ToxicityRR { get; private set; }

        /// <summary>
        /// The Boost event raised here is what triggers OnBoostChanged.
        /// </summary>
        public FertilityBoost Boost {
            get { return boost; }
            set {
                if (boost == value) return;

                boost = value;
                propertyChangedEvents.InvokePropertyChanged(this, PatchProperties.Boost);
            }
        }

        /// <summary>
        /// The neighbours' Type reads this patch's CalculatedType, so their second-stage caches are
        /// cleared too, two patches out on each side. Only this patch raises a Type event.
        /// </summary>
        private void InvalidateType() {
            calculatedTypeValid = false;
            actualTypeValid = false;

            Next.actualTypeValid = false;
            Previous.actualTypeValid = false;
            Next.Next.actualTypeValid = false;
            Previous.Previous.actualTypeValid = false;
            propertyChangedEvents.InvokePropertyChanged(this, PatchProperties.Type);
        }
        #endregion

        #region Methods

        /// <summary>
        /// The difference wraps around the ring. With 40 patches, from index 2 to index 38 the raw
        /// difference of 36 exceeds 20 and becomes -4. A difference of exactly half the ring stays
        /// positive.
        /// </summary>
        public int GetSignedDistance(Patch patch) {
            int diff = patch.index - index;

            if (Math.Abs(diff) > Planet.PlanetPatchCount >> 1)
                diff -= Math.Sign(diff) * Planet.PlanetPatchCount;

            return diff;
        }

        public int GetDistance(Patch patch) {
            return Math.Abs(GetSignedDistance(patch));
        }

        /// <summary>
        /// Normalised by Planet.PlanetPatchCount; with an offset of 0.5 it matches
        /// RelativeCenterIndex when that count equals Surface.Count.
        /// </summary>
        public float GetRelativeCoordinate(float patchOffset = 0f) {
            return (index + patchOffset) / Planet.PlanetPatchCount;
        }

        public IEnumerable<Patch> GetRange(int range) {
            return this.Surface.GetRange(this, range);
        }

        public IEnumerable<Patch> GetRadialRange(int range) {
            return this.Surface.GetRadialRange(this, range);
        }

        /// <summary>
        /// Only valuables, mechanics and abundance are mapped; any other property, Danger included,
        /// returns null.
        /// </summary>
        public ValueChain GetValueChain(PatchProperties property) {
            switch (property) {
                case PatchProperties.Valuables:
                    return valuables;
                case PatchProperties.Mechanics:
                    return mechanics;
                case PatchProperties.Abundance:
                    return abundance;
                default:
                    return null;
            }
        }
        #endregion

        #region Sub-Object Getters
        public IPropertyChangedEventCollection<PatchProperties> PropertyChanged {
            get {
                return this.propertyChangedEvents;
            }
        }

        public List<IPatchItem> PatchItems {
            get {
                return patchItems;
            }
        }

        public bool HasChallenge { get { return challenge != null; } }

        public CivChallenge Challenge {
            get { return challenge; }
            set {
                if (challenge != value) {
                    var oldValue = challenge;
                    challenge = value;
                    // HasChallenge is raised only when the challenge goes from null to set or
                    // back, while Challenge is raised on every change.
                    if ((oldValue==null) ^ (challenge==null))
                        propertyChangedEvents.InvokePropertyChanged(this, PatchProperties.HasChallenge);
                    propertyChangedEvents.InvokePropertyChanged(this, PatchProperties.Challenge);
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns the first nature asset in the slots that belongs to this patch and has at least
        /// one aspect, or null.
        /// </summary>
        public NatureAsset GetGeneAsset() {
            return
                Slots.OfType<NatureAsset>()
                     .Where(asset => asset.Patch == this)
                     .FirstOrDefault(n => n.Aspects.Count != 0);
        }

        public void Trigger(TriggeredEventArgs args) {
            OnTriggered(args);
        }

        public void Trigger(String name) {
            OnTriggered(new TriggeredEventArgs(name));
        }

        /// <summary>
        /// Starts from the patch's own valuables, mechanics and abundance. Each influencing source
        /// on another patch subtracts its sum, a source on this patch adds range × 2 × its sum, and
        /// a boost adds 1. For example, an own sum of 3 with a remote source of sum 3 and a boost
        /// gives 1; a local source of range 2 and sum 3 adds 12.
        /// </summary>
        public float GetChallengePatchValue() {
            float rawValue = Valuables + Mechanics + Abundance;
            this.InfluencingAnimalSources.Foreach(s =>
            {
                if (s.Patch != this) rawValue -= s.Valuables + s.Mechanics + s.Abundance;
                else rawValue += s.Range * 2 * (s.Valuables + s.Mechanics + s.Abundance);
            });
            if (Boost != null) rawValue += 1;

            return rawValue;
        }

        /// <summary>
        /// Union drops duplicates and is evaluated lazily, so each enumeration reads the
        /// neighbours' current obstacle lists.
        /// </summary>
        public IEnumerable<IObstacle> ObstaclesInRange {
            get { return this.Obstacles.Union(this.Next.Obstacles).Union(this.Previous.Obstacles); }
        }
    }
}
