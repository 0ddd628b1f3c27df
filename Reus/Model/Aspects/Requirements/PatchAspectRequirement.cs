/*
 * Lets a nature asset be placed only on a patch whose type appears in the Type list; the asset
 * definition and any existing instance are ignored.
 */
using System.Linq;

using Microsoft.Xna.Framework.Content;
using Reus.Settings.Model;

namespace Reus.Model.Aspects.Requirements
{
	internal class PatchAspectRequirement : IAspectRequirement
	{
		/// <summary>
		/// Flattened into the parent element, so each entry is read from its own element named
		/// Type.
		/// </summary>
		[ContentSerializer(FlattenContent = true, CollectionItemName = "Type")]
		public PatchType[] Type { get; private set; }

		#region IAspectRequirement Members

		public bool CanAddTo(NatureAssetDefinition definition, Patch patch, NatureAsset existingInstance)
		{
			return Type.Contains(patch.Type);
		}

		#endregion
	}
}
