/*
 * Draws a credits block of job and name pairs under an optional title, in two columns. Each job
 * label is drawn once, followed by every name that holds that job. Entries are kept sorted by job
 * in descending order, so equal jobs sit on adjacent rows. Initialize creates the two fonts once
 * and computes the height once, using the -1 the constructor sets as its not-yet-computed mark;
 * only CalculateWidth caches the width. Draw places the block inside the MinX to MaxX range of the
 * draw parameters according to Alignment.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Font;

#endregion

namespace Reus.Settings.Controller
{
    /// <summary>
    /// A pair of strings; in this box Key holds the job and Value the name. The parameterless
    /// constructor lets a serializer create instances before filling the fields.
    /// </summary>
    public class Bla
    {
        public string Key;
        public string Value;

        public Bla() { }

        public Bla(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }

    public class JobNameCreditBox : ICreditComponent
    {
        /// <summary>
        /// Font names, sizes and colors for the rows and the title. They must be set before
        /// Initialize builds the fonts.
        /// </summary>
        public string FontName;

        public int FontSize;

        public Color FontColor;

        public string TitleFontName;

        public int TitleFontSize;

        public Color TitleColor;

        private Font font;

        private Font titleFont;


        public JobNameCreditBox()
        {
            creditNames = new List<Bla>();

            LastCalculatedHeight = -1;

            Title = "";

            Alignment = CreditsAlignment.Right;
        }

        #region ICreditComponent Members

        private readonly float marginRight = 10;
        private readonly int spaceBetweenLines = 5;
        private readonly int marginBetweenJobAndName = 40;

        private float marginLeft;

        public string Title { get; set; }

        public CreditsAlignment Alignment { get; set; }

        /// <summary>
        /// FlattenContent serializes the list items directly inside this property's element,
        /// without a nested collection element.
        /// </summary>
        [ContentSerializer(FlattenContent = true)]
        public List<Bla> creditNames { get; set; }

        public float LastCalculatedHeight { get; private set; }

        public float LastCalculatedWidth { get; private set; }

        public void Initialize(SpriteBatch spriteBatch, CreditDrawParameters creditDrawParameters)
        {
            // If either font is missing, both are rebuilt from the current names and sizes.
            if (font == null || titleFont == null)
            {
                font = new Font(spriteBatch.GraphicsDevice, FontName, FontSize);
                titleFont = new Font(spriteBatch.GraphicsDevice, TitleFontName, TitleFontSize);
            }

            if (LastCalculatedHeight == -1)
            {
                CalculateHeight();
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, CreditDrawParameters creditDrawParameters)
        {
            // Re-sorting here keeps the rows of one job together even if the list was replaced
            // without going through AddCreditName.
            creditNames = creditNames.OrderByDescending(cn => cn.Key).ToList();
            if (creditNames.Count == 0)
            {
                return;
            }

            int counter = 1;
            string currentJob = creditNames[0].Key;
            bool drawnCurrentJob = false;
            float titleHeight = 0;

            // Names start after the widest job plus 40 pixels: with marginLeft 600 and a widest
            // job of 150 pixels, every name is drawn at x 790.
            float largestJobWidth = creditNames.Max(cn => font.MeasureWidth(cn.Key, ' '));
            float largestNameWidth = creditNames.Max(cn => font.MeasureWidth(cn.Value, ' '));

            float offsetX = 0;

            if (Alignment == CreditsAlignment.Left)
            {
                marginLeft = creditDrawParameters.MinX;
                // Each alignment places the title around the box or region center.
                offsetX = creditDrawParameters.MinX + GetWidth() / 2 - titleFont.MeasureWidth(Title, ' ') / 2;
            }
            if (Alignment == CreditsAlignment.Center)
            {
                // Centers the cached width within the range; MinX 0, MaxX 1280 and width 400 put
                // the left margin at 440.
                marginLeft = creditDrawParameters.MinX + (creditDrawParameters.MaxX - creditDrawParameters.MinX) / 2 -
                                    GetWidth() / 2;
                offsetX = creditDrawParameters.MinX + (creditDrawParameters.MaxX - creditDrawParameters.MinX) / 2 -
                                    titleFont.MeasureWidth(Title, ' ') / 2;
            }
            if (Alignment == CreditsAlignment.Right)
            {
                // Right alignment ends the block 10 pixels left of MaxX: MaxX 1280 and width 300
                // give a left margin of 970.
                marginLeft = creditDrawParameters.MaxX - GetWidth() - marginRight;
                offsetX = creditDrawParameters.MaxX - GetWidth() / 2 - titleFont.MeasureWidth(Title, ' ') / 2 - marginRight;
            }

            if (Title != null && Title != "")
            {
                spriteBatch.DrawString(titleFont, Title,
                                       new Vector2(offsetX, creditDrawParameters.YOffset), TitleColor,
                                       0, new Vector2(0, 0), new Vector2(1, 1), SpriteEffects.None, 0, Title[Title.Length - 1]);
                titleHeight = titleFont.LineHeight;
            }

            creditNames.ForEach(cn =>
            {
                // A new job starts a group, so its label is drawn only on that group's first row.
                if (currentJob != cn.Key)
                {
                    currentJob = cn.Key;
                    drawnCurrentJob = false;
                }
                if (!drawnCurrentJob)
                {
                    // Row n, counted from 1, sits at YOffset + n * (LineHeight + 5) + title
                    // height. With LineHeight 20 and a title height of 30, the first row is 55
                    // pixels below YOffset.
                    spriteBatch.DrawString(font, cn.Key,
                                           new Vector2(marginLeft,
                                                        creditDrawParameters.YOffset +
                                                        (counter) * (font.LineHeight + spaceBetweenLines) + titleHeight),
                                           FontColor, 0, new Vector2(0, 0), new Vector2(1, 1), SpriteEffects.None, 0,
                                           cn.Value[cn.Value.Length - 1]);
                    drawnCurrentJob = true;
                }
                spriteBatch.DrawString(font, cn.Value,
                                       new Vector2(marginLeft + largestJobWidth + marginBetweenJobAndName,
                                                    creditDrawParameters.YOffset +
                                                    (counter) * (font.LineHeight + spaceBetweenLines) + titleHeight),
                                       FontColor, 0, new Vector2(0, 0), new Vector2(1, 1), SpriteEffects.None, 0,
                                       cn.Value[cn.Value.Length - 1]);

                counter++;
            });
        }

        /// <summary>
        /// Sorting after each add keeps the descending job order that Draw groups by.
        /// </summary>
        public void AddCreditName(string job, string name)
        {
            creditNames.Add(new Bla(job, name));
            creditNames = creditNames.OrderByDescending(cn => cn.Key).ToList();
        }

        public void CalculateHeight()
        {
            float titleHeight = 0;

            if (Title != null && Title != "")
            {
                titleHeight = titleFont.LineHeight;
            }

            // The height includes the spacing between lines, like SingleCreditBox.
            LastCalculatedHeight = creditNames.Count * (font.LineHeight + spaceBetweenLines) + titleHeight;
        }

        public void CalculateWidth()
        {
            // Max throws on an empty list, so call this only after a name has been added;
            // Initialize does not call it.
            float maxJobWidth = creditNames.Max(cn => font.MeasureWidth(cn.Key, ' '));
            float maxNameWidth = creditNames.Max(cn => font.MeasureWidth(cn.Value, ' '));

            LastCalculatedWidth = maxJobWidth + maxNameWidth + marginBetweenJobAndName;
        }

        /// <summary>
        /// Returns the width cached by CalculateWidth, which stays 0 until that runs.
        /// </summary>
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
