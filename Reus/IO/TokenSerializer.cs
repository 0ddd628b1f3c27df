/*
 * Write walks the tree depth first, recursing through dictionaries and lists and handing leaves to
 * WriteValue. Read mirrors it byte for byte, so both must stay in step. The two shared-object
 * tables are instance state, reset at the start of each Serialize or Deserialize, so one instance
 * must not handle two trees at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;

namespace Reus.IO
{
	/// <summary>
	/// Writes a token tree to a stream and reads it back, in a small binary format: each node is a
	/// type byte and its content. A read takes exactly one tree, so several can follow each other in
	/// one file. A shared object is written as a number, with its type name the first time; the read
	/// makes one instance per number.
	/// </summary>
	public class TokenSerializer : IDisposable
	{
		/// <summary>
		/// These byte values are stored in files, so inserting or reordering members changes how
		/// existing files read; new kinds go at the end.
		/// </summary>
		private enum Kind : byte { Null, Dictionary, List, Shared, Bool, Byte, Int, Long, Float, Double, String, Guid, Vector2 }

		/// <summary>
		/// Keyed by reference, so two equal but distinct objects get different numbers; the value
		/// is the object's number in order of first appearance.
		/// </summary>
		private readonly Dictionary<object, int> writtenShared = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
		/// <summary>
		/// Indexed by the same number. A read expects new numbers in order 0, 1, 2, as the writer
		/// assigns them.
		/// </summary>
		private readonly List<object> readShared = new List<object>();

		public void Serialize(string path, Token token)
		{
			using (var stream = File.Create(path))
				Serialize(stream, token);
		}

		public void Serialize(Stream stream, Token token)
		{
			writtenShared.Clear();
			// leaveOpen is true, so the caller's stream stays open; disposing the writer flushes
			// it.
			using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
				Write(writer, token);
		}

		public Token Deserialize(Stream stream)
		{
			readShared.Clear();
			using (var reader = new BinaryReader(stream, Encoding.UTF8, true))
				return Read(reader);
		}

		/// <summary>Lets go of the shared objects of the last tree written or read.</summary>
		public void Dispose()
		{
			writtenShared.Clear();
			readShared.Clear();
		}

		private void Write(BinaryWriter writer, Token token)
		{
			// Anything that is not a dictionary, a list or a TokenValue with a non-null value is
			// written as a single Null byte.
			if (token is TokenDictionary dictionary)
			{
				writer.Write((byte)Kind.Dictionary);
				// The count comes before the entries so Read knows how many key and value pairs
				// follow.
				writer.Write(dictionary.Count);
				foreach (var entry in dictionary)
				{
					writer.Write(entry.Key);
					Write(writer, entry.Value);
				}
			}
			else if (token is TokenList list)
			{
				writer.Write((byte)Kind.List);
				writer.Write(list.Count);
				foreach (var item in list)
					Write(writer, item);
			}
			else if (token is TokenValue value && value.Value != null)
				WriteValue(writer, value.Value);
			else
				writer.Write((byte)Kind.Null);
		}

		private void WriteValue(BinaryWriter writer, object value)
		{
			switch (value)
			{
				// On first sight the number and the type name are written; later sights write only
				// the number. Example: A, B, A writes 0 with a name, 1 with a name, then 0.
				case ISharedSerializableObject shared:
					writer.Write((byte)Kind.Shared);
					if (writtenShared.TryGetValue(shared, out var id))
					{
						writer.Write(id);
						break;
					}
					// The number is the count before adding, so numbers run 0, 1, 2 without gaps.
					writtenShared.Add(shared, writtenShared.Count);
					writer.Write(writtenShared.Count - 1);
					// Only the type goes out, not the object's state; the reader builds a fresh
					// instance of that type.
					writer.Write(shared.GetType().AssemblyQualifiedName);
					break;
				case bool b: writer.Write((byte)Kind.Bool); writer.Write(b); break;
				case byte b: writer.Write((byte)Kind.Byte); writer.Write(b); break;
				case int i: writer.Write((byte)Kind.Int); writer.Write(i); break;
				case long l: writer.Write((byte)Kind.Long); writer.Write(l); break;
				case float f: writer.Write((byte)Kind.Float); writer.Write(f); break;
				case double d: writer.Write((byte)Kind.Double); writer.Write(d); break;
				case string s: writer.Write((byte)Kind.String); writer.Write(s); break;
				// Written as 16 raw bytes with no length prefix, and Read takes exactly 16.
				case Guid g: writer.Write((byte)Kind.Guid); writer.Write(g.ToByteArray()); break;
				case Vector2 v: writer.Write((byte)Kind.Vector2); writer.Write(v.X); writer.Write(v.Y); break;
				// Types with no kind, such as enums or other structs, throw here.
				default: throw new InvalidOperationException("A token cannot hold a " + value.GetType());
			}
		}

		private Token Read(BinaryReader reader)
		{
			// A byte outside the enum still casts and reaches the default case below.
			var kind = (Kind)reader.ReadByte();
			switch (kind)
			{
				case Kind.Null: return Token.Null;
				case Kind.Dictionary:
					var dictionary = new TokenDictionary();
					// n counts down the entries left, so a count of 0 or less reads none.
					for (int n = reader.ReadInt32(); n > 0; n--)
					{
						var key = reader.ReadString();
						// The indexer is used rather than Add, so a repeated key overwrites
						// instead of throwing.
						dictionary[key] = Read(reader);
					}
					return dictionary;
				case Kind.List:
					var list = new TokenList();
					for (int n = reader.ReadInt32(); n > 0; n--)
						list.Add(Read(reader));
					return list;
				case Kind.Shared:
					int id = reader.ReadInt32();
					// A number equal to the count so far is new: its type name follows, and an
					// instance is made with non-public constructors allowed. An unknown name
					// throws because throwOnError is true. A lower number reads no name and reuses
					// the instance.
					if (id == readShared.Count)
						readShared.Add(Activator.CreateInstance(Type.GetType(reader.ReadString(), true), true));
					// Every token with the same number wraps the same object, so a shared
					// reference survives the round trip.
					return new TokenValue(readShared[id]);
				case Kind.Bool: return new TokenValue(reader.ReadBoolean());
				case Kind.Byte: return new TokenValue(reader.ReadByte());
				case Kind.Int: return new TokenValue(reader.ReadInt32());
				case Kind.Long: return new TokenValue(reader.ReadInt64());
				case Kind.Float: return new TokenValue(reader.ReadSingle());
				case Kind.Double: return new TokenValue(reader.ReadDouble());
				case Kind.String: return new TokenValue(reader.ReadString());
				case Kind.Guid: return new TokenValue(new Guid(reader.ReadBytes(16)));
				case Kind.Vector2: return new TokenValue(new Vector2(reader.ReadSingle(), reader.ReadSingle()));
				default: throw new InvalidDataException("Unknown token kind " + kind + ".");
			}
		}
	}
}
