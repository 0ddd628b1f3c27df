using System;
using System.Collections;
using Microsoft.Xna.Framework;
using Reus.IO;
using Reus.Model.Animals.Behaviors;

namespace Reus.Model.Animals
{
    /// <summary>
    /// One animal of an animal source, walking about as its behaviour tells it.
    /// </summary>
    public class Animal : Moveable, ISerializable
    {
        /// <summary>
        /// A null token gives a new animal; otherwise position and behaviour come from the save.
        /// </summary>
        public Animal(Planet planet, AnimalSourceAsset source, Token token)
            : base(planet)
        {
            SourceAsset = source;
            MaxSpeed.InitialValue = source.Definition.Speed;
            Position = token.GetValue("Position", Vector2.Zero);
            Behavior = source.Definition.BehaviorFactory.CreateBehavior(this, token["Behavior"]);
        }

        public AnimalSourceAsset SourceAsset { get; private set; }

        public IAnimalBehavior Behavior { get; set; }

        /// <summary>
        /// Set once the animal has been killed; it then stands still for good.
        /// </summary>
        public bool Dying { get; private set; }

        /// <summary>
        /// A coroutine step that sets the goal and waits until the animal stands on it.
        /// </summary>
        public IEnumerator GoToLocation(Vector2 location)
        {
            GoalPosition = location;
            while (!OnGoal)
            {
                yield return null;
            }
        }

        /// <summary>
        /// A dead animal stops where it is and no longer moves.
        /// </summary>
        public void Die()
        {
            if (Dying) return;
            Dying = true;
            StandStill();
            InvokePropertyChanged(MoveableProperties.Dead);
        }

        public override void UpdateMind(TimeSpan elapsed)
        {
            if (Dying) StandStill();
            else base.UpdateMind(elapsed);
        }

        public Token Serialize()
        {
            var token = new TokenDictionary();
            token.Add("Position", Position);
            if (Behavior != null) token.Add("Behavior", Behavior);
            return token;
        }
    }
}
