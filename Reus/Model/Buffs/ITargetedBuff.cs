/*
 * A buff bound to a target and deserialized together with that target.
 */
using Reus.IO;

namespace Reus.Model.Buffs
{
	public interface ITargetedBuff<T> : IBuff, ISharedSerializableObject
	{
		T Target { get; set; }
		void Deserialize(Token token, T target);
	}
}
