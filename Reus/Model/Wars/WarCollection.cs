/*
 * Keeps the active wars on a planet and raises WarAdded and WarRemoved events. Adding goes through
 * InsertItem, so RequestWar, Add and deserialization all fire WarAdded. Removing one war gives
 * both sides a truce, detaches its military units and then fires WarRemoved. Serialization stores
 * each war's token together with a shared reference to the war object. Deserialization reads that
 * reference back and then fills in the object.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Reus.IO;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Tasks;

namespace Reus.Model.Wars
{
	/// <summary>
	/// Collection of wars collection.
	/// </summary>
	public class WarCollection : Collection<War>, ISerializable, IDeserializeInto
	{
		#region Ctor
		public WarCollection(Planet planet)
		{
			Planet = planet;
		}
		#endregion
		
		#region Methods
		public War RequestWar(Civilization civ1, Civilization civ2, bool civ1Offensive, bool civ2Offensive, string name)
		{
			// A war where neither side is offensive is rejected, and nothing is added.
			if (!civ1Offensive && !civ2Offensive)
				throw new Exception("At least one of the civilizations in a requested war should be offensive");
			
			War war = new War(civ1, civ2, civ1Offensive, civ2Offensive, name);
			Add(war);
			return war;
		}
		#endregion
		
		#region Properties
		public Planet Planet { get; private set; }
		#endregion

		#region Event
		public event EventHandler<WarEventArgs> WarAdded;
		public event EventHandler<WarEventArgs> WarRemoved;
		public void OnWarRemoved(War c)
		{
			if (WarRemoved != null)
				WarRemoved(this, new WarEventArgs(c));
		}
		public void OnWarAdded(War c)
		{
			if (WarAdded != null)
				WarAdded(this, new WarEventArgs(c));
		}
		#endregion
		
		#region Override
		protected override void InsertItem(int index, War item)
		{
			// The event fires after insertion, so handlers already see the war in the collection.
			base.InsertItem(index, item);
			OnWarAdded(item);
		}

		protected override void RemoveItem(int index)
		{
			War war = this[index];
			
			// Both truces end at the same time. If GameTime is 10 minutes and TruceTime is 30,
			// each side gets a truce until 10:30 against the other.
			TimeSpan truceTime = TimeSpan.FromSeconds(war.Parameters.TruceTime);
			war.Defender.Truces.Add(
				new KeyValuePair<Civilization, TimeSpan>(war.Offender, Planet.GameTime + truceTime));
			war.Offender.Truces.Add(
				new KeyValuePair<Civilization, TimeSpan>(war.Defender, Planet.GameTime + truceTime));
			
			// Only single removals (Remove, RemoveAt) pass through here. Collection<T>.Clear uses
			// ClearItems, which is not overridden, so it creates no truces and fires no events.
			base.RemoveItem(index);

			// Any unit still running a WarTask loses its reference to the removed war.
			foreach (MilitaryGuy military in war.MilitaryUnits)
			{
				WarTask warTask = military.Task as WarTask;
				if (warTask != null)
					warTask.War = null;
			}

			war.MilitaryUnits.Clear();

			OnWarRemoved(war);
		}
		#endregion

		/// <summary>
		/// Gets all wars a civilization is involved in.
		/// </summary>
		/// <value>The wars.</value>
		public IEnumerable<War> this[Civilization civilization]
		{
			get
			{
				// The filter is lazy, so each enumeration reflects the collection as it is at that
				// moment.
				return this.Where(w => w.TakesPart(civilization));
			}
		}
		
		#region ISerializable implementation
		/// <summary>
		/// Serializes itself as an <see cref="Reus.IO.Token" />.
		/// </summary>
		/// <returns>
		/// An <see cref="IO.Token" />.
		/// </returns>
		public Reus.IO.Token Serialize()
		{
			return new TokenList(
				this.Select(w => 
				            {
								TokenDictionary dictionary = (TokenDictionary)w.Serialize();
								// The war itself is stored under "__Data" as a shared object.
								// Deserialization can then get the same instance back before
								// filling in its other values.
								dictionary.Add("__Data", (ISharedSerializableObject)w);
								return dictionary;
							})
			);
		}
		#endregion
		
		#region IDeserializeInto implementation
		/// <summary>
		/// Deserializes itself using an <see cref="T:Reus.IO.Token" />
		/// </summary>
		/// <param name='token'>
		/// Token used to deserialize itself.
		/// </param>
		public void Deserialize(Reus.IO.Token token)
		{
			// The query is deferred. Each war is created and filled in while the foreach below
			// runs, and each Add raises WarAdded.
			var wars = from w in token.GetValues<Reus.IO.Token>() select DeserializeWar(w);

			foreach (var war in wars)
				Add(war);
		}

		private static War DeserializeWar(Reus.IO.Token token)
		{
			// The instance has to come from "__Data" first. Its remaining fields are then read
			// from the same token.
			War war = token.GetValue<War>("__Data", null);
			war.Deserialize(token);
			return war;
		}
		#endregion
	}
}
