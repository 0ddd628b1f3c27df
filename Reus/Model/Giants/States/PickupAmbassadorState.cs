/*
 * Coroutine in which a giant that accepts ambassadors walks to one and, if no other giant has
 * taken it first, plays a pickup animation, attaches the ambassador and removes it from the
 * planet. IsPickedUp is checked after the walk and again at the animation's pickup event, since it
 * can change while the coroutine waits. On exit, the giant is removed from the ambassador's
 * TargetedBy list if it is listed there.
 */
namespace Reus.Model.Giants.States
{
    using System;
    using System.Collections.Generic; 
    using System.Linq;

    using QuaviBex;
    using Reus.Settings.Model;

    /// <summary>
    /// A coroutine state in which a giant moves to an ambassador and picks it up.
    /// </summary>
    [System.Runtime.InteropServices.Guid("67CB73D6-6F72-472F-9522-859434D8C239")]
    public class PickupAmbassadorState : CoroutineState
    {
        private Ambassador ambassador;
        private AnimationContext context;

        /// <summary>
        /// Gets the name of this eventprocessor.
        /// </summary>
        public override string Name
        {
            get { return "PickupAmbassadorState"; }
        }

        public Ambassador Ambassador
        {
            get
            {
                return this.ambassador;
            }
        }

        public override System.Collections.IEnumerator OnProcess(Giant giant)
        {
            Planet planet = giant.Planet;
            if (giant.AcceptsAmbassadors)
            {
                // The callback lets MoveState check, while walking, whether the ambassador has
                // already been picked up.
                yield return new MoveState(ambassador.Patch, 0, () => { return ambassador.IsPickedUp; });
                if (!ambassador.IsPickedUp)
                {
                    this.IsOverridable = false;
                    AnimationContext context = giant.Animation.Play("Powerup", 0f);
                    yield return context.WaitForNamedEvent("AddedAmbassador");
                    if (!ambassador.IsPickedUp)
                    {
                        // Attach and removal happen together, so the ambassador leaves the
                        // planet's list only when this giant holds it.
                        giant.AddAmbassador(ambassador);
                        planet.Ambassadors.Remove(ambassador);
                    }
                    yield return context.WaitForEnd(1);
                }
            }
        }

        public override void OnExit(Giant giant, TimeSpan totalGameTime)
        {
            base.OnExit(giant, totalGameTime);
            if (this.ambassador != null && this.ambassador.TargetedBy.Contains(giant))
            {
                this.ambassador.TargetedBy.Remove(giant);
            }
        }

        public PickupAmbassadorState(Ambassador ambassador)
        {
            this.ambassador = ambassador;
        }
    }
}
