/*
 * Base for a set of units led by a military guy. Adding or removing a member notifies the leader's
 * batallion size property, and subclasses decide where members stand and which patches the group
 * covers. Membership serializes as a token list of the members themselves.
 */
namespace Reus.Model.Civilizations
{
    using Microsoft.Xna.Framework;

    using Reus.IO;
    using Reus.Model.Civilizations;
    using Reus.Settings.Model;

    using QuaviBex;
    using QuaviBex.Extensions;

    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// Represents a group of units led by a military leader.
    /// </summary>
    public abstract class Group : Collection<Guy>, ISerializable
    {
        public MilitaryGuy Leader { get; set; }

        public Guy Thrower { get; set; }

        public Guy LastHit { get; set; }

        public int InitialSize { get; set; }

        protected Group(MilitaryGuy leader)
        {
            // The leader starts as the thrower, and LastHit starts empty.
            this.Leader = leader;
            this.Thrower = leader;
            this.LastHit = null;
        }

        protected override void InsertItem(int index, Guy item)
        {
            base.InsertItem(index, item);
            // Raised after the base insert so listeners see the updated count; Deserialize also
            // passes through here because it uses Add.
            Leader.InvokePropertyChanged(MilitaryGuyProperties.BatallionSize);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            Leader.InvokePropertyChanged(MilitaryGuyProperties.BatallionSize);
        }

        #region Serialization

        public Token Serialize()
        {
            // Every member must implement ISharedSerializableObject, or the cast fails when the
            // list is enumerated.
            return new TokenList(this.Cast<ISharedSerializableObject>().Select(ss => new TokenValue(ss)));
        }

        public void Deserialize(TokenList token, Planet planet)
        {
            token.Foreach(t => this.Add(t.GetValue<Guy>()));
        }

        #endregion

        public abstract Vector2 RetrieveOffset(Guy Worker);

        public abstract IEnumerable<Patch> TakenArea { get; }
    }
}
