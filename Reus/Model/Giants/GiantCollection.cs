using System.Collections.ObjectModel;
using System.Linq;
using Reus.IO;

namespace Reus.Model.Giants
{
    /// <summary>
    /// The giants on a planet, saved as a list of their tokens.
    /// </summary>
    public class GiantCollection : ObservableCollection<Giant>, ISerializable, IDeserializeInto
    {
        private readonly Planet planet;

        public GiantCollection(Planet planet)
        {
            this.planet = planet;
        }

        public Token Serialize()
        {
            return new TokenList(this.Select(g => g.Serialize()));
        }

        public void Deserialize(Token token)
        {
            Clear();
            foreach (var giant in token.GetValues<Token>())
                Add(new Giant(planet, giant));
        }
    }
}
