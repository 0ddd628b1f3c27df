/*
 * Indexes the save files in one folder by display name and writes new ones. Each file holds two
 * serialized tokens back to back: a small table of contents with the game stats, then the full
 * game token. The constructor reads only the table of contents of each .rsf and .raf file and
 * records the stream offset where the game token begins. A SaveGameEntry can then seek straight to
 * that offset, and Create writes the same layout and records the same offset. EncodeSaveFileName
 * turns display names into file names, and DecodeSaveFileName restores them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using QuaviBex.Collections;
using Reus.IO;
using Microsoft.Xna.Framework;

namespace Reus
{
    class SaveGameDatabase : ISaveGameDatabase
    {
        public const string SaveGameExtension = ".rsf";
        public const string AutoSaveGameExtension = ".raf";
        /// <summary>
        /// Format for generated names: 1 gives Titan001, 42 gives Titan042.
        /// </summary>
        public const string TitanSaveName = "Titan{0:000}";


        /// <summary>
        /// Keyed by the decoded display name, not by path, so two files that decode to the same
        /// name share one slot.
        /// </summary>
        NamedObjectCollection<SaveGameEntry> saveGames = new NamedObjectCollection<SaveGameEntry>();

        readonly string saveGameLocation;


        public SaveGameDatabase(string saveGameLocation)
        {
            this.saveGameLocation = saveGameLocation;

            if(!Directory.Exists(saveGameLocation))
                Directory.CreateDirectory(saveGameLocation);

            // .rsf files are listed before .raf files. When a manual save and a quick save decode
            // to the same name, the quick save is registered last and replaces the manual one.
            string[] filesInFolder = Directory.EnumerateFiles(saveGameLocation, "*" + SaveGameExtension)
                .Concat(Directory.EnumerateFiles(saveGameLocation, "*" + AutoSaveGameExtension)).ToArray();
            foreach(var entry in filesInFolder)
            {
                // A file that cannot be opened or parsed is skipped and left out of the database,
                // including one whose name holds a malformed escape.
                try
                {
                    using(var saveStream = File.Open(entry, FileMode.Open, FileAccess.Read))
                    {
                        TryRegisterSave(saveStream, entry);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The stream position after reading the table of contents is stored as the offset where
        /// Open later starts reading the game token, matching the offset Create records.
        /// </summary>
        private void TryRegisterSave(Stream saveStream, string path)
        {
            Token serializedSaveToc;
            using(var tokenSerializer = new TokenSerializer())
            {
                serializedSaveToc = tokenSerializer.Deserialize(saveStream);
            }

            {
                // Missing keys fall back to defaults: IsQuickSave to whether the extension is
                // .raf, counts and progress to zero, and both durations (stored as ticks) to
                // TimeSpan.Zero.
                SaveGameStats stats = 
                    new SaveGameStats() 
                    {
                        IsQuickSave = serializedSaveToc.GetValue<bool>("IsQuickSave", Path.GetExtension(path) == AutoSaveGameExtension),
                        NumCities = serializedSaveToc.GetValue<int>("NumCities", 0),

                        PlayTime = new TimeSpan(serializedSaveToc.GetValue<long>("PlayTime", 0)),
                        UnlockedProgress = serializedSaveToc.GetValue<float>("UnlockProgress", 0.0f),
                        TimeLimit = new TimeSpan(serializedSaveToc.GetValue<long>("TimeLimit", 0))
                    };

                var se = new SaveGameEntry(path, DecodeSaveFileName(System.IO.Path.GetFileNameWithoutExtension(path)), saveStream.Position, stats);
                // A later file with the same decoded name replaces the earlier entry instead of
                // adding a duplicate.
                if(saveGames.Contains(se.Name))
                {
                    saveGames.Remove(se.Name);
                    saveGames.Add(se);
                }
                else
                {
                    saveGames.Add(se);
                }

            }
        }


        #region ISaveGameDatabase Members

        public ISaveGameEntry Create(string name, SaveGameStats stats, Token serializedGameToken)
        {
            // These keys must match the ones TryRegisterSave reads, including UnlockProgress for
            // the UnlockedProgress field.
            var tableOfContents = new TokenDictionary();
            tableOfContents.Add("IsQuickSave", stats.IsQuickSave);
            tableOfContents.Add("NumCities", stats.NumCities);
            tableOfContents.Add("PlayTime", stats.PlayTime.Ticks);
            tableOfContents.Add("UnlockProgress", stats.UnlockedProgress);
            tableOfContents.Add("TimeLimit", stats.TimeLimit.Ticks);

            long positionOfSerializedData = 0;

            // The display name is escaped for the file system; for example, a manual save named
            // a/b is written as a&47;b.rsf.
            var savePath = Path.Combine(saveGameLocation, EncodeSaveFileName(name)
                + (stats.IsQuickSave ? AutoSaveGameExtension : SaveGameExtension));

            // FileMode.Create truncates an existing file, so no old bytes remain past the new end
            // when overwriting a longer file with shorter data.
            using(var saveStream = File.Open(savePath, FileMode.Create, FileAccess.Write))
            {
                using(var tokenSerializer = new TokenSerializer())
                {
                    tokenSerializer.Serialize(saveStream, tableOfContents);
                    // Offset of the game token, taken after the table of contents is written, so
                    // SaveGameEntry.Open can skip the table without parsing it.
                    positionOfSerializedData = saveStream.Position;

                    tokenSerializer.Serialize(saveStream, serializedGameToken);
                }
            }

            {
                var se = new SaveGameEntry(savePath, name, positionOfSerializedData, stats);
                // An entry with the same name is replaced. The path depends only on the name and
                // the quick-save flag, so when both match, the file itself was overwritten above.
                if(saveGames.Contains(se.Name))
                    saveGames.Remove(name);

                saveGames.Add(se);
                return se;
            }
        }

        #region IEnumerable<ISaveGameEntry> Members

        public IEnumerator<ISaveGameEntry> GetEnumerator()
        {
            return ((IEnumerable<ISaveGameEntry>)saveGames).GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<ISaveGameEntry>)this).GetEnumerator();
        }

        #endregion

        #endregion

        /// <summary>
        /// Encodes a filename such that it only contains characters allowed in Window
        /// filenames. For each character that should be escaped, insert a &xxx; where
        /// xxx is the character's ascii value encoded in decimal.
        /// Example:
        /// filename+example becomes filename&43;example
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        string EncodeSaveFileName(string filename)
        {
            var invalidFileNameChars = Path.GetInvalidFileNameChars();
            
            var parsed = new StringBuilder();
            foreach (char c in filename)
            {
                // Escaping '&' itself keeps decoding unambiguous: a&b becomes a&38;b. The other
                // escaped characters come from Path.GetInvalidFileNameChars for the running
                // platform, where '/' is always included.
                if (invalidFileNameChars.Contains(c) || c == '&')
                    parsed.Append(string.Format("&{0};", (int)c));
                else
                    parsed.Append(c);
            }
            return parsed.ToString();
        }

        /// <summary>
        /// Decodes a filename where each occurrance of &xxx; is to be converted to
        /// the ascii character xxx.
        /// Example:
        /// filename&43;example becomes filename+example
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        string DecodeSaveFileName(string filename)
        {
            var parsed = new StringBuilder();
            for (int i = 0; i < filename.Length; i++)
            {
                char c = filename[i];
                if (c == '&')
                {
                    // Trace for a&47;b: at i = 1 the ';' is found at index 4, "47" parses to '/',
                    // i jumps to 4, and the loop resumes at 'b', giving a/b.
                    int end = filename.IndexOf(';', i + 1);
                    if (end < 0)
                        break; // Unexpected ending of string, stop parsing.
                    // Text between '&' and ';' that is not a decimal integer makes int.Parse throw
                    // FormatException; during construction this causes the file to be skipped.
                    c = (char)int.Parse(filename.Substring(i + 1, end - i - 1));
                    i = end;
                }

                parsed.Append(c);
            }
            return parsed.ToString();
        }

        #region ISaveGameDatabase Members


        public bool Contains(string key)
        {
            return saveGames.Contains(key);
        }

        public ISaveGameEntry this[string key]
        {
            get 
            {
                return saveGames[key];
            }
        }

        #endregion

        #region ISaveGameDatabase Members


        public bool Remove(ISaveGameEntry entry)
        {
            // The cast needs an entry created by this class; any other ISaveGameEntry
            // implementation throws InvalidCastException.
            var entryAsSaveGameEntry = (SaveGameEntry)entry;
            // The file is deleted only when the entry was in the collection; otherwise nothing on
            // disk changes and false is returned.
            if(saveGames.Remove(entryAsSaveGameEntry))
            {
                File.Delete(entryAsSaveGameEntry.Path);
                return true;
            }
            return false;
        }

        #endregion

        #region ISaveGameDatabase Members


        public string GetNextAvailableTitanSaveName()
        {
            // Returns the lowest free number starting at 1, filling gaps: with Titan001 and
            // Titan003 present, it returns Titan002.
            int i = 1;
            while(saveGames.Contains(string.Format(TitanSaveName, i)))
                i++;

            return string.Format(TitanSaveName, i);
        }

        #endregion
    }
}
