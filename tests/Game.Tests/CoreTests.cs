/*
 * Checks the loading screen, home scene, save file and sound manager through the same SceneTest
 * harness. Objects are built by hand, and behaviour is read from timing, the ActiveScene name and
 * the ordered Engine.Shown record. The save test writes to Application.persistentDataPath and
 * replaces the manager to prove that data survives a new instance.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CoreTests : SceneTest
{
    /// <summary>
    /// Both armatures start hidden and the bar starts empty, growing at 0.1, so the test can time
    /// when each appears and when the bar fills.
    /// </summary>
    LoadHome BuildLoadHome()
    {
        MainCamera();
        LoadHome load = new GameObject("LoadHome").AddComponent<LoadHome>();
        load.dbDog = Armature("dbDog");
        load.dbTittle = Armature("dbTittle");
        load.dbDog.gameObject.SetActive(false);
        load.dbTittle.gameObject.SetActive(false);
        load.bar = new GameObject("bar", typeof(RectTransform)).AddComponent<Image>();
        load.bar.fillAmount = 0f;
        load.home = "MelsatroHome";
        load.barGrowSpeed = 0.1f;
        return load;
    }

    [Fact]
    public void LoadingScreenPlaysItsSoundsAndActivatesHomeOnlyOnceTheBarIsFull()
    {
        LoadHome load = null;
        Load("LoadHome", () => load = BuildLoadHome());
        Assert.Equal("dog", load.dbDog.animation.lastAnimationName);
        Assert.True(load.dbDog.gameObject.activeSelf);
        float start = Time.time;

        RunUntil(() => load.dbTittle.gameObject.activeSelf, 5f, "the title");
        // The title appears between 0.8 and 0.85 of the placeholder animation time after start.
        Assert.InRange(Time.time - start, 0.8f * DragonBones.AnimationState.PlaceholderTime, 0.85f * DragonBones.AnimationState.PlaceholderTime);
        Assert.Equal("text", load.dbTittle.animation.lastAnimationName);

        var heard = new Dictionary<string, float>();
        int seen = Engine.Shown.Count;
        // Each Shown entry is stamped with its time since start, and a later repeat overwrites the
        // stamp. The loop stops when the scene changes or at 30 s.
        while (ActiveScene == "LoadHome" && Time.time < 30f)
        {
            Engine.Step();
            for (; seen < Engine.Shown.Count; seen++) heard[Engine.Shown[seen]] = Time.time - start;
            // The bar must stay short of full for the first 9 s, so home cannot activate early.
            if (Time.time - start < 9f) Assert.True(load.bar.fillAmount < 1f);
        }
        Assert.Equal("MelsatroHome", ActiveScene);
        Assert.Equal(1f, load.bar.fillAmount, 0.01f);
        Assert.False(load.dbTittle.animation.isPlaying);
        Assert.False(load.dbDog.gameObject.activeSelf);
        // Each sound must start within 0.05 s after its listed delay, and MelsatroHome must load
        // between 10 and 10.2 s.
        var delays = new Dictionary<string, float> { { "TakeOut", 2.2f }, { "Dog_Sound_heihei", 3.5f }, { "ThrowOut", 4.5f },
            { "CrystalBreak", 5f }, { "TittleAppear", 5.2f }, { "Tittle", 5.2f } };
        foreach (var d in delays) Assert.InRange(heard["sound " + d.Key], d.Value, d.Value + 0.05f);
        Assert.InRange(heard["scene MelsatroHome"], 10f, 10.2f);
    }

    MelsatroHome BuildHome()
    {
        new GameObject("Melsatro_RayCast").AddComponent<Melsatro_RayCast>();
        MainCamera();
        GameObject dog = Tappable("Dog", -3.86f, -4.14f, null, 2f);
        Armature("dog_z", dog.transform);
        Armature("dog_b", dog.transform);
        Tappable("anchor", 5f, -2f, null, 2f);
        MelsatroHome home = new GameObject("MelsatroHome").AddComponent<MelsatroHome>();
        home.dog = dog;
        home.clickparticle = Particle("clickparticle");
        home.selectbgmAudio = Source(home.gameObject, "selectbgm", 30f);
        home.clickaudio = Source(home.gameObject, "click", 0.3f);
        home.runaudio = Source(home.gameObject, "run");
        home.brckaudio = Source(home.gameObject, "brck");
        return home;
    }

    [Fact]
    public void HomeReadsTheSaveOncePerRunAndTheAnchorLoadsSelect()
    {
        MelsatroGameManager manager = MelsatroGameManager.getInstance();
        manager.ephemeralData.permanentData.b_Addition = false;
        // b_Addition = false is saved, then memory is reset with Init, and b_LoadData is set so
        // the next home load reads the save.
        Assert.True(manager.SaveData(Application.persistentDataPath));
        manager.ephemeralData.permanentData.Init();
        SetStatic(typeof(MelsatroHome), "b_LoadData", true);

        Load("MelsatroHome", () => BuildHome());
        Assert.False(manager.ephemeralData.permanentData.b_Addition);
        Assert.Equal("selectbgm", MelsatroSoundManager.Instance.GetBackMusicAudioSource().clip.name);

        manager.ephemeralData.permanentData.b_Addition = true;
        // The second home load keeps the in-memory true, showing that the save is read only once.
        Load("MelsatroHome", () => BuildHome());
        Assert.True(manager.ephemeralData.permanentData.b_Addition);

        Engine.Tap("anchor");
        Engine.Step();
        Assert.Equal("MelsatroSelect", ActiveScene);
    }

    [Fact]
    public void TappingTheDogPlaysTheHammerSketchAndBringsItBack()
    {
        MelsatroHome home = null;
        Load("MelsatroHome", () => home = BuildHome());
        GameObject dog = home.dog;
        int seen = Engine.Shown.Count;

        // The dog is tapped twice, yet the hammer sketch must play only once before dog_z stands
        // again at its start position.
        Engine.Tap("Dog");
        Engine.Tap("Dog");
        RunUntil(() => dog.transform.GetChild(0).gameObject.activeSelf, 10f, "the standing dog");

        List<string> armature = ShownSince(seen).FindAll(s => s.StartsWith("armature"));
        Assert.Equal(new[] { "armature dog_b: walk_hammer", "armature dog_b: beat1", "armature dog_b: beat3",
            "armature dog_b: beat2", "armature dog_b: walk_hammer", "armature dog_z: stand" }, armature);
        Assert.Equal(new Vector3(-3.86f, -4.14f, 0), dog.transform.localPosition);
        Assert.Equal("MelsatroHome", ActiveScene);
    }

    [Fact]
    public void SavedFlagsAreReadBackByANewManagerAndAFileOfAnotherSizeIsRefused()
    {
        string path = Application.persistentDataPath;
        MelsatroGameManager manager = MelsatroGameManager.getInstance();
        manager.ephemeralData.permanentData.b_Subtraction = false;
        manager.ephemeralData.permanentData.b_AddandSubtractLock = false;
        Assert.True(manager.SaveData(path));
        // Destroying the manager forces getInstance to create a new one, which must still read the
        // saved flags.
        Object.DestroyImmediate(manager.gameObject);

        MelsatroGameManager restarted = MelsatroGameManager.getInstance();
        Assert.NotSame(manager, restarted);
        MelsatroPerManentDATA data = new MelsatroPerManentDATA();
        data.Init();
        Assert.True(restarted.LoadData(path, ref data));
        Assert.False(data.b_Subtraction);
        Assert.False(data.b_AddandSubtractLock);
        Assert.True(data.b_Addition);

        // A five-byte file has a different size from a valid save, so LoadData returns false and
        // leaves data at its Init values.
        File.WriteAllBytes(path + "/Melsatro_Ultima/data", new byte[5]);
        data.Init();
        Assert.False(restarted.LoadData(path, ref data));
        Assert.True(data.b_Subtraction);
    }

    [Fact]
    public void SoundManagerPlaysEachKindOnItsOwnSourceAndKnowsTheLengthOfWhatItPlayed()
    {
        MelsatroSoundManager sound = MelsatroSoundManager.Instance;
        GameObject scene = new GameObject("scene");
        // The music enumerator is run to completion here, so background music is set before the
        // checks.
        sound.PlayVoice(Clip("aVoice1", 2.5f));
        sound.PlaySound(Source(scene, "click", 0.4f), 0.7f);
        sound.PlayOther(Clip("splash", 0.8f));
        System.Collections.IEnumerator music = sound.PlayBackMusic(Source(scene, "bgm", 60f), 0.5f);
        while (music.MoveNext()) { }

        Assert.Equal(2.5f, sound.GetAudioLenth("aVoice1"), 3);
        Assert.Equal(0.4f, sound.GetAudioLenth("click"), 3);
        Assert.Equal("aVoice1", sound.GetvoiceAudioSource().clip.name);
        Assert.Equal("click", sound.GetsoundAudioSource().clip.name);
        Assert.Equal(0.7f, sound.GetsoundAudioSource().volume);
        // Voice, sound and music use three different sources.
        Assert.Equal(3, new HashSet<AudioSource> { sound.GetvoiceAudioSource(), sound.GetsoundAudioSource(), sound.GetBackMusicAudioSource() }.Count);
        Assert.Equal("bgm", sound.GetBackMusicAudioSource().clip.name);
        // At 0.3 s both are playing; by 0.5 s the 0.4 s click has stopped while the 2.5 s voice
        // continues.
        Engine.Run(0.3f);
        Assert.True(sound.GetvoiceAudioSource().isPlaying && sound.GetsoundAudioSource().isPlaying);
        Engine.Run(0.2f);
        Assert.False(sound.GetsoundAudioSource().isPlaying);
        Assert.True(sound.GetvoiceAudioSource().isPlaying);
    }

}
