/*
 * Looks up a value for each PatchType and falls back to a shared default when there is no mapping
 * or the type is missing from it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Reus.Settings.Model;

namespace Reus.Model
{
	public class PatchTypeCluster<T>
	{
		private Dictionary<PatchType, T> mapping;
		private T defaultValue;

		/// <summary>
		/// The mapping may be null, in which case Get always returns the default.
		/// </summary>
		public PatchTypeCluster(T defaultValue, Dictionary<PatchType, T> mapping = null)
		{
			this.defaultValue = defaultValue;
			this.mapping = mapping;
		}

		public T Get(PatchType patchType)
		{
			if (mapping != null && mapping.ContainsKey(patchType))
				return mapping[patchType];
			return defaultValue;
		}

	}
}
