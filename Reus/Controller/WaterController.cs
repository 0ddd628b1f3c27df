/*
 * Treats the surface as a ring of indexed patches and works out which patches get water each tick.
 * Each ocean run begins at an ocean patch that follows a non-ocean patch. Rain spreads outward
 * from both ends of every run and stops at a mountain. Reached patches get water 1 and all others
 * get 0. The flags and the ocean list are rebuilt from scratch on each tick, so no result carries
 * over.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Reus.Model;
using Reus.Settings.Model;

namespace Reus.Controller
{
    internal class WaterController : StepController
    {
        public Parameters Parameters
        {
            get { return planet.Parameters; }
        }

        /// <summary>
        /// Length counts the patches after the first one, so a three-patch ocean has Length 2.
        /// EndPatchIdx is not wrapped and can exceed the surface count.
        /// </summary>
        private struct Ocean
        {
            public int StartingPatchIdx;
            public int EndPatchIdx;
            public int Length;
        }

        private List<Ocean> oceans = new List<Ocean>();
        private Planet planet;
        private int[] water;
        private BitArray receivesRain;

        public WaterController(Planet planet)
        {
            this.planet = planet;
            receivesRain = new BitArray(planet.Surface.Count);
            water = new int[planet.Surface.Count];
        }

        protected override void Tick(GameTime gameTime)
        {
            receivesRain.SetAll(false);

            oceans.Clear();

            FindAllOceans();

            foreach (Ocean ocean in oceans)
            {
                AddRain(ocean, 1);
                AddRain(ocean, -1);
            }

            for (int idx = 0; idx < water.Length; ++idx)
            {
                water[idx] = receivesRain[idx] ? 1 : 0;
            }
            foreach (Patch patch in planet.Surface)
            {
                patch.Water = water[patch.Index];
            }
        }

        private void AddRain(Ocean ocean, int direction)
        {
            Surface surface = planet.Surface;

            int oceanBegin = 0;
            // The reach is 5 plus Length, capped at 40. For example, Length 10 gives 15 patches
            // per side and Length 50 gives 40. Because oceanBegin is 0, every step from 1 onward
            // marks its patch.
            int rainEnd = Math.Min(5 + ocean.Length, 40);

            // Moving forward starts just past the last ocean patch, and moving backward starts
            // just before the first one.
            int startY = direction == 1 ? ocean.EndPatchIdx : ocean.StartingPatchIdx;
            for (int y = 1; y <= oceanBegin + rainEnd; ++y)
            {
                int workingY = startY + y * direction;
                Patch patch = surface[workingY];

                // The mountain and everything beyond it stay dry on this side.
                if (patch.Type == PatchType.Mountain)
                {
                    return;
                }

                if (y > oceanBegin && !receivesRain[patch.Index])
                {
                    receivesRain.Set(patch.Index, true);
                }
            }
        }

        private void FindAllOceans()
        {
            Surface surface = planet.Surface;

            // The while loop below moves i to the run's last patch, so the next search resumes
            // after this run.
            for (int i = FindShore(0); i >= 0; i = FindShore(i + 1))
            {
                var ocean = new Ocean();
                ocean.StartingPatchIdx = i;
                int oceanLength = 0;
                // The modulo lets a run that reaches the last index continue at index 0.
                while (surface.GetPatchUnsafe((i + 1) % surface.Count).Type == PatchType.Ocean)
                {
                    i++;
                    oceanLength++;
                }
                ocean.EndPatchIdx = i;
                ocean.Length = oceanLength;
                oceans.Add(ocean);
            }
        }

        private int FindShore(int searchStart)
        {
            Surface surface = planet.Surface;

            for (int i = searchStart; i < surface.Count; ++i)
            {
                if (surface.GetPatchUnsafe(i).Type == PatchType.Ocean && surface[i - 1].Type != PatchType.Ocean)
                {
                    return i;
                }
            }

            return -1;
        }

        public override float TickRate
        {
            get
            {
                // For example, 10 ticks per second gives an interval of 0.1.
                return 1f / Parameters.TicksPerSecond;
            }
        }
    }

}
