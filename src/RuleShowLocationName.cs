/// <summary>
/// Shows the translated name of each location entered during a game (UIDisplayManager). "TURN BACK" is
/// skipped so the out-of-bounds zone never replaces the name.
/// </summary>
[Rule(IRule.Type.ShowLocationName)]
public class RuleShowLocationName : Rule<RuleShowLocationName>
{
    /// <summary>
    /// Holds the translated text last passed to ShowLocationDisplay.
    /// </summary>
    private string m_locationName;

    /// <summary>
    /// Only game start and end are subscribed here; the EnterLocation subscription exists just
    /// between a StartGame and the next EndGame.
    /// </summary>
    public override void Start()
    {
        MessageSystem.Receive<Message.Action>(Message.ID.StartGame, OnStartGame);
        MessageSystem.Receive<Message.Action>(Message.ID.EndGame, OnEndGame);
    }

    public override void Stop()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.StartGame, OnStartGame);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.EndGame, OnEndGame);
    }

    /// <summary>
    /// Drops location updates once a game ends, so no names are shown outside a game.
    /// </summary>
    private void OnEndGame(Message.ID message, Message.Payload payload)
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.EnterLocation, OnLocationEntered);
    }

    /// <summary>
    /// Subscribes per game; each StartGame adds the handler that the matching EndGame removes.
    /// </summary>
    private void OnStartGame(Message.ID message, Message.Payload payload)
    {
        MessageSystem.Receive<Message.Action>(Message.ID.EnterLocation, OnLocationEntered);
    }

    private void OnLocationEntered(Message.ID message, Message.Payload payload)
    {
        var location = payload as Message.Payload.EnterLocation;
        // Payloads that are not EnterLocation are ignored.
        if (location != null)
        {
            // A location equal to the stored text is not shown again, and "TURN BACK" never
            // replaces the stored name.
            if (m_locationName != location.Location && location.Location != "TURN BACK")
            {
                m_locationName = LocalisationSystem.Translate(location.Location);
                GameSingleton<UIDisplayManager>.Instance.ShowLocationDisplay(m_locationName);
            }
        }
    }
}
