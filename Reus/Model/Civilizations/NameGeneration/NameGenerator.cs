using System.Text.RegularExpressions;
using Game.Settings.Grammar;
using QuaviBex;

namespace Reus.Model.Civilizations.NameGeneration
{
	/// <summary>
	/// Makes a name from a <see cref="Ruleset" />: each {Rule} in a text becomes one of that rule's
	/// alternatives, picked at random and expanded in turn. A rule the ruleset lacks throws.
	/// </summary>
	public static class NameGenerator
	{
		private static readonly Regex ruleReference = new Regex(@"\{(\w+)\}");

		public static string GetName(Ruleset ruleset)
		{
			return Expand(ruleset, "{" + ruleset.Start + "}");
		}

		private static string Expand(Ruleset ruleset, string text)
		{
			return ruleReference.Replace(text, m => Expand(ruleset, RandomHelper.RandomElement(ruleset.Rules[m.Groups[1].Value])));
		}
	}
}
