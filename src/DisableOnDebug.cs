using UnityEngine;

//Helper class that disables the attached gameobject to easily move them around through the editor

public class DisableOnDebug : MonoBehaviour 
{
	/// <summary>
	/// Deactivates its own object as soon as it wakes.
	/// </summary>
	protected void Awake () 
    {
        //Auto-disables gameobject
        gameObject.SetActive(false);
	}
}
