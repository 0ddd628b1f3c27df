using Microsoft.Xna.Framework.Content;
using Reus.Settings.Model;

namespace Reus.Model.Flora
{
    /// <summary>
    /// A group of flora definitions as laid out in content; the database flattens the groups.
    /// </summary>
    public class FloraAssetDefinitionCategory
    {
        [ContentSerializer(FlattenContent = true, CollectionItemName = "Definition")]
        public FloraAssetDefinition[] Definitions { get; private set; }
    }
}
