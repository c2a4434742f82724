using UnityEngine;

/// <summary>
/// Singleton. Plays the page music and the sounds of the scene's two speakers.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance = null;

    public AudioSource bGMusicSpeaker;
    public AudioSource soundSpeaker;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public void PlayBGMusic(AudioClip clip)
    {
        bGMusicSpeaker.clip = clip;
        bGMusicSpeaker.loop = true;
        bGMusicSpeaker.Play();
    }

    public void PlaySound(AudioClip clip)
    {
        soundSpeaker.clip = clip;
        soundSpeaker.Play();
    }

    /// <summary>
    /// Plays once over whatever the speaker is already playing.
    /// </summary>
    public void PlayEffectSound(AudioClip clip)
    {
        soundSpeaker.PlayOneShot(clip);
    }
}
