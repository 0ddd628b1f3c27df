/*
 * Per-level settings for the savannah ability, adding a range value.
 */
using Reus.Settings.Model;
using Reus.IO;

namespace Reus.Model.Giants.Settings
{
	public class CreateSavannahSettingsLevel:AbilitySettingsLevel
	{
		public int Range;
	}
}
