using System.Collections.ObjectModel;
using System.Linq;
using Reus.IO;

namespace Reus.Model
{
    /// <summary>
    /// The ambassadors standing on the planet, not carried by a giant.
    /// </summary>
    public class AmbassadorCollection : ObservableCollection<Ambassador>, ISerializable
    {
        public Token Serialize()
        {
            return new TokenList(this.Select(a => a.Serialize()));
        }

        public void Deserialize(Token token, Planet planet)
        {
            Clear();
            foreach (var ambassador in token.GetValues<Token>())
                Add(new Ambassador(ambassador, planet));
        }
    }
}
