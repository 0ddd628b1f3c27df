/*
 * Smooths frame deltas for game updates using the last 11 raw deltas. Until 11 have been seen, the
 * input passes through unchanged. After that, a trimmed mean is blended with the previous smoothed
 * delta. A debt of drift from real time is partly repaid each frame.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;

namespace Reus
{
    // This smoothes the delta-time passed to the game update function, always keeping the difference between the game 
    // time and the render time within bounds.
    internal class DeltaTimeSmoother : IDeltaTimeSmoother
    {
        public float DebtWeight { get; set; }

        public float SmoothWeight { get; set; }

        private readonly TimeSpan[] lastFrameTimes;
        private int frameTimeCount;
        private int frameTimePosition;
        private TimeSpan totalGameTime;
        private TimeSpan lastDeltaTime;
        private long debt;

        public DeltaTimeSmoother()
        {
            DebtWeight = 0.2f;
            SmoothWeight = 0.2f;

            lastFrameTimes = new TimeSpan[11];
            frameTimeCount = 0;
            frameTimePosition = 0;
        }

        public GameTime Smooth(GameTime gameTime)
        {
            lastFrameTimes[frameTimePosition] = gameTime.ElapsedGameTime;
            frameTimeCount = Math.Min(lastFrameTimes.Length, frameTimeCount += 1);
            frameTimePosition = (frameTimePosition + 1) % lastFrameTimes.Length;

            // Seeds the totals from raw time during the warm-up.
            if (frameTimeCount < lastFrameTimes.Length)
            {
                totalGameTime = gameTime.TotalGameTime;
                lastDeltaTime = gameTime.ElapsedGameTime;

                return gameTime;
            }

            // Drops the two shortest and two longest of the 11 samples and averages the middle
            // seven.
            var averageDelta = TimeSpan.FromTicks(lastFrameTimes.OrderBy(f => f.Ticks).Skip(2).Take(7).Sum(t => t.Ticks) / 7);
            // For example, with weight 0.2, a 20ms average and a previous 10ms give 12ms.
            lastDeltaTime = TimeSpan.FromTicks((long)(averageDelta.Ticks * SmoothWeight + (1f - SmoothWeight) * lastDeltaTime.Ticks));

            // Debt is in ticks and is positive when real time is ahead. At weight 0.2, a 5ms debt
            // adds 1ms.
            lastDeltaTime += new TimeSpan((long)(debt * DebtWeight));
            debt += gameTime.ElapsedGameTime.Ticks - lastDeltaTime.Ticks;
            
            totalGameTime += lastDeltaTime;

            return new GameTime(totalGameTime, lastDeltaTime);
        }
    }
}
