/*
 * Drives the "Depth" parameter of sound events from the camera zoom, easing it toward the zoom
 * rather than jumping. OnLoad subscribes to zoom changes and to event creation, and registers with
 * the ticker. OnUnload undoes each of these. A zoom change only raises a flag. Tick then blends
 * the stored depth toward the current zoom and pushes it to the tracked events that are playing,
 * until the gap is small. Events are tracked only if they have a Depth parameter, and are dropped
 * when they stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Reus.View.Common;
using Microsoft.Xna.Framework;
using Reus.Model;
using QuaviBex;
using QuaviBex.Audio;
using QuaviBex.Collections;
using QuaviBex.Game2D;

namespace Reus.View
{
	class AudioDepthParameterComponent : GameComponent2D, ISynchronousTickable
	{
		private ICameraController cameraController;
		private AudioManager audioManager;

		float previousDepth;
		private bool changed;
		private readonly List<SoundEventInstance> soundEvents = new List<SoundEventInstance>();

		IndexedListNode<ISynchronousTickable> tickerEntry;

		protected override void OnLoad()
		{
			base.OnLoad();

			this.cameraController = this.Owner.Environment.Services.GetService<ICameraController>();
			this.audioManager = Owner.Environment.Services.GetService<AudioManager>();

			cameraController.PropertyChanged[CameraControllerProperties.CameraZoom] += this.OnZoomlevelChanged;
			this.audioManager.EventCreated += OnEventCreated;
			
			this.tickerEntry = this.Ticker.RegisterTickable(this);	
			// Seeding the depth with the current zoom means events created before any zoom change
			// start at the right value, with no ramp.
			this.previousDepth = this.cameraController.ZoomLevel;
		}

		protected override void OnUnload()
		{
			cameraController.PropertyChanged[CameraControllerProperties.CameraZoom] -= this.OnZoomlevelChanged;
			audioManager.EventCreated -= OnEventCreated;
			Ticker.UnregisterTickable(tickerEntry);

			foreach (var soundEvent in soundEvents)
				soundEvent.Stopped -= OnStopped;

			base.OnUnload();
		}

		void OnEventCreated(object sender, EventCreatedEventArgs e)
		{
			var instance = e.Instance;
			if(instance.Parameters.Contains("Depth"))
			{
				soundEvents.Add(instance);
				instance.Stopped += OnStopped;

				// A new event takes the current smoothed depth at once, so it matches events that
				// are already playing.
				instance.Parameters["Depth"] = previousDepth;
			}
		}

		void OnStopped(object sender, EventArgs e)
		{
			var instance = (SoundEventInstance) sender;
			soundEvents.Remove(instance);
			instance.Stopped -= OnStopped;
		}

		void OnZoomlevelChanged(object sender, PropertyChangedEventArgs<CameraControllerProperties> e)
		{
			this.changed = true;
		}

		public void Tick(GameTime gameTime)
		{
			if (!changed)
				return;

			var zoomLevel = this.cameraController.ZoomLevel;

			var targetValue = zoomLevel;

			const float FadeAmount = 0.01f;

			var timeSinceLastUpdate = (float)gameTime.ElapsedGameTime.TotalSeconds;
			// The rate 0.01^dt makes the blend frame-rate independent, since 99% of the gap closes
			// per second of game time. For example, dt = 1/60 gives a rate of about 0.926, so each
			// frame closes roughly 7.4% of the remaining gap.
			var rate = (float)Math.Pow(FadeAmount, timeSinceLastUpdate);

			this.previousDepth = this.previousDepth * rate + targetValue * (1 - rate);

			// The flag stays set after the zoom stops moving, so the easing can finish. It clears
			// only once depth is within 0.001 of the target.
			if (Math.Abs(targetValue - this.previousDepth) < 0.001f)
				this.changed = false;

			// The loop runs over a copied array, so changes to the list during the loop don't
			// break enumeration.
			foreach (var soundEvent in soundEvents.Where(s => s.IsPlaying).ToArray())
				soundEvent.Parameters["Depth"] = previousDepth;
		}
	}
}
