/*
 * Models an animal source that sits on a patch, owns the animals it spawns, and boosts the patches
 * within a changeable range around it. The constructor and Deserialize both seed the range from
 * the definition and build a spawn policy; Deserialize also restores the saved animals before
 * building that policy. When placed, the source registers itself as its patch's animal source,
 * creates a death connector and picks which evolutions to advertise. NatureAsset calls AddBoosts
 * when the asset is added and RemoveBoosts when it is removed, and between those calls range
 * changes move boosts onto or off individual patches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Reus.IO;
using Reus.Model.Animals.SpawnPolicies;
using Reus.Model.Aspects;
using Reus.Model.AssetRules;
using Reus.Model.Flora;
using Reus.Model.Requirements;
using QuaviBex.Extensions;
using System.Linq;
using System.Runtime.InteropServices;

namespace Reus.Model.Animals
{
    [Guid("4DA81090-80AC-4BD6-8149-2D39AF61DF68")]
    public class AnimalSourceAsset : NatureAsset, INotifyPropertyChanged<AnimalSourceProperties>
    {
        /// <summary>
        /// Patches that currently carry this source's boosts. It is set in AddBoosts and diffed on
        /// every range change, and stays null until AddBoosts first runs, so GetRange returns null
        /// before then.
        /// </summary>
        private Patch[] boostedRange;
        /// <summary>
        /// Subscribers are told about AnimalSourceProperties.Range whenever the range chain
        /// changes, through the handler added in InitializeRange.
        /// </summary>
        private readonly PropertyChangedEventCollection<AnimalSourceProperties> propertyChangedEvents = new PropertyChangedEventCollection<AnimalSourceProperties>();
        /// <summary>
        /// Narrows the base definition; the cast relies on the asset having been built or loaded
        /// with an AnimalDefinition.
        /// </summary>
        public AnimalDefinition Definition
        {
            get
            {
                return (AnimalDefinition)base.Definition;
            }
        }

        /// <summary>
        /// Starts at 0 until InitializeRange sets the definition's range as its initial value;
        /// CalculateRange truncates the value to a whole patch radius.
        /// </summary>
        private readonly ValueChain range = new ValueChain(0);
        public ValueChain Range
        {
            get
            {
                return this.range;
            }
        }
        /// <summary>
        /// AttackBehavior divides the source's damage by this collection's count.
        /// </summary>
        public ObservableCollection<Animal> Animals { get; private set; }
        public IAnimalSpawnPolicy SpawnPolicy { get; private set; }
        protected override bool CanHaveGenes { get { return true; } }

        /// <summary>
        /// Null until OnAdded creates it, and null again once OnRemoved disposes it.
        /// </summary>
        public IDeathConnector DeathConnector
        {
            get
            {
                return this.assetDeathConnector;
            }
        }

        
        /// <summary>
        /// The base constructor has already applied the definition. The spawn policy is created
        /// last, with Token.Null for fresh state, so Animals and the range already exist when it
        /// receives this source.
        /// </summary>
        public AnimalSourceAsset(AnimalDefinition definition, ScalableAssetStatWrapper levelBonusses, IEnumerable<IAspectHandleProvider> geneHandles, bool isEvolution = false)
            : base(NatureAssetType.Animals, definition, levelBonusses, geneHandles, isEvolution)
        {
            Animals = new ObservableCollection<Animal>();
            InitializeRange(definition);
            this.SpawnPolicy = definition.SpawnPolicyFactory.CreateSpawnPolicy(this, Token.Null);
        }

        /// <summary>
        /// Used for loading; the definition, range, animals and spawn policy stay unset until
        /// Deserialize runs.
        /// </summary>
        protected AnimalSourceAsset()
            : base(NatureAssetType.Animals)
        {
        }
 
        /// <summary>
        /// The definition is stored by name and looked up again in ModelSettings.AnimalDefinitions
        /// on load.
        /// </summary>
        public override Token Serialize()
        {
            TokenDictionary vals = (TokenDictionary)base.Serialize();
            vals.Add("Definition", Definition.Name);
            vals.Add("SpawnPolicy", SpawnPolicy);
            vals.Add("Animals", new TokenList(Animals));
            

            return vals;
        }

        public override void Deserialize(Token token, Planet planet)
        {
            base.Deserialize(token, planet);
            // The base Deserialize restores only health, flags, spawn time and level bonuses, so
            // stats and MaxHealth are rebuilt from the looked-up definition here.
            var animalDefinition = ModelSettings.Instance.AnimalDefinitions[token.GetValue<string>("Definition", "")];
            this.InitializeFromDefinition(animalDefinition);
            
            // On this path the constructor never ran, so this is the only subscription forwarding
            // range changes.
            this.InitializeRange(animalDefinition);

            Animals = new ObservableCollection<Animal>();
            var animalsList = token["Animals"] as TokenList;
            if (animalsList != null)
            {
                foreach (var animal in animalsList)
                    Animals.Add(new Animal(planet, this, animal));
            }


            // Built after the animals are restored, and given its own saved token.
            this.SpawnPolicy = Definition.SpawnPolicyFactory.CreateSpawnPolicy(this, token["SpawnPolicy"]);

            // Genes are restored last; NatureAsset.OnAdded reattaches them to the patch while the
            // planet is still deserializing.
            DeserializeGenes(token);
            OnDeserialized();
        }

        private void InitializeRange(AnimalDefinition definition)
        {
            this.range.InitialValue = definition.Range;
            // Every change to the range chain is reported as a Range property change on this
            // source.
            this.range.PropertyChanged += (s, e) => this.propertyChangedEvents.InvokePropertyChanged(this, AnimalSourceProperties.Range);
        }

        private IDeathConnector assetDeathConnector;

        protected internal override void OnAdded(Patch patch, AssetSlot slot, Asset previousAsset)
        {
            base.OnAdded(patch, slot, previousAsset);

            // This isn't really possible to save and load, so set it manually here.
            patch.AnimalSource = this;

            this.ActivateSynergies();
            
            // Disposed and cleared again in OnRemoved.
            this.assetDeathConnector = new NatureAssetDeathConnector(this, this.Planet, this.Patch);

            // Only evolutions with Advertise of 0 or more whose target asset is not globally
            // locked are advertised. Assigning through the base setter hooks their availability
            // events.
            this.AdvertisedEvolutions = this.Definition.Evolutions
                .Where(e => e.Advertise >= 0 && !e.Asset.IsGloballyLocked)
                .Select(e => (INatureAssetEvolutionAdvertiser)new AnimalEvolutionAdvertiser(this, e))
                .ToArray();
        }

        /// <summary>
        /// The connector is disposed first, and the patch must still point at this source;
        /// otherwise it throws before any base cleanup runs.
        /// </summary>
        protected internal override void OnRemoved(Asset newAsset)
        {
            if (this.assetDeathConnector != null)
            {
                this.assetDeathConnector.Dispose();
                this.assetDeathConnector = null;
            }
            if (this.Patch.AnimalSource != this)
            {
                throw new InvalidOperationException();
            }

            this.Patch.AnimalSource = null;
            base.OnRemoved(newAsset);
        }

        /// <summary>
        /// X is the patch centre as a fraction of the planet's patch count and Y is mid-height. For
        /// example, patch 3 of 40 gives (3.5 / 40, 0.5) = (0.0875, 0.5).
        /// </summary>
        public void SpawnAnimal()
        {
            var animal = new Animal(this.Planet, this, Token.Null);
            animal.Position = new Vector2((this.Patch.Index + 0.5f) / this.Planet.PlanetPatchCount, 0.5f);
            this.Animals.Add(animal);
        }
        
        /// <summary>
        /// Returns the cached set from the last AddBoosts or range change without recalculating it.
        /// </summary>
        public Patch[] GetRange()
        {
            return this.boostedRange;
        }

        /// <summary>
        /// Boosts every patch within the current range, then listens for range changes;
        /// RemoveBoosts drops the listener.
        /// </summary>
        protected override void AddBoosts()
        {
            this.boostedRange = this.CalculateRange();
            this.boostedRange.Foreach((Patch patch) => this.AddBoosts(patch));
            this.Range.PropertyChanged += OnRangeChanged;
        }

        /// <summary>
        /// Only the difference is applied. If the old set is {A, B, C} and the new one is {B, C,
        /// D}, A loses its boosts, D gains them, and B and C are left alone.
        /// </summary>
        private void OnRangeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var newRange = CalculateRange();
            this.boostedRange.Except(newRange).Foreach(RemoveBoosts);
            newRange.Except(this.boostedRange).Foreach(AddBoosts);
            this.boostedRange = newRange;
        }

        private Patch[] CalculateRange()
        {
            // The cast truncates the range value, so 2.7 becomes a radius of 2.
            return this.Patch.GetRange((int)this.Range.Value).ToArray();
        }
        
         protected override void RemoveBoosts()
         {
            // Unsubscribing first means a range change during removal cannot add boosts back.
            this.Range.PropertyChanged -= OnRangeChanged;
            this.boostedRange.Foreach(p => this.RemoveBoosts(p));
        }
        
        public IPropertyChangedEventCollection<AnimalSourceProperties> PropertyChanged
        {
            get { return this.propertyChangedEvents; }
        }
    }
}
