/*
 * Holds, for each GuyAnimationComponent, an array of animation clips, and enumerates the
 * components that have an entry.
 */
using System.Collections.Generic;
using Reus.Settings.View;
using QuaviBex.Animation;
using QuaviBex.Graphics;

namespace Reus.View.Civilizations
{
	public class GuyAnimation : IEnumerable<GuyAnimationComponent>
	{
		private readonly Dictionary<GuyAnimationComponent, AnimationClip<TextureAtlasSprite>[]> Animations = new Dictionary<GuyAnimationComponent, AnimationClip<TextureAtlasSprite>[]>();
		/// <summary>
		/// A missing component reads as null. Setting a value adds the entry or replaces the whole
		/// array.
		/// </summary>
		public AnimationClip<TextureAtlasSprite>[] this[GuyAnimationComponent comp]
		{
			get
			{
				if (!this.Animations.ContainsKey(comp))
					return null;

				return this.Animations[comp];
			}
			set
			{
				this.Animations[comp] = value;
			}
		}

		/// <summary>
		/// A call with only a component resolves to the array indexer above, so this one is reached
		/// with an explicit index. Setting needs an existing entry with an array long enough for
		/// the index.
		/// </summary>
		public AnimationClip<TextureAtlasSprite> this[GuyAnimationComponent comp, int index = 0]
		{
			get
			{
				if (!this.Animations.ContainsKey(comp))
					return null;

				return this.Animations[comp][index];
			}
			set
			{
				this.Animations[comp][index] = value;
			}
		}

		public IEnumerator<GuyAnimationComponent> GetEnumerator()
		{
			return Animations.Keys.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
