/*
 * Keeps one shared table from LK keys to text, filled from semicolon-separated files by Load or
 * LoadOld and read through the static Get overloads. Get formats the text with its arguments and
 * returns a marker string instead of throwing when a key is undefined, not loaded or fails to
 * format. Loads only add or replace entries, so a later file wins on shared keys. The remaining
 * helpers mask or randomly garble a string character by character.
 */
namespace Reus.Localization
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text.RegularExpressions;

    using QuaviBex;

    public class L : Singleton<L>
    {
        /// <summary>
        /// Works with semicolon-separated files, optionally quoted.
        /// Ex: 
        ///  "BconFatalError";"Bcon: Fatal Error";""
        ///  BconFatalError;Bcon: Fatal Error
        /// </summary>
        public void Load(string path)
        {
            // A missing file is skipped silently, leaving the table as it was.
            if (!File.Exists(path))
            {
                return;
            }

            var lines = File.ReadAllLines(path);

            // Patterns are tried in order and the first match wins: three quoted fields, then
            // three unquoted fields, then a key up to the first semicolon with the rest as text.
            Regex r = new Regex("\"(.*)\";\"(.*)\";\".*\"");
            // The groups are greedy, so for a;b;c;d the key becomes a;b and the text c.
            Regex r2 = new Regex("(.*);(.*);.*");
            // Only lines with one semicolon get here, as in K;Hello giving key K and text Hello; a
            // quoted two-field line keeps its quote marks in the key.
            Regex r3 = new Regex("(.*?);(.*)");
            Regex[] grok = new Regex[] { r, r2, r3 };

            foreach (var line in lines)
            {

                Match m = null;
                foreach (Regex re in grok)
                {
                    m = re.Match(line);
                    if (m.Success) break;
                }
                // A line without any semicolon matches no pattern and is skipped.
                if (m != null && m.Success)
                {
                    var strLK = m.Groups[1].Value;
                    var strValue = m.Groups[2].Value;

                    LK key;
                    if (Enum.TryParse(strLK, out key))
                    {
                        // A repeated key in the file or a second Load of the same file replaces
                        // the earlier text.
                        lookup[key] = strValue;
                    }
                }
            }
        }

        public void LoadOld(string path)
            {
                // Unlike Load, nothing checks that the file exists, so ReadAllLines throws for a
                // missing file; quotes are not stripped.
                var lines = File.ReadAllLines(path);

                foreach (var line in lines)
                {
                    int delim = line.IndexOf(';');

                    // A line with no semicolon, or one starting with a semicolon, has no key and
                    // is skipped.
                    if (delim > 0)
                    {
                        var strLK = line.Substring(0, delim);

                        LK key;
                        if (Enum.TryParse(strLK, out key))
                        {
                            // Text runs from the first semicolon to the second or to the line's
                            // end: A;Hello;x gives Hello.
                            int delim2 = line.IndexOf(';', delim + 1);

                            string strValue;
                            if (delim2 == -1)
                            {
                                strValue = line.Substring(delim + 1);
                            }
                            else
                            {
                                strValue = line.Substring(delim + 1, delim2 - delim - 1);
                            }

                            lookup[key] = strValue;
                        }
                    }
                }
            }

        /// <summary>
        /// Written only by the loaders and read by Get through Instance.
        /// </summary>
        private readonly Dictionary<LK, string> lookup = new Dictionary<LK, string>();

        /// <summary>
        /// Never throws: ***UNDEF marks UNDEFINED or a key not loaded, ***PARSE marks text that
        /// fails to format.
        /// </summary>
        public static string Get(LK key, params object[] args)
        {
            if (key == LK.UNDEFINED)
            {
                return "***UNDEF " + key.ToString();
            }
            string strVal = "";
            try
            {
                strVal = Instance.lookup[key];
            }
            catch
            {
                return "***UNDEF " + key.ToString();
            }
            try
            {
                // Text "{0} and {1}" with one argument throws FormatException and yields ***PARSE.
                return string.Format(strVal, args);
            }
            catch
            {
                return "***PARSE " + key.ToString();
            }
        }

        public static string Get(string key, string defaultValue, params object[] args)
        {
            LK lk;
            // Names match ignoring case here, unlike Load; only an unparsable name returns
            // defaultValue, while a parsed key without text still gives ***UNDEF.
            if (Enum.TryParse(key, true, out lk))
            {
                return Get(lk, args);
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Gives a same-length string of underscores; empty input gives empty output.
        /// </summary>
        public static string Underscore(string input)
        {
            var arr = input.ToCharArray();

            for (int i = 0; i < arr.Length; i++)
            {
                arr[i] = '_';
            }

            return new string(arr);
        }

        public static string Scramble(string input)
        {
            var arr = input.ToCharArray();

            // Each character gets its own draws: one below 0.2 changes it, then one below 0.4
            // flips its case, otherwise it is shifted.
            for (int i = 0; i < arr.Length; i++)
            {
                if (RandomHelper.NextFloat() < 0.2) // Chance to replace this char in the first place
                {
                    if (RandomHelper.NextFloat() < 0.4) // Chance to replace with a flipped case char
                        arr[i] = FlipCase(arr[i]);
                    else // Chance to shift to the right or left by one
                        arr[i] = ShiftChar(arr[i]);
                }
            }

            return new string(arr);
        }

        public static char ShiftChar(char c)
        {
            // The cast truncates: a draw of 1.5 gives (5.0625 - 0.5) / 5 + 0.5 = 1.41, a shift of
            // 1; draws of 1 and 2 give shifts of 0 and 3.
            var rawShift = (Math.Pow(RandomHelper.NextFloat(1f, 2f), 4) - 0.5) / 5 + 0.5;
            int shiftAmount = (int)rawShift;
            if (RandomHelper.NextBool())
                shiftAmount *= -1;

            // Characters that are not letters or digits are returned unchanged.
            if (Char.IsLetter(c) && Char.IsUpper(c))
                c = ClampChar((char)(c + shiftAmount), 'A', 'Z');

            if (Char.IsLetter(c) && Char.IsLower(c))
                c = ClampChar((char)(c + shiftAmount), 'a', 'z');

            if (Char.IsDigit(c))
                c = ClampChar((char)(c + shiftAmount), '0', '9');

            return c;
        }

        public static char ClampChar(char c, char first, char last)
        {   // Clamps a character to a continous range (for example, letters, digits, etc.)
            var charInt = (int)c;
            var lenRange = last - first;

            // Steps by last - first, one less than the range size: 'Z' + 2 (92) becomes 67, 'C',
            // and 'A' - 1 (64) becomes 89, 'Y'.
            while (charInt < first)
                charInt += lenRange;
            while (charInt > last)
                charInt -= lenRange;

            return (char)charInt;
        }

        public static char FlipCase(char c)
        {
            // Uppercase letters and all other characters go through ToLower, which leaves
            // non-letters unchanged.
            if (Char.IsLower(c))
                return Char.ToUpper(c);

            return Char.ToLower(c);
        }
    }
}
