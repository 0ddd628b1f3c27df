/*
 * Every two seconds of game time, recomputes the civilization's Semantics values from its wars,
 * irresponsibility, apathy, prosperity, danger and the patches in its reach. Most values are kept
 * within 0 to 1 by division and clamping. Food, Wealth and Technology are ratios to prosperity
 * with no upper bound. The tick cadence comes from StepController, which calls Tick once per
 * elapsed TickRate interval.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Reus.Model.Animals;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Tasks;
using Reus.Model.Mines;
using Reus.Settings.Model;
using QuaviBex.Extensions;
using Reus.Model;

namespace Reus.Controller.Civilizations
{
    public class MentalStateController:StepController
    {
        private readonly Civilization civilization;
        public MentalStateController(Civilization civilization)
        {
            this.civilization = civilization;
            // Neutral and Secret are set once here as fixed baselines and are never touched by
            // Tick.
            civilization.Semantics.Neutral = 0.01f;
            civilization.Semantics.Secret = 0.001f;
            
           
        }

        protected override void Tick(GameTime gameTime)
        {
            // Counts the wars this civilization did not start, with ten or more giving 1; for
            // example four defensive wars give 0.4.
            civilization.Semantics.DefensiveWar = System.Math.Min(1, civilization.Wars.Count(w => !w.IsOffensive(civilization)) / 10f);
            // Division binds before subtraction, so this is Irresponsibility minus (threshold -
            // warning) / warning. With a threshold of 10 and a warning of 5 that term is 1, so an
            // Irresponsibility of 1.5 gives 0.5.
            civilization.Semantics.OffensiveWar = MathHelper.Clamp(civilization.Irresponsibility - (civilization.Parameters.War.WarApathyThreshold - civilization.Parameters.War.WarWarning) / civilization.Parameters.War.WarWarning, 0, 1);
            civilization.Semantics.GiantHunting = MathHelper.Clamp(civilization.Irresponsibility - (civilization.Parameters.GiantHunting.IrresponsibilityThresholdMin - civilization.Parameters.GiantHunting.GiantHuntingWarning) / civilization.Parameters.GiantHunting.GiantHuntingWarning, 0, 1);
            civilization.Semantics.Greed = civilization.IrresponsibilityRatio;
            civilization.Semantics.Awe = System.Math.Min(1, (float)civilization.ApathyRR/30);
            civilization.Semantics.Building = 0;
            float prosperity = civilization.Propsperity;
            // Dividing by zero is avoided, and a zero numerator below then gives 0 rather than
            // NaN.
            prosperity = prosperity == 0 ? float.Epsilon : prosperity;
            civilization.Semantics.Food = civilization.Population /
                prosperity;

            civilization.Semantics.Wealth = civilization.Wealth /
                                            prosperity;

            civilization.Semantics.Technology = civilization.Technology / //Not normalized
                prosperity;
            civilization.Semantics.Prosperity = System.Math.Min(1, civilization.Propsperity / 400);
           
            civilization.Semantics.Danger = System.Math.Min(1,civilization.TotalDanger/30);
            // Each Average gives the share of patches in reach that match, so 3 forest patches out
            // of 10 give 0.3. LINQ Average throws if Reach is empty.
            civilization.Semantics.Plants = civilization.Reach.Average(p => p.SpecialAsset is FloraAsset ? 1f : 0f);
            civilization.Semantics.Mines = civilization.Reach.Average(p => p.SpecialAsset is MineAsset ? 1f : 0f);
            civilization.Semantics.Animals = civilization.Reach.Average(p => p.SpecialAsset is AnimalSourceAsset ? 1f : 0f);
            civilization.Semantics.Forest = civilization.Reach.Average(p => p.Type == PatchType.Forest ? 1f : 0f);
            civilization.Semantics.Mountain = civilization.Reach.Average(p => p.Type == PatchType.Mountain ? 1f : 0f);
            civilization.Semantics.Desert = civilization.Reach.Average(p => p.Type == PatchType.Desert ? 1f : 0f);
            civilization.Semantics.Swamp = civilization.Reach.Average(p => p.Type == PatchType.Swamp ? 1f : 0f);
            civilization.Semantics.Ocean = civilization.Reach.Average(p => p.Type == PatchType.Ocean ? 1f : 0f);
            civilization.Semantics.Wasteland = civilization.Reach.Average(p => p.Type == PatchType.Wasteland ? 1f : 0f);
            
        }

        public override float TickRate
        {
            // StepController runs Tick once for every two seconds of accumulated game time.
            get { return 2; }
            
        }
        
    }
}
