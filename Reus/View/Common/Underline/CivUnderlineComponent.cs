/*
 * Underlines every patch in a civilization's reach in the civilization's colour, reading both from
 * the model on each render.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Reus.Model;
using Reus.View.Components;
using Reus.Model.Civilizations;

namespace Reus.View.Common.Underline
{
	/// <summary>
	/// Underlines the reach of a civilization in its colour.
	/// </summary>
	public class CivUnderlineComponent : UnderlineComponent
	{
		public CivUnderlineComponent(Civilization civilization)
		{
			this.Model = civilization;
		}

		public Civilization Model { get; private set; }

		protected override IEnumerable<Patch> Patches
		{
			// The base class rebuilds its bands every frame, so a change in reach shows on the
			// next frame.
			get { return this.Model.Reach; }
		}

		protected override Color Color
		{
			get { return this.Model.Color; }
		}
	}
}
