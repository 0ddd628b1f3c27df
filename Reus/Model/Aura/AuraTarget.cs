/*
 * What an aura can affect: giants, assets, civilizations or aspects.
 */
namespace Reus.Model.Aura
{
	public enum AuraTarget
	{
		Giants,
		Assets,
		Civilizations,
		Aspects,
	}
}
