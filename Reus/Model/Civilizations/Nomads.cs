/*
 * Tracks a travelling nomad group: its horizontal position around the planet ring, its goal patch,
 * its travel direction and a feedback tick counter. Changes to the position raise a Position
 * notification through the event collection that the PropertyChanged getter exposes. The state is
 * saved to and loaded from a token dictionary keyed by property name.
 */
using System;
using Microsoft.Xna.Framework;
using Reus.IO;
using Reus.Settings;

namespace Reus.Model.Civilizations
{
	public class Nomads : INotifyAndInvokePropertyChanged<NomadProperties>, ISerializable
	{
		public Nomads(Patch start, Patch goal, float minimumSettleValue = 0f)
		{
			// Places the group at the centre of the start patch, scaled to 0..1 around the ring;
			// for example, index 3 of 20 patches gives 3.5 / 20 = 0.175.
			this.HorizontalPosition = (start.Index + 0.5f) / start.Planet.PlanetPatchCount;
			this.MinimumSettleValue = minimumSettleValue;
			this.FeedbackTicks = 0;
			this.Moving = true;
			this.GoalPatch = goal;
			int diff = this.GoalPatch.Index - start.Index;
			// Takes the shorter way around the ring. With 20 patches, start 2 and goal 18 give a
			// diff of 16. That exceeds 10, so it becomes -4 and Direction is -1.
			if (Math.Abs(diff) > start.Planet.PlanetPatchCount / 2)
			{
				diff -= Math.Sign(diff) * start.Planet.PlanetPatchCount;
			}
			this.Direction = Math.Sign(diff);
		}

		internal Nomads(Surface surface, Token token)
		{
			this.Direction = token.GetValue<int>("Direction", 1);
			this.FeedbackTicks = token.GetValue<int>("FeedbackTicks", 0);
			this.Moving = token.GetValue<bool>("Moving", true);
			this.GoalPatch = surface[token.GetValue<int>("GoalPatchIndex", 0)];
			this.HorizontalPosition = token.GetValue<float>("HorizontalPosition", 0f);
		}

		public Token Serialize()
		{
			var token = new TokenDictionary();
			token.Add("Direction", this.Direction);
			token.Add("HorizontalPosition", this.HorizontalPosition);
			// The third argument matches the default that the loading constructor falls back to
			// for this key.
			token.Add("FeedbackTicks", this.FeedbackTicks, 0);
			token.Add("GoalPatchIndex", this.GoalPatch.Index);
			token.Add("Moving", this.Moving, true);
			return token;
		}

		public int Direction { get; set; }

		private float horizontalPosition;

		public float HorizontalPosition
		{
			get
			{
				return this.horizontalPosition;
			}
			set
			{
				// The new value is assigned first and the old one is compared with it, so the
				// notification fires only when the value actually changes.
				if (this.horizontalPosition != (this.horizontalPosition = value))
				{
					this.InvokePropertyChanged(NomadProperties.Position);
				}
			}
		}

		public Patch GoalPatch { get; set; }

		public bool Moving { get; set; }

		public int FeedbackTicks { get; set; }

		public void AddTick()
		{
			this.FeedbackTicks++;
		}

		public void InvokePropertyChanged(NomadProperties property)
		{
			this.propertyChangedEvents.InvokePropertyChanged(this, property);
		}

		private readonly PropertyChangedEventCollection<NomadProperties> propertyChangedEvents = new PropertyChangedEventCollection<NomadProperties>();

		public IPropertyChangedEventCollection<NomadProperties> PropertyChanged
		{
			get
			{
				return this.propertyChangedEvents;
			}
		}

		public float MinimumSettleValue { get; set; }
	}
}
