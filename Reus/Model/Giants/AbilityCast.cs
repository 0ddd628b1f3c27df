namespace Reus.Model.Giants
{
	/// <summary>
	///   Contains information about an ability that is about to be cast.
	/// </summary>
	public class AbilityCast
	{
		/// <summary>
		/// The castTime value is stored as given, with no check or conversion.
		/// </summary>
		public AbilityCast(AbilityDescription description, double castTime)
		{
			Ability = description;
			CastTime = castTime;
		}

		/// <summary>
		///   Gets or sets the ability that will be cast.
		/// </summary>
		public AbilityDescription Ability { get; set; }

		/// <summary>
		///   Gets or sets the castTime of the ability.
		/// </summary>
		public double CastTime { get; set; }
	}
}
