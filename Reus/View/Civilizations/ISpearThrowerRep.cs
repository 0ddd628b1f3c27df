/*
 * Declares the representation contract for a spear thrower model, exposing its projectile manager
 * and a way to create one projectile at a time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Giants;
using Reus.View;
using QuaviBex;
using QuaviBex.Game;
using QuaviBex.Graphics;

namespace Reus.View.Civilizations
{
	interface ISpearThrowerRep : Reus.View.Common.IRepresentation<Reus.Model.Civilizations.ISpearThrower>
	{
		ProjectileRepresentationManager Projectiles { get; }

		/// <summary>
		/// Builds a projectile aimed at the given giant that lasts for the given duration.
		/// </summary>
		Projectile GenerateProjectile(float duration, Giant giant);
	}
}
