namespace Reus.View.Civilizations
{
    using Microsoft.Xna.Framework;
    using Reus.Model.Civilizations;
    using QuaviBex.Game;

    /// <summary>
    /// Represents a real estate, consisting of several blocks in view.
    /// </summary>
    internal class RealEstateRepresentation : GameObject
    {
        /// <summary>
        /// The Model.
        /// </summary>
        public RealEstate Model { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RealEstateRepresentation"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        public RealEstateRepresentation(RealEstate model)
        {
            this.Model = model;

            GameObject blockRepresentation;
            // One child representation for each block in the model, in the model's own order.
            foreach (Block b in this.Model)
            {
                blockRepresentation = new BlockRepresentation(b);
                this.Children.Add(blockRepresentation);
            }
        }
    }

}
