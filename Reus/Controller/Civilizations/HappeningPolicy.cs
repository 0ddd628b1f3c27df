/*
 * Policy slot for civilization happenings, weighted by a fixed tiny drift so it gets almost no
 * share of the workforce. Its tick does nothing.
 */
using Reus.Model.Civilizations;
using QuaviBex;
using Microsoft.Xna.Framework;

namespace Reus.Controller.Civilizations
{
    [Policy(100, "Happenings")]
    public class HappeningPolicy : AbstractPolicy
    {
        public HappeningPolicy(Model.Civilizations.Civilization model)
            : base(model)
        {

        }

        protected override void Tick(GameTime gameTime)
        {
        }

        private Happening CreateHappening(Vector2 location)
        {
            // Duration is 10 plus a random part scaled by 40, so a NextFloat of 0.5 gives 30.
            var happening = new Happening(location,duration:10 + RandomHelper.NextFloat() * 40);
            Civilization.Happenings.Add(happening);

            return happening;
        }

        public override float TickRate
        {
            get { return 0.5f; }
        }

        public override float UpdateDrift()
        {
            // Such a small drift next to values like 0.2 leaves this policy almost no workforce.
            return Drift = 0.0001f;
        }
    }
}
