/*
 * Tests name generation from a grammar ruleset, where each braced name is expanded by its rule,
 * starting from Start.
 */
using System.Collections.Generic;
using Game.Settings.Grammar;
using Reus.Model.Civilizations.NameGeneration;
using Xunit;

namespace Game.Tests
{
    public class GrammarTests
    {
        [Fact]
        public void RulesetGeneratesANameThroughNestedRules()
        {
            // {Kind} expands to "{Size}er Forest", whose {Size} expands again, giving "Greater
            // Forest".
            var ruleset = new Ruleset { Start = "War", Rules = { ["War"] = new[] { "The {Size} {Kind} War" }, ["Size"] = new[] { "Great" }, ["Kind"] = new[] { "{Size}er Forest" } } };

            Assert.Equal("The Great Greater Forest War", NameGenerator.GetName(ruleset));
        }

        [Fact]
        public void RuleTheRulesetLacksThrows()
        {
            // A brace naming no rule is expected to throw KeyNotFoundException.
            var ruleset = new Ruleset { Start = "War", Rules = { ["War"] = new[] { "{Missing}" } } };

            Assert.Throws<KeyNotFoundException>(() => NameGenerator.GetName(ruleset));
        }
    }
}
