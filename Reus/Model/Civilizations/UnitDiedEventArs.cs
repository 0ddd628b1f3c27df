/*
 * Event payload naming the military unit that died, set through a public property.
 */
using System;

namespace Reus.Model.Civilizations
{
	public class UnitDiedEventArs : EventArgs
	{
		public MilitaryGuy Unit { get; set; }
	}
}
