using System.Collections.Generic;

namespace Reus.View.UI
{
	/// <summary>
	/// Names, texts and icons of the giants' buffs, read from a content file in the same form as the
	/// aspect descriptions.
	/// </summary>
	public class GiantBuffDescriptionDatabase : List<AspectDescription>
	{
	}
}
