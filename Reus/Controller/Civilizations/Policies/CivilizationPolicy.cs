/*
 * Holds a civilization's policies and divides its workforce among them. Every frame Update
 * forwards to each policy, and on each of its own ticks it gathers every policy's drift and gives
 * each policy a share of the workforce in proportion to that drift.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Reus.Model.Civilizations;

namespace Reus.Controller.Civilizations.Policies
{
    public class CivilizationPolicy : StepController
    {
        private List<IPolicy> policies;

        public Civilization Civilization { get; set; }

        public CivilizationPolicy(Civilization model)
        {
            Civilization = model;
            policies = new List<IPolicy>();
        }

        public void AddPolicy(IPolicy policy)
        {
            policies.Add(policy);
        }

        private void UpdateSubPolicies()
        {
            float driftSum = 0f;
            foreach (var policy in policies)
                driftSum += policy.UpdateDrift();

            // Drifts of 0.2 and 0.3 give shares of 0.4 and 0.6. When the total is zero or less,
            // every share is set to zero to avoid dividing by zero.
            if (driftSum > 0)
                foreach (var policy in policies)
                    policy.WorkForce = policy.Drift / driftSum;
            else
                foreach (var policy in policies)
                    policy.WorkForce = 0f;
        }


        protected override void Tick(GameTime gameTime)
        {
            UpdateSubPolicies();
        }

        public override float TickRate
        {
            get
            {
                return .1f;
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            
            policies.ForEach(p => p.Update(gameTime));
        }
    }
}
