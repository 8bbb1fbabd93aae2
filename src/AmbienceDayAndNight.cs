/// <summary>
/// Plays the day or night ambience clip using a copy of the AudioParams on the same object, and
/// cross-fades between the two clips over a given time.
/// </summary>
[UnityEngine.RequireComponent (typeof(AudioParams))]
public class AmbienceDayAndNight : UnityEngine.MonoBehaviour
{
    public string dayAmbience;
    public string nightAmbience;

    public AudioParams dayParams;
    public AudioParams nightParams;

    void Start()
    {

    }

    public void Init (bool isNight)
    {
        AudioParams audioParams = GetAudioParams (isNight);
        AudioManager.Play (audioParams, false);
    }

    private AudioParams GetAudioParams (bool isNight)
    {
        // Works on a copy, so the attached component keeps its own settings; the copy is stored in
        // the field for the other phase, which the next CrossFade in the opposite direction fades
        // out.
        AudioParams audioParams = AudioParams.CreateCopy (GetComponent<AudioParams>());
        audioParams.priority = 30;
        if (!isNight)
        {
            audioParams.clipName = dayAmbience;
            nightParams = audioParams;
        }
        else
        {
            audioParams.clipName = nightAmbience;
            dayParams = audioParams;
        }
        
        return audioParams;
    }

    public void CrossFade (bool isNight, float rotationTime = 0)
    {
        AudioParams audioParams = GetAudioParams (isNight);

        float oldVolume = audioParams.volume;
        // The new clip starts silent and rises to the copied volume over rotationTime.
        audioParams.volume = 0;
        AudioManager.Play (audioParams, false);
        AudioManager.FadeClipToVolume (audioParams, oldVolume, rotationTime, false);

        if (!isNight)
        {
            AudioManager.FadeClipToVolume (dayParams, 0, rotationTime, true);
        }
        else
        {
            AudioManager.FadeClipToVolume (nightParams, 0, rotationTime, true);
        }
    }
}
