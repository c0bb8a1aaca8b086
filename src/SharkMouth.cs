/*
 * When a collider entering this trigger has an Edible the parent shark may eat, hides it by
 * zeroing its scale and disables that collider. It then passes the edible's values and the mouth
 * position to Eat.
 */
using UnityEngine;

public class SharkMouth : MonoBehaviour
{
    [SerializeField]
    private Shark m_parentShark;

    void OnTriggerEnter(Collider other)
    {
        if (m_parentShark == null)
        {
            return;
        }

        Edible edible = other.GetComponent<Edible>();
        if(edible && edible.CanBeEaten(m_parentShark))
        {
            edible.transform.localScale = Vector3.zero;
            other.enabled = false;
            m_parentShark.Eat(edible.Values,transform.position, edible.edible);
        }
    }
}
