/*
 * Plays audio clips by spawning a new positioned GameObject with its own AudioSource for each
 * request, reached through the static instance set in Awake. One-shot sounds get a
 * DestroyAfterPlay component that removes their object once the clip has finished. Looping sounds
 * get no such component, so their object stays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Audio : MonoBehaviour
{
    public float MaxAudioVolume = 0.5f;

    public static Audio instance;
    public AudioClip LoseSound, WinSound, DrawSound;
    public AudioClip WaveStart, WaveEnd;

    void Awake()
    {
        instance = this;
    }

    public void PlaySound(AudioClip clip, float volume, Vector3 position)
    {
        if (clip == null || clip.name == null)
        {
            return;
        }

        GameObject soundGameObject = new GameObject("SOUND_" + clip.name);
        soundGameObject.transform.position = position;
        AudioSource audioSource = soundGameObject.AddComponent<AudioSource>();
        audioSource.clip = clip;
        // The volume is kept within 0 to MaxAudioVolume, so a request of 1.0 with the default
        // maximum plays at 0.5, and a negative request plays at 0.
        audioSource.volume = Mathf.Clamp(volume, 0, MaxAudioVolume);

        audioSource.Play();
        soundGameObject.AddComponent<DestroyAfterPlay>();
    }

    public void PlaySoundLoop(AudioClip clip, float volume, Vector3 position)
    {
        if (clip == null || clip.name == null)
        {
            return;
        }

        GameObject soundGameObject = new GameObject("SOUND_" + clip.name);
        soundGameObject.transform.position = position;
        soundGameObject.AddComponent<AudioSource>();
        soundGameObject.GetComponent<AudioSource>().clip = clip;
        soundGameObject.GetComponent<AudioSource>().volume = Mathf.Clamp(volume, 0, MaxAudioVolume);

        // This second cap only matters when MaxAudioVolume is above 0.5: with a maximum of 0.8, a
        // request of 0.7 passes the clamp and is then cut to 0.5.
        if (soundGameObject.GetComponent<AudioSource>().volume > 0.5f)
            soundGameObject.GetComponent<AudioSource>().volume = 0.5f;

        soundGameObject.GetComponent<AudioSource>().Play();

        soundGameObject.GetComponent<AudioSource>().loop = true;
    }

    /// <summary>
    /// The volume is applied unclamped, and clip must not be null because its name is read at once.
    /// </summary>
    public void PlaySound(AudioClip clip, float volume, Vector3 position, bool ignoreMaxAudio)
    {
        GameObject soundGameObject = new GameObject("SOUND_" + clip.name);
        soundGameObject.transform.position = position;
        soundGameObject.AddComponent<AudioSource>();
        soundGameObject.GetComponent<AudioSource>().clip = clip;
        soundGameObject.GetComponent<AudioSource>().volume = volume;

        soundGameObject.GetComponent<AudioSource>().Play();
        soundGameObject.AddComponent<DestroyAfterPlay>();
    }
}

public class DestroyAfterPlay : MonoBehaviour
{
    private AudioSource source;

    void Start()
    {
        source = GetComponent<AudioSource>();
        // Start runs after the caller has set the clip, so its length is known. The extra 0.1
        // seconds lets playback end before the object is destroyed.
        StartCoroutine(Die(source.clip.length + 0.1f));
    }

    IEnumerator Die(float time)
    {
        yield return new WaitForSeconds(time);
        Destroy(this.gameObject);
    }
}
