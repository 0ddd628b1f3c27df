/*
 * A building type's name, occlusion height and value, round-tripped through a TokenDictionary.
 * Only the constructor and Deserialize change them.
 */
using Reus.IO;
using QuaviBex;

namespace Reus.Model.Civilizations
{
    public class BuildingProperty : INamedObject, ISerializable
    {
        public OcclusionHeight Height { get; private set; }

        public int Value { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// Leaves every member at its default, ready for Deserialize to fill in.
        /// </summary>
        protected BuildingProperty() {}

        public BuildingProperty(string name, OcclusionHeight height, int value = 0)
        {
            this.Name = name;
            this.Value = value;
            this.Height = height;
        }

        public Token Serialize()
        {
            TokenDictionary token = new TokenDictionary();
            token.Add("Name", this.Name);
            token.Add("Value", this.Value);
            // Height is stored as its integer enum value and cast back on load.
            token.Add("Height", (int)this.Height);
            return token;
        }

        public void Deserialize(Token token)
        {
            // Missing keys fall back to an empty name, value 0 and height 0. This fills the
            // instance it is called on, and no equality override is declared, so checks such as !=
            // None compare object identity.
            this.Name = token.GetValue("Name", "");
            this.Value = token.GetValue("Value", 0);
            this.Height = (OcclusionHeight)token.GetValue("Height", 0);
        }
    }
}
