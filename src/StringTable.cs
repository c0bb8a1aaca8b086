using UnityEngine;

// Held by MainGame's object; MainGame.GetStringTable hands it out.
public class StringTable : MonoBehaviour
{
}
