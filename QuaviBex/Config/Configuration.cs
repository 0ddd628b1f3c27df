/*
 * Parses line-based "[section]" and "key = value" text into named Section objects and reads typed
 * settings back out of them. Load by file name opens the stream through TitleContainer and parses
 * it with the stream overload. Loading again adds to the sections already held, and GetSetting
 * falls back to the default when the section is missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;

namespace QuaviBex.Config
{
    public class Configuration
    {
        protected Dictionary<string, Section> Sections { get; private set; }

        public Configuration()
        {
            // Section names compare case-insensitively, so "[Video]" and "[video]" fill the same
            // section.
            Sections = new Dictionary<string, Section>(StringComparer.CurrentCultureIgnoreCase);
        }

        public void Load(string filename)
        {
            using (var stream = TitleContainer.OpenStream(filename))
            {
                Load(stream);
            }
        }

        public T GetSetting<T>(string section, string name, T defaultValue = default(T)) where T : IConvertible
        {
            Section s = null;
            if (Sections.TryGetValue(section, out s))
            {
                return s.GetSetting(name, defaultValue);
            }
            return defaultValue;
        }

        public void Load(Stream stream)
        {
            using (var sr = new StreamReader(stream))
            {
                Section curSection = null;
                while (!sr.EndOfStream)
                {
                    string line = sr.ReadLine().Trim();

                    //eat comments
                    var commentIndex = line.IndexOf('#');
                    // A '#' anywhere cuts off the rest of the line, including inside a value:
                    // "width = 800 # px" becomes "width = 800".
                    if (commentIndex >= 0)
                    {
                        line = line.Substring(0, commentIndex).Trim();
                    }

                    if (string.IsNullOrEmpty(line))
                        continue;

                    //start of a section
                    if (line.StartsWith("["))
                    {
                        // Trim removes every bracket and space from both ends, so "[ Audio ]"
                        // becomes "Audio".
                        var name = line.Trim(new[] {'[', ']', ' '});

                        // A repeated header reopens the existing section, and later keys are added
                        // to it.
                        if (!Sections.TryGetValue(name, out curSection))
                        {
                            curSection = new Section(name);
                            Sections.Add(name, curSection);
                        }


                    } // assignment of a variable
                    else
                    {
                        var delimIdx = line.IndexOf('=');
                        // The split is at the first '=', so "a=b=c" gives key "a" and value "b=c".
                        // A line with no '=', or one that starts with '=', throws.
                        if (delimIdx > 0)
                        {
                            var key = line.Substring(0, delimIdx).Trim();
                            var val = line.Substring(delimIdx + 1).Trim();
                            if (curSection == null)
                                throw new Exception("Cannot define a setting without a section");

                            curSection.SetSetting(key, val);

                        }
                        else
                        {
                            throw new Exception("Undefined line in configuration file: '" + line + "'");
                        }
                    }
                }
            }
        }
    }
}
