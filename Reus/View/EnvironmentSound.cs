/*
 * Plays one looping ambience per patch type and, on every tick, eases each one's volume and
 * left/right speaker levels toward targets worked out from where patches of that type lie around
 * the camera's center patch. OnLoad creates the sounds at zero volume, registers with the Ticker,
 * and gets the camera controller and the planet. OnUnload unregisters and stops them.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.View.Common;
using Reus.Model;
using Reus.Settings.Model;
using QuaviBex;
using QuaviBex.Audio;
using QuaviBex.Collections;
using QuaviBex.Game2D;

namespace Reus.View
{
	internal class EnvironmentSound : GameComponent2D, ISynchronousTickable
	{

		private SoundEventInstance[] soundScapes;
		private ICameraController cameraController;
		private IndexedListNode<ISynchronousTickable> tickerEntry;
		private float previousDepth;
		private Model.Planet model;

		protected override void OnLoad()
		{
			base.OnLoad();			
			this.cameraController = this.Owner.Environment.Services.GetService<ICameraController>();
			this.tickerEntry = this.Ticker.RegisterTickable(this);

			AudioManager audio = this.Owner.Environment.Services.GetService<AudioManager>();

			// Indexed by (int)PatchType. Wasteland reuses the Mountain instance, so that one
			// instance is reached through two slots.
			this.soundScapes = new SoundEventInstance[7];
			this.soundScapes[(int)PatchType.Desert] = audio.CreateEvent("GNT_Sounds", "GNT_Soundscapes/DesertScape");
			this.soundScapes[(int)PatchType.Forest] = audio.CreateEvent("GNT_Sounds", "GNT_Soundscapes/ForestScape");
			this.soundScapes[(int)PatchType.Grass] = audio.CreateEvent("GNT_Sounds", "GNT_Soundscapes/FieldScape");
			this.soundScapes[(int)PatchType.Mountain] = audio.CreateEvent("GNT_Sounds", "GNT_Soundscapes/MountainScape");
			this.soundScapes[(int)PatchType.Ocean] = audio.CreateEvent("GNT_Sounds", "GNT_Soundscapes/OceanScape");
			this.soundScapes[(int)PatchType.Swamp] = audio.CreateEvent("GNT_Sounds", "GNT_Soundscapes/SwampScape");
			this.soundScapes[(int)PatchType.Wasteland] = this.soundScapes[(int)PatchType.Mountain];

			foreach (SoundEventInstance s in this.soundScapes)
			{
				s.Volume = 0f;
				s.Parameters["Density"] = 0.7f;
				s.Play();
			}

			this.model = this.Owner.Environment.Services.GetService<Reus.Model.Planet>();
		}

		protected override void OnUnload()
		{
			this.tickerEntry.Remove();

			foreach (SoundEventInstance s in this.soundScapes)
				s.Stop();

			base.OnUnload();
		}

		public void Tick(GameTime gameTime)
		{
			int N = this.cameraController.NumVisiblePatches;
			// Calculate NxD using some formula, here N*0.6
			float ND = MathHelper.Clamp(N * 0.6f, 0f, 20f);
			float ND3 = ND/3f;

			float d = this.cameraController.PatchPlanetAngle;
			// p is the fraction of the way across the center patch: an angle of 12.3 gives patch
			// 12 and p = 0.3.
			float p = (float)(d - Math.Floor(d));

			Patch center = this.model.Surface[(int)d];
			for (int s = 0; s < this.soundScapes.Length; s++)
			{
				SoundEventInstance sound = this.soundScapes[s];
				if (!sound.IsPlaying)
					continue;

				PatchType pType = (PatchType)s;

				// Calculate current intensity
				float intensity = (center.Type== pType)? 1f : 0f;	// Center Tile

				float balance = 0f;

				float left = -1f;
				// Finds the nearest matching patch within ND on each side of the center, and on
				// the other side in the next loop. A side with no match keeps -1.
				for (int l = 0; l <= ND; l++)
				{
					if (this.model.Surface[center.Index + l].Type == pType)
					{
						left = l;
						break;
					}
				}

				float right = -1f;
				for (int r = 0; r <= ND; r++)
				{
					if (this.model.Surface[center.Index - r].Type == pType)
					{
						right = r;
						break;
					}
				}

				// No matching patch in range on either side silences this type.
				if (left == -1 && right == -1)
				{
					intensity = 0f;
				}
				else if ((left == -1) ^ (right == -1))
				{
					// With one side found, intensity is (1 - distance/ND)² clamped to 0..1. For
					// ND=6, left=3, p=0.3: max(2.7, -1.7)=2.7, then (1-0.45)² ≈ 0.30. The balance
					// is 2.7/2 = 1.35, so the speaker updates below target 1 for the left and 0
					// for the right.
					intensity = (float)Math.Pow(MathHelper.Clamp(1f - Math.Max(left - p, right - 1 + p) / ND, 0f, 1f), 2);
						
					// Positive Sign because sounds are in screen coords
					balance = (float)(Math.Max(left - p, right + p) * ((right == -1) ? 1 : -1) / ND3);
				}
				else
				{
					// With both sides found, the nearer one sets the loudness, and the balance is
					// half the difference in distance, so equal distances centre the sound.
					intensity = (float)Math.Pow(MathHelper.Clamp(1f - Math.Min(left - p, right - 1 + p) / ND, 0f, 1f), 2);

					balance = ((left - p) - (right - 1 + p)) * 0.5f / ND3;
				}
				
				//Change volume and balance
				float delta = (float)gameTime.ElapsedGameTime.TotalSeconds;
				// k = 0.01^delta keeps 1% of the old value per second no matter the frame rate; at
				// delta ≈ 0.0167 s, k ≈ 0.926. k2 is the same value.
				float k = (float)Math.Pow(0.01f, delta);

				float v2 = sound.Volume;
				float k2 = (float)Math.Pow(0.01f, delta);
				sound.Volume = v2 * k2 + intensity * (1 - k2); 							// Exponential update
				// A negative balance lowers the left target and a positive one lowers the right;
				// at zero both targets are 1.
				sound.SpeakerVolumeLeft = sound.SpeakerVolumeLeft * k + (1 + MathHelper.Clamp(balance, -1,0)) * (1 - k);		// Exponential update
				sound.SpeakerVolumeRight = sound.SpeakerVolumeRight * k + (1 - MathHelper.Clamp(balance, 0, 1)) * (1 - k);		// Exponential update
			}
		}
	}
}
