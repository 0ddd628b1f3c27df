/*
 * Behavior coroutine that yields null on every step forever, so it never finishes and never moves
 * the animal itself.
 */
using Reus.IO;
using System.Collections;

namespace Reus.Model.Animals.Behaviors
{
    internal class IdleBehavior : CoroutineBehavior
    {
        private readonly IdleBehaviorFactory factory;

        public IdleBehavior(IdleBehaviorFactory factory, Animal animal)
            : base(animal)
        {
            this.factory = factory;
        }

        protected override IEnumerator Behave()
        {
            while (true)
            {
                yield return null;
            }
        }
    }
}
