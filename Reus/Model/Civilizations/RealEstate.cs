/*
 * Lays out a city's building slots across its two city-centre patches and keeps them in a
 * fixed-order array of Blocks. The constructor makes 22 blocks, six main-building slots and five
 * outbuilding or field slots per side, placed from the Positions tables. It seeds the four tallest
 * slots with small tents. Serialize writes this array in order and Deserialize reads it back by
 * index, so saved block data matches its slots only while that order stays the same. Separate
 * Outbuildings and Props lists start filled with placeholder properties.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.IO;
using QuaviBex;
using QuaviBex.Extensions;

namespace Reus.Model.Civilizations
{
    public class RealEstate : IEnumerable<Block>, ISerializable
    {
        /// <summary>
        /// Coordinates between 0 and 1. The constructor reads MainBuildings at indices 0 to 5 and
        /// Outbuildings at 0 to 4; Props is not read in this class.
        /// </summary>
        public static class Positions
        {
            public static readonly Vector2[] MainBuildings = new[]{new Vector2(0.6f,0.9f),new Vector2(0.6f,0.7f),new Vector2(0.3f,0.7f),new Vector2(0.5f,0.45f),new Vector2(0.2f,0.45f),new Vector2(0.35f,0.2f)};
            public static readonly Vector2[] Outbuildings = new[]{new Vector2(0.15f,0.85f),new Vector2(0.1f,0.6f),new Vector2(0.05f,0.2f),new Vector2(0.225f,0.1f),new Vector2(0.6f,0.1f)};
            public static readonly Vector2[] Props = new[]{new Vector2(0.1f,0.7f),new Vector2(0.2f,0.1f),new Vector2(0.25f,0.6f),new Vector2(0.55f,0.95f),new Vector2(0.7f,0.95f),new Vector2(0.7f,0.6f),new Vector2(1.0f,0.05f)};
        }

        private readonly Block[] blocks;

        internal RealEstate(Civilization civ)
        {
            // LeftPatch is the last CityCenter patch and RightPatch the first, so CityCenter needs
            // at least one element or Last throws.
            this.LeftPatch = civ.CityCenter.Last();
            this.RightPatch = civ.CityCenter.First();

            List<Block> listBlocks = new List<Block>();
            // Stretches every x coordinate by 1.2 and keeps y, e.g. MainBuildings[1] (0.6, 0.7)
            // becomes (0.72, 0.7).
            var adjust = new Vector2(1.2f, 1f);
            // The four High slots, at positions 1 and 3 on each side, are made first so they get
            // starting tents before being inserted in layout order below.
            Block[] mainBuildings0s =
            {
                new Block(civ, this.LeftPatch, Positions.MainBuildings[1]*adjust, 0, LeftRight.Left, OcclusionHeight.High),
                new Block(civ, this.RightPatch, Positions.MainBuildings[1]*adjust, 0, LeftRight.Right, OcclusionHeight.High),
                new Block(civ, this.LeftPatch, Positions.MainBuildings[3]*adjust, 1, LeftRight.Left, OcclusionHeight.High),
                new Block(civ, this.RightPatch, Positions.MainBuildings[3]*adjust, 1, LeftRight.Right, OcclusionHeight.High),
            };

            // Each starts as SmallTent1 or SmallTent2 at random. The other blocks keep whatever
            // BuildingProperty Block gives them.
            foreach (var b in mainBuildings0s)
                b.BuildingProperty = RandomHelper.NextBool() ? BuildingProperties.MainBuildings.SmallTent1 : BuildingProperties.MainBuildings.SmallTent2;

            // The left side runs Low, High, Medium, High, Medium, Low for positions 0 to 5, and
            // the right side repeats it. This insertion order is the save order.
            listBlocks.Add(new Block(civ, this.LeftPatch, Positions.MainBuildings[0] * adjust, 0, LeftRight.Left, OcclusionHeight.Low));
            listBlocks.Add(mainBuildings0s[0]);

            listBlocks.Add(new Block(civ, this.LeftPatch, Positions.MainBuildings[2] * adjust, 0, LeftRight.Left, OcclusionHeight.Medium));
            listBlocks.Add(mainBuildings0s[2]);

            listBlocks.Add(new Block(civ, this.LeftPatch, Positions.MainBuildings[4] * adjust, 1, LeftRight.Left, OcclusionHeight.Medium));
            listBlocks.Add(new Block(civ, this.LeftPatch, Positions.MainBuildings[5] * adjust, 2, LeftRight.Left, OcclusionHeight.Low));

            listBlocks.Add(new Block(civ, this.RightPatch, Positions.MainBuildings[0] * adjust, 0, LeftRight.Right, OcclusionHeight.Low));
            listBlocks.Add(mainBuildings0s[1]);

            listBlocks.Add(new Block(civ, this.RightPatch, Positions.MainBuildings[2] * adjust, 0, LeftRight.Right, OcclusionHeight.Medium));
            listBlocks.Add(mainBuildings0s[3]);

            listBlocks.Add(new Block(civ, this.RightPatch, Positions.MainBuildings[4] * adjust, 1, LeftRight.Right, OcclusionHeight.Medium));
            listBlocks.Add(new Block(civ, this.RightPatch, Positions.MainBuildings[5] * adjust, 2, LeftRight.Right, OcclusionHeight.Low));

            // Per side, positions 0, 3 and 4 become outbuilding slots and positions 1 and 2 field
            // slots.
            listBlocks.Add(new Block(civ, this.LeftPatch, Positions.Outbuildings[0] * adjust, 0, LeftRight.Left, OcclusionHeight.Outbuilding));
            listBlocks.Add(new Block(civ, this.LeftPatch, Positions.Outbuildings[1] * adjust, 0, LeftRight.Left, OcclusionHeight.Field));
            listBlocks.Add(new Block(civ, this.LeftPatch, Positions.Outbuildings[2] * adjust, 0, LeftRight.Left, OcclusionHeight.Field));
            listBlocks.Add(new Block(civ, this.LeftPatch, Positions.Outbuildings[3] * adjust, 0, LeftRight.Left, OcclusionHeight.Outbuilding));
            listBlocks.Add(new Block(civ, this.LeftPatch, Positions.Outbuildings[4] * adjust, 0, LeftRight.Left, OcclusionHeight.Outbuilding));

            listBlocks.Add(new Block(civ, this.RightPatch, Positions.Outbuildings[0] * adjust, 0, LeftRight.Right, OcclusionHeight.Outbuilding));
            listBlocks.Add(new Block(civ, this.RightPatch, Positions.Outbuildings[1] * adjust, 0, LeftRight.Right, OcclusionHeight.Field));
            listBlocks.Add(new Block(civ, this.RightPatch, Positions.Outbuildings[2] * adjust, 0, LeftRight.Right, OcclusionHeight.Field));
            listBlocks.Add(new Block(civ, this.RightPatch, Positions.Outbuildings[3] * adjust, 0, LeftRight.Right, OcclusionHeight.Outbuilding));
            listBlocks.Add(new Block(civ, this.RightPatch, Positions.Outbuildings[4] * adjust, 0, LeftRight.Right, OcclusionHeight.Outbuilding));

            // 22 blocks: indices 0-5 are left main, 6-11 right main, 12-16 left outbuildings and
            // fields, and 17-21 right.
            this.blocks = listBlocks.ToArray();

            this.Outbuildings = new List<BuildingProperty>();
            this.Props = new List<BuildingProperty>();

            // Eight outbuilding and fourteen prop placeholders, each valued -1, so GetSuccessor
            // from any of them finds a higher value within its cap.
            for (int i = 0; i < 8; i++)
                this.Outbuildings.Add(BuildingProperties.Placeholders.Outbuilding);

            for (int i = 0; i < 14; i++)
                this.Props.Add(BuildingProperties.Placeholders.Prop);
        }

        /// <summary>
        /// Left patch block
        /// </summary>
        public Patch LeftPatch { get; set; }
        /// <summary>
        /// Right patch block
        /// </summary>
        public Patch RightPatch { get; set; }

        public List<BuildingProperty> Outbuildings { get; set; }
        public List<BuildingProperty> Props { get; set; }

        /// <summary>
        /// Buildings which actually count for something (not fields and props)
        /// </summary>
        public IEnumerable<Block> ActualBuildings
        {
            // Filters on each block's current property height, not its slot height. It is lazy, so
            // it reflects changes made after it is obtained.
            get { return this.blocks.Where(b => b.BuildingProperty.Height >= OcclusionHeight.Low); }
        }

        #region Implementation of IEnumerable

        public IEnumerator<Block> GetEnumerator()
        {
            // Arrays expose only a non-generic public GetEnumerator, so the cast selects the typed
            // one.
            return ((IEnumerable<Block>)this.blocks).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        public Token Serialize()
        {
            // Writes the blocks in array order. The Outbuildings and Props lists and the patch
            // references are not part of the token.
            return new TokenList(blocks);
        }

        /// <summary>
        /// Restores by position: entry i goes to blocks[i], so the list must hold at most 22
        /// entries. A shorter list leaves the later blocks as constructed, and a token that is not
        /// a TokenList changes nothing.
        /// </summary>
        public void Deserialize(Civilization civ, Token token)
        {
            TokenList list = token as TokenList;
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    this.blocks[i].Deserialize(civ, list[i]);
                }
            }
        }
    }
}
