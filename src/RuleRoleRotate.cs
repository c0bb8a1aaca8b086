/*
 * Publishes the rule's FloatValue through the static HeadLookFactor while the rule runs and resets
 * it to zero on Stop.
 */
using UnityEngine;


[HasFloat]
[Rule(IRule.Type.RollRotate)]
public class RuleRoleRotate : Rule<RuleRoleRotate>
{

    public static float HeadLookFactor
    {
        get;
        private set;
    }


    public override void Start()
    {
        HeadLookFactor = FloatValue;
    }

    public override void Stop()
    {
        HeadLookFactor = 0.0f;
    }
}
