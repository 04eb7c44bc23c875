/*
 * Plays each subtraction scene through from its start. A builder passed to Load creates the
 * objects the scene script expects, and Fill supplies clips, sources and objects for every public
 * field left empty. The test then taps, drags and waits, checking the order of Engine.Shown
 * entries, the next scene, the pop-ad count and Engine.Errors. Branches are chosen through the
 * game manager singleton's ephemeral data: b_SearchBaby and b_complete are set before Load, and
 * b_input is awaited before taps. Characters share one layout, a root object with its armature as
 * child 0, so log entries read "armature Name_db: animation".
 */
using System.Linq;
using System.Reflection;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The subtraction chapter: Sub_Scene130 to Sub_Scene134 and the transition.</summary>
public class SubtractionTests : SceneTest
{
    /// <summary>
    /// Later asserts compare the pop-ad count with absolute numbers, so it starts at zero, and the
    /// fixed seed makes random picks such as round targets and starfish counts repeat on every run.
    /// </summary>
    public SubtractionTests()
    {
        AdManager.Instance.popAdRequests = 0;
        UnityEngine.Random.InitState(1);
    }

    /// <summary>
    /// Shortcut to the game manager's ephemeral data, which the scenes read and write as shared
    /// state.
    /// </summary>
    static MelsatroEphemeralDATA Data { get { return MelsatroGameManager.getInstance().ephemeralData; } }

    /// <summary>The raycast first, the camera, and the scene script on "Manager".</summary>
    static T Manager<T>(bool bubbles = true) where T : MonoBehaviour
    {
        new GameObject("Melsatro_RayCast").AddComponent<Melsatro_RayCast>();
        MainCamera();
        GameObject m = new GameObject("Manager");
        // With bubbles, Sub_BubbleCreat gets one prefab registered as an asset and a single spawn
        // point at (0, -5); scenes built with false get no bubble maker.
        if (bubbles)
        {
            Sub_BubbleCreat b = m.AddComponent<Sub_BubbleCreat>();
            b.bubblePrefabS = new[] { Engine.Asset(new GameObject("bubble")) };
            b.CreatPosS = new[] { Obj("bubblePos", 0, -5).transform };
        }
        return m.AddComponent<T>();
    }

    /// <summary>What the Inspector would hold for the fields the builder left empty: a short clip
    /// named after each clip field, a source whose clip is named after the field less "_audio",
    /// an object (with a particle system for the particles) for each GameObject field.</summary>
    static void Fill(MonoBehaviour s)
    {
        // Reads the public fields through reflection; a field the builder already set is left
        // alone, so Fill has to run after the builder's own assignments.
        foreach (FieldInfo f in s.GetType().GetFields())
        {
            if (f.GetValue(s) != null) continue;
            // For a source, the clip name drops "_audio": a field named sVoice61_audio would log
            // "sound sVoice61". A GameObject field whose name contains "particle", in any case,
            // gets an object with a particle system.
            if (f.FieldType == typeof(AudioClip)) f.SetValue(s, Clip(f.Name, 0.1f));
            else if (f.FieldType == typeof(AudioSource)) f.SetValue(s, Source(s.gameObject, f.Name.Replace("_audio", ""), 0.1f));
            else if (f.FieldType == typeof(GameObject)) f.SetValue(s, f.Name.ToLower().Contains("particle") ? Particle(f.Name) : Obj(f.Name));
        }
    }

    /// <summary>A character: the root object with its armature on child 0.</summary>
    static GameObject Char(string name, float x = 0, float y = 0, Transform parent = null)
    {
        // The armature child is named after the root plus "_db", the name that armature log
        // entries carry.
        GameObject go = Obj(name, x, y, parent);
        Armature(name + "_db", go.transform);
        return go;
    }

    /// <summary>
    /// Relies on the Char layout: the armature on the first child.
    /// </summary>
    static UnityArmatureComponent Arm(GameObject go) { return go.transform.GetChild(0).GetComponent<UnityArmatureComponent>(); }

    /// <summary>
    /// Several scenes here mark a step by enabling an animator, so each builder chooses whether it
    /// starts enabled.
    /// </summary>
    static Animator Anim(GameObject go, bool enabled)
    {
        Animator a = go.AddComponent<Animator>();
        a.enabled = enabled;
        return a;
    }

    /// <summary>
    /// Named sprites let SpriteOf report names like "n7", from which the tests read a digit by its
    /// position.
    /// </summary>
    static Sprite Spr(string name)
    {
        Sprite s = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
        s.name = name;
        return s;
    }

    /// <summary>
    /// Nine sprites for digits 1 to 9, so index 0 holds prefix1.
    /// </summary>
    static Sprite[] Nums(string prefix) { return Enumerable.Range(1, 9).Select(i => Spr(prefix + i)).ToArray(); }

    static void NoErrors() { Assert.Empty(Engine.Errors); }

    // ---- Sub_Scene130: the storm ----

    Sub_Scene130 BuildStorm()
    {
        // The storm takes no bubbles; rain and the bolt mask start hidden, and the fail panel's
        // animator starts disabled, so its enabling marks the failure.
        Sub_Scene130 s = Manager<Sub_Scene130>(false);
        s.Boat = Char("Boat", 0, -2);
        s.SlotsBoat = Obj("SlotsBoat", 0, 0, s.Boat.transform);
        s.rainStormpariticle = Obj("rain");
        s.rainStormpariticle.SetActive(false);
        s.boltMask = Obj("boltMask");
        Anim(s.boltMask, true);
        s.boltMask.SetActive(false);
        s.FailPanel = Obj("FailPanel");
        Anim(s.FailPanel, false);
        Sub_AnimaEvents ev = s.FailPanel.AddComponent<Sub_AnimaEvents>();
        // The fail panel's button calls FailPanelButton with this scene's name, which the retry
        // test uses to reload the storm.
        s.FailPanel.AddComponent<Button>().onClick.AddListener(() => ev.FailPanelButton("Sub_Scene130"));
        s.MaskBlack = Obj("MaskBlack");
        Anim(s.MaskBlack, false);
        // The progress bar needs a RectTransform and an Image that starts empty.
        s.bar = new GameObject("bar", typeof(RectTransform));
        s.bar.AddComponent<Image>().fillAmount = 0;
        GameObject octopus = Char("small_octopus");
        // The octopus prefab's collider starts disabled; the survival test taps a spawned copy
        // only once its collider is on.
        octopus.AddComponent<BoxCollider2D>().enabled = false;
        s.small_OctopusPrefab = Engine.Asset(octopus);
        s.Handpoint = Obj("Handpoint");
        s.Handpoint.SetActive(false);
        // A cloud with Sub_cloud_move is placed in the scene but assigned to no field.
        Obj("cloud", 0, 3).AddComponent<Sub_cloud_move>();
        Fill(s);
        return s;
    }

    [Fact]
    public void StormSurvivedByTappingEachOctopusThreeTimesLoadsTheTransition()
    {
        Sub_Scene130 s = null;
        Load("Sub_Scene130", () => s = BuildStorm());
        int taps = 0;
        // Taps the current octopus only when it exists, its collider is on and input is allowed;
        // otherwise one frame passes. The loop ends on a scene change or at 60 seconds of game
        // time.
        while (ActiveScene == "Sub_Scene130" && Time.time < 60f)
        {
            GameObject o = GameObject.Find("cur_octopus");
            if (o != null && o.GetComponent<BoxCollider2D>().enabled && Data.b_input) { Engine.Tap("cur_octopus"); taps++; }
            else Engine.Step();
        }
        Assert.Equal("Sub_Transition", ActiveScene);
        // At least six taps are needed, and surviving the storm must cost no ad.
        Assert.True(taps >= 6, "taps " + taps);
        Assert.Contains("armature Boat_db: shock", Engine.Shown);
        Assert.Equal(0, AdManager.Instance.popAdRequests);
    }

    [Fact]
    public void StormLeftAloneTipsTheBoatPastTwentyDegreesAndTheFailPanelRetries()
    {
        Sub_Scene130 s = null;
        Load("Sub_Scene130", () => s = BuildStorm());
        Animator fail = s.FailPanel.GetComponent<Animator>();
        // The ad request marks the failure: it comes with the fail panel enabled, the boat
        // destroyed, input blocked and aVoice36 played, between 10 and 20 seconds in. Unity's
        // overloaded == reports the destroyed boat as null.
        RunUntil(() => AdManager.Instance.popAdRequests == 1, 40f, "the fail ad");
        Assert.True(fail.enabled);
        Assert.True(s.Boat == null);
        Assert.Contains("sound aVoice36", Engine.Shown);
        Assert.False(Data.b_input);
        Assert.InRange(Time.time, 10f, 20f);

        // Pressing the fail panel plays its Exit state and reloads the storm, so the log must hold
        // two loads of Sub_Scene130 within three seconds.
        s.FailPanel.GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Exit", fail.stateName);
        RunUntil(() => Engine.Shown.Count(x => x == "scene Sub_Scene130") == 2, 3f, "the retry");
        NoErrors();
    }

    [Fact]
    public void TransitionStopsTheSeaAndLoadsScene131_1AfterFiveSeconds()
    {
        // A 60-second sea clip is playing before the transition loads, and the transition must
        // stop it on arrival.
        AudioSource sea = Source(new GameObject("sea"), "sae", 60f);
        Engine.Step();
        StartCoroutineNow(MelsatroSoundManager.Instance.PlaySaeMusic(sea, 0.3f));
        Load("Sub_Transition", () => new GameObject("Sub_Transition").AddComponent<Sub_Transition>());
        Assert.False(MelsatroSoundManager.Instance.GetSaeMusicAudioSource().isPlaying);
        float start = Time.time;
        RunUntil(() => ActiveScene == "Sub_Scene131_1", 10f, "Sub_Scene131_1");
        // The move to Sub_Scene131_1 must come five seconds after the load, with 0.2 seconds of
        // leeway for frame steps.
        Assert.InRange(Time.time - start, 5f, 5.2f);
        NoErrors();
    }

    /// <summary>
    /// Runs an enumerator to its end within one call; yielded values are ignored, so any wait
    /// inside it passes at once.
    /// </summary>
    static void StartCoroutineNow(System.Collections.IEnumerator e) { while (e.MoveNext()) { } }

    // ---- Sub_Scene131_1: the mermaid fetches the dog ----

    [Fact]
    public void MermaidFetchesTheDogWhileTheGrassesAnswerTapsThenScene131_2()
    {
        Sub_Scene131_1 s = null;
        Load("Sub_Scene131_1", () =>
        {
            s = Manager<Sub_Scene131_1>();
            s.Mermaid = Char("Mermaid", -3, -2.8f);
            s.Dog = Char("Dog", -4, -3);
            s.Dog_Ce = Char("Dog_Ce");
            s.Dog_Ce.SetActive(false);
            string[] grass = { "grass2_2", "grass3_3", "grass1_8" };
            // Each grass is a tappable object carrying its own armature child; the second number
            // in a name need not match the first, so grass 1 is named grass1_8.
            for (int i = 0; i < 3; i++) Armature(grass[i] + "_db", Tappable(grass[i], i * 1.5f - 6, 2).transform);
            Fill(s);
        });
        // Grasses are tapped in the order 2, 3, 1. A first tap disables the collider and plays the
        // click animation, and the second lands on a disabled collider and must do nothing. After
        // 1.1 seconds the grass is back on its idle animation with the collider on. For n = 1 the
        // name built is "grass1_8".
        foreach (var n in new[] { 2, 3, 1 })
        {
            string g = "grass" + n + "_" + (n == 1 ? 8 : n);
            Engine.Tap(g);
            Assert.False(GameObject.Find(g).GetComponent<BoxCollider2D>().enabled);
            Assert.Equal("grass" + n + "_click", Arm(GameObject.Find(g)).animation.lastAnimationName);
            Engine.Tap(g);
            Engine.Run(1.1f);
            Assert.Equal("grass" + n, Arm(GameObject.Find(g)).animation.lastAnimationName);
            Assert.True(GameObject.Find(g).GetComponent<BoxCollider2D>().enabled);
        }
        // One water click per grass: the ignored second taps add none.
        Assert.Equal(3, Engine.Shown.Count(x => x == "sound watorclick"));
        RunUntil(() => ActiveScene == "Sub_Scene131_2", 30f, "Sub_Scene131_2");
        string[] story = { "armature Mermaid_db: bubble", "sound MermaidBubble", "armature Dog_db: sit_openeyes", "sound sVoice61",
            "sound octopusVoice1", "armature Mermaid_db: swimming_qianshou1", "armature Dog_Ce_db: swimming2", "scene Sub_Scene131_2" };
        // Filtering the log to the story's own entries checks their order while allowing anything
        // else in between.
        Assert.Equal(story, Engine.Shown.Where(story.Contains));
        Assert.Equal(1, AdManager.Instance.popAdRequests);
        NoErrors();
    }

    // ---- Sub_Scene131_2: the seahorse's bars ----

    static GameObject WithSprite(string name, float x = 0, float y = 0, Transform parent = null)
    {
        GameObject go = Obj(name, x, y, parent);
        go.AddComponent<SpriteRenderer>();
        return go;
    }

    /// <summary>
    /// Null when the renderer has no sprite.
    /// </summary>
    static string SpriteOf(GameObject go) { return go.GetComponent<SpriteRenderer>().sprite?.name; }

    [Fact]
    public void FourRoundsOfDraggingBarsOutUntilTheRowHoldsTheTargetThenScene132_1()
    {
        Sub_Scene131_2 s = null;
        Load("Sub_Scene131_2", () =>
        {
            s = Manager<Sub_Scene131_2>();
            s.Mermaid = Char("Mermaid", -3.8f, -3);
            s.Dog = Char("Dog", -5.4f, -2.2f);
            s.HaiMa = Char("HaiMa", 4, 0);
            s.Scene1 = Obj("Scene1");
            Anim(s.Scene1, false);
            s.Scene1.AddComponent<Sub_AnimaEvents>();
            s.RightButton = Obj("RightButton", 5, -3);
            s.RightButton.AddComponent<Button>().onClick.AddListener(s.ClickButton);
            s.RightButton.SetActive(false);
            s.Scene2Bars = Obj("panel1", 0, 1);
            s.AnswerBarPos = Obj("AnswerBar", 0, -4);
            s.NumL_Bars = Obj("NumL");
            // Six bars for the left number; the centre group holds a single hidden child.
            for (int i = 0; i < 6; i++) WithSprite("l" + i, 0, 0, s.NumL_Bars.transform);
            s.NumC_Bars = Obj("NumC");
            Obj("c0", 0, 0, s.NumC_Bars.transform).SetActive(false);
            s.NumR_Bars = Obj("NumR");
            s.BarPrefab = Engine.Asset(WithSprite("bar1"));
            // These four fields are set by name through reflection, each to an object with a
            // sprite renderer.
            foreach (string n in new[] { "PanelShowNum", "MinuendNum", "SubtractorNum", "AnswerNum" })
                typeof(Sub_Scene131_2).GetField(n).SetValue(s, WithSprite(n));
            s.WhiteNumsprites = Nums("w");
            s.OtherNumsprites = Nums("n");
            s.barLightsprite = Spr("light");
            s.barsprite = Spr("orange");
            s.AnswerNumSprite = Spr("blank");
            Tappable("power_plant", 4, 3);
            Fill(s);
            // ButtonBag is hidden after Fill so the test can see the wrong press bring it back.
            s.ButtonBag.SetActive(false);
        });
        // The intro ends when input comes on; the hint is then showing, and a tap on the power
        // plant hides it.
        RunUntil(() => Data.b_input, 30f, "the intro");
        Assert.True(s.Hintpoint.activeSelf);
        Engine.Tap("power_plant");
        Assert.False(s.Hintpoint.activeSelf);
        // The animation event is called directly and must show the right button.
        s.Scene1.GetComponent<Sub_AnimaEvents>().SetRightButtonState(1);
        Assert.True(s.RightButton.activeSelf);
        Transform row = s.Scene2Bars.transform;
        Button ok = s.RightButton.GetComponent<Button>();
        // Four rounds with minuends 7, 6, 9 and 8; each starts with that many bars in the row once
        // input is on and the minuend shows.
        foreach (int minuend in new[] { 7, 6, 9, 8 })
        {
            RunUntil(() => Data.b_input && SpriteOf(s.MinuendNum) == "n" + minuend, 10f, "round " + minuend);
            Assert.Equal(minuend, row.childCount);
            // The target is the second character of the panel sprite's name: a name such as "w4"
            // gives 4.
            int target = SpriteOf(s.PanelShowNum)[1] - '0';
            Assert.InRange(target, 3, 5);
            Assert.Equal("n" + target, SpriteOf(s.SubtractorNum));
            // Each bar is dragged three units down from the row's first child, then a second
            // passes. For minuend 7 and target 4, three drags leave four bars in the row and three
            // under the answer position, and the answer must then show "n3".
            while (row.childCount > target)
            {
                Vector3 at = row.GetChild(0).position;
                Engine.Drag(at, at + new Vector3(0, -3, 0));
                Engine.Run(1f);
                // ButtonBag stays hidden until the first wrong press, so this branch runs once,
                // after the first drag of round 7. Pressing then shows ButtonBag with aVoice58 and
                // leaves the answer blank. Dragging the moved bar back restores seven bars, and an
                // upward drag of a row bar is refused, leaving it at local height 0.
                if (!s.ButtonBag.activeSelf)
                {
                    ok.onClick.Invoke();
                    Assert.True(s.ButtonBag.activeSelf);
                    Assert.Equal("sound aVoice58", Engine.Shown.Last());
                    Assert.Equal("blank", SpriteOf(s.AnswerNum));
                    Transform back = s.AnswerBarPos.transform.GetChild(0);
                    Engine.Drag(back.position, row.position + new Vector3(0.5f, -0.5f, 0));
                    Assert.Equal(7, row.childCount);
                    Engine.Drag(row.GetChild(0).position, row.GetChild(0).position + new Vector3(0, 1, 0));
                    Assert.Equal(7, row.childCount);
                    Assert.Equal(0, row.GetChild(0).localPosition.y);
                }
            }
            Assert.Equal(minuend - target, s.AnswerBarPos.transform.childCount);
            ok.onClick.Invoke();
            Assert.Equal("n" + (minuend - target), SpriteOf(s.AnswerNum));
        }
        RunUntil(() => ActiveScene == "Sub_Scene132_1", 30f, "Sub_Scene132_1");
        Assert.Contains("animator Scene1: ToScene2", Engine.Shown);
        Assert.Contains("sound haimaVoice2", Engine.Shown);
        // The single aVoice58 shows the wrong-press branch ran only once.
        Assert.Equal(1, Engine.Shown.Count(x => x == "sound aVoice58"));
        Assert.Equal(1, AdManager.Instance.popAdRequests);
        NoErrors();
    }

    // ---- Sub_Scene132_1: the sea monsters' lost babies ----

    Sub_Scene132_1 BuildMothers()
    {
        // For each monster k, builds a hidden mon object and a hidden group holding a cover with a
        // hidden baby armature, plus k freeable objects with running animators.
        Sub_Scene132_1 s = Manager<Sub_Scene132_1>();
        s.Mermaid = Char("Mermaid", -3.8f, -3.4f);
        s.Dog = Char("Dog", -5.5f, -3.5f);
        s.CrabMon = Char("CrabMon", -2, 1);
        s.StarFishMon = Char("StarFishMon", 2, 1);
        s.FishMon = Char("FishMon", 0, 1);
        s.MaskBack = Obj("MaskBack");
        Anim(s.MaskBack, true);
        s.MaskBack.SetActive(false);
        s.CurMon = Obj("CurMon");
        s.CurChilds = Obj("CurChilds");
        string[] babies = { "crab1", "fish2", "starfish1" };
        for (int k = 1; k <= 3; k++)
        {
            Obj("mon" + k, 0, 0, s.CurMon.transform).SetActive(false);
            GameObject group = Obj("group" + k, 0, 0, s.CurChilds.transform);
            group.SetActive(false);
            GameObject cover = WithSprite("cover" + k, 0, 0, group.transform);
            Anim(cover, true);
            Char(babies[k - 1], 0, 0, cover.transform).SetActive(false);
            for (int i = 1; i <= k; i++) Anim(Obj("free" + k + i, i, 0, group.transform), true);
        }
        // Three answer tags, tagBack5 to tagBack7, sit at x -1, 0 and 1.
        for (int i = 5; i <= 7; i++) Tappable("tagBack" + i, i - 6, -4);
        foreach (string n in new[] { "AnswerNum", "MinuendNum", "SubtractorNum" })
            typeof(Sub_Scene132_1).GetField(n).SetValue(s, WithSprite(n));
        s.OtherNumsprites = Nums("n");
        s.answerSprite = Spr("blank");
        // AnswerNum starts on the blank sprite, so a blank answer means no tag was accepted.
        s.AnswerNum.GetComponent<SpriteRenderer>().sprite = s.answerSprite;
        s.otherGameObjects = new[] { Obj("house1") };
        Fill(s);
        // ButtonBag and house1Mask are hidden after Fill; the first visit expects ButtonBag to
        // appear on a wrong tap, and the return visit expects house1Mask shown at load.
        s.ButtonBag.SetActive(false);
        s.house1Mask.SetActive(false);
        return s;
    }

    [Fact]
    public void FirstVisitThreeRoundsOfTappingTheRightTagThenScene132_2()
    {
        Sub_Scene132_1 s = null;
        Load("Sub_Scene132_1", () => s = BuildMothers());
        // MaskBack shows once round 1 takes input.
        RunUntil(() => Data.b_input, 30f, "round 1");
        Assert.True(s.MaskBack.activeSelf);
        int seen = Engine.Shown.Count;
        // Two wrong tags in round 1 each play the click, sVoice69 and the first free object's
        // playing state; only the first also plays aVoice58, and the answer stays blank.
        Engine.Tap("tagBack5");
        Engine.Tap("tagBack7");
        Assert.True(s.ButtonBag.activeSelf);
        Assert.Equal(new[] { "sound watorclick", "sound aVoice58", "sound sVoice69", "animator free11: playing", "sound watorclick", "sound sVoice69", "animator free11: playing" },
            ShownSince(seen));
        Assert.Equal("blank", SpriteOf(s.AnswerNum));
        // Per round: the expected minuend and subtractor sprites (round 1 unchecked), the baby and
        // the animation it plays. Every round is answered with tagBack6 and ends when its cover is
        // destroyed.
        string[][] numbers = { null, new[] { "n8", "n2" }, new[] { "n9", "n3" } };
        string[] babies = { "crab1", "fish2", "starfish1" }, shows = { "attack", "sad", "attack1" };
        for (int k = 1; k <= 3; k++)
        {
            RunUntil(() => Data.b_input, 30f, "round " + k);
            if (k > 1) Assert.Equal(numbers[k - 1], new[] { SpriteOf(s.MinuendNum), SpriteOf(s.SubtractorNum) });
            GameObject cover = GameObject.Find("cover" + k);
            Engine.Tap("tagBack6");
            Assert.Equal("n6", SpriteOf(s.AnswerNum));
            RunUntil(() => cover == null, 30f, "the round's end");
            Assert.Contains("armature " + babies[k - 1] + "_db: " + shows[k - 1], Engine.Shown);
        }
        RunUntil(() => ActiveScene == "Sub_Scene132_2", 30f, "Sub_Scene132_2");
        Assert.Contains("animator MaskBack: Exit", Engine.Shown);
        // sVoice68 is expected once per round.
        Assert.Equal(3, Engine.Shown.Count(x => x == "sound sVoice68"));
        Assert.Equal(1, AdManager.Instance.popAdRequests);
        NoErrors();
    }

    [Fact]
    public void ReturnVisitAfterTheCrabsPlaysTheClosingTalkThenScene133_1()
    {
        // b_SearchBaby selects the return visit: house1Mask shows and house1 is hidden from the
        // load on.
        MelsatroGameManager.getInstance().ephemeralData.b_SearchBaby = true;
        Sub_Scene132_1 s = null;
        Load("Sub_Scene132_1", () => s = BuildMothers());
        Assert.True(s.house1Mask.activeSelf);
        Assert.False(s.otherGameObjects[0].activeSelf);
        // The dog's armature order is set to 3, and by the crab's goodbye the mermaid's armature
        // must be at 3 as well.
        Arm(s.Dog).sortingOrder = 3;
        RunUntil(() => Arm(s.CrabMon).animation.lastAnimationName == "bye_talk", 30f, "the crab's goodbye");
        Assert.Equal(3, Arm(s.Mermaid).sortingOrder);
        RunUntil(() => ActiveScene == "Sub_Scene133_1", 30f, "Sub_Scene133_1");
        string[] talk = { "sound fishVoice3", "sound sVoice73", "sound octopusVoice7", "armature CrabMon_db: bye_talk", "sound crab_monVoice3", "scene Sub_Scene133_1" };
        Assert.Equal(talk, Engine.Shown.Where(talk.Contains));
        // sVoice65 must not play on the return visit.
        Assert.DoesNotContain("sound sVoice65", Engine.Shown);
        Assert.Equal(1, AdManager.Instance.popAdRequests);
        NoErrors();
    }

    // ---- Sub_Scene132_2: the crabs go home ----

    [Fact]
    public void TappingTheSixCrabsHomeSetsSearchBabyAndReturnsToScene132_1()
    {
        Sub_Scene132_2 s = null;
        string[] names = { "crab1_6", "crab3_8", "crab4_8", "crab2_1", "crab5_2", "crab6_3" };
        Load("Sub_Scene132_2", () =>
        {
            s = Manager<Sub_Scene132_2>();
            s.Dog = Char("Dog", -6, -3);
            // Five path points from x -1 to 3 at height -1; every crab must end on the last one.
            s.paths = Enumerable.Range(0, 5).Select(i => Obj("path" + i, i - 1, -1)).ToArray();
            s.crabs = names.Select((n, i) => Tappable(n, i * 1.5f - 4.5f, -3)).ToArray();
            foreach (GameObject c in s.crabs) Armature(c.name + "_db", c.transform);
            s.NumVoices = Enumerable.Range(1, 6).Select(i => Clip("num" + i, 0.1f)).ToArray();
            Fill(s);
            s.Handpoint.SetActive(false);
        });
        // After the dog's talk, the hand must appear within 2.1 seconds over the first crab, leave
        // on a tap, and come back over the next crab.
        RunUntil(() => Data.b_input, 10f, "the dog's talk");
        RunUntil(() => s.Handpoint.activeSelf, 2.1f, "the hand");
        Assert.Equal(s.crabs[0].transform.position, s.Handpoint.transform.position);
        int seen = Engine.Shown.Count;
        Engine.Tap(names[0]);
        Assert.False(s.Handpoint.activeSelf);
        RunUntil(() => s.Handpoint.activeSelf, 2.1f, "the hand on the next crab");
        Assert.Equal(s.crabs[1].transform.position, s.Handpoint.transform.position);
        // The remaining crabs are tapped from the last back to the second, then crab2_1 a second
        // time. The count voices must still run num1 to num6 in order, so the voice follows how
        // many crabs are home, not which crab, and the repeat tap adds none.
        for (int i = 5; i >= 1; i--) Engine.Tap(names[i]);
        Engine.Tap(names[3]);
        Assert.Equal(Enumerable.Range(1, 6).Select(i => "sound num" + i), ShownSince(seen).Where(x => x.StartsWith("sound num")));
        RunUntil(() => Data.b_SearchBaby, 20f, "all six home");
        Assert.All(s.crabs, c => Assert.True(s.paths[4].transform.position == c.transform.position));
        RunUntil(() => ActiveScene == "Sub_Scene132_1", 10f, "Sub_Scene132_1");
        Assert.Contains("armature Dog_db: happy", Engine.Shown);
        Assert.Equal(1, AdManager.Instance.popAdRequests);
        NoErrors();
    }

    // ---- Sub_Scene133_1, Sub_Scene133_2, Sub_Scene134: the swim, the octopus, the way home ----

    [Fact]
    public void SwimTalksThenSwimsOffUnderTheAnimatorsToScene133_2()
    {
        Sub_Scene133_1 s = null;
        Load("Sub_Scene133_1", () =>
        {
            s = Manager<Sub_Scene133_1>();
            s.Mermaid = Char("Mermaid", -5, -3.5f);
            s.Dog = Char("Dog", -6.4f, -2.7f);
            // Both animators start disabled, and their enabling marks the swim off.
            Anim(s.Mermaid, false);
            Anim(s.Dog, false);
            Fill(s);
        });
        RunUntil(() => s.Dog.GetComponent<Animator>().enabled, 10f, "the swim off");
        Assert.True(s.Mermaid.GetComponent<Animator>().enabled);
        string[] swim = { "sound octopusVoice8", "sound sVoice74", "armature Dog_db: swimming1", "scene Sub_Scene133_2" };
        RunUntil(() => ActiveScene == "Sub_Scene133_2", 10f, "Sub_Scene133_2");
        // The first matching entry is dropped, so the expected order applies to what follows it.
        Assert.Equal(swim, Engine.Shown.Where(swim.Contains).Skip(1));
        Assert.Equal(1, AdManager.Instance.popAdRequests);
        NoErrors();
    }

    Sub_Scene133_2 BuildHouse()
    {
        // The house takes no bubbles. The four monsters and the octopus are hidden characters set
        // by name; mermaid, lower case, is a separate hidden object with its armature on itself,
        // unlike Mermaid.
        Sub_Scene133_2 s = Manager<Sub_Scene133_2>(false);
        s.Door = Obj("Door");
        Anim(s.Door, false);
        s.Dog = Char("Dog", 0, -3);
        s.Mermaid = Char("Mermaid", -1.12f, -3);
        foreach (string n in new[] { "octopus", "CrabMon", "FishMon", "StarFishMon" })
        {
            GameObject c = Char(n, 1, 0);
            c.SetActive(false);
            typeof(Sub_Scene133_2).GetField(n).SetValue(s, c);
        }
        s.mermaid = Obj("mermaid");
        s.mermaid.AddComponent<UnityArmatureComponent>();
        s.mermaid.SetActive(false);
        Fill(s);
        // These Fill-made objects start hidden so the after-win branch can be seen showing them.
        foreach (GameObject go in new[] { s.dog4, s.music4, s.dog_ce }) go.SetActive(false);
        return s;
    }

    [Fact]
    public void FirstTimeTheMermaidTurnsIntoTheOctopusThenScene133_3()
    {
        Sub_Scene133_2 s = null;
        Load("Sub_Scene133_2", () => s = BuildHouse());
        // First visit: the octopus appears while Mermaid and BlackMask are hidden.
        RunUntil(() => s.octopus.activeSelf, 10f, "the octopus");
        Assert.False(s.Mermaid.activeSelf);
        Assert.False(s.BlackMask.activeSelf);
        RunUntil(() => ActiveScene == "Sub_Scene133_3", 30f, "Sub_Scene133_3");
        string[] turn = { "armature Mermaid_db: heihua", "armature octopus_db: heihua", "armature octopus_db: attack", "sound octopusVoice9",
            "animator Door: Open", "armature CrabMon_db: anger", "armature octopus_db: turned", "sound crab_monVoice5", "scene Sub_Scene133_3" };
        Assert.Equal(turn, Engine.Shown.Where(turn.Contains));
        Assert.Equal(1, AdManager.Instance.popAdRequests);
        NoErrors();
    }

    [Fact]
    public void AfterTheWinTheLastTalkLeadsToScene134WhichUnlocksTheMixedSetAndSaves()
    {
        // b_complete selects the after-win branch, and clearing b_AddandSubtract lets the final
        // save be seen to set it.
        MelsatroGameManager.getInstance().ephemeralData.b_complete = true;
        MelsatroGameManager.getInstance().ephemeralData.permanentData.b_AddandSubtract = false;
        Sub_Scene133_2 s = null;
        Load("Sub_Scene133_2", () => s = BuildHouse());
        Assert.True(s.music4.activeSelf && s.mermaid.activeSelf && s.dog_ce.activeSelf);
        Assert.False(s.Mermaid.activeSelf);
        // The after-win branch must switch the background music to Sub_bgm1.
        Assert.Equal("Sub_bgm1", MelsatroSoundManager.Instance.GetBackMusicAudioSource().clip.name);
        Sub_Scene134 end = null;
        // Sub_Scene134 is registered in advance because the house scene loads it on its own rather
        // than through Load.
        Engine.RegisterScene("Sub_Scene134", () =>
        {
            end = Manager<Sub_Scene134>();
            end.Mermaid = Obj("Mermaid", -5.17f, 1);
            end.Dog = Obj("Dog", -4.43f, 1);
        });
        RunUntil(() => ActiveScene == "Sub_Scene134", 10f, "Sub_Scene134");
        // The lower-case mermaid talks twice, with the crab monster between.
        string[] talk = { "armature mermaid: talk", "sound mermaidVoice1", "armature CrabMon_db: happy_talk", "sound crab_monVoice6", "armature mermaid: talk", "sound mermaidVoice2", "scene Sub_Scene134" };
        Assert.Equal(talk, Engine.Shown.Where(talk.Contains));
        Assert.Equal(1, AdManager.Instance.popAdRequests);
        RunUntil(() => ActiveScene == "MelsatroSelect", 10f, "MelsatroSelect");
        // By the move to MelsatroSelect, the dog has been raised to y 3.95 at its own x.
        Assert.True(end.Dog.transform.position == new Vector3(-4.43f, 3.95f, 0));
        // Reading the save back from the test's persistent data folder must succeed and show the
        // mixed set unlocked.
        MelsatroPerManentDATA saved = new MelsatroPerManentDATA();
        Assert.True(MelsatroGameManager.getInstance().LoadData(Application.persistentDataPath, ref saved));
        Assert.True(saved.b_AddandSubtract);
        NoErrors();
    }

    // ---- Sub_Scene133_3: the octopus battle ----

    Sub_Scene133_3 BuildBattle()
    {
        // Octopus1 sits at x 0 and octopus2 at x 10 with a 3x3 collider, each with eight tentacle
        // slots from x -3.5 to 3.5. Six selectable crabs wait on a card panel starting at x 13.
        Sub_Scene133_3 s = Manager<Sub_Scene133_3>(false);
        s.octopus1 = Char("octopus1", 0, 1);
        s.octopus2 = Char("octopus2", 10, 1);
        s.octopus2.AddComponent<BoxCollider2D>().size = new Vector2(3, 3);
        s.octopusChushouS1 = Enumerable.Range(0, 8).Select(i => Obj("s1_" + i, i - 3.5f, 0, s.octopus1.transform).transform).ToArray();
        s.octopusChushouS2 = Enumerable.Range(0, 8).Select(i => Obj("s2_" + i, i - 3.5f, 0, s.octopus2.transform).transform).ToArray();
        s.panel = Obj("panel");
        Anim(s.panel, false);
        s.ButtonPanel = Obj("ButtonPanel");
        Anim(s.ButtonPanel, false);
        s.CardPanel = Obj("CardPanel", 13, -3);
        for (int i = 0; i < 6; i++)
        {
            GameObject crab = Char("crab1_" + i, i * 1.5f - 3.75f, 0, s.CardPanel.transform);
            crab.AddComponent<BoxCollider2D>();
            crab.AddComponent<MelsatroState>();
            crab.AddComponent<Sub_IParabolicTo>();
        }
        s.startfishPrefab = Engine.Asset(Char("starfish", 0, 2));
        s.Minuendnum = WithSprite("Minuendnum");
        s.Subtractounum = WithSprite("Subtractounum");
        // Three answer tags, each with a number sprite on its first child.
        s.TagButtons = Enumerable.Range(0, 3).Select(i => Tappable("tag" + i, i * 2 - 2, -4)).ToArray();
        foreach (GameObject t in s.TagButtons) WithSprite(t.name + "_num", 0, 0, t.transform);
        s.SpriteNums = Nums("num");
        s.CrabMon = Char("CrabMon", 9, -4);
        s.CrabMon.AddComponent<Sub_IParabolicTo>();
        // Five clips, sVoice78 to sVoice82, and a 2.5-second sVoice83.
        s.sVoice78to82 = Enumerable.Range(78, 5).Select(i => Clip("sVoice" + i, 0.1f)).ToArray();
        s.sVoice83 = Clip("sVoice83", 2.5f);
        Fill(s);
        s.hintPoint.SetActive(false);
        s.clickHand.SetActive(false);
        return s;
    }

    /// <summary>
    /// Starfish sit as children of the tentacle slots, so their count is the slots' total child
    /// count.
    /// </summary>
    static int Starfish(Transform[] slots) { return slots.Sum(t => t.childCount); }

    /// <summary>Round 1 from its start: the starfish count, the card and the answer tapped.</summary>
    void AnswerRound1(Sub_Scene133_3 s, bool right)
    {
        RunUntil(() => Data.b_input, 20f, "round 1");
        // The subtractor k is the fourth character of a name like "num3", and octopus1 must hold k
        // starfish. The tags show 7-k, 8-k and 9-k in some order; the right tap is 8-k and the
        // wrong one 9-k. For k = 3, the tags are 4, 5 and 6, the right tap 5 and the wrong one 6.
        int k = SpriteOf(s.Subtractounum)[3] - '0';
        Assert.InRange(k, 2, 6);
        Assert.Equal(k, Starfish(s.octopusChushouS1));
        Assert.Equal("num8", SpriteOf(s.Minuendnum));
        int[] tags = s.TagButtons.Select(t => SpriteOf(t.transform.GetChild(0).gameObject)[3] - '0').OrderBy(x => x).ToArray();
        Assert.Equal(new[] { 7 - k, 8 - k, 9 - k }, tags);
        Engine.Tap(s.TagButtons.First(t => SpriteOf(t.transform.GetChild(0).gameObject)[3] - '0' == (right ? 8 - k : 9 - k)).name);
    }

    void SelectCrabs(Sub_Scene133_3 s, params int[] crabs)
    {
        RunUntil(() => Data.b_input, 30f, "round 2");
        foreach (int i in crabs) Engine.Tap("crab1_" + i);
    }

    [Fact]
    public void BattleRightAnswerThenFourCrabsCutTheLastTentaclesSetsCompleteAndLoadsScene133_2()
    {
        Sub_Scene133_3 s = null;
        Load("Sub_Scene133_3", () => s = BuildBattle());
        AnswerRound1(s, true);
        Assert.Contains("sound sVoice68", Engine.Shown);
        RunUntil(() => Data.b_input, 30f, "round 2");
        // Substring(22) strips "armature octopus2_db: ". Between rounds octopus2 must play cut2 to
        // cut4 (stand animations left out) and keep four starfish. The subtractor must show 4, the
        // cards must sit at (0, -3) and the click hand must show.
        Assert.Equal(new[] { "cut2", "cut3", "cut4" }, Engine.Shown.Where(x => x.StartsWith("armature octopus2_db: cut") && !x.EndsWith("stand")).Select(x => x.Substring(22)));
        Assert.Equal(4, Starfish(s.octopusChushouS2));
        Assert.Equal("num4", SpriteOf(s.Subtractounum));
        Assert.True(s.CardPanel.transform.position == new Vector3(0, -3, 0));
        Assert.True(s.clickHand.activeSelf);
        // Picking four crabs hides the hand, and a tap on octopus2 then starts the cuts.
        SelectCrabs(s, 0, 2, 4, 5);
        Assert.False(s.clickHand.activeSelf);
        int seen = Engine.Shown.Count;
        Engine.Tap("octopus2");
        Engine.Run(0.5f);
        Engine.Tap("crab1_1"); // input is off during the cuts: no fifth crab
        RunUntil(() => ActiveScene == "Sub_Scene133_2", 30f, "Sub_Scene133_2");
        Assert.True(Data.b_complete);
        // Substring(9) strips "armature ": cut5 to cut8 on octopus2, then octopus1's death, with
        // nothing from the late crab tap.
        Assert.Equal(new[] { "octopus2_db: cut5", "octopus2_db: cut6", "octopus2_db: cut7", "octopus2_db: cut8", "octopus1_db: death" },
            ShownSince(seen).Where(x => x.StartsWith("armature octopus")).Select(x => x.Substring(9)));
        Assert.Equal(1, AdManager.Instance.popAdRequests);
        NoErrors();
    }

    [Fact]
    public void BattleWrongAnswerThrowsTheStarfishAwayAndAnotherCrabCountRestartsRound1()
    {
        Sub_Scene133_3 s = null;
        Load("Sub_Scene133_3", () => s = BuildBattle());
        AnswerRound1(s, false);
        // The wrong tag ends on octopus1's zhengzha animation, and round 1 starts again with a new
        // starfish count.
        Assert.Equal("armature octopus1_db: zhengzha", Engine.Shown.Last());
        AnswerRound1(s, true);
        // Two crabs and a 2.1-second pause bring up the hint; tapping crab1 again then unselects
        // it, leaving crabs 0, 2 and 3 selected.
        SelectCrabs(s, 0, 1);
        Engine.Run(2.1f);
        Assert.True(s.hintPoint.activeSelf);
        SelectCrabs(s, 1, 2, 3);
        Assert.Equal(new[] { 1, 0, 1, 1, 0, 0 }, s.CardPanel.GetComponentsInChildren<MelsatroState>().Select(c => c.I_State));
        // Three crabs is the wrong count: tapping octopus2 hides the hint and returns to round 1.
        Engine.Tap("octopus2");
        Assert.False(s.hintPoint.activeSelf);
        AnswerRound1(s, true);
        // The reset must put octopus2 back at x 10 with its collider on and no starfish, and send
        // the cards back to x 13 with every crab unselected. It must also leave b_complete off.
        Assert.Equal(10f, s.octopus2.transform.position.x);
        Assert.True(s.octopus2.GetComponent<BoxCollider2D>().enabled);
        Assert.Equal(0, Starfish(s.octopusChushouS2));
        RunUntil(() => s.CardPanel.transform.position.x == 13f, 2f, "the cards away");
        Assert.All(s.CardPanel.GetComponentsInChildren<MelsatroState>(), c => Assert.Equal(0, c.I_State));
        Assert.False(Data.b_complete);
        // sVoice84 is expected exactly twice in this test.
        Assert.Equal(2, Engine.Shown.Count(x => x == "sound sVoice84"));
        Assert.Equal("Sub_Scene133_3", ActiveScene);
        NoErrors();
    }
}
