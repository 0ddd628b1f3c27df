/*
 * Describes a topic or a civilization as a set of named weights and measures how well two such
 * sets match. GetCongruence pairs the weights of two states in a fixed order, multiplies each pair
 * and averages the products.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.Civilizations.Conversations
{
	public class SemanticState
    {
        #region Prototypes

        /// <summary>
        /// Optional lets content leave this weight out; an omitted weight stays at 0 and adds
        /// nothing to any product.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public float DefensiveWar { get; set; }

        [ContentSerializer(Optional = true)]
        public float OffensiveWar { get; set; }

        [ContentSerializer(Optional = true)]
        public float GiantHunting { get; set; }

        [ContentSerializer(Optional = true)]
        public float Greed { get; set; }

        [ContentSerializer(Optional = true)]
        public float Awe { get; set; }

        [ContentSerializer(Optional = true)]
        public float Building { get; set; }

        [ContentSerializer(Optional = true)]
        public float Food { get; set; }

        [ContentSerializer(Optional = true)]
        public float Wealth { get; set; }

        [ContentSerializer(Optional = true)]
        public float Technology { get; set; }

        [ContentSerializer(Optional = true)]
        public float Prosperity { get; set; }

        [ContentSerializer(Optional = true)]
        public float Danger { get; set; }

        [ContentSerializer(Optional = true)]
        public float Plants { get; set; }

        [ContentSerializer(Optional = true)]
        public float Mines { get; set; }

        [ContentSerializer(Optional = true)]
        public float Animals { get; set; }

        [ContentSerializer(Optional = true)]
        public float Forest { get; set; }

        [ContentSerializer(Optional = true)]
        public float Mountain { get; set; }

        [ContentSerializer(Optional = true)]
        public float Desert { get; set; }

        [ContentSerializer(Optional = true)]
        public float Swamp { get; set; }

        [ContentSerializer(Optional = true)]
        public float Ocean { get; set; }

        [ContentSerializer(Optional = true)]
        public float Wasteland { get; set; }

        [ContentSerializer(Optional = true)]
        public float Neutral { get; set; }

        [ContentSerializer(Optional = true)]
        public float Secret { get; set; }

        /// <summary>
        /// Fixes the order in which the 22 weights are paired. A new weight has to be yielded here
        /// too, or congruence ignores it.
        /// </summary>
        private IEnumerable<float> AllValues
        {
            get
            {
                yield return DefensiveWar;
                yield return OffensiveWar;
                yield return GiantHunting;
                yield return Greed;
                yield return Awe;
                yield return Building;
                yield return Food;
                yield return Wealth;
                yield return Technology;
                yield return Prosperity;
                yield return Danger;
                yield return Plants;
                yield return Mines;
                yield return Animals;
                yield return Forest;
                yield return Mountain;
                yield return Desert;
                yield return Swamp;
                yield return Ocean;
                yield return Wasteland;
                yield return Neutral;
                yield return Secret;
            }
        }

        #endregion
        public float GetCongruence(SemanticState otherState)
        {
            return GetCongruence(this, otherState);
        }

        public static float GetCongruence(SemanticState state1, SemanticState state2)
        {
            // Example: Food 1 and Wealth 0.5 against Food 0.8 and Wealth 1, with all other weights
            // 0, gives (0.8 + 0.5) / 22, about 0.059. States with no shared nonzero weight score
            // 0, and negative weights can pull the score below 0.
            return state1.AllValues.Zip(state2.AllValues, ZipFunction).Average();
        }

        private static float ZipFunction(float a, float b)
        {
            // A plain product, so swapping the two states gives the same congruence.
            return a*b;
        }
    }
}
