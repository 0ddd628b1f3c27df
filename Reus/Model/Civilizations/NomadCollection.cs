using System.Collections.ObjectModel;
using System.Linq;
using Reus.IO;

namespace Reus.Model.Civilizations
{
    /// <summary>
    /// The nomad groups wandering the planet in search of a place to settle.
    /// </summary>
    public class NomadCollection : ObservableCollection<Nomads>, ISerializable, IDeserializeInto
    {
        private readonly Planet planet;

        public NomadCollection(Planet planet)
        {
            this.planet = planet;
        }

        public Token Serialize()
        {
            return new TokenList(this);
        }

        public void Deserialize(Token token)
        {
            foreach (var t in token.GetValues<Token>())
                Add(new Nomads(planet.Surface, t));
        }
    }
}
