/*
 * Asset with no behaviour of its own beyond holding a reference to a parent asset of type T.
 */
using System.Runtime.InteropServices;

namespace Reus.Model {
    [Guid("8D6F5ADD-0853-48A2-BBDC-56E0DC6F16AB")]
    public class PlaceholderAsset<T> : Asset where T : Asset {
        public T Parent {
            get; private set;
        }

        public PlaceholderAsset(T parent) {
            Parent = parent;
        }
    }
}
