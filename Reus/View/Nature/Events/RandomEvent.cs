/*
 * Fires an event's actions at random intervals measured in planet game time. Initialize attaches a
 * behavior, and loading that behavior starts a coroutine. The coroutine picks the first trigger
 * time, then each frame fires every trigger now due and moves the next time forward by Repeat
 * varied by RepeatVariation.
 */
using System;
using System.Collections;
using QuaviBex;
using QuaviBex.Game;
using Reus.Model;
using Reus.View.Common;
using Microsoft.Xna.Framework.Content;
using Reus.View.Components;

namespace Reus.View.Nature.Events
{
	public class RandomEvent : Event
	{
		[ContentSerializer]
		public float Delay{get; private set; }

		[ContentSerializer(Optional=true)]
		public float DelayVariation { get; private set; }

		[ContentSerializer]
		public float Repeat { get; private set; }

		[ContentSerializer(Optional = true)]
		public float RepeatVariation { get; private set; }

		public RandomEvent()
		{
			this.Delay = 0;
			this.DelayVariation = 0;
			this.Repeat = 1;
			this.RepeatVariation = 0;
		}

        public override void Initialize(GameObject representation, Asset asset, NatureAssetRepresentation assetRepresentation, bool isRuntimeAdd)
		{
			representation.Components.AddComponent(new RandomEventComponent(this));
		}

		private class RandomEventComponent : Behavior
		{
			private readonly RandomEvent evt;
			private TimeSpan nextTriggerTime;
			private Planet planet;

			public RandomEventComponent(RandomEvent evt)
			{
				this.evt = evt;
			}

			protected override void OnLoad()
			{
				base.OnLoad();
				this.planet = Owner.Environment.Services.GetService<Planet>();
				this.StartCoroutine(this.ExecuteActionsLoop());
			}

			private IEnumerator ExecuteActionsLoop()
			{
                // The cast requires the owner's parent to be a NatureAssetRepresentation.
                NatureAssetRepresentation assetRep = ((NatureAssetRepresentation)this.Owner.Parent);
				var delay = RandomHelper.Variation(this.evt.Delay, evt.DelayVariation);
				// When spawn time plus delay plus the shortest repeat is already behind game time,
				// the first trigger is drawn from the next repeat window instead of firing a
				// backlog. For example, with spawn 0, delay 2, Repeat 5, variation 1 and time 10,
				// 6 < 10, so the range is 10 to 16.
				if (assetRep.Model.SpawnTime.TotalSeconds + 
					delay + evt.Repeat - evt.RepeatVariation
					< this.planet.GameTime.TotalSeconds)
				{
					this.nextTriggerTime = TimeSpan.FromSeconds(RandomHelper.NextDouble(
						this.planet.GameTime.TotalSeconds, 
						this.planet.GameTime.TotalSeconds + evt.Repeat + evt.RepeatVariation));
				}
                else
				    this.nextTriggerTime = assetRep.Model.SpawnTime + TimeSpan.FromSeconds(	delay);
				while (true)
				{
					while (this.nextTriggerTime <= this.planet.GameTime)
						this.TriggerAction();
					yield return null;
				}
			}

			private void TriggerAction()
			{
                this.evt.Fire(((NatureAssetRepresentation)this.Owner.Parent));
				this.nextTriggerTime += TimeSpan.FromSeconds(RandomHelper.Variation(evt.Repeat, evt.RepeatVariation));
			}
		}
	}
}
