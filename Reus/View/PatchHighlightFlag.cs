/*
 * Flag values that can be combined to mark why a patch is highlighted.
 */
using System;

namespace Reus.View
{
	[Flags]
	enum PatchHighlightFlag
	{
		CityHighlight = 1,
		Hover = 2,
		Selected = 4
	}
}
