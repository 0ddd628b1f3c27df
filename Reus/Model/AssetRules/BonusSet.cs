/*
 * Holds one float per BonusProperty value in an array indexed by the enum's integer value, so each
 * named property is a typed view of one slot. The XNA content serializer fills the named
 * properties and Priority from content, and because each is Optional, an omitted element leaves
 * its slot at zero. BonusSetInstance reads the slots back through the integer indexer and wraps
 * each one, together with Priority, in a value-chain modifier.
 */
using System;
using System.Linq;

namespace Reus.Model.AssetRules
{
    public class BonusSet
    {
        public BonusSet()
        {
            for (int i = 0; i < this.bonusses.Length; i++)
            {
                this.bonusses[i] = 0;
            }
        }

        /// <summary>
        /// Each named property reads and writes the same slot the enum indexer uses, so a value set
        /// here is visible through this[BonusProperty.Flora] and the other way round.
        /// </summary>
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public float Flora
        {
            get { return this.bonusses[(int)BonusProperty.Flora]; }
            set { this.bonusses[(int)BonusProperty.Flora] = value; }
        }

        /// <summary>
        /// Abundance is stored in the Food slot, so code that indexes by BonusProperty must use
        /// Food to reach this value.
        /// </summary>
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public float Abundance
        {
            get { return this.bonusses[(int)BonusProperty.Food]; }
            set { this.bonusses[(int)BonusProperty.Food] = value; }
        }

        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public float Valuables
        {
            get { return this.bonusses[(int)BonusProperty.Valuables]; }
            set { this.bonusses[(int)BonusProperty.Valuables] = value; }
        }

        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public float Mechanics
        {
            get { return this.bonusses[(int)BonusProperty.Mechanics]; }
            set { this.bonusses[(int)BonusProperty.Mechanics] = value; }
        }

        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public float Danger
        {
            get { return this.bonusses[(int)BonusProperty.Danger]; }
            set { this.bonusses[(int)BonusProperty.Danger] = value; }
        }

        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public float MaxHP
        {
            get { return this.bonusses[(int)BonusProperty.MaxHP]; }
            set { this.bonusses[(int)BonusProperty.MaxHP] = value; }
        }

        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public float Population
        {
            get
            {
                return this.bonusses[(int)BonusProperty.Population];
            }
            set
            {
                this.bonusses[(int)BonusProperty.Population] = value;
            }
        }
        
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public float ApathyRR
        {
            get { return (int)this.bonusses[(int)BonusProperty.ApathyRR]; }
            set { this.bonusses[(int)BonusProperty.ApathyRR] = value; }
        }

        /// <summary>
        /// The int-typed properties store into the float array and cast back on read, so a value of
        /// 2.7 written through the indexer reads here as 2, truncated toward zero.
        /// </summary>
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public int GreedRR
        {
            get { return (int)this.bonusses[(int)BonusProperty.GreedRR]; }
            set { this.bonusses[(int)BonusProperty.GreedRR] = value; }
        }

        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public int ToxicityRR
        {
            get { return (int)this.bonusses[(int)BonusProperty.ToxicityRR]; }
            set { this.bonusses[(int)BonusProperty.ToxicityRR] = value; }
        }

        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public int Range
        {
            get { return (int)this.bonusses[(int)BonusProperty.Range]; }
            set { this.bonusses[(int)BonusProperty.Range] = value; }
        }

        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public float Wealth
        {
            get
            {
                return this.bonusses[(int)BonusProperty.Wealth];
            }
            set
            {
                this.bonusses[(int)BonusProperty.Wealth] = value;
            }
        }

        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public float Technology
        {
            get
            {
                return this.bonusses[(int)BonusProperty.Technology];
            }
            set
            {
                this.bonusses[(int)BonusProperty.Technology] = value;
            }
        }

        /// <summary>
        /// Passed unchanged to each modifier that BonusSetInstance creates from this set.
        /// </summary>
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public ValueChainModifierPriority Priority { get { return this.priority; } set { this.priority = value; } }

        /// <summary>
        /// The array length is the largest enum value plus one, so every enum value is a valid
        /// index even if the values skip numbers; if the values ended at 12, the arrays would get
        /// 13 slots. The cast to int[] relies on the enum's underlying type being int. This static
        /// field is initialized before any instance exists, so the instance array below can use it
        /// for its size.
        /// </summary>
        internal static readonly int NumBonusProperties = ((int[])Enum.GetValues(typeof(BonusProperty))).Cast<int>().Max() + 1;

        private readonly float[] bonusses = new float[NumBonusProperties];

        /// <summary>
        /// Stays Rule when Priority is absent from content.
        /// </summary>
        private ValueChainModifierPriority priority = ValueChainModifierPriority.Rule;

        public float this[BonusProperty property] 
        {
            get { return this.bonusses[(int)property]; }
            set { this.bonusses[(int)property] = value; }
        }

        /// <summary>
        /// Used to loop over all slots. An index outside 0 to NumBonusProperties - 1 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public float this[int property]
        {
            get { return this.bonusses[property]; }
            set { this.bonusses[property] = value; }
        }
    }
}
