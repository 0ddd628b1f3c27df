using Microsoft.Xna.Framework.Content;
using QuaviBex;
using QuaviBex.Animation;
using QuaviBex.Collections;
using QuaviBex.Content;
using QuaviBex.Graphics;
using Reus.Model;
using Reus.View.Contours;
using Reus.View.Nature.Events.Actions;
using QuaviBex.Game;
using QuaviBex.Extensions;

namespace Reus.View.Nature.Events
{
	/// <summary>
	/// Base class for implementing events.
	/// </summary>
	public abstract class Event : IEvent
	{
		/// <summary>
		/// Gets the actions that should be executed when the event triggers.
		/// </summary>
		[ContentSerializer(FlattenContent = true, CollectionItemName = "Action")]
		public IEventAction[] Actions { get; private set; }

		/// <summary>
		/// Hooks this event up to a freshly created representation. isRuntimeAdd tells whether the
		/// asset was added during play, as opposed to being built together with the initial world.
		/// </summary>
		public abstract void Initialize(GameObject representation, Asset asset, NatureAssetRepresentation assetRepresentation, bool isRuntimeAdd);
	}
}
