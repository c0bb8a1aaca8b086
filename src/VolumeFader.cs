/// <summary>
/// Fader whose value is m_audio's volume: ApplyValue writes it and CurrentValue reads it back, so
/// fades start from the actual level.
/// </summary>
[UnityEngine.RequireComponent(typeof(UnityEngine.AudioSource))]
public class VolumeFader : Fader
{
    //Requires audio
    [UnityEngine.SerializeField] private UnityEngine.AudioSource m_audio;
    protected override void ApplyValue(float value)
    {
        m_audio.volume = value;
    }

    public override float CurrentValue ()
    {
        return m_audio.volume;
    }
}
