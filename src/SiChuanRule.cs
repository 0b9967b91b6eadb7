/*
 * Supplies the SiChuan rule set's five combination parsers to the Rule base class.
 */
using System.Collections.Generic;

public class SiChuanRule : Rule
{
    protected override Dictionary<PlayCardsType, PlayCardsRule> InitPlayCardsRules()
    {
        var rules = new Dictionary<PlayCardsType, PlayCardsRule>();
        this.PlayCardsRulesAddRule(rules, new SiChuanFourOfAKind());
        this.PlayCardsRulesAddRule(rules, new SiChuanThreeOfAKind());
        this.PlayCardsRulesAddRule(rules, new SiChuanTwoSevenTen());
        this.PlayCardsRulesAddRule(rules, new SiChuanStraight());
        this.PlayCardsRulesAddRule(rules, new SiChuanThreeOfANumber());
        return rules;
    }

    /// <summary>
    /// Keyed by each rule's Type, so Add throws if two rules report the same type; Rule.ParseCards
    /// tries the rules as it enumerates this dictionary.
    /// </summary>
    void PlayCardsRulesAddRule(Dictionary<PlayCardsType, PlayCardsRule> rules, PlayCardsRule rule)
    {
        rules.Add(rule.Type, rule);
    }
}
