using System;
using System.Collections.Generic;
using Reus.IO;
using Reus.Model.Giants;
using Reus.Settings.Model.Ambassadors;

namespace Reus.Model
{
    /// <summary>
    /// An ambassador waiting on a patch until a giant picks it up and carries it.
    /// </summary>
    public class Ambassador : INotifyPickupableItem, IPatchItem, ISerializable
    {
        private Patch patch;

        public Ambassador(AmbassadorDefinition definition, Patch patch)
        {
            Definition = definition;
            TargetedBy = new List<Giant>();
            Patch = patch;
        }

        /// <summary>
        /// Reads an ambassador written by Serialize; one without a patch is carried.
        /// </summary>
        public Ambassador(Token token, Planet planet)
            : this(ModelSettings.Instance.AmbassadorDefinitions[token.GetValue<string>("Definition")],
                   token.GetValue<int>("Patch", -1) < 0 ? null : planet.Surface[token.GetValue<int>("Patch")])
        {
        }

        public AmbassadorDefinition Definition { get; private set; }

        /// <summary>
        /// The giants walking towards this ambassador to pick it up.
        /// </summary>
        public List<Giant> TargetedBy { get; private set; }

        public bool IsPickedUp { get { return Giant != null; } }

        public Giant Giant { get; private set; }

        /// <summary>
        /// The patch the ambassador stands on, which shows it; null while carried.
        /// </summary>
        public Patch Patch
        {
            get { return patch; }
            set
            {
                if (patch == value) return;
                if (patch != null && patch.Ambassador == this) patch.Ambassador = null;
                patch = value;
                if (patch != null) patch.Ambassador = this;
            }
        }

        public event EventHandler<PickedUpEventArgs> PickedUp;

        internal void PickUp(Giant giant)
        {
            Patch = null;
            Giant = giant;
            TargetedBy.Clear();
            ((INotifyPickupableItem)this).PickedUp(giant);
        }

        void INotifyPickupableItem.PickedUp(Giant giant)
        {
            var handler = PickedUp;
            if (handler != null)
                handler(this, new PickedUpEventArgs(giant));
        }

        public Token Serialize()
        {
            var token = new TokenDictionary();
            token.Add("Definition", Definition.Name);
            token.Add("Patch", patch == null ? -1 : patch.Index);
            return token;
        }
    }
}
