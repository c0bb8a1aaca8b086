/*
 * Keeps this object's Text in a static field so SetSignedInState can set it; calls before Start
 * change nothing.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.UI;

public class SignInName : MonoBehaviour
{
    static Text s_textField;

    public static void SetSignedInState(string message)
    {
        if (s_textField)
        {
            s_textField.text = message;
        }
    }

	void Start ()
    {
        s_textField = GetComponent<Text>();
	}
}
