/*
 * Shows the HUD overlay while the rule runs and hides it when the rule stops.
 */
using UnityEngine;

[RuleAttribute(IRule.Type.HUDOverlay)]
class RuleHUDOverlay : Rule<RuleHUDOverlay>
{
    public override void Start()
    {
        GameSingleton<Gameplay>.Instance.EnableHUDOverlay(true);
    }

    public override void Stop()
    {
        GameSingleton<Gameplay>.Instance.EnableHUDOverlay(false);
    }
}
