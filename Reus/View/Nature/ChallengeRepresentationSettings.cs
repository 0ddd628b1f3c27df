using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using QuaviBex;
using QuaviBex.Content;
using QuaviBex.Game;
using QuaviBex.Graphics;
using Reus.Model;
using Reus.View.Common;

namespace Reus.View.Nature
{
	/// <summary>
	/// Content-loaded settings for one kind of challenge construction site, looked up by Name.
	/// Sound, Scale, Props and Effects may be absent from the content file; Scale then stays at
	/// zero, and Props and Effects stay null unless the loader fills them.
	/// </summary>
	public class ChallengeRepresentationSettings : INamedObject
	{
		/// <summary>
		/// Constructs a new <see cref="ChallengeRepresentationSettings"/> object.
		/// </summary>
		public ChallengeRepresentationSettings()
		{
			// Sound is optional in content, so it starts as an empty string rather than null, and
			// callers need no null check when the element is left out.
			this.Sound = "";
		}

		/// <summary>
		/// Gets the identifier for identifying this <see cref="ChallengeRepresentationSettings"/>.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets the optional sound that is played when a challenge is activated.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public string Sound { get; set; }

		/// <summary>
		/// Gets the type of sprites that should be rendered.
		/// </summary>
		public string ConstructionSprite { get; set; }

		/// <summary>
		/// Gets the name of the animation that should be played when a construction site becomes complete.
		/// </summary>
		public string CompletedAnimationName { get; set; }

		/// <summary>
		/// Gets the text that should be shown when a new challenge is active.
		/// </summary>
		public string ChallengeText { get; set; }

		/// <summary>
		/// Gets the text for a reward.
		/// </summary>
		public string RewardText { get; set; }

		/// <summary>
		/// Gets the text for a penalty.
		/// </summary>
		public string PenaltyText { get; set; }

		/// <summary>
		/// Gets the text that is shown when the construct is completed.
		/// </summary>
		public string CompletedText { get; set; }

		/// <summary>
		/// Gets the scale of this building.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public float Scale { get; set; }

		/// <summary>
		/// Gets the props.
		/// </summary>
		[ContentSerializer(Optional = true, CollectionItemName = "Prop")]
		public List<Prop> Props { get; set; }

		/// <summary>
		/// Gets the effects.
		/// </summary>
		[ContentSerializer(Optional = true, CollectionItemName = "Effect")]
		public List<Effect> Effects { get; set; }

		/// <summary>
		/// Defines an effect.
		/// </summary>
		public struct Effect
		{
			/// <summary>
			/// Gets the particle system that should be used.
			/// </summary>
			public string Pfx;

			/// <summary>
			/// Gets the emitter's X-position.
			/// </summary>
			public float X;

			/// <summary>
			/// Gets the emitter's Y-position.
			/// </summary>
			public float Y;

			/// <summary>
			/// Gets the emitter's Z-position.
			/// </summary>
			public float Z;

			/// <summary>
			/// Gets the emitter's Scale.
			/// </summary>
			public float Scale;
		}

		/// <summary>
		/// Defines a prop.
		/// </summary>
		public struct Prop
		{
			/// <summary>
			/// Gets the object that should be created.
			/// </summary>
			public string Sprite;

			/// <summary>
			/// Gets the position of the prop on the parent's surface.
			/// </summary>
			public float X;

			/// <summary>
			/// Gets the position of the prop on the parent's surface.
			/// </summary>
			public float Y;

			/// <summary>
			/// Gets the optional scale of the prop.
			/// </summary>
			[ContentSerializer(Optional = true)]
			public float Scale;
		}

		/// <summary>
		/// Gets some reusable icon data that is used for representing the icon.
		/// </summary>
		[ContentSerializer]
		public IconComponentFactory Icon { get; private set; }
	}
}
