/*
 * Xunit tests that assemble each scene of the addition chapter's opening by hand, setting the
 * manager's fields to new objects, sources, clips and prefabs, and pass that builder to Load. Each
 * test then drives time and input through Engine. It checks Engine.Shown, the record of armature
 * animations, sounds and scene loads that the assertions filter by prefix, along with the active
 * scene, the ad-request counter and an empty Engine.Errors. The scene 121 tests keep the built
 * manager, boat, fail card and buttons in fields for Steer and LoseThreeLives. MusicFromScene120
 * runs first so that scenes 121 and 122 start with the music scene 120 leaves.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The addition chapter's start: the dog drives (120), the boat among the rocks (121) and
/// the enemy boats' cut-scene (122).</summary>
public class AdditionBoatTests : SceneTest
{
    // ---- Add_Scene120 ----

    Add_Scene120 Build120()
    {
        MainCamera();
        Add_Scene120 s = new GameObject("Add_Scene120").AddComponent<Add_Scene120>();
        s.dog = Obj("dog", -2, -1);
        // Builds the path dog/dog_a/bones/head that the test later looks up with Find; the wheel's
        // script is handed the same dog.
        Obj("head", 0, 0, Obj("bones", 0, 0, Armature("dog_a", s.dog.transform).transform).transform);
        Obj("wheel", -1, -1).AddComponent<Add_RudderRoate1>().dog = s.dog;
        s.HandPoint = Tappable("Add_HandPoint", 3, -2);
        s.HandPoint.SetActive(false);
        s.clickparticle = Particle("clickparticle");
        s.clickaudio = Source(s.gameObject, "click", 0.1f);
        s.bgmaudio = Source(s.gameObject, "bgm", 60f);
        s.saeaudio = Source(s.gameObject, "sea", 60f);
        s.aVoice34 = Clip("aVoice34", 0.5f);
        return s;
    }

    [Fact]
    public void Scene120DogDrivesAndTalksThenOnlyAPressOnTheHandPointLoadsTheBoat()
    {
        Add_Scene120 s = null;
        Load("Add_Scene120", () => s = Build120());
        Vector3 hand = s.HandPoint.transform.position;
        // An early tap on the spot where the hand point will appear; the sequence checked below
        // holds no "sound click", so this tap must go unanswered.
        Engine.Tap(hand);
        // The drive animation turns the dog's head bone; the wheel follows it.
        s.dog.transform.Find("dog_a/bones/head").localRotation = Quaternion.Euler(0, 0, 30);

        RunUntil(() => s.HandPoint.activeSelf, 10f, "the hand point");
        // The drive, the talk and the second drive take between 5.5 and 5.6 seconds of game time
        // before the hand shows.
        Assert.InRange(Time.time, 5.5f, 5.6f);
        Assert.Equal(new[] { "armature dog_a: drive", "armature dog_a: talk", "sound aVoice34", "armature dog_a: drive" },
            Engine.Shown.Where(x => x.StartsWith("armature") || x.StartsWith("sound aVoice") || x == "sound click"));
        Assert.Equal(30f, GameObject.Find("wheel").transform.localEulerAngles.z, 3);
        MelsatroSoundManager sound = MelsatroSoundManager.Instance;
        Assert.True(sound.GetBackMusicAudioSource().isPlaying && sound.GetSaeMusicAudioSource().isPlaying);
        Assert.Equal(0.3f, sound.GetSaeMusicAudioSource().volume);

        // A press that starts off the hand and ends on it does not count.
        Engine.Drag(new Vector3(-5, 3, 0), hand);
        // The press still plays the click sound, but the scene must not change.
        Engine.Run(1f);
        Assert.Equal("Add_Scene120", ActiveScene);
        Assert.Contains("sound click", Engine.Shown);

        // Tapping the hand point hides it at once, and scene 121 must load within one further
        // second.
        Engine.Tap("Add_HandPoint");
        Assert.False(s.HandPoint.activeSelf);
        RunUntil(() => ActiveScene == "Add_Scene121", 1f, "Add_Scene121");
        Assert.Empty(Engine.Errors);
    }

    // ---- Add_Scene121 ----

    Add_Scene121 s121;
    Add_boatMove boat;
    GameObject failCard;
    Button yes, no;

    /// <summary>One rock prefab by default: the last prefab always comes down the centre lane.</summary>
    void Build121(float stoneSpeed, float barFrom, int prefabs = 1)
    {
        Add_Scene121 s = s121 = new GameObject("Manager").AddComponent<Add_Scene121>();
        MainCamera();
        s.Stone_speed = stoneSpeed;
        s.CreatWaittime = 1;
        s.game = Obj("game");
        // The game and fail-card animators start disabled; the tests read enabled as the sign that
        // the scene started them.
        s.game.AddComponent<Animator>().enabled = false;
        s.stonePrefabs = Enumerable.Range(0, prefabs).Select(i =>
        {
            // With one prefab the clone is named "Add_stone(Clone)", with several
            // "Add_stoneN(Clone)", which are the names the tests match on.
            GameObject stone = Obj(prefabs == 1 ? "Add_stone" : "Add_stone" + i);
            // Rocks are circles of radius 0.4 and the boat is a PolygonCollider2D, so a hit needs
            // the two to overlap.
            stone.AddComponent<CircleCollider2D>().radius = 0.4f;
            stone.AddComponent<Add_stoneMove>();
            return Engine.Asset(stone);
        }).ToArray();
        s.boat = Obj("boat", 0, -2);
        s.boat.AddComponent<PolygonCollider2D>();
        Armature("boat_a", s.boat.transform);
        boat = s.boat.AddComponent<Add_boatMove>();
        boat.game = s.game;
        boat.rudder = Tappable("rudder", 5, -3.5f, null, 1.5f);
        boat.rudder.AddComponent<Add_RudderRoate>();
        boat.boatLifeIconParticle = Particle("lifeparticle");
        s.HandPath = Obj("HandPath");
        s.HandPath.SetActive(false);
        s.boatlifeIcons = Enumerable.Range(0, 3).Select(i => Obj("life" + i, -6 + i, 4).AddComponent<Button>()).ToArray();
        GameObject bar = Obj("bar", 7, 0);
        bar.AddComponent<Add_smallboatBar>();
        // barFrom is the small boat's starting y on the bar: 0 in the winning test, -100 in the
        // losing one.
        Obj("smallboat", 0, barFrom, bar.transform);
        Obj("isle", 5, 0.2f, s.game.transform).AddComponent<Add_IsleAndLandMove>();
        Obj("cloud", 8.5f, 4).AddComponent<Add_cloud_move>();
        failCard = Obj("FailCard");
        failCard.AddComponent<Animator>().enabled = false;
        Source(failCard, "failvoice");
        Add_animaEvents events = failCard.AddComponent<Add_animaEvents>();
        boat.FailCard = failCard;
        yes = Obj("yes", -1, 0, failCard.transform).AddComponent<Button>();
        // Each fail-panel button calls its handler on the card's Add_animaEvents script.
        yes.onClick.AddListener(events.FailPanelButtonYes);
        no = Obj("no", 1, 0, failCard.transform).AddComponent<Button>();
        no.onClick.AddListener(events.FailPanelButtonNo);
        s.clickparticle = Particle("clickparticle");
        s.clickaudio1 = Source(s.gameObject, "click1", 0.1f);
        s.clickaudio2 = Source(s.gameObject, "click2", 0.1f);
        s.RudderRoate_audio = Source(s.gameObject, "rudderturn", 0.5f);
        s.boatHitaudio = Source(s.gameObject, "hit", 0.2f);
        s.boatIcondeath_a = Source(s.gameObject, "lifelost", 0.2f);
        s.Loseaudio = Source(s.gameObject, "lose");
        s.aVoice35 = Clip("aVoice35", 0.5f);
        s.aVoice39 = Clip("aVoice39", 0.3f);
    }

    /// <summary>What Add_Scene120 leaves playing.</summary>
    static void MusicFromScene120()
    {
        GameObject old = new GameObject("scene120");
        IEnumerator back = MelsatroSoundManager.Instance.PlayBackMusic(Source(old, "bgm", 600f), 0.5f);
        IEnumerator sea = MelsatroSoundManager.Instance.PlaySaeMusic(Source(old, "sea", 600f), 0.3f);
        // The || short-circuits, so sea advances only once back's enumerator is exhausted; yielded
        // values are ignored, so both coroutines finish here without any frames passing.
        while (back.MoveNext() || sea.MoveNext()) { }
    }

    /// <summary>Presses the rudder, drags it sideways and holds it there.</summary>
    void Steer(float dx, float seconds)
    {
        Vector3 from = Engine.PointOn("rudder");
        Engine.PressAt(from);
        Engine.Step();
        // Five steps of dx/5 each: with dx = 1 the finger moves to +0.2, +0.4 and so on up to +1.0
        // from the rudder, one frame per move.
        for (int i = 1; i <= 5; i++) { Engine.MoveTo(from + new Vector3(dx * i / 5, 0, 0)); Engine.Step(); }
        Engine.Run(seconds);
        Engine.Release();
        Engine.Step();
    }

    [Fact]
    public void Scene121SteeringClearOfTheRocksUntilTheBarEndsWinsAnAdThenScene122()
    {
        MusicFromScene120();
        int ads = AdManager.Instance.popAdRequests;
        Load("Add_Scene121", () => Build121(3f, 0f));
        RunUntil(() => s121.HandPath.activeSelf, 1f, "the drag hint");
        Assert.Empty(GameObject.Find("game").transform.Cast<Transform>().Where(t => t.name.StartsWith("Add_stone")));

        Steer(1f, 1f);
        Assert.False(s121.HandPath.activeSelf);
        // One second of steering with dx = 1 must leave the boat between x 1.4 and 1.7.
        Assert.InRange(boat.transform.position.x, 1.4f, 1.7f);
        Assert.Contains("armature boat_a: boat_r", Engine.Shown);
        Assert.Contains("sound rudderturn", Engine.Shown);
        // eulerAngles lies between 0 and 360, so this range means the rudder is tilted by a
        // negative angle.
        Assert.InRange(boat.rudder.transform.eulerAngles.z, 180f, 359.9f);
        Assert.Equal(Vector2.zero, s121.cur_direct);

        bool rocks = false, isleBack = false, cloudBack = false;
        RunUntil(() =>
        {
            // Lifted comparisons give false when Find returns null, so each flag latches true only
            // once its object has been seen past the mark.
            rocks |= GameObject.Find("Add_stone(Clone)")?.transform.localPosition.y < -1.5f;
            isleBack |= GameObject.Find("isle")?.transform.localPosition.y > 5.9f;
            cloudBack |= GameObject.Find("cloud").transform.position.x < -9.9f;
            return AdManager.Instance.popAdRequests > ads;
        }, 20f, "the ad");
        Assert.True(rocks && isleBack && cloudBack);
        Assert.Equal(3, s121.boatlifeNum);
        Assert.True(s121.b_Stop);
        Assert.Equal(new Vector3(0, 3, 0), boat.transform.position);
        Assert.Equal("Add_Scene121", ActiveScene);
        // The ad request comes first; scene 122 follows within 1.2 seconds, after exactly one more
        // ad request.
        RunUntil(() => ActiveScene == "Add_Scene122", 1.2f, "Add_Scene122");
        Assert.Equal(ads + 1, AdManager.Instance.popAdRequests);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void Scene121LastRockPrefabTakesTheCentreLaneAndTheOthersAnyOfTheThree()
    {
        MusicFromScene120();
        Load("Add_Scene121", () => Build121(0.5f, 0f, 4));
        // Seeded after Load so that the lane choices of this run repeat.
        Random.InitState(1);
        var lanes = new Dictionary<Transform, (string, float)>();
        while (lanes.Count < 12)
        {
            Engine.Step();
            foreach (Transform t in s121.game.transform)
                if (t.name.StartsWith("Add_stone") && !lanes.ContainsKey(t))
                {
                    // Every rock is first seen at local y 6, so the x recorded here is its lane.
                    Assert.Equal(6f, t.localPosition.y);
                    lanes[t] = (t.name, t.localPosition.x);
                }
        }
        // Add_stone3 is the last of the four prefabs, so its clones always sit at x 0; the three
        // other prefabs together cover lanes -3, 0 and 1.5.
        Assert.All(lanes.Values.Where(l => l.Item1 == "Add_stone3(Clone)"), l => Assert.Equal(0f, l.Item2));
        var others = lanes.Values.Where(l => l.Item1 != "Add_stone3(Clone)").Select(l => l.Item2).ToList();
        Assert.Equal(new[] { -3f, 0f, 1.5f }, others.Distinct().OrderBy(x => x));
        Assert.Equal(3, lanes.Values.Select(l => l.Item1).Distinct().Count(n => n != "Add_stone3(Clone)"));
        Assert.Empty(Engine.Errors);
    }

    /// <summary>The boat stays in the rocks' lane until its three lives are gone.</summary>
    void LoseThreeLives()
    {
        RunUntil(() => failCard.GetComponent<Animator>().enabled, 10f, "the fail panel");
        Assert.Equal(0, s121.boatlifeNum);
        Assert.All(s121.boatlifeIcons, icon => Assert.False(icon.interactable));
        Assert.False(boat.rudder.GetComponent<BoxCollider2D>().enabled);
        // The background music was started at 0.5 by MusicFromScene120 and is 0.3 once the panel
        // shows.
        Assert.Equal(0.3f, MelsatroSoundManager.Instance.GetBackMusicAudioSource().volume);
    }

    [Fact]
    public void Scene121LosingThreeLivesShowsTheFailPanelWhoseButtonsRetryOrQuit()
    {
        MusicFromScene120();
        int ads = AdManager.Instance.popAdRequests;
        Load("Add_Scene121", () => Build121(5f, -100f));
        // Marks where Engine.Shown stood so that ShownSince counts only this scene's events.
        int seen = Engine.Shown.Count;
        LoseThreeLives();
        List<string> shown = ShownSince(seen);
        Assert.Equal(3, shown.Count(x => x == "sound hit"));
        // Three hits, yet the game animator is played again only twice.
        Assert.Equal(2, shown.Count(x => x == "animator game: playing"));
        Assert.Equal("sound lose", shown.Last(x => x.StartsWith("sound")));
        Assert.Equal("armature boat_a: boat_death", shown.Last(x => x.StartsWith("armature")));
        Assert.Equal(ads + 1, AdManager.Instance.popAdRequests);

        // The panel's entrance animation reaches its voice event.
        failCard.GetComponent<Add_animaEvents>().PlayVoice();
        Assert.True(failCard.GetComponent<AudioSource>().isPlaying);
        yes.onClick.Invoke();
        // Yes stops the panel voice and sends the card's animator to Exit, with click2 among the
        // last two shown events.
        Assert.False(failCard.GetComponent<AudioSource>().isPlaying);
        Assert.Equal("Exit", failCard.GetComponent<Animator>().stateName);
        Assert.Contains("sound click2", ShownSince(Engine.Shown.Count - 2));
        // After waiting for the exit animation's length, the test calls the card's load event
        // directly.
        Engine.Run(Animator.PlaceholderLength);
        failCard.GetComponent<Add_animaEvents>().FailePanelLoadSceneEvent();
        // A retry reloads Add_Scene121: its load is recorded a second time and the rebuilt manager
        // again has three lives.
        RunUntil(() => ActiveScene == "Add_Scene121" && s121.boatlifeNum == 3 && Engine.Shown.Count(x => x == "scene Add_Scene121") == 2, 1f, "the retry");

        LoseThreeLives();
        no.onClick.Invoke();
        RunUntil(() => ActiveScene == "MelsatroSelect", 1f, "MelsatroSelect");
        Assert.Empty(Engine.Errors);
    }

    // ---- Add_Scene122 ----

    Add_Scene122 Build122()
    {
        MainCamera();
        Add_Scene122 s = new GameObject("Add_Scene122").AddComponent<Add_Scene122>();
        s.board = Obj("board");
        // The board and enemy animators start disabled; bothBoats checks that all three were
        // enabled.
        s.board.AddComponent<Animator>().enabled = false;
        s.dog = Obj("dog", 2, -3);
        Armature("dog_a", s.dog.transform);
        s.dog_run = Obj("dog_run", 2, -3.4f);
        // dog_run starts hidden at (2, -3.4); arrived checks that it reaches (-7.6, -3.4, 0).
        s.dog_run.SetActive(false);
        s.Enemyboats = Enumerable.Range(0, 2).Select(i =>
        {
            GameObject enemy = Obj("enemy" + i, 4 + 2 * i, 1);
            enemy.AddComponent<Animator>().enabled = false;
            Armature("enemy" + i + "_a", enemy.transform);
            return enemy;
        }).ToArray();
        GameObject splash = Obj("splash", 1, -1);
        Armature("splash_a", splash.transform);
        splash.AddComponent<Add_SplashAnimation>();
        s.SplashPrefab = Engine.Asset(splash);
        s.enemyBoomaudio = Source(s.gameObject, "boom", 0.5f);
        s.runing = Source(s.gameObject, "run", 0.5f);
        s.aVoice37 = Clip("aVoice37", 1.5f);
        s.aVoice38 = Clip("aVoice38", 0.5f);
        s.aVoice39 = Clip("aVoice39", 0.3f);
        return s;
    }

    [Fact]
    public void Scene122CutScenePlaysThroughAndLoadsScene123()
    {
        MusicFromScene120();
        Add_Scene122 s = null;
        Load("Add_Scene122", () => s = Build122());
        float scaredScale = 0;
        bool splashGone = false, bothBoats = false, arrived = false;
        RunUntil(() =>
        {
            // Returning true on any scene change ends the wait; the assertion after it checks that
            // the scene is Add_Scene123.
            if (ActiveScene != "Add_Scene122") return true;
            if (s.dog.transform.GetChild(0).GetComponent<DragonBones.UnityArmatureComponent>().animation.lastAnimationName == "scare1")
                scaredScale = s.dog.transform.localScale.x;
            bothBoats = s.Enemyboats.All(e => e.GetComponent<Animator>().enabled) && s.board.GetComponent<Animator>().enabled;
            // splashGone needs dog_run shown, the splash animation recorded and no splash clone
            // left in the scene.
            splashGone |= s.dog_run.activeSelf && Engine.Shown.Contains("armature splash_a: splash") && GameObject.Find("splash(Clone)") == null;
            arrived |= s.dog_run.transform.localPosition == new Vector3(-7.6f, -3.4f, 0);
            return false;
        }, 10f, "Add_Scene123");
        Assert.Equal("Add_Scene123", ActiveScene);
        // && binds tighter than ||, so the filter keeps every armature entry, every sound except
        // bgm and sea, and the load of Add_Scene123.
        Assert.Equal(new[] { "armature dog_a: stand", "armature dog_a: talk1", "sound aVoice37", "armature dog_a: stand",
            "armature enemy0_a: boat_attack", "sound boom", "sound aVoice39", "armature enemy0_a: boat",
            "armature dog_a: scare1", "armature splash_a: splash", "armature dog_a: talk2", "sound aVoice38", "sound run", "scene Add_Scene123" },
            Engine.Shown.Where(x => x.StartsWith("armature") || x.StartsWith("sound") && x != "sound bgm" && x != "sound sea" || x == "scene Add_Scene123"));
        Assert.Equal(-1f, scaredScale);
        Assert.True(splashGone && bothBoats && arrived);
        Assert.False(MelsatroSoundManager.Instance.GetSaeMusicAudioSource().isPlaying);
        Assert.Empty(Engine.Errors);
    }
}
