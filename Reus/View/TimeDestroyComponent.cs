using System;
using System.Collections;
using System.Collections.Generic;
using Reus.View.Components;

namespace Reus.View
{
    /// <summary>
    /// A component that will destroy its owner after a given amount of time.
    /// </summary>
    class TimeDestroyComponent : Behavior
    {
        readonly float destroyTime;

        public TimeDestroyComponent( float destroyTime )
        {
            this.destroyTime = destroyTime;
        }

        protected override void OnLoad()
        {
            base.OnLoad();
            // The countdown starts at load rather than at construction, so time before loading
            // does not count.
            StartCoroutine(DestroyAfter(destroyTime));
        }

        private IEnumerator DestroyAfter( float seconds )
        {
            // The wait uses the owner's environment clock.
            yield return new WaitForSeconds(Owner.Environment, seconds);
            Owner.Destroy();
        }
    }
}
