/*
 * Keeps every active buff on the planet's giants, civilizations, mines, flora, animal sources,
 * patches and patch fertility boosts in one list, pairing each buff with an action that removes it
 * from the collection that owns it. The constructor registers the owners that already exist and
 * subscribes to their collection events, so buffs added later are also given a start time, tracked
 * and started. Each tick updates every tracked buff with its age; a buff whose Update returns true
 * is ended, taken out of its owner collection and compacted out of the list. The ticking flag
 * makes RemoveBuff ignore the removal events that Tick itself causes, so the list is not changed
 * while it is being walked and End is not called a second time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.Model;
using Reus.Model.Buffs;
using Reus.Model.Civilizations;
using Reus.Model.Giants;
using QuaviBex;
using QuaviBex.Extensions;

namespace Reus.Controller
{
    internal class BuffController : StepController
    {
        #region Fields

        /// <summary>
        /// Its GameTime is used both to stamp buff start times and to work out each buff's age in
        /// UpdateBuff.
        /// </summary>
        private readonly Planet planet;
        /// <summary>
        /// Holds one wrapper per started buff; Tick keeps the surviving wrappers in their original
        /// order.
        /// </summary>
        private readonly List<BuffWrapper> wrappers = new List<BuffWrapper>();
        /// <summary>
        /// Set only while Tick runs; RemoveBuff returns early while it is true.
        /// </summary>
        private bool ticking;

        #endregion

        #region Constructors

        public BuffController(Planet planet)
        {
            this.planet = planet;

            // Existing giants have their buffs started before the subscription, so later additions
            // arrive only through OnGiantCollectionChanged.
            planet.Giants.Foreach(AddGiant);
            planet.Giants.CollectionChanged += OnGiantCollectionChanged;

            planet.Civilizations.Foreach(AddCivilization);
            planet.Civilizations.CivilizationAdded += OnCivilizationAdded;
            planet.Civilizations.CivilizationRemoved += OnCivilizationRemoved;

            planet.Mines.Mines.CollectionChanged += OnNatureAssetCollectionChanged;
            planet.Flora.FloraAssets.CollectionChanged += OnNatureAssetCollectionChanged;
            planet.Animals.Sources.CollectionChanged += OnNatureAssetCollectionChanged;


            planet.Mines.Mines.Foreach(AddNatureAsset);
            planet.Flora.FloraAssets.Foreach(AddNatureAsset);
            planet.Animals.Sources.Foreach(AddNatureAsset);


            // For each patch, buffs on its current fertility boost are started first, then its own
            // buffs, and both buff collections are subscribed.
            planet.Surface.Foreach(p =>
                                       {
                                           AddPatchBoosts(p.Boost);
                                           AddPatchBuff(p);
                                       });
            // Registers a boost that is assigned to a patch after construction.
            planet.Surface.Foreach(p => p.PropertyChanged[PatchProperties.Boost] +=
                                        OnPatchBoostChanged);
        }

        #endregion

        #region Methods

        #region Public

        public void AddPatchBuff(Patch patch)
        {
            // Existing buffs are started before subscribing, so they are not started twice through
            // the event.
            patch.Buffs.Foreach(b => { AddPatchBuff(b, patch.Buffs); });
            patch.Buffs.CollectionChanged += OnPatchBuffCollectionChanged;
        }

        public void AddPatchBuff(IPatchBuff buff, ObservableCollection<IPatchBuff> buffs)
        {
            var bw = new BuffWrapper();
            bw.Buff = buff;
            // A zero StartTime counts as not yet set; a buff that already has a nonzero StartTime
            // keeps it, so its age is measured from that earlier time.
            if (buff.StartTime == TimeSpan.Zero) buff.StartTime = planet.GameTime;
            // The lambda captures the owning collection, so Tick can take an expired buff out of
            // it without knowing which owner it came from.
            bw.Remove = () => buffs.Remove(buff);
            wrappers.Add(bw);
            // Start runs after the wrapper is in the list, so the buff is already tracked when it
            // starts.
            bw.Buff.Start();
        }

        public void OnPatchBuffCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                e.NewItems.OfType<IPatchBuff>().Foreach(buff => AddPatchBuff(buff, (ObservableCollection<IPatchBuff>) sender));

            if (e.OldItems != null)
                if (!ticking) e.OldItems.OfType<IPatchBuff>().Foreach(RemoveBuff);
        }

        public void AddPatchBoosts(FertilityBoost boost)
        {
            // A patch with no boost has no fertility buffs to track.
            if (boost == null) return;

            boost.Buffs.Foreach(b => AddFertilityBuff(b, boost.Buffs));
            boost.Buffs.CollectionChanged += OnFertilityBuffsCollectionChanged;
        }

        public void OnPatchBoostChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
        {
            var patch = (Patch) sender;

            // Only a non-null new boost is registered; setting Boost to null does nothing here.
            if (patch.Boost != null) AddPatchBoosts(patch.Boost);
        }

        public void OnFertilityBuffsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only added fertility buffs are handled; the sender is the boost's buff collection
            // and becomes the target of the wrapper's Remove action.
            if (e.NewItems != null)
                e.NewItems.OfType<IFertilityBuff>().Foreach(buff => AddFertilityBuff(buff, (ObservableCollection<IFertilityBuff>) sender));
        }

        public void AddFertilityBuff(IFertilityBuff buff, ObservableCollection<IFertilityBuff> buffs)
        {
            var bw = new BuffWrapper();
            bw.Buff = buff;
            if (buff.StartTime == TimeSpan.Zero) buff.StartTime = planet.GameTime;
            bw.Remove = () => buffs.Remove(buff);
            wrappers.Add(bw);
            bw.Buff.Start();
        }

        public void AddCivilization(Civilization civilization)
        {
            civilization.Buffs.Foreach(b => AddCivilizationBuff(b, civilization.Buffs));
            civilization.Buffs.CollectionChanged += OnCivilizationBuffCollectionChanged;
        }

        public void AddCivilizationBuff(ICivilizationBuff buff, ObservableCollection<ICivilizationBuff> buffs)
        {
            var bw = new BuffWrapper();
            bw.Buff = buff;
            if (buff.StartTime == TimeSpan.Zero) buff.StartTime = planet.GameTime;
            bw.Remove = () => buffs.Remove(buff);
            wrappers.Add(bw);
            bw.Buff.Start();
        }

        public void RemoveCivilization(Civilization civilization)
        {
            // Only stops listening for new buffs; wrappers for this civilization's buffs stay in
            // the list and keep updating until they expire.
            civilization.Buffs.CollectionChanged -= OnCivilizationBuffCollectionChanged;
        }

        public void OnCivilizationBuffCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                e.NewItems.OfType<ICivilizationBuff>().Foreach(buff => AddCivilizationBuff(buff, (ObservableCollection<ICivilizationBuff>) sender));
            // A buff removed from outside a tick is ended at once through RemoveBuff.
            if (e.OldItems != null)
                e.OldItems.OfType<ICivilizationBuff>().Foreach(RemoveBuff);
        }

        private void OnCivilizationAdded(object sender, CivilizationEventArgs e)
        {
            if (e.Civilization != null)
                AddCivilization(e.Civilization);
        }

        private void OnCivilizationRemoved(object sender, CivilizationEventArgs e)
        {
            if (e.Civilization != null)
                RemoveCivilization(e.Civilization);
        }

        /// <summary>
        /// Sends added civilizations to AddCivilization and removed ones to RemoveCivilization.
        /// </summary>
        public void OnCivilizationCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                e.NewItems.OfType<Civilization>().Foreach(AddCivilization);

            if (e.OldItems != null)
                e.OldItems.OfType<Civilization>().Foreach(RemoveCivilization);
        }

        public void AddGiant(Giant giant)
        {
            giant.Buffs.Foreach(b => AddGiantBuff(b, giant.Buffs));
            giant.Buffs.CollectionChanged += OnGiantBuffCollectionChanged;
        }

        public void AddGiantBuff(IGiantBuff buff, ObservableCollection<IGiantBuff> buffs)
        {
            var bw = new BuffWrapper();
            bw.Buff = buff;
            if (buff.StartTime == TimeSpan.Zero) buff.StartTime = planet.GameTime;
            bw.Remove = () => buffs.Remove(buff);
            wrappers.Add(bw);
            bw.Buff.Start();
        }

        public void RemoveGiant(Giant giant)
        {
            // As with civilizations, the giant's buffs that are already tracked are not ended
            // here.
            giant.Buffs.CollectionChanged -= OnGiantBuffCollectionChanged;
        }

        public void OnGiantBuffCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                e.NewItems.OfType<IGiantBuff>().Foreach(buff => AddGiantBuff(buff, (ObservableCollection<IGiantBuff>) sender));
            if (e.OldItems != null)
                e.OldItems.OfType<IGiantBuff>().Foreach(RemoveBuff);
        }

        public void OnGiantCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                e.NewItems.OfType<Giant>().Foreach(AddGiant);

            if (e.OldItems != null)
                e.OldItems.OfType<Giant>().Foreach(RemoveGiant);
        }

        public void AddNatureAsset(NatureAsset asset)
        {
            // Unlike the other owners, this one subscribes before starting the existing buffs;
            // Foreach raises no collection event, so nothing is started twice.
            asset.Buffs.CollectionChanged += OnNatureAssetBuffCollectionChanged;

            asset.Buffs.Foreach(b => AddNatureAssetBuff(b, asset.Buffs));
        }

        public void AddNatureAssetBuff(INatureAssetBuff buff, ObservableCollection<INatureAssetBuff> buffs)
        {
            var bw = new BuffWrapper();
            bw.Buff = buff;
            if (buff.StartTime == TimeSpan.Zero) buff.StartTime = planet.GameTime;
            bw.Remove = () => buffs.Remove(buff);
            wrappers.Add(bw);
            bw.Buff.Start();
        }

        public void RemoveNatureAsset(NatureAsset asset)
        {
            asset.Buffs.CollectionChanged -= OnNatureAssetBuffCollectionChanged;
        }

        public void OnNatureAssetBuffCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                e.NewItems.OfType<INatureAssetBuff>().Foreach(buff => AddNatureAssetBuff(buff, (ObservableCollection<INatureAssetBuff>) sender));
            if (e.OldItems != null)
                e.OldItems.OfType<INatureAssetBuff>().Foreach(RemoveBuff);
        }

        public void OnNatureAssetCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                e.NewItems.OfType<NatureAsset>().Foreach(AddNatureAsset);

            if (e.OldItems != null)
                e.OldItems.OfType<NatureAsset>().Foreach(RemoveNatureAsset);
        }

        /// <summary>
        /// Handles old items before new ones, so a replaced buff is ended before its replacement is
        /// started.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                e.OldItems.OfType<IBuff>().Foreach(RemoveBuff);
            if (e.NewItems != null)
                e.NewItems.OfType<IBuff>().Foreach(AddBuff);
        }

        #endregion

        #region Private


        private void AddBuff(IBuff buff)
        {
            var bw = new BuffWrapper {Buff = buff};
            // Unlike the typed Add methods, this always overwrites StartTime with the current game
            // time.
            bw.Buff.StartTime = planet.GameTime;
            wrappers.Add(bw);
            bw.Buff.Start();
        }

        private void RemoveBuff(IBuff buff)
        {
            // During Tick, expired wrappers are removed by compaction, and End has already been
            // called in UpdateBuff.
            if (ticking) return;

            // Matches by reference and takes the first match only.
            BuffWrapper wrapper = wrappers.FirstOrDefault(w => w.Buff == buff);

            if (wrapper != null)
            {
                wrappers.Remove(wrapper);
                // The wrapper leaves the list before End runs, so the buff is not updated again.
                wrapper.Buff.End();
            }
        }

        #endregion

        #region Overrides

        protected override void Tick(GameTime gameTime)
        {
            ticking = true;

            // j is the write index for wrappers that survive. With [A, B, C] where only B expires:
            // A stays at 0 (j=1), B is skipped, C is copied to 1 (j=2), then RemoveRange(2, 1)
            // leaves [A, C].
            int j = 0;
            for (int i = 0; i < wrappers.Count; i++)
            {
                BuffWrapper wrapper = wrappers[i];
                if (!UpdateBuff(wrapper, gameTime)) wrappers[j++] = wrapper;
            }

            // Trims the leftover tail only when at least one buff expired.
            if (j != wrappers.Count) wrappers.RemoveRange(j, wrappers.Count - j);
            ticking = false;
        }

        private bool UpdateBuff(BuffWrapper buffWrapper, GameTime gameTime)
        {
            // The GameTime passed in carries the buff's age as its total time. For example, with
            // planet time 50s and StartTime 42s the buff sees 8s, along with this tick's elapsed
            // time.
            if (buffWrapper.Buff.Update(new GameTime(planet.GameTime - buffWrapper.Buff.StartTime,
                                                     gameTime.ElapsedGameTime,
                                                     gameTime.IsRunningSlowly)))
            {
                // End runs before Remove; Remove raises the owner's collection event, which
                // reaches RemoveBuff and is ignored because ticking is true.
                buffWrapper.Buff.End();
                buffWrapper.Remove();
                // Returning true leaves this wrapper out of the compacted list.
                return true;
            }

            return false;
        }

        #endregion

        #endregion

        #region Properties

        #region Overrides

        public override float TickRate
        {
            get { return 0.1f; }
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Pairs a buff with the action that removes it from the collection that owns it.
    /// </summary>
    internal class BuffWrapper
    {
        #region Properties

        public Action Remove { get; set; }
        public IBuff Buff { get; set; }

        #endregion
    }
}
