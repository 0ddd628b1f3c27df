/*
 * Draws one credits block: an optional title line with the names listed below it, each line placed
 * horizontally by Alignment. Initialize builds both fonts from the names and sizes in the public
 * fields and, the first time only, measures the block. GetHeight and GetWidth return those cached
 * sizes. Draw and the size methods need the fonts, so Initialize has to run first.
 */
#region

using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Font;

#endregion

namespace Reus.Settings.Controller
{
    /// <summary>
    /// A credits block that lists plain names in one column under its title, each line placed by
    /// Alignment like the other credit boxes.
    /// </summary>
    public class SingleCreditBox : ICreditComponent
    {
        /// <summary>
        /// Face, size and colour of the name lines; Initialize builds the font from the face and
        /// size.
        /// </summary>
        public string FontName;

        public int FontSize;

        public Color FontColor;

        /// <summary>
        /// Face, size and colour of the title line.
        /// </summary>
        public string TitleFontName;

        public int TitleFontSize;

        public Color TitleColor;

        private Font font;

        private Font titleFont;

        public SingleCreditBox()
        {
            creditNames = new List<string>();

            // -1 marks the sizes as not measured yet; Initialize measures only while it is still
            // -1.
            LastCalculatedHeight = -1;

            Title = "";

            Alignment = CreditsAlignment.Right;
        }

        #region ICreditComponent Members

        private readonly float marginRight = 10;
        private readonly int spaceBetweenLines = 5;

        public string Title { get; set; }

        public CreditsAlignment Alignment { get; set; }

        [ContentSerializer(FlattenContent = true)]
        public List<string> creditNames { get; set; }

        public float LastCalculatedHeight { get; private set; }

        public float LastCalculatedWidth { get; private set; }

        public void Initialize(SpriteBatch spriteBatch, CreditDrawParameters creditDrawParameters)
        {
            // Both fonts are rebuilt if either one is missing, and kept after that.
            if (font == null || titleFont == null)
            {
                font = new Font(spriteBatch.GraphicsDevice, FontName, FontSize);
                titleFont = new Font(spriteBatch.GraphicsDevice, TitleFontName, TitleFontSize);
            }

            // Sizes are measured once, so a Title or name list changed later keeps the old sizes
            // unless CalculateHeight and CalculateWidth are called again.
            if (LastCalculatedHeight == -1)
            {
                CalculateHeight();
                CalculateWidth();
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, CreditDrawParameters creditDrawParameters)
        {
            float titleHeight = 0;

            // An empty or null title is skipped and takes no vertical space.
            if (Title != null && Title != "")
            {
                spriteBatch.DrawString(titleFont, Title,
                                       new Vector2(GetX(creditDrawParameters, titleFont.MeasureWidth(Title, ' ')), creditDrawParameters.YOffset), TitleColor,
                                       0, new Vector2(0, 0), new Vector2(1, 1), SpriteEffects.None, 0, Title[Title.Length - 1]);
                titleHeight = titleFont.LineHeight;
            }

            // Rows start at counter 1, so the first name sits one line below the title area.
            var counter = 1;
            foreach (var cn in creditNames)
            {
                spriteBatch.DrawString(font, cn,
                                       new Vector2(GetX(creditDrawParameters, font.MeasureWidth(cn, ' ')),
                                                   creditDrawParameters.YOffset + counter * (font.LineHeight + spaceBetweenLines) + titleHeight),
                                       FontColor, 0, new Vector2(0, 0), new Vector2(1, 1), SpriteEffects.None, 0, cn[cn.Length - 1]);
                counter++;
            }
        }

        /// <summary>
        /// The left edge of a line of the given width: at MinX, centered between MinX and MaxX, or
        /// ending marginRight before MaxX.
        /// </summary>
        private float GetX(CreditDrawParameters creditDrawParameters, float width)
        {
            // For example, with MinX 100, MaxX 500 and a width of 80, Left gives 100, Center gives
            // 100 + 200 - 40 = 260, and Right gives 500 - 80 - 10 = 410.
            if (Alignment == CreditsAlignment.Left)
            {
                return creditDrawParameters.MinX;
            }
            if (Alignment == CreditsAlignment.Center)
            {
                return creditDrawParameters.MinX + (creditDrawParameters.MaxX - creditDrawParameters.MinX) / 2 - width / 2;
            }
            return creditDrawParameters.MaxX - width - marginRight;
        }

        public void CalculateHeight()
        {
            float titleHeight = 0;

            if (Title != null && Title != "")
            {
                titleHeight = titleFont.LineHeight;
            }

            // Each name adds one line plus the 5-pixel gap. With 3 names, LineHeight 20 and a
            // title line of 30, the height is 3 * 25 + 30 = 105.
            LastCalculatedHeight = creditNames.Count * (font.LineHeight + spaceBetweenLines) + titleHeight;
        }

        public void CalculateWidth()
        {
            // Only the names are measured, not the title; an empty list gives 0.
            LastCalculatedWidth = creditNames.Select(cn => font.MeasureWidth(cn, ' ')).DefaultIfEmpty(0).Max();
        }

        public float GetWidth()
        {
            return LastCalculatedWidth;
        }

        public float GetHeight()
        {
            return LastCalculatedHeight;
        }

        #endregion
    }
}
