/*
 * Lists three experience kinds with fixed numeric values 0 to 2.
 */
namespace Reus.View.Civilizations
{
	public enum XPType
	{
		VigPro = 0,
		FriPas = 1,
		IndDis = 2
	}
}
