// Stand-in for the Unity engine (not Unity's code): sound, sprites, renderers, particles and the
// Animator, as state that scripts read back. Nothing is drawn or heard; a played clip, an
// animator state and a scene switch are noted in Engine.Shown. Clips play for their length in game
// time; the animator's clips are missing, so each state is a placeholder of one fixed length.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal const int PlaceholderFrequency = 44100;
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return samples / (float)frequency; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public float pitch = 1f;
        bool playing;
        double playedAt;

        public bool isPlaying
        {
            get { return playing && clip != null && (loop || Engine.now - playedAt < clip.length); }
        }
        public void Play()
        {
            if (clip == null) return;
            playing = true;
            playedAt = Engine.now;
            Engine.Show("sound " + clip.name);
        }
        public void Stop() { playing = false; }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite(); }
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        Material shared = new Material();
        public Material material { get { return shared; } set { shared = value; } }
        public Material sharedMaterial { get { return shared; } set { shared = value; } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public Vector2 size = Vector2.one;
    }

    public class ParticleSystem : Component
    {
        bool playing;
        public bool isPlaying { get { return playing; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }

    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
    }

    public class Animator : Behaviour
    {
        /// <summary>The length of every state: the clips are missing.</summary>
        public const float PlaceholderLength = 1f;
        string state = "";

        /// <summary>The current state, for the host to read: Play sets it; a trigger leads to the
        /// state of the same name, since the controller's transitions are missing.</summary>
        public string stateName { get { return state; } }

        public void Play(string stateName)
        {
            state = stateName;
            Engine.Show("animator " + name + ": " + stateName);
        }
        public void SetTrigger(string name) { Play(name); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { length = PlaceholderLength };
        }
    }
}
