/*
 * Base class for animal behaviors written as coroutines: a subclass supplies Behave, and Tick
 * creates the coroutine on its first call and then advances it one step per tick until it is done.
 */
using QuaviBex.Coroutines;
using Reus.IO;
using System.Collections;

namespace Reus.Model.Animals.Behaviors
{
    public abstract class CoroutineBehavior : IAnimalBehavior, ISerializable
    {
        public Animal Animal { get; private set; }
        protected Planet Planet
        {
            get
            {
                return this.Animal.Planet;
            }
        }

        protected CoroutineBehavior(Animal animal)
        {
            this.Animal = animal;
        }

        protected abstract IEnumerator Behave();

        
        private Coroutine coroutine;


        public void Tick(Planet planet)
        {
            if (this.coroutine == null)
            {
                this.coroutine = new Coroutine(this.Behave());
            }

            if(!this.coroutine.IsDone)
            {
                this.coroutine.Tick();
            }
        }

        /// <summary>
        /// Nothing about the coroutine's progress is saved; loading creates a new behavior whose
        /// coroutine starts from the beginning.
        /// </summary>
        public Token Serialize()
        {
            return new TokenDictionary();
        }
    }
}
