/*
 * Models a projectile moving around the planet from a start position to a goal position, always
 * along the shorter direction. Its progress is exposed as a ratio for the view.
 */
using System;
using Reus.Model.Civilizations;
using Reus.Settings.Model;
using Microsoft.Xna.Framework;
using Reus.Settings;


namespace Reus.Model
{
	public class MuckBomb : ViewItem
	{
		public MuckBomb(ItemKind kind, float position, float goalPosition, Planet planet) : base (kind)
		{
			planet_ = planet;
			Position = position;
			GoalPosition = goalPosition;

			// Positions appear to wrap with period 1, so any gap larger than half the
			// circumference is taken the other way around. From 0.9 to 0.1 the raw difference is
			// -0.8; adding 1 gives 0.2, so the bomb moves forward 0.2.
			float diff = GoalPosition - Position;
			if(Math.Abs(diff) > 0.5f)
			{
				diff -= Math.Sign(diff);
			}
			direction_ = Math.Sign(diff);
			totalDist_ = Math.Abs(diff);

		}

		public override bool Update(GameTime gameTime)
		{
			// The bomb moves 6 / PlanetPatchCount units per second; Position itself is not wrapped
			// here.
			Position += direction_ * (float)gameTime.ElapsedGameTime.TotalSeconds * 6 / planet_.PlanetPatchCount;

			float difference = (GoalPosition - Position);
			if(Math.Abs(difference) > 0.5f)
			{
				difference -= Math.Sign(difference);
			}
			RatioTravelled = 1f - Math.Abs(difference) / totalDist_;
			// The bomb finishes when the remaining difference changes sign or reaches zero,
			// meaning it has reached or passed the goal.
			if (Math.Sign(difference) != direction_ || direction_ == 0)
				return Done = true;
			else
				return false;
		}

		public float Position { get; private set; }
		public float GoalPosition { get; private set; }

		private readonly Planet planet_;
		private readonly float totalDist_;
		private readonly int direction_;
		public float RatioTravelled { get; private set; }

		public Planet Planet
		{
			get { return planet_; }
		}
	}
}
