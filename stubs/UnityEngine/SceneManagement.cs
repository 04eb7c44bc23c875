// Stand-in for the Unity engine (not Unity's code): scene switching. A switch destroys every root
// object not kept by DontDestroyOnLoad, then builds the new scene through what the host registered
// for its name (Engine.RegisterScene). An async load reaches 0.9 over a few frames and stops there
// while allowSceneActivation is false.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        public bool allowSceneActivation = true;
        public float progress { get; private set; }
        public bool isDone { get; private set; }

        internal void Advance()
        {
            if (progress < 0.9f) progress = Math.Min(0.9f, progress + 0.3f);
            else if (allowSceneActivation)
            {
                Engine.loads.Remove(this);
                Engine.LoadScene(scene);
                progress = 1f;
                isDone = true;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene }; }
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation { scene = sceneName };
            Engine.loads.Add(op);
            return op;
        }
    }
}
