using System.Linq;
using Microsoft.Xna.Framework;
using Reus.IO;

namespace Reus.Model.Civilizations
{
    /// <summary>
    /// A building plot of a settlement: a spot on a city-centre patch that holds one building up
    /// to its maximum height, which can be upgraded and decays when damaged.
    /// </summary>
    public class Block : INotifyPropertyChanged<BlockProperties>, IObstacle, ISerializable
    {
        private readonly PropertyChangedEventCollection<BlockProperties> propertyChangedEvents = new PropertyChangedEventCollection<BlockProperties>();
        private BuildingProperty buildingProperty = BuildingProperties.None;
        private BlockState state;
        private float stateOfDecay;

        /// <summary>
        /// The row only orders the plots front to back; the view takes depth from PatchPosition.
        /// </summary>
        public Block(Civilization civilization, Patch patch, Vector2 patchPosition, int row, LeftRight alignment, OcclusionHeight maxHeight)
        {
            Civilization = civilization;
            Patch = patch;
            PatchPosition = patchPosition;
            Alignment = alignment;
            MaxHeight = maxHeight;
        }

        public Civilization Civilization { get; private set; }
        public Patch Patch { get; private set; }
        public Vector2 PatchPosition { get; private set; }
        public LeftRight Alignment { get; private set; }
        public OcclusionHeight MaxHeight { get; private set; }
        public bool Flipped { get; set; }

        /// <summary>
        /// The value of the best building that fits the plot.
        /// </summary>
        public int MaxValue { get { return BuildingProperties.All.Where(b => b.Height <= MaxHeight).Max(b => b.Value); } }
        public bool Deserialized { get; private set; }

        public BuildingProperty BuildingProperty
        {
            get { return buildingProperty; }
            set { if (buildingProperty != (buildingProperty = value)) propertyChangedEvents.InvokePropertyChanged(this, BlockProperties.Rank); }
        }

        public BlockState State
        {
            get { return state; }
            set { if (state != (state = value)) propertyChangedEvents.InvokePropertyChanged(this, BlockProperties.State); }
        }

        /// <summary>
        /// 0 for a sound building up to 1 for a ruin.
        /// </summary>
        public float StateOfDecay
        {
            get { return stateOfDecay; }
            set { if (stateOfDecay != (stateOfDecay = MathHelper.Clamp(value, 0, 1))) propertyChangedEvents.InvokePropertyChanged(this, BlockProperties.StateOfDecay); }
        }

        /// <summary>
        /// Replaces the building by the next better one that fits the plot.
        /// </summary>
        public void Improve()
        {
            BuildingProperty = BuildingProperties.GetSuccessor(buildingProperty, MaxHeight);
        }

        public Vector2 ObstaclePosition
        {
            get { return new Vector2(Patch.GetRelativeCoordinate(PatchPosition.X), PatchPosition.Y); }
        }

        public float ObstacleRadius { get { return 0.1f; } }

        public IPropertyChangedEventCollection<BlockProperties> PropertyChanged { get { return propertyChangedEvents; } }

        public Token Serialize()
        {
            var t = new TokenDictionary();
            t.Add("Building", buildingProperty.Name);
            t.Add("Decay", stateOfDecay);
            t.Add("Flipped", Flipped);
            return t;
        }

        public void Deserialize(Civilization civilization, Token token)
        {
            Civilization = civilization;
            var name = token.GetValue("Building", BuildingProperties.None.Name);
            buildingProperty = BuildingProperties.All.FirstOrDefault(b => b.Name == name) ?? BuildingProperties.None;
            stateOfDecay = token.GetValue("Decay", 0f);
            Flipped = token.GetValue("Flipped", false);
            Deserialized = true;
        }
    }
}
