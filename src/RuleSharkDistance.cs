/*
 * Publishes the rule's FloatValue as the static Distance between Start and Stop, and zero
 * otherwise.
 */
using UnityEngine;


[HasFloat]
[Rule(IRule.Type.SharkDistance)]
public class RuleSharkDistance : Rule<RuleSharkDistance>
{
    public static float Distance
    {
        get;
        private set;
    }


    /// <summary>
    /// False for a configured value of zero or less, the same as when the rule is stopped.
    /// </summary>
    public static bool IsSet
    {
        get
        {
            return Distance > 0.0f;
        }
    }


    public override void Start()
    {
        Distance = FloatValue;
    }

    public override void Stop()
    {
        Distance = 0.0f;
    }
}
