/*
 * Turns variable frame time into fixed-interval ticks. Subclasses supply TickRate in seconds and a
 * Tick body.
 */
using Microsoft.Xna.Framework;
using QuaviBex;
using System;

namespace Reus.Controller
{
    public abstract class StepController:IController
    {
        public abstract float TickRate
        {
            get;
        }
        protected StepController()
        {
            // A random start offset of 0 to 0.1 seconds staggers controllers that are created
            // together.
            this.remainingTime = System.TimeSpan.FromSeconds(RandomHelper.NextFloat(0,0.1f));
        }

        private TimeSpan remainingTime;


        protected abstract void Tick(Microsoft.Xna.Framework.GameTime gameTime);

        public  virtual void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            remainingTime += gameTime.ElapsedGameTime;
            // This catches up on every whole interval. With TickRate 2, 1.5 s stored and 3 s
            // elapsed, it ticks twice and keeps 0.5 s. TickRate must be positive or the loop never
            // ends.
            while (remainingTime.TotalSeconds >= TickRate)
            {
                remainingTime -= TimeSpan.FromSeconds(TickRate);
                // Each tick sees the total time at which it fell due and an elapsed time of
                // exactly TickRate.
                Tick(new GameTime(gameTime.TotalGameTime - remainingTime,
                                  TimeSpan.FromSeconds(TickRate)));
            }
            
        }
    }
}
