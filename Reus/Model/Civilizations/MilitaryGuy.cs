/*
 * Gives a military unit its fighting stats: health, speed, range and spear damage all grow
 * linearly with the settlement's StatStrength, using the numbers in the civilization's war
 * parameters. Setting HP or IsAttacking to a different value raises a typed property-changed
 * event, and Hurt lowers HP through that path so listeners hear about damage. Saving keeps only HP
 * and MaxHP, so loading runs Arm again to rebuild the spears, range and speed from the current
 * parameters.
 */
using Microsoft.Xna.Framework;
using Reus.IO;
using Reus.Model.Civilizations.Tasks;

namespace Reus.Model.Civilizations
{
    /// <summary>
    /// The leader of a battalion or mob: a guy with health, a range and spears, whose strength
    /// comes from his settlement's stats.
    /// </summary>
    public class MilitaryGuy : Guy, INotifyAndInvokePropertyChanged<MilitaryGuyProperties>, ISpearThrower
    {
        private readonly PropertyChangedEventCollection<MilitaryGuyProperties> propertyChangedEvents = new PropertyChangedEventCollection<MilitaryGuyProperties>();
        private float hp;
        private bool isAttacking;

        protected MilitaryGuy()
        {
        }

        public MilitaryGuy(Civilization civilization, float x) : base(civilization, x, 0.5f, true)
        {
            Arm();
            // The same value fills MaxHP and the backing field, so no HP event fires here. For
            // example, a base of 10, a modifier of 2 and a strength of 3 give 10 + 2 × 3 = 16.
            MaxHP = hp = civilization.Parameters.War.HPBase + civilization.Parameters.War.HPModifier * civilization.StatStrength;
        }

        private void Arm()
        {
            var war = Civilization.Parameters.War;
            Spears = new SpearThrowingElement(Planet);
            Range = war.Range;
            // Speed follows the same rule as health; for example, a base of 1, a modifier of 0.5
            // and a strength of 2 give 2.
            MaxSpeed.InitialValue = war.SpeedBase + war.SpeedModifier * Civilization.StatStrength;
        }

        public SpearThrowingElement Spears { get; private set; }
        public float Range { get; private set; }
        public float MaxHP { get; private set; }
        public bool HurtByGiant { get; private set; }
        public bool HasPatchBonus { get; set; }
        public Group Group { get; set; }

        public override bool IsSoldier { get { return true; } }

        public new MilitaryTask Task
        {
            // The as cast returns null when the current task is not a MilitaryTask.
            get { return base.Task as MilitaryTask; }
            set { base.Task = value; }
        }

        public float HP
        {
            get { return hp; }
            // The old value is read before the assignment runs, so the event fires only when the
            // value actually changes.
            set { if (hp != (hp = value)) InvokePropertyChanged(MilitaryGuyProperties.HP); }
        }

        public bool IsAttacking
        {
            get { return isAttacking; }
            set { if (isAttacking != (isAttacking = value)) InvokePropertyChanged(MilitaryGuyProperties.IsAttacking); }
        }

        /// <summary>
        /// Damage dealt by one spear of this unit.
        /// </summary>
        public float Damage
        {
            get
            {
                var war = Civilization.Parameters.War;
                // For example, a base of 2, a modifier of 1, a strength of 3 and a patch bonus of
                // 1 give 2 + 3 + 1 = 6; without the bonus the result is 5.
                return war.DamageBase + war.DamageModifier * Civilization.StatStrength + (HasPatchBonus ? war.PatchBonusDamage : 0);
            }
        }

        /// <summary>
        /// The fighting strength the unit takes from its settlement.
        /// </summary>
        public float Strength { get { return Civilization.StatStrength; } }

        public void Hurt(float damage, bool byGiant = false)
        {
            // This is set before HP changes, so HP listeners can already tell whether a giant
            // caused the hit.
            HurtByGiant = byGiant;
            HP -= damage;
        }

        public new IPropertyChangedEventCollection<MilitaryGuyProperties> PropertyChanged { get { return propertyChangedEvents; } }

        public void InvokePropertyChanged(MilitaryGuyProperties property)
        {
            propertyChangedEvents.InvokePropertyChanged(this, property);
        }

        public override Token Serialize()
        {
            var t = (TokenDictionary)base.Serialize();
            t.Add("HP", hp);
            t.Add("MaxHP", MaxHP);
            return t;
        }

        public override void Deserialize(Token token, Civilization civilization)
        {
            base.Deserialize(token, civilization);
            // Spears, range and speed are not saved, so they are rebuilt here.
            Arm();
            MaxHP = token.GetValue("MaxHP", 1f);
            // Writing the field skips the HP event. A missing HP loads as full health.
            hp = token.GetValue("HP", MaxHP);
        }
    }
}
