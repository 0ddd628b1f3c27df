/*
 * Looks up a buffable value chain by its name.
 */
namespace Reus.Model.Buffs
{
	public interface IBuffableProperties
	{
		ValueChain GetBuff(
			string name);
	}
}
