/*
 * Defines a packed 32-byte vertex for drawing curve segments. Each vertex carries a depth-extended
 * position, a curve coordinate picked by its role in the segment with a convexity sign, and a
 * gradient blend taken from a GradientIndex. The static VertexDeclaration mirrors the field order
 * byte for byte, so the graphics device reads position at offset 0, curve coordinates at 12,
 * gradient indices at 24 and the blend factor at 28.
 */
using System;
using System.Runtime.InteropServices;
using Reus.View.Common;
using Reus.View.Common.Palettes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Reus.Actions;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Settings.Model;
using Reus.Settings.View;
using QuaviBex;
using QuaviBex.Audio;
using QuaviBex.Font;
using QuaviBex.Game;
using QuaviBex.Game2D;
using QuaviBex.Graphics;
using QuaviBex.Input;
using QuaviBex.UI.Controls;

namespace Reus.View
{
	/// <summary>
	/// Pack = 1 with sequential layout keeps the fields at the exact offsets declared in
	/// vertexDecl, with no padding between them.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct CurveVertex : IVertexType
	{
		/// <summary>
		/// The member order matters because the constructor casts the role to an int and uses it to
		/// index curveCoordinates.
		/// </summary>
		public enum Type
		{
			Start,
			Control,
			End
		}

		private Vector3 position;
		private Vector3 texcoord;

		private ushort GradientSourceIndex;
		private ushort GradientTargetIndex;
		private float GradientInterpolation;

		/// <summary>
		/// Indexed by Type, so Start maps to (0, 0), Control to (0.5, 0) and End to (1, 1).
		/// </summary>
		private static readonly Vector2[] curveCoordinates = new[]
		{
			new Vector2(0, 0),
			new Vector2(0.5f, 0),
			new Vector2(1, 1)
		};

		/// <summary>
		/// Offsets follow the fields: two Vector3 values of 12 bytes each, then two 16-bit indices
		/// packed as Short2 at 24, then one float at 28, which gives a 32-byte stride.
		/// </summary>
		private static readonly VertexDeclaration vertexDecl = new VertexDeclaration(new[]
		{
			new VertexElement(
				0,
				VertexElementFormat.Vector3,
				VertexElementUsage.Position,
				0
			),
			new VertexElement(
				12,
				VertexElementFormat.Vector3,
				VertexElementUsage.TextureCoordinate,
				0
			),
			new VertexElement(
				24,
				VertexElementFormat.Short2,
				VertexElementUsage.TextureCoordinate,
				1
			),
			new VertexElement(
				28,
				VertexElementFormat.Single,
				VertexElementUsage.TextureCoordinate,
				2
			)
		});

		public VertexDeclaration VertexDeclaration
		{
			get { return vertexDecl; }
		}

		public CurveVertex(
			Vector2 position,
			float depth,
			GradientIndex index,
			Type type,
			bool convex)
		{
			this.position = new Vector3(position, depth);

			// The z component carries the convex flag as a sign, -1 when convex and 1 otherwise.
			// For example, a convex Control vertex gets (0.5, 0, -1).
			this.texcoord = new Vector3(
				curveCoordinates[(int) type], 
				convex ? -1 : 1
			);

			// The indices are narrowed to ushort, so they must lie in the range 0 to 65535 to
			// survive the cast.
			this.GradientSourceIndex = (ushort) index.SourceIndex;
			this.GradientTargetIndex = (ushort) index.TargetIndex;
			this.GradientInterpolation = index.Interpolation;
		}
	}
}
