namespace Reus.View.Giants
{
    using System.Collections.ObjectModel;
    using System.Linq;

    using Reus.View.Common;

    using Microsoft.Xna.Framework;

    using Reus.View.Giants.Forest;
    using Reus.View.Giants.Ocean;
    using Reus.View.Giants.Rock;
    using Reus.View.Giants.Swamp;

    using QuaviBex.Game;

    /// <summary>
    /// Handles creation, removal and animation of <see cref="GiantRepresentation"/>s.
    /// </summary>
    public class GiantManager : ModelManager<Model.Giants.Giant, GiantRepresentation>, IGiantService
    {
        /// <summary>
        /// Initializes a new instance of <see cref="GiantManager"/>.
        /// </summary>
        /// <param name="giants">The giants.</param>
        public GiantManager(ObservableCollection<Model.Giants.Giant> giants, GameEnvironment environment)
            : base(giants)
        {
            // Registers this manager as the giant service, so the environment holds a reference to
            // it for as long as the services live.
            environment.Services.AddService<IGiantService>(this);
        }

        /// <summary>
        /// Create a View for an instance in the Model.
        /// </summary>
        /// <param name="model">The Model instance</param>
        /// <returns>A View instance.</returns>
        protected override GiantRepresentation CreateViewItem(Model.Giants.Giant model)
        {
            // Each giant type maps to its own skeletal figure; any type not listed, Savannah
            // included, falls back to the default representation.
            switch (model.Type)
            {
                case Model.GiantType.Forest:
                    return new ForestGiant(model);
                case Model.GiantType.Rock:
                    return new RockGiant(model);
                case Model.GiantType.Ocean:
                    return new OceanGiant(model);
                case Model.GiantType.Swamp:
                    return new SwampGiant(model);
                default:
                    return new DefaultGiantRepresentation(model);
            }
        }

        /// <summary>
        /// Gets the giant at the specified world coordinate, or null if no giant is at that position.
        /// </summary>
        /// <param name="worldCoordinates">
        /// The world coordinate.
        /// </param>
        /// <returns>
        /// A <see cref="GiantRepresentation" /> instance, or null if none was found.
        /// </returns>
        public GiantRepresentation GetGiantAt(Vector2 worldCoordinates)
        {
            // Returns the first giant whose hit test passes, so where giants overlap the winner
            // depends on the mapping's enumeration order.
            return this.mapping.Values.FirstOrDefault(g => g.HitTest(worldCoordinates));
        }
    }
}
