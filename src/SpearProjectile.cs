using UnityEngine;

/// <summary>
/// Behaviour with empty Start and Update methods.
/// </summary>
public class SpearProjectile : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
