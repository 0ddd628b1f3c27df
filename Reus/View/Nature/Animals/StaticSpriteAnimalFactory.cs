/*
 * Builds an animal's view as a static sprite placed on the planet surface, using the sprite name
 * and origin read from content. The object is named after the animal's asset definition with an
 * ".Instance" suffix. A handler on the animal's position changes keeps its surface coordinates in
 * step with the model after creation.
 */
using Reus.Model;
using Reus.Model.Animals;
using Reus.View.Animals;
using Reus.View.Components;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using QuaviBex;
using QuaviBex.Game;
using QuaviBex.Game2D;

namespace Reus.View.Nature.Animals
{
    class StaticSpriteAnimalFactory : IAnimalRepresentationFactory
    {
        [ContentSerializer]
        public string Sprite { get; private set; }
        [ContentSerializer]
        public Vector2 Origin { get; private set; }

        public GameObject CreateRepresentation(Animal animal)
        {
            var gameObject = new GameObject(animal.SourceAsset.Definition.Name + ".Instance");
            gameObject.Components.AddComponent(new StaticSpriteComponent(Sprite, 2500, Origin));
            gameObject.Components.AddComponent(new SurfacePositionComponent(animal.Position.X, animal.Position.Y, true, 1f));
            gameObject.SetValue(Spatial2D.ScalePropertyMeta, new Vector2(0.11111111f));
            
            // The handler captures gameObject and is not removed here, so updates continue for as
            // long as the animal raises position changes.
            animal.PropertyChanged[MoveableProperties.Position] +=
                (s, e) =>
                {
                    gameObject.SetValue(SurfacePositionComponent.HorizontalPositionPropertyMeta, animal.Position.X);
                    gameObject.SetValue(SurfacePositionComponent.VerticalPositionPropertyMeta, animal.Position.Y);
                };

            return gameObject;
        }
    }
}
