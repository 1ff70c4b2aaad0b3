using UnityEngine;

/// <summary>
/// Plays the game's sounds through one AudioSource.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private AudioSource _source;

    void Awake()
    {
        _source = gameObject.AddComponent<AudioSource>();
    }

    public void Play(AudioClip clip)
    {
        _source.PlayOneShot(clip);
    }
}
