/*
 * GoTo adds no members, so it behaves exactly as the Follow task it extends.
 */
using Microsoft.Xna.Framework;
using QuaviBex.Coroutines;

namespace Reus.Model.Civilizations.Tasks
{
	public class GoTo : Follow
	{
	}
}
