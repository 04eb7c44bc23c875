using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh engine with its own save folder. The helpers build what a scene
/// file would hold: objects, colliders, armatures, audio sources with named clips.
/// </summary>
public abstract class SceneTest : IDisposable
{
    readonly string saveDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected SceneTest()
    {
        Engine.Reset();
        Engine.SetPersistentDataPath(saveDir);
    }

    public void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(saveDir)) Directory.Delete(saveDir, true);
    }

    /// <summary>Registers the scene's builder, loads it and runs its first frame.</summary>
    protected static void Load(string scene, Action build)
    {
        Engine.RegisterScene(scene, build);
        SceneManager.LoadScene(scene);
        Engine.Step();
    }

    protected static string ActiveScene { get { return SceneManager.GetActiveScene().name; } }

    /// <summary>Runs frames until the condition holds, failing the test if it does not.</summary>
    protected static void RunUntil(Func<bool> condition, float maxSeconds = 120f, string what = null)
    {
        Assert.True(Engine.RunUntil(condition, maxSeconds), "timed out waiting for " + (what ?? "the condition"));
    }

    /// <summary>What was shown from index on, for checking order.</summary>
    protected static List<string> ShownSince(int index) { return Engine.Shown.Skip(index).ToList(); }

    protected static void SetStatic(Type type, string field, object value)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
    }

    protected static Camera MainCamera()
    {
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.localPosition = new Vector3(0, 0, -10);
        return cam.AddComponent<Camera>();
    }

    protected static GameObject Obj(string name, float x = 0, float y = 0, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>An object the player can tap: a box collider of the given size.</summary>
    protected static GameObject Tappable(string name, float x, float y, Transform parent = null, float size = 1f)
    {
        GameObject go = Obj(name, x, y, parent);
        go.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
        return go;
    }

    protected static DragonBones.UnityArmatureComponent Armature(string name, Transform parent = null)
    {
        return Obj(name, 0, 0, parent).AddComponent<DragonBones.UnityArmatureComponent>();
    }

    protected static AudioClip Clip(string name, float seconds = 1f)
    {
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    protected static AudioSource Source(GameObject go, string clip, float seconds = 1f)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = Clip(clip, seconds);
        return source;
    }

    protected static GameObject Particle(string name)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<ParticleSystem>();
        return go;
    }
}
