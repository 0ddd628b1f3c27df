using Reus.Settings.Model;
using Reus.IO;
using Reus.Model.Settings;

namespace Reus.Model.Giants.Settings
{
	public class CreateSavannahSettingsLevel:AbilitySettingsLevel
	{
		/// <summary>
		/// Range setting for this ability level.
		/// </summary>
		public int Range;
	}
}
