using UnityEngine;

public class CameraTrackNoY : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Follows the main camera on X and Z while keeping this object's own height.
        Vector3 pos = transform.position;
        pos.x = Camera.main.transform.position.x;
        pos.z = Camera.main.transform.position.z;
        transform.position = pos;
    }
}
