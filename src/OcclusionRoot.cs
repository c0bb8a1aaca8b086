/*
 * Registers its GameObject with the OcclusionManager at Start, through a local variable because
 * the method takes the object by ref.
 */
using UnityEngine;

public class OcclusionRoot : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		GameObject obj = this.gameObject;
		GameSingleton<OcclusionManager>.Instance.AddOcclusionRoot(ref obj);
	}
}
