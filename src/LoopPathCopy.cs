/*
 * Holds a public array of points on a component that also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LoopPathCopy : MonoBehaviour {

    public Vector3[] points;
}
