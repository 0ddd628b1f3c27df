/*
 * Catalogue of fixed building types, each a shared BuildingProperty with a name, occlusion height
 * and value, grouped into main buildings, outbuildings and fields, and props. The top-level All
 * list joins the three groups in that order and feeds two selection helpers. GetSuccessor moves a
 * slot up to the cheapest higher-valued type under a height cap, and FindMax picks one of the
 * tallest types under such a cap. Both draw their randomness from RandomHelper.Random and break
 * ties by shuffling first. None and the placeholders stay outside All, so neither helper returns
 * them unless GetSuccessor hands back its own input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviBex;
using QuaviBex.Extensions;

namespace Reus.Model.Civilizations
{
    public static class BuildingProperties
    {
        /// <summary>
        /// Height Prop and value 0, so GetSuccessor lets props through after it, but no prop is
        /// worth more than 0, so none is ever picked from here.
        /// </summary>
        public static readonly BuildingProperty None = new BuildingProperty("None", OcclusionHeight.Prop, 0);
        /// <summary>
        /// 22 entries: 12 main buildings, then 7 outbuildings and fields, then 3 props, read from
        /// each nested class's own All list.
        /// </summary>
        public static readonly List<BuildingProperty> All = new List<BuildingProperty>().Concat(MainBuildings.All).Concat(OutBuildingsAndFields.All).Concat(Props.All).ToList();

        public static class MainBuildings
        {
            public static readonly BuildingProperty SmallTent1 = new BuildingProperty("Small Tent 1", OcclusionHeight.Low, 4);
            public static readonly BuildingProperty SmallTent2 = new BuildingProperty("Small Tent 2", OcclusionHeight.Low, 4);
            public static readonly BuildingProperty LargeTent1 = new BuildingProperty("Large Tent 1", OcclusionHeight.Low, 6);
            public static readonly BuildingProperty LargeTent2 = new BuildingProperty("Large Tent 2", OcclusionHeight.Low, 6);

            public static readonly BuildingProperty SmallHouse1 = new BuildingProperty("Small House 1", OcclusionHeight.Low, 10);

            public static readonly BuildingProperty LargeHouse1 = new BuildingProperty("Large House 1", OcclusionHeight.Low, 26);
            public static readonly BuildingProperty LargeHouse2 = new BuildingProperty("Large House 2", OcclusionHeight.Low, 26);

            public static readonly BuildingProperty Store1 = new BuildingProperty("Store 1", OcclusionHeight.Medium, 18);
            public static readonly BuildingProperty Store2 = new BuildingProperty("Store 2", OcclusionHeight.Medium, 18);

            public static readonly BuildingProperty LargeBuilding1 = new BuildingProperty("Large Building 1", OcclusionHeight.High, 30);
            public static readonly BuildingProperty LargeBuilding2 = new BuildingProperty("Large Building 2", OcclusionHeight.High, 40);
            public static readonly BuildingProperty LargeBuilding3 = new BuildingProperty("Large Building 3", OcclusionHeight.High, 40);

            public static readonly List<BuildingProperty> All = new List<BuildingProperty>(new []{SmallTent1,SmallTent2,LargeTent1,LargeTent2,SmallHouse1,LargeHouse1,LargeHouse2,Store1,Store2,LargeBuilding1,LargeBuilding2,LargeBuilding3});
        }

        public static class OutBuildingsAndFields
        {
            public static readonly BuildingProperty Field1 = new BuildingProperty("Field 1", OcclusionHeight.Field, 1);
            public static readonly BuildingProperty Field2 = new BuildingProperty("Field 2", OcclusionHeight.Field, 1);
            public static readonly BuildingProperty Field3 = new BuildingProperty("Field 3", OcclusionHeight.Field, 1);
            public static readonly BuildingProperty Field4 = new BuildingProperty("Field 4", OcclusionHeight.Field, 1);

            public static readonly BuildingProperty SmallOutbuilding = new BuildingProperty("Small Outbuilding", OcclusionHeight.Outbuilding, 1);

            public static readonly BuildingProperty Outbuilding1 = new BuildingProperty("Outbuilding 1", OcclusionHeight.Outbuilding, 3);
            public static readonly BuildingProperty Outbuilding2 = new BuildingProperty("Outbuilding 2", OcclusionHeight.Outbuilding, 3);

            /// <summary>
            /// Only the four fields; All below adds the small outbuilding and both outbuildings.
            /// </summary>
            public static readonly List<BuildingProperty> AllFields = new List<BuildingProperty>(new []{Field1, Field2, Field3, Field4});
            public static readonly List<BuildingProperty> All = new List<BuildingProperty>(new[]{Field1, Field2, Field3, Field4, SmallOutbuilding, Outbuilding1, Outbuilding2});

            /// <summary>
            /// Draws an index from 0 up to All.Count, so fields can be returned as well as
            /// outbuildings.
            /// </summary>
            public static BuildingProperty GetRandom()
            {
                int index = RandomHelper.NextInt32(0, All.Count);
                return All[index];
            }
        }

        public static class Props
        {
            public static readonly BuildingProperty Prop1 = new BuildingProperty("Prop 1", OcclusionHeight.Prop, 0);
            public static readonly BuildingProperty Prop2 = new BuildingProperty("Prop 2", OcclusionHeight.Prop, 0);
            public static readonly BuildingProperty Prop3 = new BuildingProperty("Prop 3", OcclusionHeight.Prop, 0);
            public static readonly List<BuildingProperty> All = new List<BuildingProperty>(new []{Prop1, Prop2, Prop3});
        }

        /// <summary>
        /// Returns the lowest-valued property worth strictly more than prevBuildingProperty whose
        /// height does not exceed maxHeight. Props qualify only when the previous one was a prop.
        /// Example: from SmallTent1 (4) the cheapest higher value is 6, so one of the two large
        /// tents is chosen when maxHeight admits Low. From LargeBuilding2 (40) nothing is higher,
        /// so the input comes back unchanged.
        /// </summary>
        public static BuildingProperty GetSuccessor(BuildingProperty prevBuildingProperty, OcclusionHeight maxHeight = OcclusionHeight.High)
        {
            List<BuildingProperty> options = new List<BuildingProperty>();

            foreach(BuildingProperty p in All)
            {
                // None counts as value 0. Placeholders count as -1, so from the prop placeholder
                // the 0-valued props become eligible.
                if (p.Value > (prevBuildingProperty != None ? prevBuildingProperty.Value : 0) && p.Height <= maxHeight
                    && (p.Height != OcclusionHeight.Prop || prevBuildingProperty.Height == OcclusionHeight.Prop))
                    options.Add(p);
            }

            if(options.Count == 0)
                return prevBuildingProperty;

            // ArgMax of the negated value selects the minimum value. Shuffling first spreads picks
            // among equal-valued candidates such as Field1 to Field4.
            return options.Shuffle(RandomHelper.Random).ArgMax(b => -b.Value);
        }

        /// <summary>
        /// Picks a property of the greatest height not above maxHeight, comparing heights, not
        /// values. Shuffling before the stable OrderByDescending makes the choice among equally
        /// tall entries random. If nothing passes the cap, First throws.
        /// </summary>
        public static BuildingProperty FindMax(OcclusionHeight maxHeight = OcclusionHeight.High)
        {
            List<BuildingProperty> options = new List<BuildingProperty>();

            foreach(BuildingProperty p in All)
            {
                if (p.Height <= maxHeight)
                    options.Add(p);
            }

            return options.Shuffle(RandomHelper.Random).OrderByDescending(s => s.Height).First();
        }

        public static class Placeholders
        {
            /// <summary>
            /// Value -1 is below every catalogued value, so any entry within the cap beats a
            /// placeholder in GetSuccessor, and props only beat the prop placeholder.
            /// </summary>
            public static readonly BuildingProperty MainBuilding = new BuildingProperty("Main Building Placeholder", OcclusionHeight.Low, -1);
            public static readonly BuildingProperty Outbuilding = new BuildingProperty("Outbuilding Placeholder", OcclusionHeight.Outbuilding, -1);
            public static readonly BuildingProperty Prop = new BuildingProperty("Prop Placeholder", OcclusionHeight.Prop, -1);
        }
    }
}
