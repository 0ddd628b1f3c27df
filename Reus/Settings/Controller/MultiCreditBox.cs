/*
 * Draws a titled block of names split into Columns columns, each as wide as its widest name.
 * Initialize builds the fonts once. On its first run only, it deals the names round-robin into the
 * columns and records each column's width, then the block width; names added after that are not
 * dealt into the columns. Draw places the block in the MinX to MaxX range by Alignment, puts each
 * column after the earlier ones, and aligns each name inside its column by TextAlignment.
 * CalculateHeight reads the fonts, so Initialize must run first.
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
    public class MultiCreditBox : ICreditComponent
    {
        /// <summary>
        /// Flat list of names. Draw checks only that this list is not empty and then draws from the
        /// column lists built from it.
        /// </summary>
        public List<string> creditNames;

        public string FontName;

        public int FontSize;

        public Color FontColor;

        public string TitleFontName;

        public int TitleFontSize;

        public Color TitleColor;

        private Font font;

        private Font titleFont;

        /// <summary>
        /// The names in each column; the width list below is indexed the same way and holds whole
        /// pixels.
        /// </summary>
        private List<List<string>> columnedCreditNames;

        private List<int> columnedCreditNamesWidth;


        public MultiCreditBox()
        {
            creditNames = new List<string>();

            LastCalculatedHeight = -1;

            Title = "";

            Alignment = CreditsAlignment.Right;
        }

        #region ICreditComponent Members

        private readonly float marginRight = 10;
        private readonly int spaceBetweenLines = 5;
        private readonly int spaceBetweenNamesX = 10;
        private readonly int marginBetweenJobAndName = 40;

        private float marginLeft;

        public string Title { get; set; }

        public CreditsAlignment Alignment { get; set; }

        public CreditsAlignment TextAlignment { get; set; }

        public int Columns { get; set; }

        public float LastCalculatedHeight { get; private set; }

        public float LastCalculatedWidth { get; private set; }

        public void Initialize(SpriteBatch spriteBatch, CreditDrawParameters creditDrawParameters)
        {
            if (font == null || titleFont == null)
            {
                font = new Font(spriteBatch.GraphicsDevice, FontName, FontSize);
                titleFont = new Font(spriteBatch.GraphicsDevice, TitleFontName, TitleFontSize);
            }

            if (columnedCreditNames == null)
            {
                columnedCreditNames = new List<List<string>>();

                columnedCreditNamesWidth = new List<int>();

                // Columns must be above zero whenever there are names, because the i % Columns
                // below would divide by zero.
                for (int i = 0; i < Columns; i++)
                {
                    columnedCreditNames.Add(new List<string>());
                    columnedCreditNamesWidth.Add(0);
                }

                for (var i = 0; i < creditNames.Count; i++)
                {
                    // The measured width is truncated to whole pixels.
                    var width = (int) font.MeasureWidth(creditNames[i]);

                    // Name i goes to column i % Columns: five names in three columns put names 0
                    // and 3 in column 0, names 1 and 4 in column 1, and name 2 in column 2.
                    columnedCreditNames[i%Columns].Add(creditNames[i]);

                    if (width > columnedCreditNamesWidth[i%Columns])
                    {
                        columnedCreditNamesWidth[i%Columns] = width;
                    }
                }
                // The block width needs the column widths just filled in, so it is computed after
                // the loop.
                CalculateWidth();
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, CreditDrawParameters creditDrawParameters)
        {
            if (creditNames.Count == 0)
            {
                return;
            }

            var counter = 0;
            creditNames.Max(cn => font.MeasureWidth(cn, ' '));
            float titleHeight = 0;

            float offsetX = 0;

            if (Alignment == CreditsAlignment.Left)
            {
                marginLeft = creditDrawParameters.MinX;
                offsetX = creditDrawParameters.MinX + GetWidth() - titleFont.MeasureWidth(Title, ' ') / 2;
            }
            if (Alignment == CreditsAlignment.Center)
            {
                marginLeft = creditDrawParameters.MinX + (creditDrawParameters.MaxX - creditDrawParameters.MinX) / 2 -
                                    GetWidth() / 2;
                offsetX = creditDrawParameters.MinX + (creditDrawParameters.MaxX - creditDrawParameters.MinX) / 2 -
                                    titleFont.MeasureWidth(Title, ' ') / 2;
            }
            if (Alignment == CreditsAlignment.Right)
            {
                // Right alignment ends the block 10 pixels before MaxX, as in the job-and-name
                // box.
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

            for (var i = 0; i < columnedCreditNames.Count; i++)
            {
                var creditCount = 0;
                for (var j = 0; j < columnedCreditNames[i].Count; j++)
                {
                    // Incremented before use, so each column restarts at the top and its first
                    // name sits one row below YOffset plus the title height.
                    creditCount++;
                    string cn = columnedCreditNames[i][j];

                    var width = (int) font.MeasureWidth(cn);

                    var totalLength = 0;

                    // Column i starts after every earlier column's width plus a 10-pixel gap each:
                    // with widths 100 and 80 before it, column 2 starts 200 pixels right of
                    // marginLeft.
                    for (int k = i - 1; k >= 0; k--)
                    {
                        totalLength += columnedCreditNamesWidth[k] + spaceBetweenNamesX;
                    }

                    float marginLeftTextAlign = totalLength;

                    if (TextAlignment == CreditsAlignment.Center)
                    {
                        // Center alignment uses integer halves: a 120-pixel column and an 80-pixel
                        // name put the name 20 pixels in.
                        marginLeftTextAlign = totalLength + columnedCreditNamesWidth[i] / 2 - width / 2;
                    }
                    else if (TextAlignment == CreditsAlignment.Right)
                    {
                        // Right alignment puts the name's right edge on the column's right edge.
                        marginLeftTextAlign = totalLength + columnedCreditNamesWidth[i] - width;
                    }

                    spriteBatch.DrawString(font, cn,
                                           new Vector2(marginLeftTextAlign + marginLeft,
                                                        creditDrawParameters.YOffset +
                                                        (creditCount)*(font.LineHeight + spaceBetweenLines) +
                                                        titleHeight),
                                           FontColor, 0, new Vector2(0, 0), new Vector2(1, 1), SpriteEffects.None, 0, cn[cn.Length - 1]);


                    counter++;
                }
            }
        }

        /// <summary>
        /// Names are kept in descending order, which sets the round-robin order if they are added
        /// before the first Initialize.
        /// </summary>
        public void AddCreditName(string name)
        {
            creditNames.Add(name);
            creditNames = creditNames.OrderByDescending(cn => cn).ToList();
        }

        public void CalculateHeight()
        {
            float titleHeight = 0;

            if (Title != null && Title != "")
            {
                titleHeight = titleFont.LineHeight;
            }
            // The row count is the name count divided by Columns, rounded up. For example, 5 names
            // in 3 columns gives 2 rows.
            int nameRows = Columns > 0 ? (creditNames.Count + Columns - 1) / Columns : 0;

            LastCalculatedHeight = nameRows * (font.LineHeight + spaceBetweenLines) + titleHeight;
        }

        public void CalculateWidth()
        {
            // Before Initialize builds the columns, the width is 0.
            if (columnedCreditNames == null)
            {
                LastCalculatedWidth = 0;
            }
            else
            {
                // Every column adds one 10-pixel gap, the last one included: widths 100, 80 and
                // 120 give 330.
                LastCalculatedWidth = columnedCreditNamesWidth.Sum() + (columnedCreditNamesWidth.Count*spaceBetweenNamesX);
            }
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
