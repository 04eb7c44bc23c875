using System.Collections;
using UnityEngine;

/// <summary>
/// Plays clips after a delay, each on a free source, so that clips due at the same time sound
/// together.
/// </summary>
public class AudioPlayer {
    private static AudioPlayer _instance;
    private GameObject player;

    public static AudioPlayer GetInstance()
    {
        if (_instance == null)
            _instance = new AudioPlayer();
        return _instance;
    }

    /// <summary>
    /// The delay runs as a coroutine of mono, so it ends with mono's scene. index picks the
    /// source; -1 takes a free one.
    /// </summary>
    public void PlayAudio(MonoBehaviour mono, AudioClip clip, int index, float delay)
    {
        mono.StartCoroutine(PlayAfter(clip, index, delay));
    }

    private IEnumerator PlayAfter(AudioClip clip, int index, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (player == null)
        {
            player = new GameObject("AudioPlayer");
            Object.DontDestroyOnLoad(player);
        }
        AudioSource[] sources = player.GetComponents<AudioSource>();
        AudioSource source = null;
        if (index >= 0 && index < sources.Length)
            source = sources[index];
        for (int i = 0; source == null && i < sources.Length; i++)
        {
            if (!sources[i].isPlaying)
                source = sources[i];
        }
        if (source == null)
            source = player.AddComponent<AudioSource>();
        source.clip = clip;
        source.Play();
    }
}
