/*
 * Something whose synergies can be switched on and off.
 */
namespace Reus.Model
{
	public interface ISynergizable
	{
		bool SynergiesActive { get; }

		void DeactivateSynergies();

		void ActivateSynergies();
	}
}
