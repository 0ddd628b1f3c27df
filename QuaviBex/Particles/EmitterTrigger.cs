/*
 * Paces one emitter over time, turning elapsed seconds into whole particle counts and cycling
 * between emitting and stopped phases. TriggerEmitter counts down a sampled duration while
 * running, and while stopped it counts down a sampled repeat delay or the initial start delay. The
 * Stopped setter resamples the next phase length on every change. Fractional emission carries over
 * between calls.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using QuaviBex.Particles.Emitters;

namespace QuaviBex.Particles
{
	public class EmitterTrigger
	{
		/// <summary>
		/// The time elapsed from the emitter spawn
		/// </summary>
		public TimeSpan SpawnTime { get; set; }

		public TimeSpan TotalTime { get; set; }

		private float triggerTimeFromLastIteration;

		private Emitter emitter;
		public Emitter Emitter => emitter;

		public EmitterTrigger(Emitter emitter)
		{
			this.emitter = emitter;

			// Reset may leave Stopped unchanged, and then its setter skips resampling, so the next
			// line samples the current phase explicitly.
			Reset();

			InitDurationAndRepeat();
		}

		#region Delaying
		private bool stopped;
		public bool Stopped
		{
			get { return stopped; }
			protected set
			{
				if (stopped == value) return;

				stopped = value;

				InitDurationAndRepeat();
			}
		}

		public bool StoppedForever
		{
			get { return Stopped && Emitter.RepeatDelay.Zero && (Emitter.StartDelay.Zero || startRemain <= 0); }
		}
		#endregion

		private float durationRemain;
		private float repeatDelayRemain;
		private float startRemain;

		/// <summary>
		/// Trigger the emitter for one iteration
		/// </summary>
		/// <param name="elapsedSeconds"></param>
		/// <returns>Number of particle emitted as the result of the iteration</returns>
		public int TriggerEmitter(float elapsedSeconds)
		{
			float spawnedParticles = 0;

			if (!Stopped)
			{
				// With a carry of 0.03, 0.25 seconds at rate 10 gives floor(2.8) = 2 particles and
				// a new carry of 0.08; a zero rate emits nothing and clears the carry.
				float time = triggerTimeFromLastIteration + elapsedSeconds;
				spawnedParticles = (int)Math.Floor(time * emitter.EmissionRate);
				triggerTimeFromLastIteration = emitter.EmissionRate != 0 ? time - spawnedParticles / emitter.EmissionRate : 0;

				if (!Emitter.Duration.Zero)	// if duration is zero, will last forever
				{
					durationRemain -= elapsedSeconds;
					Stopped = durationRemain <= 0;
				}

				SpawnTime += TimeSpan.FromSeconds(elapsedSeconds);
			}
			else
			{
				if (!Emitter.RepeatDelay.Zero)	// if repeat delay is zero, this emitter should be stop forever
				{
					repeatDelayRemain -= elapsedSeconds;
					Stopped = repeatDelayRemain > 0;
				}

				// The start delay is checked after the repeat delay, so while it is still pending
				// it decides Stopped.
				if (!Emitter.StartDelay.Zero && startRemain > 0)
				{
					startRemain -= elapsedSeconds;
					Stopped = startRemain > 0;
				}

				SpawnTime = TimeSpan.Zero;
			}

			TotalTime += TimeSpan.FromSeconds(elapsedSeconds);

			return (int)spawnedParticles;
		}

		public void Reset()
		{
			triggerTimeFromLastIteration = 0;

			startRemain = Emitter.StartDelay.Sample();
			Stopped = startRemain > 0;
		}

		#region Private
		private void InitDurationAndRepeat()
		{
			if (stopped)
			{
				repeatDelayRemain = Emitter.RepeatDelay.Sample();
			}
			else
			{
				durationRemain = Emitter.Duration.Sample();
			}
		}
		#endregion
	}
}
