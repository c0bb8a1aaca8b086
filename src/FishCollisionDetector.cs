/*
 * Forwards each physics collision on this object to the FishLogic given by SetLogic, which must be
 * called before any collision occurs.
 */
using UnityEngine;

public class FishCollisionDetector : MonoBehaviour
{
    private FishLogic m_logic;

    private void OnCollisionEnter(Collision collision)
    {
        m_logic.OnCollisionDetected();
    }

    public void SetLogic(FishLogic logic)
    {
        m_logic = logic;
    }
}
