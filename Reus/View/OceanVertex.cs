using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Reus.View
{
	/// <summary>
	/// A vertex of the water body: its position, colour, how far it is towards the water surface
	/// (1 at the surface), the humus radius at its angle and its depth factor, which the water
	/// effect reads as one texture coordinate.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct OceanVertex : IVertexType
	{
		private Vector3 position;
		private Color color;
		private Vector3 texcoord;

		private static readonly VertexDeclaration vertexDecl = new VertexDeclaration(
			new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
			new VertexElement(12, VertexElementFormat.Color, VertexElementUsage.Color, 0),
			new VertexElement(16, VertexElementFormat.Vector3, VertexElementUsage.TextureCoordinate, 0));

		public OceanVertex(Vector3 position, Color color, float surface, float humusRadius, float depth)
		{
			this.position = position;
			this.color = color;
			this.texcoord = new Vector3(surface, humusRadius, depth);
		}

		public VertexDeclaration VertexDeclaration
		{
			get { return vertexDecl; }
		}
	}
}
