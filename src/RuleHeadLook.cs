/*
 * Publishes the rule's float value as a static head-look factor while running, and resets it to
 * zero on stop.
 */
using System;

[HasFloat]
[RuleAttribute(IRule.Type.LookRotate)]
public class RuleHeadLook : Rule<RuleHeadLook>
{
    public static float HeadLookFactor { get; private set; }

    public override void Start()
    {
        HeadLookFactor = FloatValue;
    }

    public override void Stop()
    {
        HeadLookFactor = 0.0f;
    }
}
