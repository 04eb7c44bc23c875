using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sound on its own sources, one for each kind: background music, sea (ambient)
/// music, sounds, voices and other effects. It lives across scene loads, as MelsatroGameManager
/// does, so the music and the sea go on from one scene to the next until a scene stops them.
/// The float argument is a volume. A scene passes its own AudioSource or AudioClip; the clip is
/// played on the manager's source of that kind.
/// </summary>
public class MelsatroSoundManager : MonoBehaviour {
    private static MelsatroSoundManager _instance;
    private AudioSource backMusicAudio;
    private AudioSource saeMusicAudio;
    private AudioSource soundAudio;
    private AudioSource voiceAudio;
    private AudioSource otherAudio;
    //播放过的声音长度
    private Dictionary<string, float> audioLenths = new Dictionary<string, float>();

    //单例
    public static MelsatroSoundManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("MelsatroSoundManager").AddComponent<MelsatroSoundManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    /// <summary>
    /// The music keeps playing when a scene asks for the clip that is already on; another clip
    /// replaces it.
    /// </summary>
    public IEnumerator PlayBackMusic(AudioSource audio, float volume)
    {
        backMusicAudio = PlayLoop(backMusicAudio, audio, volume);
        yield break;
    }
    public IEnumerator PlaySaeMusic(AudioSource audio, float volume)
    {
        saeMusicAudio = PlayLoop(saeMusicAudio, audio, volume);
        yield break;
    }
    /// <summary>
    /// Null until some scene has played its background music.
    /// </summary>
    public AudioSource GetBackMusicAudioSource()
    {
        return backMusicAudio;
    }
    /// <summary>
    /// Null until some scene has played its sea music.
    /// </summary>
    public AudioSource GetSaeMusicAudioSource()
    {
        return saeMusicAudio;
    }

    public void PlaySound(AudioSource audio, float volume = 1f)
    {
        soundAudio = Play(soundAudio, audio.clip, volume);
    }
    /// <summary>
    /// Loads the clip by name from Resources, under ephemeralData.audioPath.
    /// </summary>
    public void PlaySound(string name)
    {
        soundAudio = Play(soundAudio, Resources.Load<AudioClip>(MelsatroGameManager.getInstance().ephemeralData.audioPath + name), 1f);
    }
    public AudioSource GetsoundAudioSource()
    {
        return soundAudio = soundAudio ?? AddSource();
    }

    public void PlayVoice(AudioClip clip, float volume = 1f)
    {
        voiceAudio = Play(voiceAudio, clip, volume);
    }
    public void PlayVoice(AudioSource audio)
    {
        PlayVoice(audio.clip);
    }
    public AudioSource GetvoiceAudioSource()
    {
        return voiceAudio = voiceAudio ?? AddSource();
    }

    public void PlayOther(AudioClip clip, float volume = 1f)
    {
        otherAudio = Play(otherAudio, clip, volume);
    }
    public void PlayOther(AudioSource audio, float volume = 1f)
    {
        PlayOther(audio.clip, volume);
    }

    /// <summary>
    /// The length of the clip of that name, once it has been played; 0 for a clip never played.
    /// </summary>
    public float GetAudioLenth(string name)
    {
        float lenth;
        return audioLenths.TryGetValue(name, out lenth) ? lenth : 0f;
    }

    private AudioSource AddSource()
    {
        return gameObject.AddComponent<AudioSource>();
    }
    private AudioSource Play(AudioSource source, AudioClip clip, float volume)
    {
        if (source == null)
            source = AddSource();
        if (clip == null)
            return source;
        audioLenths[clip.name] = clip.length;
        source.clip = clip;
        source.volume = volume;
        source.Play();
        return source;
    }
    private AudioSource PlayLoop(AudioSource source, AudioSource audio, float volume)
    {
        if (source != null && source.isPlaying && source.clip == audio.clip)
        {
            source.volume = volume;
            return source;
        }
        source = Play(source, audio.clip, volume);
        source.loop = true;
        return source;
    }
}
