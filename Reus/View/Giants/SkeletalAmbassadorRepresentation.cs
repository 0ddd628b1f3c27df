using Microsoft.Xna.Framework.Content;
using QuaviBex.Game;
using QuaviBex.Game2D;
using Reus.Model;
using Reus.View.Ambassadors;
using Reus.View.Common;

namespace Reus.View.Giants
{
	/// <summary>
	/// An ambassador carried by a giant: its icon in one of the ambassador slots of the giant's
	/// skeleton (the slot object places it on the skeleton), drawn just in front of the giant.
	/// </summary>
	public class SkeletalAmbassadorRepresentation : GameObject, IRepresentation<Ambassador>
	{
		public SkeletalAmbassadorRepresentation(Ambassador ambassador, SkeletonComponent skeleton)
		{
			this.Model = ambassador;
			this.Components.AddComponent(new Spatial2D());
		}

		public Ambassador Model { get; private set; }

		protected override void PreLoad()
		{
			base.PreLoad();
			var visuals = this.Environment.Services.GetService<ContentManager>().Load<RepresentationDefinitionDatabase>("Settings/View/Ambassadors");
			this.Components.AddComponent(new TextureAtlasSpriteComponent(GroundedAmbassadorRepresentation.AtlasName,
				visuals[this.Model.Definition.Visual].Icon, (int)Layers.GIANTS + 1));
		}
	}
}
