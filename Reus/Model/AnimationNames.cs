/*
 * String names of animation clips, kept as constants so that code asking for a clip uses one
 * shared spelling. They cover the sleep and wake cycle, idle and walking, cowering, death and the
 * ambassador pickup, then one group for each of the four giants' abilities. Many longer abilities
 * are split into three clips, named initiate, loop and finish and numbered 1 to 3 in the string.
 */
namespace Reus.Model
{
    /// <summary>
    /// Because the members are const, each string is compiled into the code that reads it, so a
    /// changed value reaches other assemblies only after they are rebuilt.
    /// </summary>
    public static class AnimationNames
    {
        public const string Awake = "AWAKEN";
        /// <summary>
        /// The sleep cycle is numbered in its strings: going to sleep is 1, the loop is 2 and
        /// waking again is 3; Awake is a separate clip with its own name.
        /// </summary>
        public const string Reawaken = "Sleep_3 (wakeup)";
        public const string GoToSleep = "Sleep_1 (go to sleep)";
        public const string Sleep = "Sleep_2 (loop)";

        public const string Idle = "Idle";
        public const string Idle_Variation = "Idle variation";
        public const string Walk = "Walk";
        public const string WalkR = "Walk (left)";

        /// <summary>
        /// Cowering has a start, a loop and a finish clip, numbered 1 to 3.
        /// </summary>
        public const string Cower_Start = "Cower_1 (initiate)";
        public const string Cower_Loop = "Cower_2 (loop)";
        public const string Cower_End = "Cower_3 (finish)";

        public const string Death = "Dead";

        public const string PickUp_Ambassador = "Powerup";

        /// <summary>
        /// Rock giant clips; only the mountain raise has initiate, loop and finish parts.
        /// </summary>
        public const string RockGiant_Precious_Metals = "Precious Metals";
        public const string RockGiant_Raise_Mountain_Start = "Raise Mountain_1 (initiate)";
        public const string RockGiant_Raise_Mountain_Loop = "Raise Mountain_2 (loop)";
        public const string RockGiant_Raise_Mountain_Finish = "Raise Mountain_3 (finish)";
        public const string RockGiant_Earthquake = "Earthquake";
        public const string RockGiant_Rare_Bonds = "Rare Bonds";
        public const string RockGiant_Spirit_Rock = "Spirit Rock";
        public const string RockGiant_Chemical_Rocks = "Chemical Rocks";
        public const string RockGiant_Aspect_Of_The_Exotic = "Exotic Hide Genetics";
        public const string RockGiant_Aspect_Of_The_Seismic = "Aspect of the Neuclear";

        public const string ForestGiant_Plant_Fruit_Tree = "Plant Fruit Tree";
        /// <summary>
        /// Forest raising and Nature's Rest each have initiate, casting loop and finish parts;
        /// migrating has one clip to get and one to plant.
        /// </summary>
        public const string ForestGiant_Raise_Forest_Initiate = "Raise Forest_1 (initiate)";
        public const string ForestGiant_Raise_Forest_Casting_Loop = "Raise Forest_2 (casting_loop)";
        public const string ForestGiant_Raise_Forest_Finish = "Raise Forest_3 (finish)";
        public const string ForestGiant_Gene_Soothing = "Aspect-Soothing";
        public const string ForestGiant_Raise_Jungle = "JUNGLE RAISE";
        public const string ForestGiant_Natures_Rest_Initiate = "Nature's Rest_1 (initiate)";
        public const string ForestGiant_Natures_Rest_Casting_Loop = "Nature's Rest_2 (casting loop)";
        public const string ForestGiant_Natures_Rest_Finish = "Nature's Rest_3 (finish)";
        public const string ForestGiant_Aspect_Of_The_Fruit = "Aspect of the Fruit";
        public const string ForestGiant_Aspect_Of_The_Hunt = "Aspect of the Hunt";
        public const string ForestGiant_Aspect_Of_The_Leaf = "Aspect of the Medicine";
        public const string ForestGiant_Migrate_Pickup = "Migrate_1 (get)";
        public const string ForestGiant_Migrate_Plant = "Migrate_2 (plant)";
        public const string ForestGiant_Spread_Fertility = "Spread Fertlity";

        /// <summary>
        /// Ocean giant clips; ocean creation and Hallow Rain each have initiate, loop and finish
        /// parts.
        /// </summary>
        public const string OceanGiant_CreateOcean_Start = "CREATE OCEAN_1 (initiate)";
        public const string OceanGiant_CreateOcean_Loop = "CREATE OCEAN_2 (loop)";
        public const string OceanGiant_CreateOcean_Finish = "CREATE OCEAN_3 (finish)";
        public const string OceanGiant_Aurora = "Aurora";
        public const string OceanGiant_DomesticLife = "Domestic Life";
        public const string OceanGiant_Aspect_Of_The_Growth = "Aspect of the Growth";
        public const string OceanGiant_Aspect_Of_The_Herd = "Aspect of the Herd";
        /// <summary>
        /// This string is the same as SwampGiant_AspectOfTheToxic, so both constants name one clip.
        /// </summary>
        public const string OceanGiant_Aspect_Of_The_Deep = "Aspect of the Toxic";
        public const string OceanGiant_Hallow_Rain_Initiate = "Hallow Rain_1(initiate)";
        public const string OceanGiant_Hallow_Rain_Loop = "Hallow Rain_2(loop)";
        public const string OceanGiant_Hallow_Rain_Finish = "Hallow Rain_3(finish)";

        /// <summary>
        /// Swamp giant clips; each is a single clip with no numbered parts.
        /// </summary>
        public const string SwampGiant_Create_Swamp = "Create Swamp";
        public const string SwampGiant_Muck_Bomb = "Muck Bomb";
        public const string SwampGiant_Exotic_Life = "Exotic Life";
        public const string SwampGiant_Herbs = "Herbs";
        public const string SwampGiant_AspectOfTheReaction = "Aspect of the Reaction";
        public const string SwampGiant_AspectOfTheToxic = "Aspect of the Toxic";
        public const string SwampGiant_AspectOfThePredator = "Aspect of the Predator";
    }
}
