// The start. It does the engine's part: builds the loading screen (LoadHome) and the home screen
// (MelsatroHome) with the objects their scripts read, runs the frame loop and prints what the
// player would see and hear. Each line of standard input names an object to tap (on the home
// screen: anchor, Dog); the game runs on for a few seconds between lines and ends at end of input.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    /// <summary>
    /// Index into Engine.Shown of the first entry not yet printed; Run advances it, so each entry
    /// is printed once, however many Run calls pass.
    /// </summary>
    static int shown;

    static void Main()
    {
        // Whatever the scripts save under Application.persistentDataPath goes to a folder in the
        // system temp directory.
        Engine.SetPersistentDataPath(Path.Combine(Path.GetTempPath(), "melsatro-example"));
        Engine.RegisterScene("LoadHome", BuildLoadHome);
        Engine.RegisterScene("MelsatroHome", BuildHome);
        // This only marks the scene as pending; the engine builds it at the start of the next
        // Step, so nothing exists until Run steps.
        SceneManager.LoadScene("LoadHome");
        // 10 seconds at FrameTime 0.02 is about 500 frames of the loading screen before the first
        // input line is read.
        Run(10f);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            Console.WriteLine("> tap " + line.Trim());
            // Checked first because Engine.Tap throws ArgumentException for a name with no active
            // object, which would end the program.
            if (GameObject.Find(line.Trim()) == null) Console.WriteLine("  nothing named " + line.Trim() + " here");
            else Engine.Tap(line.Trim());
            // Tap has already stepped two frames (press, release); these 6 seconds, about 300
            // frames, let the reaction to the tap play out.
            Run(6f);
        }
    }

    static void Run(float seconds)
    {
        // Counts game time in FrameTime steps; the time printed is the engine's clock, Time.time,
        // not t.
        for (float t = 0; t < seconds; t += Engine.FrameTime)
        {
            Engine.Step();
            // Entries made during Tap's own two frames are printed here, stamped with the time of
            // the first frame of the following Run.
            for (; shown < Engine.Shown.Count; shown++)
                Console.WriteLine("  [{0,6:F2}s] {1}", Time.time, Engine.Shown[shown]);
        }
    }

    /// <summary>
    /// Runs inside the engine's scene load, which wakes the new components only after the builder
    /// returns, so Awake already sees every field set here.
    /// </summary>
    static void BuildLoadHome()
    {
        MainCamera();
        LoadHome load = new GameObject("LoadHome").AddComponent<LoadHome>();
        load.dbDog = Armature("dbDog", null);
        load.dbTittle = Armature("dbTittle", null);
        // The armatures start inactive, so their components stay asleep until something activates
        // them.
        load.dbDog.gameObject.SetActive(false);
        load.dbTittle.gameObject.SetActive(false);
        load.bar = new GameObject("bar", typeof(RectTransform)).AddComponent<Image>();
        load.bar.fillAmount = 0f;
        // Must match the scene name registered in Main, or the switch would lead to an empty
        // scene.
        load.home = "MelsatroHome";
        load.barGrowSpeed = 0.15f;
    }

    static void BuildHome()
    {
        new GameObject("Melsatro_RayCast").AddComponent<Melsatro_RayCast>();
        MainCamera();
        GameObject dog = new GameObject("Dog");
        dog.transform.localPosition = new Vector3(-3.86f, -4.14f, 0);
        // A 2 by 2 box around the object's position; Engine.Tap("Dog") presses at the collider's
        // centre, here (-3.86, -4.14, 0).
        dog.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
        Armature("dog_z", dog.transform);
        Armature("dog_b", dog.transform);
        GameObject anchor = new GameObject("anchor");
        anchor.transform.localPosition = new Vector3(5f, -2f, 0);
        anchor.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
        GameObject particle = new GameObject("clickparticle");
        particle.AddComponent<ParticleSystem>();
        MelsatroHome home = new GameObject("MelsatroHome").AddComponent<MelsatroHome>();
        home.dog = dog;
        home.clickparticle = particle;
        home.selectbgmAudio = Source(home.gameObject, "selectbgm", 30f);
        home.clickaudio = Source(home.gameObject, "click", 0.3f);
        home.runaudio = Source(home.gameObject, "run", 1f);
        home.brckaudio = Source(home.gameObject, "brck", 1f);
    }

    static void MainCamera()
    {
        GameObject cam = new GameObject("Main Camera");
        // The tag lets Camera.main find this camera; without it the engine sends no mouse messages
        // and Tap cannot place the pointer.
        cam.tag = "MainCamera";
        // At z -10 the camera sits in front of the objects, which all stand at z 0.
        cam.transform.localPosition = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>();
    }

    static DragonBones.UnityArmatureComponent Armature(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        // With a null parent the armature stays a root object.
        go.transform.SetParent(parent, false);
        return go.AddComponent<DragonBones.UnityArmatureComponent>();
    }

    static AudioSource Source(GameObject go, string clip, float seconds)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        // The sample count is seconds times the rate, so the clip's length equals seconds: 0.3
        // gives 13230 samples at 44100 Hz, a 0.3 second clip.
        source.clip = AudioClip.Create(clip, (int)(seconds * 44100), 1, 44100, false);
        return source;
    }
}
