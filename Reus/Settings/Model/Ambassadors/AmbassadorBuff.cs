/*
 * Stores one named property and a modifier for an ambassador, and converts both to and from a
 * token dictionary.
 */
using Reus.IO;

namespace Reus.Settings.Model.Ambassadors
{
    public class AmbassadorBuff : ISerializable, IDeserializeInto
    {
        public string Property { get; set; }
        public float Modifier { get; set; }
        public Token Serialize()
        {
            var buffToken = new TokenDictionary();
            buffToken.Add("Property", Property);
            buffToken.Add("Modifier", Modifier);
            return buffToken;
        }
        /// <summary>
        /// Reads the same "Property" and "Modifier" keys that Serialize writes, so renaming a key
        /// on one side breaks the round trip.
        /// </summary>
        public void Deserialize(Reus.IO.Token token)
        {
            Property = token.GetValue<string>("Property");
            Modifier = token.GetValue<float>("Modifier", 0);
        }
    }
}
