/*
 * Each time this is disabled, it asks the HUD to show the exit-exploration-mode message.
 */
using UnityEngine;

public class OnDisableMessage : MonoBehaviour
{
    private void OnDisable()
    {
        GameSingleton<FGOLHUDManager>.Instance.ShowMessage(HUDMessageData.Types.ExitExplorationMode);
    }
}
