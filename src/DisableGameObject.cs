using UnityEngine;

/// <summary>
/// Simple class to disable the attached game object when it starts.
/// </summary>
public class DisableGameObject : MonoBehaviour {

	/// <summary>
	/// Awake runs only on active objects, so this hides the object once when the scene starts.
	/// </summary>
	void Awake () {
        //makes this inactive at game run.
        this.gameObject.SetActive(false);
	}
}
