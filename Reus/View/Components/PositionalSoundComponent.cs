using System.Collections.Generic;
using Microsoft.Xna.Framework;
using QuaviBex.Audio;
using QuaviBex.Game2D;

namespace Reus.View.Components
{
	/// <summary>
	/// Plays sound events of the GNT_Sounds project at its owner's position; each event plays at
	/// most once at a time and all stop when the owner unloads.
	/// </summary>
	public class PositionalSoundComponent : GameComponent2D
	{
		private readonly Dictionary<string, SoundEventInstance> sounds = new Dictionary<string, SoundEventInstance>();

		public void StartSound(string eventPath)
		{
			if (string.IsNullOrEmpty(eventPath) || this.sounds.ContainsKey(eventPath))
				return;
			var sound = Owner.Environment.Services.GetService<AudioManager>().CreateEvent("GNT_Sounds", eventPath);
			var transform = Owner.Components.FindComponent<ITransformProvider>();
			if (transform != null)
				sound.Position = new Vector3(transform.WorldPosition, 0f);
			sound.Play();
			this.sounds.Add(eventPath, sound);
		}

		public void StopSound(string eventPath)
		{
			SoundEventInstance sound;
			if (string.IsNullOrEmpty(eventPath) || !this.sounds.TryGetValue(eventPath, out sound))
				return;
			sound.Stop();
			this.sounds.Remove(eventPath);
		}

		protected override void OnUnload()
		{
			foreach (var sound in this.sounds.Values)
				sound.Stop();
			this.sounds.Clear();
			base.OnUnload();
		}
	}
}
