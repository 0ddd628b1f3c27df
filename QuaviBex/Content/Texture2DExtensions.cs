/*
 * Estimates a Texture2D's memory use by summing the pixel count over all mip levels, multiplying
 * by a per-format size from CalculatePixelBitCount and dividing by 8.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace QuaviBex.Content
{
    public static class Texture2DExtensions
    {
        public static ulong CalculateMemoryUsage(this Texture2D texture)
        {
            // Example: a 256x256 Color texture with 9 levels has 87381 pixels, giving 87381 * 32 /
            // 8 = 349524; any fraction is truncated by the cast.
            return (ulong) (CalculatePixelCount(texture)*CalculatePixelBitCount(texture)/8.0);
        }

        private static ulong CalculatePixelCount(Texture2D texture)
        {
            ulong pixelCount = 0L;

            int currentWidth = texture.Width;
            int currentHeight = texture.Height;

            // Each level halves width and height but never goes below 1, so a 4x1 texture with
            // three levels counts 4 + 2 + 1 = 7 pixels.
            for (int i = 0; i < texture.LevelCount; i++)
            {
                pixelCount += (ulong) (currentWidth*currentHeight);
                currentWidth = Math.Max(1, currentWidth >> 1);
                currentHeight = Math.Max(1, currentHeight >> 1);
            }

            return pixelCount;
        }

        private static double CalculatePixelBitCount(Texture2D texture)
        {
            // Returns the per-pixel figure that CalculateMemoryUsage multiplies by the pixel count
            // and divides by 8.
            switch (texture.Format)
            {
                case SurfaceFormat.Color:
                    return 32;

                case SurfaceFormat.Bgr565:
                case SurfaceFormat.Bgra5551:
                case SurfaceFormat.Bgra4444:
                    return 16;

                case SurfaceFormat.Dxt1:
                    return 0.5;

                case SurfaceFormat.Dxt3:
                case SurfaceFormat.Dxt5:
                    return 1;

                case SurfaceFormat.NormalizedByte2:
                    return 2;

                case SurfaceFormat.NormalizedByte4:
                    return 4;

                case SurfaceFormat.Rgba1010102:
                    return 32;

                case SurfaceFormat.Rg32:
                    return 32;

                case SurfaceFormat.Rgba64:
                    return 64;

                case SurfaceFormat.Alpha8:
                    return 8;

                case SurfaceFormat.Single:
                    return 4;

                case SurfaceFormat.Vector2:
                    return 8;

                case SurfaceFormat.Vector4:
                    return 32;

                case SurfaceFormat.HalfSingle:
                    return 2;

                case SurfaceFormat.HalfVector2:
                    return 4;

                case SurfaceFormat.HalfVector4:
                    return 16;

                case SurfaceFormat.HdrBlendable:
                    return 32;

                default:
                    // Any format not listed throws ArgumentOutOfRangeException, so
                    // CalculateMemoryUsage gives no estimate for it.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
