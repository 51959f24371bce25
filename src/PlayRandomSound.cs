using UnityEngine;

public class PlayRandomSound : MonoBehaviour
{
    public AudioClip[] audioClips;
    AudioSource audioSource;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Int Random.Range excludes its upper bound, so any clip can be picked.
        audioSource.clip = audioClips[Random.Range(0, audioClips.Length)];
        audioSource.Play();
    }

   
}
