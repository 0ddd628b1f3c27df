/*
 * Declares a lookup that returns a GuyAnimation for a given animation state string.
 */
using Microsoft.Win32.SafeHandles;
using QuaviBex.Animation;
using QuaviBex.Content;
using QuaviBex.Game;
using Reus.Model;

namespace Reus.View.Civilizations
{
	public interface IGuyAnimationService
	{
		/// <summary>
		/// Looks up the animation matching the given state name.
		/// </summary>
		GuyAnimation RetrieveAnimation(string animationState);
	}
}
