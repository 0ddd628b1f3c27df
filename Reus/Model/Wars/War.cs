/*
 * Models one war between an offender and a defender, with each side's offensive flag and whether
 * it has sent its army. The constructor subscribes to the Dead property of every unit added to
 * MilitaryUnits, so a unit that dies raises UnitDied on the war. Serialize and Deserialize save
 * and restore the sides, flags, name and sent state as a token dictionary; the units themselves
 * are not part of that token.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Reus.IO;
using Reus.Model.Civilizations;
using Reus.Settings.Model;

namespace Reus.Model.Wars
{
    /// <summary>
    /// A war between an offender and a defender, each of which may send an army; it tracks the
    /// units in the field and reports their deaths.
    /// </summary>
    public class War : ISerializable, IDeserializeInto, ISharedSerializableObject
    {
        /// <summary>
        /// Per-side offensive flags; IsOffensive and IsDefensive read them, and they are saved
        /// under their own keys.
        /// </summary>
        private bool offenderOffensive, defenderOffensive;

        /// <summary>
        /// For loading: the token tree creates the object, Deserialize fills it.
        /// </summary>
        protected War()
        {
            // Both collections are created here, so the loading path through Deserialize can write
            // SentUnit straight away.
            SentUnit = new Dictionary<Civilization, bool>();
            MilitaryUnits = new ObservableCollection<MilitaryGuy>();
            // For an event with no new or no removed items the list is null, so an empty array
            // stands in and the loops do nothing.
            MilitaryUnits.CollectionChanged += (s, e) =>
            {
                foreach (Guy unit in e.NewItems ?? new MilitaryGuy[0]) unit.PropertyChanged[GuyProperties.Dead] += OnUnitDead;
                foreach (Guy unit in e.OldItems ?? new MilitaryGuy[0]) unit.PropertyChanged[GuyProperties.Dead] -= OnUnitDead;
            };
        }

        public War(Civilization offender, Civilization defender, bool offenderOffensive, bool defenderOffensive, string name) : this()
        {
            Offender = offender;
            Defender = defender;
            this.offenderOffensive = offenderOffensive;
            this.defenderOffensive = defenderOffensive;
            Name = name;
            // Both sides start as not sent, so Serialize can always index SentUnit by Offender and
            // Defender.
            SentUnit[offender] = SentUnit[defender] = false;
        }

        public Civilization Offender { get; private set; }
        public Civilization Defender { get; private set; }
        public string Name { get; private set; }
        public WarParameters Parameters { get { return ModelSettings.Instance.CivParams.War; } }
        public IEnumerable<Civilization> Participants { get { return new[] { Offender, Defender }; } }

        /// <summary>
        /// Whether each side has sent its army.
        /// </summary>
        public Dictionary<Civilization, bool> SentUnit { get; private set; }

        public ObservableCollection<MilitaryGuy> MilitaryUnits { get; private set; }

        /// <summary>
        /// A defensive war is one the defender does not carry to the offender.
        /// </summary>
        public bool IsDefensive { get { return !defenderOffensive; } }

        public bool IsOffensive(Civilization civ)
        {
            // A civilization taking no part in the war gets false.
            return civ == Offender ? offenderOffensive : civ == Defender && defenderOffensive;
        }

        public bool TakesPart(Civilization civ)
        {
            return civ == Offender || civ == Defender;
        }

        public Civilization OtherCivilization(Civilization civ)
        {
            // Any civilization that is not the offender gets the offender back, including one
            // outside the war.
            return civ == Offender ? Defender : Offender;
        }

        public MilitaryGuy GetFightingUnit(Civilization civ)
        {
            // Skips dying units, so a side whose only unit is dying gets null.
            return MilitaryUnits.FirstOrDefault(u => u.Civilization == civ && !u.Dying);
        }

        public event EventHandler<UnitDiedEventArs> UnitDied;

        private void OnUnitDead(object sender, PropertyChangedEventArgs<GuyProperties> e)
        {
            // Reports the sender of the Dead change as the unit that died.
            UnitDied?.Invoke(this, new UnitDiedEventArs { Unit = (MilitaryGuy)sender });
        }

        public Token Serialize()
        {
            var t = new TokenDictionary();
            t.Add("Offender", Offender);
            t.Add("Defender", Defender);
            t.Add("OffenderOffensive", offenderOffensive);
            t.Add("DefenderOffensive", defenderOffensive);
            t.Add("Name", Name);
            t.Add("OffenderSent", SentUnit[Offender]);
            t.Add("DefenderSent", SentUnit[Defender]);
            return t;
        }

        public void Deserialize(Token token)
        {
            Offender = token.GetValue<Civilization>("Offender");
            Defender = token.GetValue<Civilization>("Defender");
            // Missing keys fall back to an offensive offender, a non-offensive defender, an empty
            // name and no army sent.
            offenderOffensive = token.GetValue("OffenderOffensive", true);
            defenderOffensive = token.GetValue("DefenderOffensive", false);
            Name = token.GetValue("Name", "");
            // Offender and Defender must already be read above, because they are the keys here.
            SentUnit[Offender] = token.GetValue("OffenderSent", false);
            SentUnit[Defender] = token.GetValue("DefenderSent", false);
        }
    }
}
