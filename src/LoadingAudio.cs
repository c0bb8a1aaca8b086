using UnityEngine;
using System;

/// <summary>
/// Singleton for loading-screen music; volume is driven by the VolumeFader.
/// </summary>
[RequireComponent(typeof(VolumeFader))]
public class LoadingAudio : MonoBehaviour
{
	[SerializeField] float m_maxVolume = 0.7f;
	[SerializeField] AudioSource m_audio = null;
	[SerializeField] AudioClip m_buttonClick = null;
	[SerializeField] float m_buttonClickVolume = 0.15f;

	[Header("Fade Settings")]
	[SerializeField] VolumeFader m_fader = null;
	[SerializeField] float m_fadeInTime = 0.5f;
	[SerializeField] float m_fadeOutTime = 1.0f;

	static LoadingAudio s_instance;
	public static LoadingAudio Instance { get { return s_instance; } }

	Action m_callback;
	bool m_destroy, m_fading;
	float m_from, m_duration, m_time, m_to;

	protected void Awake()
	{
		// A second instance destroys itself so only the first survives.
		if (s_instance != null)
		{
			Destroy(gameObject);
			return;
		}

		s_instance = this;

		// Starts silent so FadeIn controls the rise from zero.
		m_audio.volume = 0.0f;
		m_audio.playOnAwake = false;
		m_audio.loop = true;
	}

	/// <summary>
	/// Fade this instance in.
	/// </summary>
	public void FadeIn()
	{
		m_audio.Play();

		// Always fades from zero, so calling it while already audible jumps the volume down.
		m_fader.Fade(0.0f, m_maxVolume, m_fadeInTime, null);
	}

	/// <summary>
	/// Fade this instance out and istruct whether or not to destroy when completed.
	/// </summary>
	public void FadeOut(bool destroy = false)
	{
		m_destroy = destroy;

		// Fades from the current volume so interrupting a fade-in does not jump.
		m_fader.Fade(m_fader.CurrentValue(), 0.0f, m_fadeOutTime, OnFadeOutCompleted);
	}

	/// <summary>
	/// Play the button click sfx.
	/// </summary>
	public void PlayButtonClick()
	{
		// Plays on the music source, so the click is cut off if the music is stopped.
		m_audio.PlayOneShot(m_buttonClick, m_buttonClickVolume);
	}

	/// <summary>
	/// Raises the fade out completed event.
	/// </summary>
	void OnFadeOutCompleted()
	{
		// Stop the audio
		m_audio.Stop();

		// Have we been sheduled to destory
		if (m_destroy)
		{
			// Clear the instance
			s_instance = null;

			// Destory
			Destroy(gameObject);
		}
	}
}
