/*
 * Ties the discovery level-up rule type to a class that overrides nothing.
 */
using System;

[RuleAttribute(IRule.Type.LevelUpDiscovery)]
class RuleDiscoveryLevelUp : Rule<RuleDiscoveryLevelUp>
{
}
