/*
 * Describes one save file and reads its game data on demand. Open reopens the file, seeks to the
 * offset recorded after the table of contents and deserializes only the game token. Name is the
 * decoded display name, and Path is the escaped file path on disk.
 */
using System;
using System.IO;
using Reus.IO;
using QuaviBex;

namespace Reus
{
    class SaveGameEntry : ISaveGameEntry
    {
        public string Name
        {
            get; private set;
        }

        public string Path
        {
            get
            {
                    return filePath;
            }
        }

        public SaveGameStats Stats
        {
            get; private set;
        }

        readonly string filePath;
        readonly long gameDataOffset;

        public Token Open()
        {
            using(var saveStream = File.Open(filePath, FileMode.Open, FileAccess.Read))
            {
                using(var tokenDeserializer = new TokenSerializer())
                {
                    saveStream.Position = gameDataOffset;
                    return tokenDeserializer.Deserialize(saveStream);
                }
            }           
        }

        public DateTime Date
        {
            get; private set;
        }

        public SaveGameEntry(string filePath, string name, long gameDataOffset, SaveGameStats stats)
        {
            this.filePath = filePath;
            this.gameDataOffset = gameDataOffset;

            Name = name;
            Stats = stats;
            // Read once at construction; later writes to the file do not update Date.
            Date = File.GetLastWriteTime(filePath);
        }
    }
}
