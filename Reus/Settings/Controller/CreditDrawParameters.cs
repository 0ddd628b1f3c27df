/*
 * Holds the vertical offset, left margin, horizontal bounds and content manager that a credit
 * component reads when it lays itself out and draws.
 */
#region

using Microsoft.Xna.Framework.Content;
using QuaviBex.Font;

#endregion

namespace Reus.Settings.Controller
{
    public class CreditDrawParameters
    {
        public CreditDrawParameters(float yOffset, int marginLeft, int minX, int maxX, ContentManager contentManger)
        {
            YOffset = yOffset;
            MarginLeft = marginLeft;
            MinX = minX;
            MaxX = maxX;
            Content = contentManger;
        }

        public float YOffset { get; set; }
        public int MarginLeft { get; set; }
        /// <summary>
        /// MinX and MaxX bound the horizontal range that the credit boxes align within. The
        /// constructor takes them as ints and stores them as floats.
        /// </summary>
        public float MaxX { get; set; }
        public float MinX { get; set; }
        public ContentManager Content { get; set; }
    }
}
