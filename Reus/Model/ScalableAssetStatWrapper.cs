/*
 * Holds five float stats for a scalable asset, which can be saved to and loaded from a token
 * dictionary and summed with bonuses in place. Serialize and Deserialize use the same five keys
 * and a 0f default, so a missing key loads as zero.
 */
using System;
using System.Runtime.InteropServices;
using Reus.IO;

namespace Reus.Model
{
	[Guid("5F454F7F-B71C-43F2-B45A-8343220BF805")]
	public class ScalableAssetStatWrapper : IDeserializeInto, ISerializable
	{
		public float Abundance { get; private set; }
		public float Mechanics { get; private set; }
		public float Valuables { get; private set; }
		public float Danger { get; private set; }
		public float Flora { get; private set; }

		public ScalableAssetStatWrapper(float abundance, float mechanics, float valuables, float danger, float flora)
		{
			Abundance = abundance;
			Mechanics = mechanics;
			Valuables = valuables;
			Danger = danger;
			Flora = flora;
		}

		/// <summary>
		/// Leaves all five stats at 0 until Deserialize fills them.
		/// </summary>
		internal ScalableAssetStatWrapper()
		{
		}

		public Token Serialize()
		{
			var token = new TokenDictionary();

			token.Add("Abundance", Abundance, 0f);
			token.Add("Mechanics", Mechanics, 0f);
			token.Add("Valuables", Valuables, 0f);
			token.Add("Danger", Danger, 0f);
			token.Add("Flora", Flora, 0f);

			return token;
		}

		public void Deserialize(Token token)
		{
			Abundance = token.GetValue("Abundance", 0f);
			Mechanics = token.GetValue("Mechanics", 0f);
			Valuables = token.GetValue("Valuables", 0f);
			Danger = token.GetValue("Danger", 0f);
			Flora = token.GetValue("Flora", 0f);
		}

		/// <summary>
		/// Mutates this instance rather than returning a new one; for example, Danger 1.5 plus a
		/// bonus with Danger 0.5 becomes 2.0.
		/// </summary>
		public void Add(ScalableAssetStatWrapper levelBonusses)
		{
			Abundance += levelBonusses.Abundance;
			Mechanics += levelBonusses.Mechanics;
			Valuables += levelBonusses.Valuables;
			Danger += levelBonusses.Danger;
			Flora += levelBonusses.Flora;
		}
	}
}
