/*
 * Registers a rule for the TargetReticule type whose Start and Stop bodies are empty.
 */
using UnityEngine;

[Rule(IRule.Type.TargetReticule)]
class RuleTargetReticule : Rule<RuleTargetReticule>
{
    public override void Start()
    {

    }

    public override void Stop()
    {
    }
}
