namespace Reus.Model.Civilizations
{
    using Microsoft.Xna.Framework;

    using Reus.IO;
    using Reus.Model.Civilizations;
    using Reus.Settings.Model;

    using QuaviBex;
    using QuaviBex.Extensions;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Represents an battalion with different kinds of units.
    /// </summary>
    public class Battalion : Group
    {
        /// <summary>
        /// The maximum number of warriors that can line up side by side before a different rank is created.
        /// </summary>
        private const int MaxRows = 6;

        /// <summary>
        /// ranks[x] is the column at distance x behind the leader; each inner list runs across the
        /// front of that rank.
        /// </summary>
        private readonly List<List<Guy>> ranks = new List<List<Guy>>();

        /// <summary>
        /// The cached formation offset of each guy; this is updated whenever the ranks change.
        /// </summary>
        private readonly Dictionary<Guy, Vector2> positions = new Dictionary<Guy, Vector2>();

        public Battalion(MilitaryGuy leader) : base(leader)
        {
        }

        protected override void InsertItem(int index, Guy guy)
        {
            base.InsertItem(index, guy);
            this.AddGuy(guy);

            // Death is watched so the dead guy's slot can be refilled and he can be removed from
            // the battalion.
            guy.PropertyChanged[GuyProperties.Dead] += this.OnUnitDied;
        }

        protected override void RemoveItem(int index)
        {
            this[index].PropertyChanged[GuyProperties.Dead] -= this.OnUnitDied;
            base.RemoveItem(index);
        }

        private void AddGuy(Guy guy)
        {
            // Compute ranks and column indexes.
            int x = -1;
            do
            {
                x++;
                if (this.ranks.Count <= x)
                    this.ranks.Add(new List<Guy>());
            }
            while (this.ranks[x].Count >= Math.Min(this.ranks.Count - x + 1, MaxRows));

            this.ranks[x].Add(guy);
            // Add throws on a duplicate guy, so the same guy cannot be inserted twice.
            this.positions.Add(guy, Vector2.Zero);

            // Since we add the guy to the specified rank at the end, we need to recompute the positions of all the guys (because of spaces)
            for (int y = 0; y < ranks[x].Count; y++)
            {
                // The positions in the rank are recentred because its count changed.
                this.positions[this.ranks[x][y]] = this.ComputePositionFromGridPosition(x, y);
            }
        }

        private Vector2 ComputePositionFromGridPosition(int x, int y)
        {
            // y is relative to the area taken by the current rank (n - 1)/2n ~ 0.5
            // where n is the number of warriors in the rank x
            float offsetY = (-(this.ranks[x].Count - 1) / 2f + y);
            // Depth grows by 0.08 patch per rank, starting at 0.08; across the line the spacing is
            // 0.14.
            return new Vector2((0.08f + x * 0.08f) / Leader.Planet.PlanetPatchCount,
                                offsetY * 0.14f);
        }

        /// <summary>
        /// Called when an unit has died. Shifts units towards the center.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="propertyChangedEventArgs"></param>
        private void OnUnitDied(object sender, PropertyChangedEventArgs<GuyProperties> propertyChangedEventArgs)
        {
            var deadGuy = sender as Guy;

            int deadRankIndex = this.ranks.FindIndex(l => l.Contains(deadGuy));

            // For all ranks,
            int x = deadRankIndex;
            int y = ranks[x].IndexOf(deadGuy);
            ranks[x].Remove(deadGuy);
            // While the next rank is bigger, guys are pulled forward from about the same column,
            // which cascades the gap backwards.
            while (this.ranks.Count > (x + 1) && ranks[x].Count < ranks[x + 1].Count)
            {
                // Clamped to the last index of the next rank if it is shorter than y.
                int guyToTransfer = Math.Min(y, ranks[x + 1].Count);
                var movedGuy = ranks[x + 1][guyToTransfer];
                ranks[x + 1].Remove(movedGuy);
                ranks[x].Insert(guyToTransfer, movedGuy);

                if (ranks[x].Count > ranks[x + 1].Count)
                    x++;
            }

            // Every rank from the dead one backwards is repositioned, since any of them may have
            // changed.
            x = deadRankIndex;
            while (x < this.ranks.Count)
            {
                y = 0;
                while (y < this.ranks[x].Count)
                {
                    positions[ranks[x][y]] = this.ComputePositionFromGridPosition(x, y);
                    y++;
                }

                x++;
            }

            // Removing through the collection triggers the event unsubscription and the size
            // notification.
            this.Remove(deadGuy);
        }

        /// <summary>
        /// Overriden Battalion.RetrieveOffset 
        /// </summary>
        /// <param name="worker"></param>
        /// <returns></returns>
        public override Vector2 RetrieveOffset(Guy worker)
        {
            // At sea or while boarding, the guys queue in a short row of up to 5 offsets instead
            // of the formation.
            if (Leader.Patch.Type == PatchType.Ocean ||
                Leader.Task.EnteringBoat)
            {
                return new Vector2((this.IndexOf(worker) % 5) * 0.01f / worker.Planet.PlanetPatchCount, 0);
            }

            return positions[worker];
        }

        public override IEnumerable<Patch> TakenArea
        {
            get
            {
                var previousPatch = null as Patch;
                for (int i = 0; i < this.ranks.Count; i++)
                {
                    if (this.ranks[i].Count == 0)
                        continue;
                    // The patch of the first guy in each rank is used; consecutive duplicates are
                    // dropped, so each patch is listed once per run.
                    var guyPatch = this.ranks[i][0].Patch;
                    if (previousPatch != guyPatch)
                    {
                        previousPatch = guyPatch;
                        yield return guyPatch;
                    }
                }
            }
        }
    }
}
