/*
 * Immutable 2D transform that scales and rotates about an origin point and then translates. It
 * maps points, vectors and rectangles, and draws textures and text through SpriteBatch with the
 * same transform. Each constructor computes the sine and cosine of the rotation once, and every
 * transform and inverse call reuses them. Equality compares only the four public fields.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using QuaviBex.Extensions;
using QuaviBex.Font;

namespace QuaviBex.UI
{
	public struct RenderTransform : IEquatable<RenderTransform>
	{
		public static readonly RenderTransform Identity = new RenderTransform(Vector2.Zero, Vector2.One, 0, Vector2.Zero);

		private readonly float sinAngle;
		private readonly float cosAngle;

		public readonly Vector2 Origin;
		public readonly Vector2 Scale;
		public readonly float Rotation;
		public readonly Vector2 Translation;

		public RenderTransform(Vector2 origin, Vector2 scale, float rotation, Vector2 translation)
		{
			Origin = origin;
			Scale = scale;
			Rotation = rotation;
			Translation = translation;
			sinAngle = (float) Math.Sin(rotation);
			cosAngle = (float) Math.Cos(rotation);
		}

		public RenderTransform(Vector2 position, float width, float height, Vector2 relativeOrigin, Vector2 scale, float rotation, Vector2 translation = default(Vector2))
		{
			// Origin is placed relative to a box: position (100,50), size 40x20 and relativeOrigin
			// (0.5,0.5) give origin (120,60), the box centre.
			Origin = position + new Vector2(width, height) * relativeOrigin;
			Scale = scale;
			Rotation = rotation;
			Translation = translation;
			sinAngle = (float) Math.Sin(rotation);
			cosAngle = (float) Math.Cos(rotation);
		}

		public Vector2 TransformPoint(Vector2 position)
		{
			// Example with origin (10,10), scale (2,2), no rotation and translation (5,0): point
			// (12,10) becomes (2,0), then (4,0), then (14,10), plus (5,0) gives (19,10).
			Vector2 transformedPosition = (position - Origin) * Scale;
			transformedPosition = transformedPosition.Rotate(sinAngle, cosAngle);
			return transformedPosition + Origin + Translation;
		}

		public Vector2 TransformVector(Vector2 vector)
		{
			Vector2 transformedVector = vector * Scale;
			transformedVector = transformedVector.Rotate(sinAngle, cosAngle);
			return transformedVector;
		}

		public static RenderTransform operator *(RenderTransform a, RenderTransform b)
		{
			// The result keeps a's origin, multiplies the scales and adds the rotations; its
			// translation is set so that a's origin lands where b places a's translated origin,
			// that is b.TransformPoint(a.Origin + a.Translation).
			return new RenderTransform(
				a.Origin,
				a.Scale * b.Scale,
				a.Rotation + b.Rotation,
				-a.Origin + b.Origin + b.Translation + (b.Scale * (a.Origin + a.Translation - b.Origin)).Rotate(b.sinAngle, b.cosAngle));
		}

		public static bool operator ==(RenderTransform a, RenderTransform b)
		{
			return a.Origin == b.Origin && a.Scale == b.Scale && a.Rotation == b.Rotation && a.Translation == b.Translation;
		}

		public static bool operator !=(RenderTransform a, RenderTransform b)
		{
			return !(a == b);
		}

		public void Draw(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Color color)
		{
			Draw(spriteBatch, texture, position, Vector2.One, null, color);
		}

		public void Draw(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color)
		{
			Draw(spriteBatch, texture, position, Vector2.One, sourceRectangle, color);
		}

		public void Draw(SpriteBatch spriteBatch, Texture2D texture, RectangleF destinationRectangle, Rectangle? sourceRectangle, Color color)
		{
			Rectangle sourceRect = sourceRectangle ?? new Rectangle(0, 0, texture.Width, texture.Height);
			// Scale fits the source to the destination: a 64x32 destination over a 32x32 source
			// gives (2,1).
			var scale = new Vector2(destinationRectangle.Width / sourceRect.Width, destinationRectangle.Height / sourceRect.Height);

			Draw(spriteBatch, texture, destinationRectangle.Location, scale, sourceRectangle, color);
		}

		private void Draw(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Vector2 scale, Rectangle? sourceRect, Color color)
		{
			Vector2 textureSize = sourceRect.HasValue
				? new Vector2(sourceRect.Value.Width, sourceRect.Value.Height)
				: new Vector2(texture.Width, texture.Height);

			// Nothing is drawn when the source size or this transform's Scale is near zero.
			if (textureSize.LengthSquared() <= float.Epsilon || Scale.LengthSquared() <= float.Epsilon) return;

			Vector2 scaledSize = textureSize * scale;
			Vector2 relativeOrigin = Origin - position;
			Vector2 relativeScale = relativeOrigin / scaledSize;
			// relativeCenter gives Origin in source pixels, so SpriteBatch rotates and scales
			// about it. Example: position (100,50), 32x32 texture, scale (2,2) and Origin (132,82)
			// give relativeOrigin (32,32), relativeScale (0.5,0.5) and relativeCenter (16,16).
			Vector2 relativeCenter = relativeScale * textureSize;

			// With a nonzero scaled size the middle terms cancel, leaving Origin plus Translation,
			// which is where SpriteBatch puts the origin pixel.
			position = (Origin - (relativeOrigin * Scale) + (relativeScale * scaledSize * Scale)) + Translation;

			scale = scale * Scale;
			spriteBatch.Draw(texture, position, sourceRect, color, Rotation, relativeCenter, scale, SpriteEffects.None, 0);
		}

		 public void DrawString(SpriteBatch spriteBatch, Font.Font font, String text, Vector2 position, Color color, char lastCharacter = '\0')
		{
			if (Scale.LengthSquared() <= float.Epsilon) return;

			Vector2 originalPosition = Origin - position;
			position = position + originalPosition + Translation;

			// Only the identity transform truncates position and origin to whole pixels before the
			// rounding below.
			if (this == Identity)
			{
				position.X = (int) position.X;
				position.Y = (int) position.Y;
				originalPosition.X = (int) originalPosition.X;
				originalPosition.Y = (int) originalPosition.Y;
			}

			position = new Vector2((float) Math.Round(position.X), (float) Math.Round(position.Y));
			spriteBatch.DrawString(font, text, position, color, Rotation, originalPosition, Scale, SpriteEffects.None, 0, lastCharacter);
		}

		public Vector2 InverseTransformVector(Vector2 vector)
		{
			// Undoes rotation only; scale is not divided out here.
			return vector.InverseRotate(sinAngle, cosAngle);
		}

		public Vector2 InverseTransformPoint(Vector2 point)
		{
			// Reverses TransformPoint step by step; a zero Scale component makes the division give
			// infinity or NaN.
			return ((point - Translation - Origin).InverseRotate(sinAngle, cosAngle) * new Vector2(1 / Scale.X, 1 / Scale.Y)) + Origin;
		}

		public bool Equals(RenderTransform other)
		{
			return this == other;
		}

		public RectangleF Transform(RectangleF rect)
		{
			var corner = new Vector2(rect.X, rect.Y);
			var size = new Vector2(rect.Width, rect.Height);

			corner = TransformPoint(corner);
			size = TransformVector(size);

			// The size is rotated as a vector, so under rotation width and height can shrink or go
			// negative; the height also gets 0.5 added.
			return new RectangleF(corner.X, corner.Y, size.X, size.Y + 0.5f);
		}
	}
}
