using System.Runtime.InteropServices;
using Reus.View.Common.Palettes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Reus.View
{
    /// <summary>
    /// Defines a patch vertex.
    /// </summary>
    [StructLayout( LayoutKind.Sequential , Pack = 1 )]
    struct PatchVertex : IVertexType
    {
        /// <summary>
        /// The offsets follow the Pack = 1 field layout. Position takes 12 bytes, the two gradient
        /// indices form one Vector2 at offset 12, and the interpolation is a Single at offset 20,
        /// for a stride of 24.
        /// </summary>
        private static readonly VertexDeclaration vertexDecl = new VertexDeclaration(
            new VertexElement( 0 , VertexElementFormat.Vector3 , VertexElementUsage.Position , 0 ) ,
            new VertexElement( 12 , VertexElementFormat.Vector2 , VertexElementUsage.TextureCoordinate , 0 ) ,
            new VertexElement( 20 , VertexElementFormat.Single , VertexElementUsage.TextureCoordinate , 1 )
            );

        /// <summary>
        /// The position of the vertex.
        /// </summary>
        public Vector3 Position;

        /// <summary>
        /// The current source index in the current gradient map.
        /// </summary>
        public float GradientSourceIndex;

        /// <summary>
        /// The target source index in the current gradient map.
        /// </summary>
        public float GradientTargetIndex;

        /// <summary>
        /// The interpolation between source and target source index.
        /// </summary>
        public float GradientInterpolation;

        /// <summary>
        /// Constructs a new instance of the <see cref="PatchVertex"/> struct.
        /// </summary>
        public PatchVertex( Vector3 position , GradientIndex index )
        {
            this.Position = position;
            // The casts through ushort truncate the indices to 0..65535 before they are stored as
            // floats.
            this.GradientSourceIndex = (ushort) index.SourceIndex;
            this.GradientTargetIndex = (ushort) index.TargetIndex;
            this.GradientInterpolation = index.Interpolation;
        }

        #region IVertexType Members

        /// <summary>
        /// Gets the vertex declaration.
        /// </summary>
        public VertexDeclaration VertexDeclaration
        {
            get { return vertexDecl; }
        }

        #endregion
    }
}
