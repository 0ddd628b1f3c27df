using System;

namespace Reus.Model
{
    /// <summary>
    /// A boulder lying on a patch until DieTime, BoulderLifeTime seconds after it was made.
    /// </summary>
    public class Boulder
    {
        public Boulder(Patch patch)
        {
            Patch = patch;
            DieTime = patch.Planet.GameTime + TimeSpan.FromSeconds(patch.Planet.Parameters.BoulderLifeTime);
        }

        public Patch Patch { get; private set; }

        public TimeSpan DieTime { get; private set; }
    }
}
