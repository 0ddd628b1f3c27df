/*
 * Underlines the one patch a nature asset stands on, in white; a null patch is skipped by the base
 * class.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Reus.Model;
using Reus.View.Components;

namespace Reus.View.Common.Underline
{
	/// <summary>
	/// Underlines the patch of a selected nature asset.
	/// </summary>
	public class FloraUnderlineComponent : UnderlineComponent
	{
		private readonly NatureAsset asset;

		public FloraUnderlineComponent(NatureAsset asset)
		{
			this.asset = asset;
		}

		protected override IEnumerable<Patch> Patches
		{
			// The patch is read anew on each enumeration, so the underline follows the asset if
			// its patch changes.
			get { yield return this.asset.Patch; }
		}

		protected override Color Color
		{
			get { return Color.White; }
		}
	}
}
