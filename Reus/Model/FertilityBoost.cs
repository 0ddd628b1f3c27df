using System;
using System.Collections.ObjectModel;
using System.Linq;

using Reus.IO;
using Reus.Model.Buffs;
using QuaviBex;
using QuaviBex.Extensions;

namespace Reus.Model
{
	public class FertilityBoost : ISerializable, IBuffableProperties
	{
		private bool removeWhenNoBuff;

		public int Level { get; set; }
		public ValueChain CommonBoost { get; set; }
		public ValueChain UncommonBoost { get; set; }
		public ValueChain RareBoost { get; set; }
		public ValueChain SuperRareBoost { get; set; }
		public ValueChain MegaRareBoost { get; set; }
		public NatureAssetType Type { get; set; }
		public TimeSpan StartTime { get; set; }
		public double Duration { get; private set; }

		private ObservableCollection<IFertilityBuff> buffs = new ObservableCollection<IFertilityBuff>();

		public FertilityBoost(int level, int common, int uncommon, int rare,
			int superRare, int megaRare, NatureAssetType type = NatureAssetType.All, bool removeWhenNoBuff = false)
		{
			Level = level;
			CommonBoost = new ValueChain( common );
			UncommonBoost = new ValueChain( uncommon );
			RareBoost = new ValueChain( rare );
			SuperRareBoost = new ValueChain( superRare );
			MegaRareBoost = new ValueChain( megaRare );
			Type = type;
			this.removeWhenNoBuff = removeWhenNoBuff;
			Duration = 0;
		}
		public FertilityBoost(int level, int common, int uncommon, int rare, int superRare, int megaRare,
			TimeSpan startTime, NatureAssetType type = NatureAssetType.All, bool removeWhenNoBuff = false, double duration = 0)
			: this(level, common, uncommon, rare, superRare, megaRare, type, removeWhenNoBuff)
		{
			Duration = duration;
			StartTime = startTime;
		}
		public FertilityBoost()
		{
			CommonBoost = new ValueChain(0);
			UncommonBoost = new ValueChain(0);
			RareBoost = new ValueChain(0);
			SuperRareBoost = new ValueChain(0);
			MegaRareBoost = new ValueChain(0);
			Type = NatureAssetType.All;
		}

		public Token Serialize()
		{
			var t = new TokenDictionary();
			t.Add("CommonBoost", (float) CommonBoost);
			t.Add("UncommonBoost", (float) UncommonBoost);
			t.Add("RareBoost", (float) RareBoost);
			t.Add("SuperRareBoost", (float) SuperRareBoost);
			t.Add("MegaRareBoost", (float) MegaRareBoost);

			t.Add("RemoveWhenNoBuff", removeWhenNoBuff);
			t.Add("Type", (int)Type);
			t.Add("BoostBuffs", new TokenList(buffs.Select(b =>
			{
				var buffToken = (TokenDictionary)b.Serialize();
				buffToken.Add("__Data", b);
				return buffToken;
			})));
			t.Add("StartTime", StartTime.Ticks);
			t.Add("Duration", Duration);
			return t;
		}

		public void Deserialize(Token token)
		{
			CommonBoost = new ValueChain( token["CommonBoost"].GetValue<int>(0));
			UncommonBoost = new ValueChain(token["UncommonBoost"].GetValue<int>(0));
			RareBoost = new ValueChain(token["RareBoost"].GetValue<int>(0));
			SuperRareBoost = new ValueChain(token["SuperRareBoost"].GetValue<int>(0));
			MegaRareBoost = new ValueChain(token["MegaRareBoost"].GetValue<int>(0));
			Type = (NatureAssetType)token["Type"].GetValue<int>(0);
			removeWhenNoBuff = token["RemoveWhenNoBuff"].GetValue<bool>(false);
			token["BoostBuffs"].GetValues<Token>().Foreach(b =>
			{
				var buff = b.GetValue<IFertilityBuff>("__Data", null);
				buff.Deserialize(b, this);
				Buffs.Add(buff);
			});

			StartTime = new TimeSpan(token.GetValue<long>("StartTime", 0));
			Duration = token.GetValue<double>("Duration", 0);
		}
		public string Description
		{
			get { return "Boosts the Fertility"; }
		}

		public ValueChain GetBuff(string name)
		{
			switch (name)
			{
				case "CommonBoost":
					return CommonBoost;
				case "UncommonBoost":
					return UncommonBoost;
				case "RareBoost":
					return RareBoost;
				case "SuperRareBoost":
					return SuperRareBoost;
				case "MegaRareBoost":
					return MegaRareBoost;
				default:
					throw new ArgumentOutOfRangeException("name");
			}
		}
		public ObservableCollection<IFertilityBuff> Buffs {get { return buffs; }}

		public bool RemoveWhenNoBuffs
		{
			get { return removeWhenNoBuff; }
		}

		public void AddBuff(IFertilityBuff buff)
		{
			buff.Target = this;
			buffs.Add(buff);
		}
	}
}
