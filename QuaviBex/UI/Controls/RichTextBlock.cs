/*
 * Lays out a text control whose Text carries bracket markup for tagged runs and inline icons,
 * turning it into rows of elements for drawing. OnMeasure parses Text once with ConvertToElements
 * and keeps the result until Text changes. When WrapText is set, WrapElements cuts the elements
 * into words through Split and SplitToWords, sizes each word with Measure using the fonts its tags
 * select, and joins each finished row back into runs with MergeElements. Without wrapping, the
 * whole parse is one row. Rows are stored in wrappedElements and nothing is parsed while Screen is
 * null.
 */
using QuaviBex.UI.Rendering;
using Microsoft.Xna.Framework;
using QuaviBex.Font;
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviBex.Game;
using Microsoft.Xna.Framework.Graphics;

namespace QuaviBex.UI.Controls {
	public class RichTextBlock : UIControl {
		public static readonly GamePropertyMetadata<string> TextPropertyMeta = GamePropertyDatabase.CreateProperty<string>("Text", "Common", null, string.Empty);
		public static readonly GamePropertyMetadata<bool> WrapTextPropertyMeta = GamePropertyDatabase.CreateProperty<bool>("WrapText", "Layout", null, false);
		public static readonly GamePropertyMetadata<bool> UseEllipsisPropertyMeta = GamePropertyDatabase.CreateProperty<bool>("UseEllipsis", "Appearance", null, false);
		public static readonly GamePropertyMetadata<TextAlignment> TextAlignmentPropertyMeta = GamePropertyDatabase.CreateProperty<TextAlignment>("TextAlignment", "Appearance", null, TextAlignment.Left);
		/// <summary>
		/// Extra gap between wrapped rows; WrapElements multiplies it by Screen.UIScale and adds it
		/// after every row except the last.
		/// </summary>
		public static readonly GamePropertyMetadata<float> LineSpacingExtraPropertyMeta = GamePropertyDatabase.CreateProperty<float>("LineSpacingExtra", "Appearance", null, 0f);

		/// <summary>
		/// Parsed form of Text, built in OnMeasure when null and set back to null by the Text
		/// change handler so the next measure parses again.
		/// </summary>
		private TextElement[] textElements;
		/// <summary>
		/// Rows from the latest measure: empty for empty text, one unmerged row when WrapText is
		/// off, and merged rows from WrapElements otherwise.
		/// </summary>
		private TextElement[][] wrappedElements;

		public float LineSpacingExtra {
			get { return GetValue(LineSpacingExtraPropertyMeta); }
			set { SetValue(LineSpacingExtraPropertyMeta, value); }
		}
		public TextAlignment TextAlignment {
			get { return GetValue(TextAlignmentPropertyMeta); }
			set { SetValue(TextAlignmentPropertyMeta, value); }
		}
		public string Text {
			get { return GetValue(TextPropertyMeta); }
			set { SetValue(TextPropertyMeta, value); }
		}
		public bool WrapText {
			get { return GetValue(WrapTextPropertyMeta); }
			set { SetValue(WrapTextPropertyMeta, value); }
		}
		public bool UseEllipsis {
			get { return GetValue(UseEllipsisPropertyMeta); }
			set { SetValue(UseEllipsisPropertyMeta, value); }
		}
		internal TextElement[][] WrappedElements {
			get { return wrappedElements; }
		}

		/// <summary>
		/// A null argument becomes an empty string; the first parse waits for the first measure
		/// because textElements starts null.
		/// </summary>
		public RichTextBlock(string text = null) {
			Text = text ?? string.Empty;
			Style = "RichTextBlock";
			// Any later Text change forces a new layout pass and drops the cached parse, since
			// OnMeasure would otherwise reuse the elements of the old text.
			Properties.Get(TextPropertyMeta).Changed += (s, e) => {
				InvalidateMeasure();
				textElements = null;
			};
		}

		/// <summary>
		/// Always returns false, so hit testing by position never selects this control.
		/// </summary>
		public override bool HitTest(UIControl control, Vector2 position) {
			return false;
		}

		/// <summary>
		/// A size counts as fixed only when positive and finite, and a fixed size caps the
		/// available size, so a block with Width 200 offered 500 is measured against 200.
		/// </summary>
		protected override Vector2 OnMeasure(Vector2 availableSize) {
			if (Screen is null) {
				return base.OnMeasure(availableSize);
			}

			var text = Text;
			var currentWidth = Width;
			var currentHeight = Height;
			var fixedWidth = currentWidth > 0 && !float.IsPositiveInfinity(currentWidth);
			var fixedHeight = currentHeight > 0 && !float.IsPositiveInfinity(currentHeight);
			// Empty text yields no rows and a size made only of the fixed dimensions, 0 for the
			// others, with padding not added.
			if (string.IsNullOrEmpty(text)) {
				wrappedElements = new TextElement[0][];
				return new Vector2((fixedWidth ? currentWidth : 0), (fixedHeight ? currentHeight : 0));
			}

			if (fixedWidth && currentWidth < availableSize.X) {
				availableSize.X = currentWidth;
			}
			if (fixedHeight && currentHeight < availableSize.Y) {
				availableSize.Y = currentHeight;
			}

			var padding = Padding;
			var contentSize = availableSize;
			// Padding is taken off only finite positive extents; an infinite width stays infinite,
			// so WrapElements never breaks a row for width.
			if (availableSize.X > 0 && !float.IsPositiveInfinity(availableSize.X)) {
				contentSize.X -= padding.X + padding.Z;
			}
			if (availableSize.Y > 0 && !float.IsPositiveInfinity(availableSize.Y)) {
				contentSize.Y -= padding.Y + padding.W;
			}

			// Trailing escaped line breaks, the two characters backslash and n, are removed so
			// they add no empty final rows.
			while (text.EndsWith(@"\n")) {
				text = text.Substring(0, text.Length - 2);
			}

			if (textElements is null) {
				textElements = ConvertToElements(text).ToArray();
			}
			if (WrapText) {
				return WrapElements(textElements, contentSize);
			}
			// Without wrapping, the unsplit parse is a single row and the size is left to
			// base.OnMeasure.
			wrappedElements = new[] { textElements };
			return base.OnMeasure(availableSize);
		}

		/// <summary>
		/// Greedy wrapping: words join the current row until the next one would push its width past
		/// availableSize.X, and each row is as tall as its largest ascent plus its largest
		/// descent-and-leading. Returns the widest row and the total height, each rounded up, plus
		/// horizontal and vertical padding.
		/// </summary>
		private Vector2 WrapElements(TextElement[] elements, Vector2 availableSize) {
			var resultWrappedElements = new List<TextElement[]>();
			var curElements = new List<TextElement>();
			Font.Font lastFont = null;
			char previousCharacter = '\0';
			var maxRowWidth = 0f;
			var offsetY = 0f;
			var curRowMaxAscent = 0f;
			var curRowMaxDescentLeading = 0f;
			var curRowWidth = 0f;
			foreach (var word in SplitToWords(elements)) {
				float rowMaxAscent = 0f, rowMaxDescentLeading = 0f, width = 0f;
				// lastFont and previousCharacter carry from word to word, so kerning against the
				// preceding character continues within a row.
				Measure(word, ref lastFont, ref previousCharacter, out rowMaxAscent, out rowMaxDescentLeading, out width);
				// The maxima take in the new word before the width test, so a row closed below
				// already counts that word's ascent and descent.
				curRowMaxAscent = Math.Max(rowMaxAscent, curRowMaxAscent);
				curRowMaxDescentLeading = Math.Max(rowMaxDescentLeading, curRowMaxDescentLeading);
				// Words are never broken inside: if the row is still empty and one word alone is
				// wider than availableSize.X, an empty row is closed and the word starts the next
				// row.
				if (curRowWidth + width > availableSize.X) {
					// Row overlapping, break it
					maxRowWidth = Math.Max(maxRowWidth, curRowWidth);
					resultWrappedElements.Add(curElements.ToArray());
					curElements.Clear();
					previousCharacter = '\0';
					// Row step example: ascent 12, descent-and-leading 4, LineSpacingExtra 2 and
					// UIScale 1.5 give Ceiling(12 + 4 + 3) = 19.
					offsetY += (float)Math.Ceiling(curRowMaxAscent + curRowMaxDescentLeading + (LineSpacingExtra * Screen.UIScale));
					curRowMaxAscent = rowMaxAscent;
					curRowMaxDescentLeading = rowMaxDescentLeading;
					curRowWidth = 0;
				}
				curElements.AddRange(word);
				curRowWidth += width;
				// Text is never empty here, because Split yields only non-blank pieces, single
				// characters or icons with a non-blank name.
				if (word.Last().Text[0] == '\n') {
					// New line, note this works because SplitToWords puts a newline at the end of the word
					maxRowWidth = Math.Max(maxRowWidth, curRowWidth);
					resultWrappedElements.Add(curElements.ToArray());
					curElements.Clear();
					curRowWidth = 0;
					previousCharacter = '\0';
					offsetY += (float)Math.Ceiling(curRowMaxAscent + curRowMaxDescentLeading + (LineSpacingExtra * Screen.UIScale));
					// Unlike an overflow break, the next row starts from zero maxima because the
					// newline word is already placed in the closed row.
					curRowMaxAscent = 0;
					curRowMaxDescentLeading = 0;
				}
			}
			// The last row adds no LineSpacingExtra, so spacing lies only between rows.
			if (curElements.Count > 0) {
				maxRowWidth = Math.Max(maxRowWidth, curRowWidth);
				resultWrappedElements.Add(curElements.ToArray());
				offsetY += (float)Math.Ceiling(curRowMaxAscent + curRowMaxDescentLeading);
			}

			wrappedElements = resultWrappedElements.Select(l => {
				return MergeElements(l).ToArray();
			}).ToArray();
			var padding = Padding;
			// Example: widest row 101.3, height 38.2 and padding 4 on each side give (102 + 8, 39
			// + 8) = (110, 47).
			return new Vector2((int)Math.Ceiling(maxRowWidth), (int)Math.Ceiling(offsetY)) + new Vector2(padding.X + padding.Z, padding.Y + padding.W);
		}
		/// <summary>
		/// Sizes one word in UI units by dividing font metrics and measured widths by
		/// Screen.UIScale. Each element's font comes from the theme tag merged from its tags, or
		/// from the control's Font when that tag names none.
		/// </summary>
		private void Measure(TextElement[] word, ref Font.Font lastFont, ref char previousCharacter, out float maxAscent, out float maxDescentLeading, out float width) {
			maxAscent = 0;
			maxDescentLeading = 0;
			width = 0;
			var uiScale = Screen.UIScale;
			for (int j = 0; j < word.Length; j++) {
				var element = word[j];

				var themeTextTag = ThemeTextTag.Merge(element.Tags.Select(Screen.Renderer.GetTag));

				var font = string.IsNullOrEmpty(themeTextTag.Font) ? Screen.Renderer.GetFont(Font) : Screen.Renderer.GetFont(themeTextTag.Font);
				// A font change clears the preceding character, so the first character in the new
				// font is measured without one.
				if (!ReferenceEquals(font, lastFont)) {
					previousCharacter = '\0';
				}
				lastFont = font;
				maxAscent = Math.Max(font.Ascent / uiScale, maxAscent);
				maxDescentLeading = Math.Max((-font.Descent + font.Leading) / uiScale, maxDescentLeading);
				switch (element.ElementType) {
					case TextElementType.Text:
						width += font.MeasureWidth(element.Text, previousCharacter) / uiScale;
						// The last character becomes the kerning context for the next text
						// element.
						previousCharacter = element.Text[element.Text.Length - 1];
						break;
					case TextElementType.Icon:
						Texture2D icon;
						// A found texture is cached on the element; a missing one adds no width.
						if (Screen.Renderer.TryGetTexture(element.Text, out icon)) {
							element.CachedTexture = icon;
							var fontHeight = (font.Ascent - font.Descent + font.Leading) / uiScale;
							// A positive Size wins over the font height, and the height is then
							// capped at the texture height: a 32 by 16 icon beside a 20-unit font
							// gets height 16 and width 16 * 2 = 32.
							var height = element.Size > 0 ? element.Size : fontHeight;
							if (height > icon.Height) {
								height = icon.Height;
							}
							var imageRatio = (float)icon.Width / icon.Height;
							var realWidth = height * imageRatio;
							width += realWidth;
						}
						previousCharacter = '\0';
						break;
				}
			}
		}
		/// <summary>
		/// Joins each run of adjacent elements sharing ElementType and an element-wise equal Tags
		/// array into one element whose Text is their concatenation, with Size and CachedTexture
		/// from the run's first element. Empty input yields nothing, and a final run with empty
		/// text is dropped.
		/// </summary>
		private IEnumerable<TextElement> MergeElements(IEnumerable<TextElement> elements) {
			if (elements.Any()) {
				var first = elements.First();
				var current = new TextElement();
				current.ElementType = first.ElementType;
				current.Tags = first.Tags;
				current.Text = first.Text;
				current.Size = first.Size;
				current.CachedTexture = first.CachedTexture;
				foreach (var element in elements.Skip(1)) {
					if (element.ElementType != current.ElementType || !(element.Tags.SequenceEqual(current.Tags))) {
						yield return current;
						current = new TextElement();
						current.ElementType = element.ElementType;
						current.Tags = element.Tags;
						current.Text = "";
						current.Size = element.Size;
						current.CachedTexture = element.CachedTexture;
					}
					current.Text += element.Text;
				}
				if (!string.IsNullOrEmpty(current.Text)) {
					yield return current;
				}
			}
		}
		/// <summary>
		/// A word is every element up to and including a blank one, a single space or line break
		/// from Split, so each word ends with at most one separator and WrapElements can test its
		/// last element for a newline. Elements after the last separator form a final word.
		/// </summary>
		private IEnumerable<TextElement[]> SplitToWords(IEnumerable<TextElement> elements) {
			var currentWord = new List<TextElement>();
			foreach (var element in Split(elements)) {
				if (string.IsNullOrWhiteSpace(element.Text)) {
					currentWord.Add(element);
					yield return currentWord.ToArray();
					currentWord.Clear();
				} else {
					currentWord.Add(element);
				}
			}
			if (currentWord.Count > 0) {
				yield return currentWord.ToArray();
			}
		}
		private IEnumerable<TextElement> Split(IEnumerable<TextElement> elements) {
			return elements.SelectMany(Split);
		}
		/// <summary>
		/// Breaks a text element at spaces, raw newlines and backslashes, keeping non-blank pieces
		/// with the element's type and tags; icons pass through whole. A space becomes its own
		/// one-character element, a raw newline character is dropped, and an escape becomes one
		/// element: two backslashes give a backslash, backslash-n a line break, any other escaped
		/// character an underscore. The characters a, space, b, backslash, n, c yield a, a space,
		/// b, a line break and c.
		/// </summary>
		private IEnumerable<TextElement> Split(TextElement element) {
			if (element.ElementType == TextElementType.Icon) {
				yield return element;
				yield break;
			}

			var offset = 0;
			while (true) {
				var last = element.Text.IndexOfAny(new[] { ' ', '\n', '\\' }, offset);
				if (last >= 0) {
					var e = new TextElement();
					e.ElementType = element.ElementType;
					e.Tags = element.Tags;
					e.Text = element.Text.Substring(offset, last - offset);

					if (!string.IsNullOrWhiteSpace(e.Text)) {
						yield return e;
					}

					offset = last;
					char c = element.Text[offset++];
					if (c == '\n') {
						continue;
					}
					if (c == '\\') {
						// A backslash as the last character ends the element with nothing more
						// yielded.
						if (offset == element.Text.Length) {
							yield break;
						}

						char escaped = element.Text[offset++];
						if (escaped == '\\') {
							c = '\\';
						} else if (escaped == 'n') {
							c = '\n';
						} else {
							c = '_';
						}
					}
					yield return new TextElement() {
						ElementType = element.ElementType,
						Tags = element.Tags,
						Text = new string(c, 1),
					};
				} else {
					break;
				}
			}
			var trailString = element.Text.Substring(offset);
			if (!string.IsNullOrWhiteSpace(trailString)) {
				yield return new TextElement() {
					ElementType = element.ElementType,
					Tags = element.Tags,
					Text = trailString,
				};
			}
		}

		/// <summary>
		/// One parsed run: text or an icon name, every tag open at that point, an icon Size of -1
		/// when none was written, and the texture Measure stores.
		/// </summary>
		internal class TextElement {
			public TextElementType ElementType;
			public string[] Tags;
			public string Text;
			public int Size;
			public Microsoft.Xna.Framework.Graphics.Texture2D CachedTexture;
			public override string ToString() {
				return Text;
			}
		}
		internal enum TextElementType {
			Text,
			Icon,
		}

		/// <summary>
		/// Parses markup with a stack of tag groups. A [[ pair or a [ as the last character gives a
		/// literal [, and ]] gives ]. [tags:text] pushes the space-separated tags before the colon
		/// and the next lone ] pops them; [name] or [name,size] inserts an icon. Tags on each
		/// element are all open groups flattened, so [a:x[b:y] z] yields x with a, y with a and b,
		/// and " z" with a.
		/// </summary>
		private static IEnumerable<TextElement> ConvertToElements(string text) {
			char[] keywords = { '[', ']' };
			List<string[]> openTags = new List<string[]>();
			var lastIndex = 0;
			TextElement element = null;
			for (var nextIndex = text.IndexOfAny(keywords); nextIndex >= 0; nextIndex = text.IndexOfAny(keywords, nextIndex + 1)) {
				if (element is null) {
					element = new TextElement();
					element.ElementType = TextElementType.Text;
					element.Tags = openTags.SelectMany(s => s).ToArray();
				}

				element.Text += text.Substring(lastIndex, nextIndex - lastIndex);
				if (text[nextIndex] == '[' &&
					(nextIndex == text.Length - 1 || text[nextIndex + 1] == '[')) {
					// Escapable [
					element.Text += '[';
					if (nextIndex < text.Length - 1) {
						nextIndex++;
					}
				} else if (text[nextIndex] == ']' &&
					nextIndex != text.Length - 1 &&
					text[nextIndex + 1] == ']') {
					// Escapable ]
					element.Text += ']';
					nextIndex++;
				} else if (text[nextIndex] == '[') {
					var delimiterPos = text.IndexOfAny(new[] { ':', ']' }, nextIndex);
					if (delimiterPos == -1) {
						break;
					}

					if (text[delimiterPos] == ']') {
						// Icon
						var iconText = text.Substring(nextIndex + 1, delimiterPos - nextIndex - 1);
						// A blank name such as [ ] inserts nothing, and parsing resumes after the
						// ].
						if (!string.IsNullOrWhiteSpace(iconText)) {
							if (element.Text.Length > 0) {
								yield return element;
							}

							int size = -1;
							var commaIndex = iconText.IndexOf(',');
							if (commaIndex >= 0) {
								// Text after the first comma must parse as an integer or int.Parse
								// throws; [star,24] gives an icon named star with Size 24.
								size = int.Parse(iconText.Substring(commaIndex + 1));
								iconText = iconText.Substring(0, commaIndex);
							}

							element = new TextElement();
							element.Text = iconText.Trim();
							element.Size = size;
							element.Tags = openTags.SelectMany(s => s).ToArray();
							element.ElementType = TextElementType.Icon;
							yield return element;

							element = null;
						}
						nextIndex = delimiterPos;
					} else {
						var tags = text.Substring(nextIndex + 1, delimiterPos - nextIndex - 1);
						var newTags = tags.Split(' ').Select(s => s.Trim()).Where(s => !string.IsNullOrWhiteSpace(s)).ToArray();
						// An empty tag list such as [:text] still pushes a group so its closing ]
						// has one to pop, but it does not split the current element.
						if (newTags.Length > 0) {
							if (element.Text.Length > 0) {
								yield return element;
							}

							element = null;
						}
						openTags.Add(newTags);
						nextIndex = delimiterPos;
					}
				} else if (openTags.Count > 0) {
					if (openTags[openTags.Count - 1].Length > 0) {
						if (element.Text.Length > 0) {
							yield return element;
						}
						element = null;
					}
					openTags.RemoveAt(openTags.Count - 1);
				}

				lastIndex = nextIndex + 1;
			}

			// Text after the last bracket joins the pending element or starts a new one carrying
			// the tags still open.
			if (lastIndex < text.Length) {
				if (element is null) {
					element = new TextElement();
					element.ElementType = TextElementType.Text;
					element.Tags = openTags.SelectMany(s => s).ToArray();
				}
				element.Text += text.Substring(lastIndex);
			}

			if (element != null) {
				yield return element;
			}
		}
	}
}
