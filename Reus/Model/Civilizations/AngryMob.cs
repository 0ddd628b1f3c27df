/*
 * Arranges the members of an angry mob loosely behind its leader. Each member gets a random offset
 * that is kept for some seconds and then redrawn, while at sea the members line up by index
 * instead. TakenArea lists the patches the mob covers, and their count grows with the size of the
 * mob.
 */
namespace Reus.Model.Civilizations
{
    using Microsoft.Xna.Framework;

    using Reus.IO;
    using Reus.Model.Civilizations;
    using Reus.Settings.Model;

    using QuaviBex;
    using QuaviBex.Extensions;

    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Represents an angry mob of units that move in a loose crowd.
    /// </summary>
    public class AngryMob : Group
    {
        private readonly Dictionary<Guy, Vector2> offsets = new Dictionary<Guy, Vector2>();

        private readonly Dictionary<Guy, TimeSpan> timings = new Dictionary<Guy, TimeSpan>();

        public AngryMob(MilitaryGuy leader) : base(leader)
        {
        }

        private float MobLength
        {
            get
            {
                // Length in patches: 20 members give 0.5, and 40 give 1.
                return (0.5f * (this.Count / 20f));
            }
        }

        /// <summary>
        /// Overriden Battalion.RetrieveOffset
        /// </summary>
        /// <param name="guy"></param>
        /// <returns></returns>
        public override Vector2 RetrieveOffset(Guy guy)
        {
            if (Leader.Patch.Type == PatchType.Ocean)
            {
                return new Vector2((this.IndexOf(guy) % 5) * 0.01f / guy.Planet.PlanetPatchCount, 0);
            }
            else
            {
                // A cached offset is reused until a random 4 to 15 seconds after it was drawn;
                // that bound is drawn anew on every call.
                if (this.offsets.ContainsKey(guy) && guy.Planet.GameTime < this.timings[guy] + TimeSpan.FromSeconds(RandomHelper.NextFloat(4, 15)))
                    return this.offsets[guy];

                this.timings[guy] = guy.Planet.GameTime;
                return offsets[guy] = new Vector2(RandomHelper.NextFloat(0, MobLength) / guy.Planet.PlanetPatchCount,
                                    RandomHelper.NextFloat(-0.4f, 0.4f));
            }
        }

        public override IEnumerable<Patch> TakenArea
        {
            get
            {
                // Walks back from the leader's patch against the sign of its horizontal speed;
                // with a MobLength of 0.5, offsets 0 and 1 pass the test, so two patches are
                // yielded.
                for (int offset = 0; offset < (this.MobLength + 1); offset++)
                {
                    yield return Leader.Patch.Surface[Leader.PatchIndex - (offset * Math.Sign(Leader.Speed.X))];
                }
            }
        }
    }
}
