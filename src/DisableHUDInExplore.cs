/// <summary>
/// On start, sends the message that switches play into explore mode.
/// </summary>
[RuleAttribute(IRule.Type.DisableHUDInExplore)]
public class DisableHUDInExplore : Rule<DisableHUDInExplore>
{
    public override void Start()
    {
        MessageSystem.Send(Message.ID.TriggerExploreMode);
    }
}
