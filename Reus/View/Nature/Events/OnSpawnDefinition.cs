/*
 * Runs event actions. OnSpawnEvent runs its actions when its representation raises Loaded, and
 * only for assets added at runtime; the Fire extension runs an event's actions at once against a
 * nature asset representation and its model.
 */
using Microsoft.Xna.Framework;
using QuaviBex;
using QuaviBex.Content;
using QuaviBex.Graphics;
using Reus.Model;
using Reus.View.Contours;
using Reus.View.Nature.Events.Actions;
using QuaviBex.Game;
using QuaviBex.Extensions;

namespace Reus.View.Nature.Events
{
	internal class OnSpawnEvent : Event
	{
		public override void Initialize(GameObject representation, Asset asset, NatureAssetRepresentation assetRepresentation, bool isRuntimeAdd)
		{
			// Assets present from the start attach no handler, so their spawn actions never run.
			if (!isRuntimeAdd)
			{
				return;
			}
			representation.Loaded += (s, e) => this.OnRepresentationLoaded(asset, representation);
		}

		private void OnRepresentationLoaded(Asset asset, GameObject representation)
		{
			foreach (var a in this.Actions)
			{
				a.Fire(asset, representation);
			}
		}
	}

	internal static class IEventEx
	{
		public static void Fire(this IEvent evt, NatureAssetRepresentation rep)
		{
			evt.Actions.Foreach(a => a.Fire(rep.Model, rep));
		}
	}
}
