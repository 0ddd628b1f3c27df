/*
 * Contract for finding objects of one kind at a world position.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Reus.View.Pickers
{
	interface IPicker<out T>
	{
		IEnumerable<T> GetObjectsAt(Vector2 worldPosition);
	}
}
