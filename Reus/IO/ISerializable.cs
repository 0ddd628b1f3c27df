/*
 * Declares how an object writes its own state into a save token.
 */
namespace Reus.IO
{
	public interface ISerializable
	{
		Token Serialize();
	}
}
