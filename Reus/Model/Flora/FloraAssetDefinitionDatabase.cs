using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Reus.Settings.Model;
using QuaviBex.Collections;

namespace Reus.Model.Flora
{
	/// <summary>
	/// Contains a list of <see cref="FloraAssetDefinition"/> instances and provides a lookup by their names.
	/// </summary>
	public class FloraAssetDefinitionDatabase
	{
		private NamedObjectCollection<FloraAssetDefinition> definitions;

		private FloraAssetDefinitionCategory[] categories;

		/// <summary>
		/// Returns an array that contains all definitions.
		/// </summary>
		[ContentSerializerIgnore]
		[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
		public FloraAssetDefinition[] Definitions
		{
			// Returns a new array on every call, so changes to it do not affect the database.
			get { return this.definitions.ToArray(); }
			private set
			{
				// Lookups by name ignore case in the invariant culture, so names that differ only
				// by case collide.
				this.definitions = new NamedObjectCollection<FloraAssetDefinition>(value, StringComparer.InvariantCultureIgnoreCase);
				// Evolution links can be resolved only once the whole set of definitions exists.
				this.AssociateEvolutions();
			}
		}

		[ContentSerializer(FlattenContent = true, CollectionItemName = "Category")]
		private FloraAssetDefinitionCategory[] Categories
		{
			set 
			{ 
				this.categories = value;
				// Setting Categories rebuilds the full definition list and relinks evolutions;
				// categories are flattened in their given order.
				this.Definitions = this.categories.SelectMany(cat => cat.Definitions).ToArray();
			}
			get { return this.categories; }
		}

		/// <summary>
		/// Tries to get the flora definition with the given name from this instance.
		/// </summary>
		/// <param name="name">The name of the flora to search for.</param>
		/// <param name="definition">Contains the definition instance, or null if nothing was found.</param>
		/// <returns>True if the definition could be found; false otherwise.</returns>
		public Boolean TryGet(String name, out FloraAssetDefinition definition)
		{
			return this.definitions.TryGet(name, out definition);
		}

		/// <summary>
		/// Gets the flora definition with the specified name.
		/// </summary>
		/// <param name="name">The name to look for.</param>
		/// <returns>The flora definition with the given name if found; otherwise an exception will be thrown.</returns>
		/// <exception cref="KeyNotFoundException">The key <paramref name="name"/> does not exist in the collection.</exception>
		public FloraAssetDefinition this[string name]
		{
			get { return this.definitions[name]; }
		}
		
		private void AssociateEvolutions()
		{
			// Any evolution name without a matching definition stops content loading with a
			// ContentLoadException.
			foreach(var evolution in this.definitions.SelectMany(def => def.Evolutions))
			{
				FloraAssetDefinition definition;
				if(!this.TryGet(evolution.AssetName, out definition))
					throw new ContentLoadException(String.Format("The evolution '{0}' could not be found.", evolution.AssetName));
				evolution.Asset = definition;
			}
		}
	}
}
