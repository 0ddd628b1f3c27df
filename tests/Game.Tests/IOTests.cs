/*
 * Tests the token tree format: dictionaries, lists and values that TokenSerializer writes to a
 * stream or file and reads back. The tests pin down how values round-trip and how shared objects
 * keep one identity. They also cover how defaults and missing keys read, how numbers convert
 * between types, and that one Deserialize call takes exactly one tree.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.IO;
using Reus.Settings.Model.Ambassadors;
using Xunit;

namespace Game.Tests
{
    public class IOTests
    {
        /// <summary>
        /// An empty shared object; the tests expect every place it was written to read back as one
        /// and the same new instance.
        /// </summary>
        private class Shared : ISharedSerializableObject
        {
        }

        /// <summary>
        /// Writes the trees one after another into one stream, rewinds, and reads back only the
        /// first.
        /// </summary>
        private static Token WriteAndRead(params Token[] trees)
        {
            using var stream = new MemoryStream();
            using var serializer = new TokenSerializer();
            foreach (var tree in trees)
                serializer.Serialize(stream, tree);
            stream.Position = 0;
            return serializer.Deserialize(stream);
        }

        [Fact]
        public void GameObjectTreeWrittenToAFileReadsBackEqual()
        {
            var shared = new Shared();
            var guid = Guid.NewGuid();
            var root = new TokenDictionary();
            root.Add("Buff", new AmbassadorBuff { Property = "Danger", Modifier = 1.5f });
            // One value of each kind tested, from bool and byte up to Guid and Vector2; they must
            // read back equal and in the same order.
            root.Add("Values", new TokenList(new object[] { true, (byte)7, 42, 1L << 40, 2.5f, Math.PI, "Reus", guid, new Vector2(3, 4) }));
            root.Add("Shared", new TokenList(new[] { shared, shared }));
            root.Add("Nested", new TokenDictionary { { "Deeper", new TokenDictionary { { "Shared", shared } } } });
            var path = Path.GetTempFileName();

            new TokenSerializer().Serialize(path, root);
            Token read;
            using (var stream = File.OpenRead(path))
                read = new TokenSerializer().Deserialize(stream);
            File.Delete(path);

            var buff = new AmbassadorBuff();
            buff.Deserialize(read["Buff"]);
            Assert.Equal(("Danger", 1.5f), (buff.Property, buff.Modifier));
            Assert.Equal(new object[] { true, (byte)7, 42, 1L << 40, 2.5f, Math.PI, "Reus", guid, new Vector2(3, 4) },
                read["Values"].GetValues<TokenValue>().Select(v => v.Value));
            var sharedRead = read["Shared"].GetValues<Shared>().ToArray();
            // Reading makes a new object, and both list entries and the nested entry resolve to
            // that one instance.
            Assert.NotSame(shared, sharedRead[0]);
            Assert.Same(sharedRead[0], sharedRead[1]);
            Assert.Same(sharedRead[0], read["Nested"]["Deeper"].GetValue<Shared>("Shared"));
        }

        [Fact]
        public void ReadTakesOneTreeSoTreesCanFollowEachOther()
        {
            using var stream = new MemoryStream();
            var serializer = new TokenSerializer();
            serializer.Serialize(stream, new TokenDictionary { { "Toc", 1 } });
            // The end of the first tree; reading it must leave the stream exactly here, so the
            // second tree reads next.
            var offset = stream.Position;
            serializer.Serialize(stream, new TokenList(new[] { 2 }));
            stream.Position = 0;

            Assert.Equal(1, serializer.Deserialize(stream).GetValue<int>("Toc"));
            Assert.Equal(offset, stream.Position);
            Assert.Equal(2, serializer.Deserialize(stream)[0].GetValue<int>());
        }

        [Fact]
        public void MissingEntriesAndEntriesLeftAtTheirDefaultReadAsTheDefault()
        {
            var root = new TokenDictionary();
            // The third argument is the default: Moving equals it and reads as Token.Null, while
            // Ticks differs from it and is kept.
            root.Add("Moving", true, true);
            root.Add("Ticks", 5L, 0L);

            var read = WriteAndRead(root);

            Assert.Same(Token.Null, read["Moving"]);
            Assert.Equal(5L, read.GetValue("Ticks", 0L));
            // Indexing a missing key or position still gives a token that returns the given
            // default from GetValue and lists no values.
            Assert.Equal(9, read["Missing"]["Deeper"][3].GetValue(9));
            Assert.Empty(read["Missing"].GetValues<Token>());
        }

        [Fact]
        public void DictionariesAndListsReadAsThemselves()
        {
            var list = new TokenList();
            var root = new TokenDictionary { { "Handles", list } };

            // A list stored in a dictionary comes back as the same instance, and a missing key
            // gives the null default.
            Assert.Same(list, root.GetValue<TokenList>("Handles", null));
            Assert.Null(root.GetValue("Missing", null as TokenDictionary));
        }

        [Fact]
        public void StoredNumbersReadAsOtherNumberTypes()
        {
            var read = WriteAndRead(new TokenDictionary { { "Boost", 3f }, { "Type", (byte)2 } });

            // A stored float and a stored byte both read as int, while asking a number for a
            // Shared gives null.
            Assert.Equal(3, read.GetValue<int>("Boost"));
            Assert.Equal(2, read.GetValue<int>("Type"));
            Assert.Null(read.GetValue<Shared>("Boost"));
        }

        [Fact]
        public void OneStringReadIsAKeyOnADictionaryAndTheDefaultOnAValue()
        {
            var root = new TokenDictionary { { "Name", "Forest" } };

            // A single string is a key when read from a dictionary, but the default when read from
            // a value token.
            Assert.Equal("Forest", root.GetValue<string>("Name"));
            Assert.Equal("Forest", root["Name"].GetValue<string>(null));
            Assert.Null(root.GetValue<string>("Other"));
        }

        [Fact]
        public void WritingAValueATokenCannotHoldThrows()
        {
            // Color is expected to be refused when written, with InvalidOperationException.
            var root = new TokenDictionary { { "Color", Color.Red } };

            Assert.Throws<InvalidOperationException>(() => WriteAndRead(root));
        }
    }
}
