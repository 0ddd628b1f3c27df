namespace Reus.IO
{
	/// <summary>Restores an existing object from the token its Serialize made.</summary>
	public interface IDeserializeInto
	{
		void Deserialize(Token token);
	}
}
