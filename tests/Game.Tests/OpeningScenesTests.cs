/*
 * Plays the eight opening Melsatro scenes through their scene scripts on the stepped engine from
 * SceneTest. Each test builds its objects inside the Load callback and wires them into the
 * script's public fields. It then drives the scene with taps, drags, button clicks and timed runs.
 * It asserts on animator states, armature animations, sound names recorded in Engine.Shown and the
 * active scene name. Tests for Scenes 3 to 8 first reset the static Melsatro_ScenesManage.isDone,
 * because static fields outlive a single test, and every test ends by requiring that Engine.Errors
 * is empty.
 */
using System.Collections.Generic;
using System.Linq;
using DragonBones;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The opening chapter, Melsatro_Scene1 to Scene8, each through its own scene script.</summary>
public class OpeningScenesTests : SceneTest
{
    /// <summary>
    /// Deactivates the object and returns it, so a creation expression can be wrapped inline and
    /// the scene starts with that object hidden.
    /// </summary>
    static GameObject Hidden(GameObject go) { go.SetActive(false); return go; }
    static Animator Anim(string name, Transform parent = null) { return Obj(name, 0, 0, parent).AddComponent<Animator>(); }
    /// <summary>
    /// Buttons created with active false start hidden; the tests then wait on activeSelf to see
    /// when the scene reveals them.
    /// </summary>
    static Button Btn(string name, bool active = true)
    {
        GameObject go = Obj(name);
        go.SetActive(active);
        return go.AddComponent<Button>();
    }
    /// <summary>
    /// The RectTransform is given at construction, so the cast on return always holds; SetParent
    /// with worldPositionStays false keeps local values, and a null parent leaves the object at the
    /// root.
    /// </summary>
    static RectTransform Rect(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return (RectTransform)go.transform;
    }
    /// <summary>
    /// Clip names are the base name plus the index, so Clips("talk", 4) yields talk0 to talk3;
    /// these are the names that show up in Engine.Shown as "sound talk0" and so on.
    /// </summary>
    static AudioClip[] Clips(string name, int n, float seconds = 0.2f)
    {
        return Enumerable.Range(0, n).Select(i => Clip(name + i, seconds)).ToArray();
    }
    static T[] Many<T>(int n, System.Func<int, T> make) { return Enumerable.Range(0, n).Select(make).ToArray(); }
    /// <summary>
    /// Fails the test if the button is disabled or inactive in the hierarchy, because
    /// onClick.Invoke alone would fire even on a hidden button. The selected object is set only
    /// when an EventSystem exists, and only the Scene8 test creates one.
    /// </summary>
    static void Click(Button b)
    {
        Assert.True(b.enabled && b.gameObject.activeInHierarchy, b.name + " is not clickable");
        if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(b.gameObject);
        b.onClick.Invoke();
    }
    /// <summary>
    /// Counts exact matches only, so Count("sound talk2") does not also match "sound talk20".
    /// </summary>
    static int Count(string shown) { return Engine.Shown.Count(s => s == shown); }

    /// <summary>Presses at the first point, moves through the others, releases at the last.</summary>
    static void DragPath(params Vector3[] path)
    {
        // Each segment is split into ten moves with a step after each one; a three-point path
        // therefore gives one press, twenty moves and one release, each followed by Engine.Step.
        Engine.PressAt(path[0]); Engine.Step();
        for (int k = 1; k < path.Length; k++)
            for (int i = 1; i <= 10; i++) { Engine.MoveTo(Vector3.Lerp(path[k - 1], path[k], i / 10f)); Engine.Step(); }
        Engine.Release(); Engine.Step();
    }

    // ---- Scene1 ----

    Melsatro_Scene1Script Scene1()
    {
        // Builds Scene1 with Panel2 hidden and the Player parented under Panel1, so the test can
        // later see the player moved to Panel2 once the panels switch.
        MainCamera();
        var s = new GameObject("Scene1").AddComponent<Melsatro_Scene1Script>();
        s.gameObject.AddComponent<AudioSource>();
        s.Panel1 = Rect("Panel1");
        s.Panel2 = Rect("Panel2");
        s.Panel2.gameObject.SetActive(false);
        s.Player = Armature("Player", s.Panel1);
        s.Player.gameObject.AddComponent<Animator>().enabled = false;
        s.Npc = Armature("Npc");
        // grass2 comes first, so Things[0] is the object that gets the click animation and is
        // checked by name below.
        s.Things = new[] { Armature("grass2"), Armature("grass1") };
        var grass = s.Things[0].gameObject.AddComponent<Melsatro_Click_Animation>();
        grass.IdleAnimationName = "grass2_idle";
        grass.ClickAnimationName = "grass2_click";
        s.map = Hidden(Anim("map").gameObject);
        s.SceneChangeModel = Hidden(Anim("SceneChangeModel").gameObject);
        s.hintpoint = Hidden(Tappable("Add_hintPoint", 0, 0));
        s.MapNextButton = Btn("MapNextButton", false);
        s.StartButton = Btn("StartButton");
        s.TalkClip = Clips("talk", 4);
        s.clickparticle = Particle("clickparticle");
        // The 60-second bgm1 source is the one the test expects MelsatroSoundManager to report as
        // the background music after load.
        s.bgAudio = Source(s.gameObject, "bgm1", 60f);
        s.audio_click = Source(s.gameObject, "click");
        s.audio_click1 = Source(s.gameObject, "click1");
        return s;
    }

    [Fact]
    public void Scene1TalksShowsTheMapSwitchesPanelsAndLoadsScene2()
    {
        Melsatro_Scene1Script s = null;
        // The builder runs inside Load, so every field is assigned before the scene script starts
        // running.
        Load("Melsatro_Scene1", () => s = Scene1());
        Assert.Equal("bgm1", MelsatroSoundManager.Instance.GetBackMusicAudioSource().clip.name);
        // Allows up to ten seconds for the opening dialogue to finish before the hint point
        // appears.
        RunUntil(() => s.hintpoint.activeSelf, 10f, "the hint");
        Assert.Equal(new Vector3(1.23f, -3, 0), s.hintpoint.transform.position);
        List<string> talk = Engine.Shown.FindAll(x => x.Contains("talk"));
        // Expects the Npc to speak first, then the Player, with each line's armature animation
        // followed by its numbered talk clip.
        Assert.Equal(new[] { "armature Npc: talk", "sound talk0", "armature Player: talk1", "sound talk1" }, talk);

        // The grass's tap (an EventTrigger in the scene) plays its click once, then its idle.
        s.Things[0].GetComponent<Melsatro_Click_Animation>().ClickEvent();
        // Waits 1.1 seconds, which the test treats as long enough for the one-shot click to finish
        // and fall back to idle.
        Engine.Run(1.1f);
        Assert.Equal("grass2_idle", s.Things[0].animation.lastAnimationName);

        // Tapping the hint hides it and starts the map's first animation. The map button then
        // appears with the third talk clip, talk2, played exactly once.
        Engine.Tap("Add_hintPoint");
        Assert.False(s.hintpoint.activeSelf);
        Assert.Equal("MapAnimation1", s.map.GetComponent<Animator>().stateName);
        RunUntil(() => s.MapNextButton.gameObject.activeSelf, 5f, "the map button");
        Assert.Equal(1, Count("sound talk2"));

        // Going on from the map hides Panel1, moves the Player under Panel2 and places the hint at
        // (-0.1, 2.36) over the start button.
        Click(s.MapNextButton);
        RunUntil(() => s.hintpoint.activeSelf, 5f, "the hint on the start button");
        Assert.False(s.Panel1.gameObject.activeSelf);
        Assert.Same(s.Panel2, s.Player.transform.parent);
        Assert.Equal(1, Count("sound talk3"));
        Assert.Equal(new Vector3(-0.1f, 2.36f, 0), s.hintpoint.transform.position);
        // The hint's collider is off at this point, so it only marks the start button and cannot
        // be tapped itself.
        Assert.False(s.hintpoint.GetComponent<BoxCollider2D>().enabled);

        // Clicking start hides the hint at once, and the scene changes to Melsatro_Scene2 within
        // five seconds.
        Click(s.StartButton);
        Assert.False(s.hintpoint.activeSelf);
        RunUntil(() => ActiveScene == "Melsatro_Scene2", 5f, "Melsatro_Scene2");
        Assert.Empty(Engine.Errors);
    }

    // ---- Scene2 ----

    [Fact]
    public void Scene2WalksInTalksAndItsWoodButtonGoesWhereItsButtonEventNames()
    {
        Melsatro_Scene2Script s = null;
        Button wood = null;
        Load("Melsatro_Scene2", () =>
        {
            MainCamera();
            s = new GameObject("Scene2").AddComponent<Melsatro_Scene2Script>();
            s.gameObject.AddComponent<AudioSource>();
            s.Player = Armature("Player");
            s.Player.gameObject.AddComponent<Animator>();
            s.map = Hidden(Anim("map").gameObject);
            s.Image = Obj("Image");
            s.TalkClip = Clips("talk", 2);
            s.clickparticle = Particle("clickparticle");
            s.MapButton = Btn("MapButton", false);
            // MapButton and NextButton are wired to the script's own methods here; in Scene2, only
            // the WoodButton navigates, through its ScenesButtonEvent.
            s.MapButton.onClick.AddListener(s.MapButtonEvent);
            s.NextButton = Btn("NextButton", false);
            s.NextButton.onClick.AddListener(s.MapAnimation);
            s.WoodButton = wood = Btn("WoodButton", false);
            // SceneName on the button component decides where the wood button leads; the test name
            // says the target comes from this component.
            wood.gameObject.AddComponent<Melsatro_ScenesButtonEvent>().SceneName = "Melsatro_Scene3";
            // The goto clip, 0.3 seconds long, sits on the wood button itself. Once the button is
            // clicked, the scene change is expected only after a short delay.
            Source(wood.gameObject, "goto", 0.3f);
        });
        // The Player is already walking right after load.
        Assert.Equal("walk", s.Player.animation.lastAnimationName);
        RunUntil(() => s.MapButton.gameObject.activeSelf, 5f, "the map button");
        Click(s.MapButton);
        RunUntil(() => s.NextButton.gameObject.activeSelf, 5f, "the next button");
        // After the map button, the Player's animator is in its second move state and Image is
        // hidden.
        Assert.Equal("PlayerMoveAnimation2", s.Player.GetComponent<Animator>().stateName);
        Assert.False(s.Image.activeSelf);
        Assert.Equal(1, Count("sound talk0"));

        Click(s.NextButton);
        // NextButton starts the map's out animation. The wood button later appears with the map
        // inactive and the Player mirrored (scale x of -1).
        Assert.Equal("MapAnimation2Out", s.map.GetComponent<Animator>().stateName);
        RunUntil(() => wood.gameObject.activeSelf, 5f, "the wood button");
        Assert.Equal(1, Count("sound talk1"));
        Assert.Equal(-1f, s.Player.transform.localScale.x);
        Assert.False(s.map.activeSelf);

        Engine.Step();
        Click(wood);
        // After 0.2 seconds the scene is still Scene2; the switch to Scene3 is expected within the
        // following second, and goto is heard once.
        Engine.Run(0.2f);
        Assert.Equal("Melsatro_Scene2", ActiveScene);
        RunUntil(() => ActiveScene == "Melsatro_Scene3", 1f, "Melsatro_Scene3");
        Assert.Equal(1, Count("sound goto"));
        Assert.Empty(Engine.Errors);
    }

    // ---- Scene3 ----

    Melsatro_Scene3Script Scene3()
    {
        // The camera starts at size 3 with Melsatro_AutoResize attached; the test expects size 5
        // after load, so the resize component is what sets it.
        Camera cam = MainCamera();
        cam.orthographicSize = 3;
        cam.gameObject.AddComponent<Melsatro_AutoResize>();
        new GameObject("Touch").AddComponent<Melsatro_Touch>();
        var s = new GameObject("Scene3").AddComponent<Melsatro_Scene3Script>();
        // The saw sits at (-6, -1) and carries the Picked tag; every cut stroke in the test begins
        // at its position.
        GameObject saw = Tappable("Saw", -6, -1);
        saw.tag = "Picked";
        s.Saw = saw.AddComponent<SpriteRenderer>();
        s.SawSprite = Many(3, i => Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero));
        s.SameSprite = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
        // The ten wood pieces sit at x = 2i - 10, from -10 to 8. Only cut0 is visible and has an
        // animator; cut1 to cut9 start hidden.
        s.completes = Many(10, i => Obj("wood" + i, 2 * i - 10, 0).AddComponent<SpriteRenderer>());
        s.completesC = Many(10, i => i == 0 ? Anim("cut0").gameObject : Hidden(Obj("cut" + i)));
        s.HintParticle = Many(3, i => Obj("hint" + i));
        s.HintParticle[1].SetActive(false);
        s.complete = Obj("complete").transform;
        s.Line1X = Obj("Line1X").transform;
        s.Line2Y = Hidden(Obj("Line2Y")).transform;
        s.Line3Y = Hidden(Obj("Line3Y")).transform;
        // Point0 is the origin. Points 1 and 2 are the ends of the horizontal cut at x = -3 and 3.
        // Points 3 and 4 are the vertical cut at x = 0 from y 4 to 1. Points 5 and 6, at x = 2,
        // start hidden and are used by the final cut.
        var at = new[] { Vector2.zero, new Vector2(-3, 0), new Vector2(3, 0), new Vector2(0, 4), new Vector2(0, 1), new Vector2(2, 4), new Vector2(2, 1) };
        s.Points = Many(7, i => Obj("Point" + i, at[i].x, at[i].y).transform);
        s.Points[5].gameObject.SetActive(false);
        s.Points[6].gameObject.SetActive(false);
        s.HintSprite = Many(2, i => Obj("hintSprite" + i).AddComponent<SpriteRenderer>());
        s.DistanceX = 1.5f;
        s.DistanceY = 1f;
        s.Sleep = 10;
        s.SawAudio = Source(s.gameObject, "saw", 0.3f);
        s.Audio = Source(s.gameObject, "cut", 0.2f);
        return s;
    }

    [Fact]
    public void Scene3CutsThreePairsThenTwoLastCutsAndOnlyTheLastSetsIsDone()
    {
        // Resets the static completion flag, because an earlier test may have left it true.
        Melsatro_ScenesManage.isDone = false;
        Melsatro_Scene3Script s = null;
        Load("Melsatro_Scene3", () => s = Scene3());
        // Compared to three decimal places.
        Assert.Equal(5f, Camera.main.orthographicSize, 3);
        Transform saw = s.Saw.transform;

        // A stroke over the end point alone cuts nothing: it must start on the start point.
        DragPath(saw.position, new Vector3(-6, 3, 0), new Vector3(2, 3, 0), new Vector3(2, -1, 0));
        // Index stays 0, no cut sound plays, and the saw keeps SameSprite.
        Assert.Equal(0, s.Index);
        Assert.Equal(0, Count("sound cut"));
        Assert.Equal(s.SameSprite, s.Saw.sprite);

        // Each pair is a horizontal stroke, which raises Index to 1 and later shows the vertical
        // guide, then a vertical stroke from (0,4) to (0,1), which raises Index to 2. The cut
        // sound count is twice the pair number, so it is 4 after pair 2.
        for (int pair = 1; pair <= 3; pair++)
        {
            DragPath(saw.position, new Vector3(-3, -1, 0), new Vector3(-5, -1, 0), new Vector3(3, -1, 0));
            Assert.Equal(1, s.Index);
            RunUntil(() => s.Line2Y.gameObject.activeSelf, 5f, "the vertical guide");
            DragPath(saw.position, new Vector3(0, 4, 0), new Vector3(0, 1, 0));
            Assert.Equal(2, s.Index);
            Assert.Equal(2 * pair, Count("sound cut"));
            // Between pairs, the test waits for the script to reset Index to 0 and show the
            // horizontal guide again.
            if (pair < 3) RunUntil(() => s.Index == 0 && s.Line1X.gameObject.activeSelf, 5f, "the next pair");
        }
        // After the third pair, Index becomes 3 and the second hint particle shows. cut1 to cut6
        // are then visible, two per pair, and Point5 is revealed for the last cut.
        RunUntil(() => s.Index == 3 && s.HintParticle[1].activeSelf, 5f, "the last cuts");
        Assert.All(new[] { 1, 2, 3, 4, 5, 6 }, i => Assert.True(s.completesC[i].activeSelf));
        Assert.True(s.Points[5].gameObject.activeSelf);

        // The first of the two last cuts, at x = 0, shows cut7 and the third guide. Waiting 2.5
        // seconds afterwards proves that this cut alone does not finish the scene.
        DragPath(saw.position, new Vector3(0, 4, 0), new Vector3(0, 1, 0));
        Assert.True(s.completesC[7].activeSelf);
        Assert.True(s.Line3Y.gameObject.activeSelf);
        Engine.Run(2.5f);
        Assert.False(Melsatro_ScenesManage.isDone);

        float x9 = s.completes[9].transform.position.x;
        // The final stroke at x = 2 uses Points 5 and 6. It shows cut9, then cut8, and slides wood
        // 9 more than 0.5 to the right; Index reaches 4 and isDone is set.
        DragPath(saw.position, new Vector3(2, 4, 0), new Vector3(2, 1, 0));
        Assert.True(s.completesC[9].activeSelf);
        RunUntil(() => Melsatro_ScenesManage.isDone, 3f, "isDone");
        Assert.Equal(4, s.Index);
        Assert.True(s.completesC[8].activeSelf);
        Assert.True(s.completes[9].transform.position.x > x9 + 0.5f);
        Assert.Equal("ScheduleImageAnimationOut", s.completesC[0].GetComponent<Animator>().stateName);
        Assert.Empty(Engine.Errors);
    }

    // ---- Scene4 ----

    static Transform NumTag(int i)
    {
        // Tags 1 to 6 lie at x = 2i - 9 on y = -3, so tag 2 is at -5 and tag 6 is at 3. Tags 7 to
        // 9 wait hidden at x = 5 until the row slides.
        GameObject go = Obj("tag" + i, i <= 6 ? 2 * i - 9 : 5, -3);
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<CircleCollider2D>();
        go.AddComponent<Melsatro_clickmove>().click_Audio = Source(go, "pick", 0.1f);
        go.SetActive(i <= 6);
        return go.transform;
    }

    [Fact]
    public void Scene4TagsDroppedOnTheirWoodStayTheRestSlideOnAndAllNineWin()
    {
        Melsatro_ScenesManage.isDone = false;
        // Melsatro_clickmove.isMove is static as well and is cleared so that a drag left from
        // another test cannot block this one.
        Melsatro_clickmove.isMove = false;
        Melsatro_Scene4Script s = null;
        Load("Melsatro_Scene4", () =>
        {
            MainCamera();
            s = new GameObject("Scene4").AddComponent<Melsatro_Scene4Script>();
            s.NumTag = Many(10, i => i == 0 ? Obj("tag0").transform : NumTag(i));
            // Wood i is at x = 2i - 10 on y = 2, and every wood gets a drop distance of 0.8.
            s.Woods = Many(10, i => Obj("wood" + i, 2 * i - 10, 2).transform).ToList();
            // The Woods[0] animator starts disabled; the test expects it enabled once all nine
            // tags are placed.
            s.Woods[0].gameObject.AddComponent<Animator>().enabled = false;
            s.Distance1 = Many(10, i => 0.8f);
            s.Panel = Hidden(Obj("Panel"));
            s.TagMoveSpeed = 20;
            s.Image = Anim("Image");
            s.true_Audio = Source(s.gameObject, "right", 0.1f);
            s.rightparticle = Particle("rightparticle");
        });
        Transform[] tags = s.NumTag;

        // A tag dropped on another number's wood is refused and goes back to its place.
        Engine.Drag(tags[2].position, s.Woods[1].position);
        // Tag 2 dropped on wood 1 goes back to (-5, -3) and plays no right sound.
        Assert.Equal(new Vector3(-5, -3, 0), tags[2].position);
        Assert.Equal(0, Count("sound right"));

        for (int a = 1; a <= 9; a++)
        {
            // The test waits for Panel to be hidden again before each drag.
            RunUntil(() => !s.Panel.activeSelf, 5f, "the tags to slide");
            Engine.Drag(tags[a].position, s.Woods[a].position);
            // A right drop parents the tag under its wood, snaps it to the wood's position and
            // plays one right sound per tag so far.
            Assert.Same(s.Woods[a], tags[a].parent);
            Assert.Equal(s.Woods[a].position, tags[a].position);
            Assert.Equal(a, Count("sound right"));
            // After the first tag is placed, the rest slide one slot of 2 units to the left: tag 2
            // moves from -5 to about -7, tag 6 from 3 to about 1, and tag 7 appears at about 3,
            // while tag 8 stays hidden.
            if (a == 1)
            {
                Assert.True(s.Panel.activeSelf);
                RunUntil(() => !s.Panel.activeSelf, 5f, "the tags to slide");
                Assert.Equal(-7f, tags[2].position.x, 0.5f);
                Assert.Equal(1f, tags[6].position.x, 0.5f);
                Assert.True(tags[7].gameObject.activeSelf);
                Assert.Equal(3f, tags[7].position.x, 0.5f);
                Assert.False(tags[8].gameObject.activeSelf);
            }
        }
        // After the ninth tag the script reports isPass, enables the wood 0 animator and later
        // plays the Image out animation.
        Assert.True(s.isPass);
        Assert.True(s.Woods[0].GetComponent<Animator>().enabled);
        RunUntil(() => Melsatro_ScenesManage.isDone, 3f, "isDone");
        Assert.Equal("ScheduleImageAnimationOut", s.Image.stateName);
        Assert.Empty(Engine.Errors);
    }

    // ---- Scene5 ----

    [Fact]
    public void Scene5SixSpokenNumbersEachTakesOnlyItsMatchingChoice()
    {
        Melsatro_ScenesManage.isDone = false;
        // order maps each wood to the number it asks for: wood 0 is tagged n3, so round 0 is
        // spoken as number3 and only choice3 fits it.
        int[] order = { 3, 0, 4, 1, 5, 2 };
        Melsatro_Scene5Script s = null;
        Melsatro_SetDragAnimator beat = null;
        Load("Melsatro_Scene5", () =>
        {
            MainCamera();
            // isUseTag is set on the touch handler; choices and woods are matched by their n tags.
            new GameObject("Touch").AddComponent<Melsatro_Touch>().isUseTag = true;
            s = new GameObject("Scene5").AddComponent<Melsatro_Scene5Script>();
            // The three choice slots are at x = -3, 0 and 3 on y = -3. A round's choices become
            // children of these points, and the test reads them from there.
            s.Points = Many(3, i => Obj("Point" + i, 3 * i - 3, -3).transform);
            s.PlayerAudios = Source(s.gameObject, "intro", 0.3f);
            s.BeatAudio = Source(s.gameObject, "beat", 0.3f);
            s.trueAudio = Source(s.gameObject, "drop", 0.1f);
            s.AudioClip = Clips("number", 7);
            s.errorAudioClip = Clip("no", 0.3f);
            // All seven woods share the position (0, 2), which is the drop target below. Woods 0
            // to 5 get their tags from order, and Woods[6] holds the beat animation.
            s.Woods = Many(7, i => Obj("wood" + i, 0, 2));
            for (int i = 0; i < 7; i++)
            {
                s.Woods[i].AddComponent<Animator>().enabled = false;
                if (i < 6) s.Woods[i].tag = "n" + order[i];
            }
            s.Choices = Many(6, i => Engine.Asset(Tappable("choice" + i, 0, 0)));
            for (int i = 0; i < 6; i++) s.Choices[i].tag = "n" + i;
            s.Dog_Back = Hidden(Obj("Dog_Back", 4, 0));
            s.BackSpeed = 50;
            s.PlayerBackSpeed = 10;
            s.Distances = 1;
            s.NewChoices = new GameObject[3];
            s.Player = Armature("Player");
            s.Player.transform.position = new Vector3(-6, 0, 0);
            // The beat component and its armature sit on Woods[6]; the test calls its animation
            // event methods directly after each right drop.
            beat = s.Woods[6].AddComponent<Melsatro_SetDragAnimator>();
            beat.Player = Armature("beatDog", s.Woods[6].transform);
            beat.BeatAudio = s.BeatAudio;
        });
        Vector3 wood = new Vector3(0, 2, 0);
        for (int r = 0; r < 6; r++)
        {
            // Each round is ready once Point0 has a child; the round's wood animator is enabled
            // and the matching number clip is loaded.
            RunUntil(() => s.Points[0].childCount == 1, 15f, "the choices of round " + r);
            Assert.Equal("number" + order[r], s.PlayerAudios.clip.name);
            Assert.True(s.Woods[r].GetComponent<Animator>().enabled);
            GameObject[] choices = s.Points.Select(p => p.GetChild(0).gameObject).ToArray();
            // Exactly one of the three choices carries the wood's tag.
            GameObject right = choices.Single(c => c.tag == s.Woods[r].tag);
            if (r == 0)
            {
                // Only round 0 also tries a wrong choice. It plays no drop sound, switches the
                // voice clip to no and the Player to talk_no, and floats back home without
                // advancing WoodIdIndex.
                GameObject wrong = choices.First(c => c != right);
                Vector3 home = wrong.transform.position;
                DragPath(home, wood);
                Assert.False(s.trueAudio.isPlaying);
                Assert.Equal("no", s.PlayerAudios.clip.name);
                Assert.Equal("talk_no", s.Player.animation.lastAnimationName);
                RunUntil(() => wrong.transform.position == home, 2f, "the wrong choice to go back");
                Assert.Equal(0, s.WoodIdIndex);
            }
            // A right drop plays the drop sound, advances WoodIdIndex to r + 1, clears the slots,
            // stops the wood's animator and starts beat animation r + 1 while hiding the Player.
            DragPath(right.transform.position, wood);
            Assert.True(s.trueAudio.isPlaying);
            Assert.Equal(r + 1, s.WoodIdIndex);
            Assert.Equal(0, s.Points[0].childCount);
            Assert.Equal("WoodStopAnimation", s.Woods[r].GetComponent<Animator>().stateName);
            Assert.Equal("PlayerBeatAnimation" + (r + 1), s.Woods[6].GetComponent<Animator>().stateName);
            Assert.False(s.Player.gameObject.activeSelf);
            // The beat animation's events.
            beat.setAnimation("beat");
            beat.setAudios();
            Engine.Run(4.9f);
            Assert.True(s.BeatAudio.isPlaying);
            Engine.Run(0.2f);
            Assert.False(s.BeatAudio.isPlaying);
            Assert.True(s.Player.gameObject.activeSelf);
        }
        RunUntil(() => Melsatro_ScenesManage.isDone, 10f, "isDone");
        // After six rounds the voice source holds number6, the seventh clip, which no round asks
        // for.
        Assert.Equal("number6", s.PlayerAudios.clip.name);
        Assert.Empty(Engine.Errors);
    }

    // ---- Scene6 ----

    [Fact]
    public void Scene6ItemsGoOnlyToTheirOwnPointsAndFivePlacementsWin()
    {
        Melsatro_ScenesManage.isDone = false;
        Melsatro_clickmove.isMove = false;
        Melsatro_Scene6Script s = null;
        GameObject[] items = null;
        Load("Melsatro_Scene6", () =>
        {
            MainCamera();
            s = new GameObject("Scene6").AddComponent<Melsatro_Scene6Script>();
            s.gameObject.AddComponent<AudioSource>();
            s.Points = Many(5, i => Obj("Point" + i, 3 * i - 6, 2).transform);
            // Each placed object is hidden at the same spot as its point; a right drop shows it.
            s.GameOb = Many(5, i => Hidden(Obj("placed" + i, 3 * i - 6, 2)));
            items = Many(5, i => Tappable("item" + i, 3 * i - 6, -3));
            foreach (GameObject go in items)
            {
                // Each item's tag is its name after the four-letter prefix, so item3 is tagged "3"
                // and belongs to Points[3].
                go.tag = go.name.Substring(4);
                go.AddComponent<SpriteRenderer>();
                go.AddComponent<Melsatro_clickmove>().click_Audio = Source(go, "pick", 0.1f);
            }
            s.Distance = 1;
            s.Particles = Hidden(Obj("Particles"));
            s.cVoice18 = Clip("cVoice18", 0.3f);
            s.true_Audio = Source(Obj("right"), "right", 0.1f);
        });

        // item0 dropped on Point1 is refused and returns to (-6, -3), and neither placed object is
        // shown.
        Engine.Drag(items[0].transform.position, s.Points[1].position);
        Assert.Equal(new Vector3(-6, -3, 0), items[0].transform.position);
        Assert.False(s.GameOb[0].activeSelf || s.GameOb[1].activeSelf);

        for (int i = 0; i < 5; i++)
        {
            Engine.Drag(items[i].transform.position, s.Points[i].position);
            // A right drop destroys the dragged item, which Unity's overloaded equality reports as
            // null, and shows the placed object.
            Assert.True(items[i] == null);
            Assert.True(s.GameOb[i].activeSelf);
        }
        Assert.Equal(5, Count("sound right"));
        Assert.True(s.Particles.activeSelf);
        Assert.Equal(1, Count("sound cVoice18"));
        // After the fifth placement, the particles show and cVoice18 plays once. isDone is still
        // false at 1.9 seconds but must turn true within the next half second.
        Engine.Run(1.9f);
        Assert.False(Melsatro_ScenesManage.isDone);
        RunUntil(() => Melsatro_ScenesManage.isDone, 0.5f, "isDone");
        Assert.Empty(Engine.Errors);
    }

    // ---- Scene7 ----

    [Fact]
    public void Scene7LightsRowsOfThreeFourAndFiveCannonsWithTheCameraMovingBetweenRows()
    {
        Melsatro_ScenesManage.isDone = false;
        // first holds row boundaries: row 0 is cannons 0 to 2, row 1 is 3 to 6 and row 2 is 7 to
        // 11, giving rows of three, four and five.
        int[] first = { 0, 3, 7, 12 };
        Melsatro_Scenes7Script s = null;
        Button[] buttons = null;
        Load("Melsatro_Scene7", () =>
        {
            MainCamera();
            s = new GameObject("Scene7").AddComponent<Melsatro_Scenes7Script>();
            s.gameObject.AddComponent<AudioSource>();
            s.Player = Armature("Player");
            s.Player.gameObject.AddComponent<Animator>();
            s.PlayerAnimator = Armature("helper");
            s.PlayerAnimator.gameObject.SetActive(false);
            s.CameraPoints = Many(3, r => Obj("cam" + r).transform);
            // Camera stops are 20 units apart at x = 0, 20 and 40.
            for (int r = 0; r < 3; r++) s.CameraPoints[r].position = new Vector3(20 * r, 2, -10);
            s.Cannons = Many(12, i => Hidden(Obj("cannon" + i)).transform);
            for (int r = 0; r < 3; r++)
                for (int i = first[r]; i < first[r + 1]; i++) s.Cannons[i].position = new Vector3(20 * r - 6 + 2 * (i - first[r]), -2, 0);
            s.PlayerAnimatorPoints = Many(3, r => Obj("start" + r, 20 * r + 6, -2).transform);
            s.AudioClips = new[] { Clip("intro", 0.3f), Clip("closing", 0.3f) };
            s.RunAdios = Source(Obj("run"), "run", 0.2f);
            s.RunAdioss = Source(Obj("walk"), "walk", 0.2f);
            buttons = Many(3, r => Btn("button" + r));
            // s.Button holds the buttons' animators, not the Button components; enabling an
            // animator is what the test waits for.
            s.Button = buttons.Select(b => b.gameObject.AddComponent<Animator>()).ToArray();
            for (int r = 0; r < 3; r++)
            {
                // The loop variable is copied because a for loop's variable is shared, so each
                // lambda would otherwise see 3 and call ButtonEvent1(3).
                int row = r;
                s.Button[r].enabled = false;
                buttons[r].onClick.AddListener(() => s.ButtonEvent1(row));
            }
            s.PlayerMoveSpeed = s.PlayerBrakMoveSpeed = 20;
            s.CameraMoveSpeed = 40;
        });
        Assert.Equal(new Vector3(0, 2, -10), Camera.main.transform.position);
        Assert.Equal(1, Count("sound intro"));
        for (int r = 0; r < 3; r++)
        {
            // Row r's button becomes usable only once the camera has reached that row's point.
            RunUntil(() => s.Button[r].enabled, 10f, "button " + r);
            Assert.True(s.CameraPoints[r].position == Camera.main.transform.position);
            Click(buttons[r]);
            Assert.Equal("ShellButtonAnimationOut", s.Button[r].stateName);
            if (r < 2) RunUntil(() => s.Button[r + 1].enabled, 20f, "button " + (r + 1));
            else RunUntil(() => Melsatro_ScenesManage.isDone, 20f, "isDone");
            // After row r, exactly the cannons below first[r + 1] are shown, so after row 1 these
            // are cannons 0 to 6, and the helper armature is hidden again.
            Assert.Equal(Enumerable.Range(0, first[r + 1]), Enumerable.Range(0, 12).Where(i => s.Cannons[i].gameObject.activeSelf));
            Assert.False(s.PlayerAnimator.gameObject.activeSelf);
        }
        Assert.Equal(1, Count("sound closing"));
        // The intro and closing clips each play once, and the camera ends on the last row's point.
        Assert.True(s.CameraPoints[2].position == Camera.main.transform.position);
        Assert.Empty(Engine.Errors);
    }

    // ---- Scene8 ----

    [Fact]
    public void Scene8NineRoundsOfTapsIntoTheBagSaveAdditionAndTheBoatSailsOff()
    {
        Melsatro_ScenesManage.isDone = false;
        MelsatroGameManager manager = MelsatroGameManager.getInstance();
        // The saved addition flag is cleared first so the test can see this scene set and save it.
        manager.ephemeralData.permanentData.b_Addition = false;
        Melsatro_Scene8Script s = null;
        Load("Melsatro_Scene8", () =>
        {
            MainCamera();
            // Only this test creates an EventSystem, so Click here also sets the selected object.
            new GameObject("EventSystem").AddComponent<EventSystem>();
            s = new GameObject("Scene8").AddComponent<Melsatro_Scene8Script>();
            s.gameObject.AddComponent<AudioSource>();
            s.Boat = Anim("Boat");
            s.Anchor = Obj("Anchor").AddComponent<Image>();
            s.NumImage = Obj("NumImage").AddComponent<Image>();
            s.Image = Obj("Image").AddComponent<Image>();
            s.Image.gameObject.AddComponent<Animator>();
            s.Speed = 1;
            s.BrakSpeed = 100;
            s.Panel = Hidden(Obj("Panel"));
            s.Things = Many(9, r => Obj("things" + r));
            for (int r = 0; r < 9; r++)
            {
                for (int k = 0; k <= r; k++)
                    Obj("item" + k, k - 4, -2, s.Things[r].transform).AddComponent<Button>().onClick.AddListener(() => s.ButtonSetect(true));
                s.Things[r].SetActive(r == 0);
            }
            s.Things[0].transform.GetChild(0).GetComponent<Button>().enabled = false;
            s.VoiceClips = Clips("voice", 3);
            s.AudioClips = Clips("count", 9, 0.1f);
            s.ClickAudio = Source(Obj("click"), "click", 0.1f);
            s.bagAudio = Source(Obj("bag"), "bag", 0.1f);
            s.Bag = Anim("Bag").transform;
            s.Bag.position = new Vector3(6, 3, 0);
            s.Panels = Rect("Panels");
            s.HintParticle = Hidden(Obj("HintParticle"));
            s.NumSprites = Many(10, i => Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero));
            s.Player = Armature("Player");
            s.Player2 = Armature("Player2");
            s.Player2.gameObject.SetActive(false);
            s.Buttons = Btn("Buttons", false);
            s.Buttons.onClick.AddListener(s.PlayAnimation);
            s.TouchEvent = new GameObject("Touch").AddComponent<Melsatro_Touch>();
            s.TouchEvent.enabled = false;
            s.NumVoices = Many(9, i => Clip("say" + (i + 1), 0.1f));
        });
        // Before the first item is usable, exactly voice0 and count0 have played, and the touch
        // handler has been enabled.
        RunUntil(() => s.Things[0].transform.GetChild(0).GetComponent<Button>().enabled, 5f, "the first item");
        Assert.True(s.TouchEvent.enabled);
        Assert.Equal(new[] { "sound voice0", "sound count0" }, Engine.Shown.Where(x => x.StartsWith("sound")));
        for (int r = 0; r < 9; r++)
        {
            Button[] items = s.Things[r].GetComponentsInChildren<Button>();
            Assert.Equal(r + 1, items.Length);
            // Records how long Engine.Shown is, so ShownSince can return only this round's sounds.
            int said = Engine.Shown.Count;
            foreach (Button item in items)
            {
                Click(item);
                // The round goes on only once every item of it is in the bag.
                if (r > 0 && item == items[0])
                {
                    RunUntil(() => !item.gameObject.activeSelf, 1f, "the item in the bag");
                    Assert.True(s.Things[r].activeSelf);
                }
            }
            // A round of r + 1 items counts aloud from say1 to say(r + 1) in order.
            Assert.Equal(Many(r + 1, k => "sound say" + (k + 1)), ShownSince(said).Where(x => x.StartsWith("sound say")));
            // The last round moves to the final button instead of another round.
            if (r == 8) break;
            RunUntil(() => s.Things[r + 1].activeSelf, 2f, "round " + (r + 1));
            Assert.False(s.Things[r].activeSelf);
            // After round r, the number image shows NumSprites[r + 2] and the scene's source holds
            // count(r + 1); after round 0, for example, these are NumSprites[2] and count1.
            Assert.Same(s.NumSprites[r + 2], s.NumImage.sprite);
            Assert.Equal("count" + (r + 1), s.gameObject.GetComponent<AudioSource>().clip.name);
        }
        RunUntil(() => s.Buttons.gameObject.activeSelf, 10f, "the last button");
        // By the time the last button appears, b_Addition is set in memory and also written to
        // persistentDataPath, where LoadData reads it back.
        Assert.True(manager.ephemeralData.permanentData.b_Addition);
        MelsatroPerManentDATA saved = new MelsatroPerManentDATA();
        Assert.True(manager.LoadData(Application.persistentDataPath, ref saved));
        Assert.True(saved.b_Addition);
        Assert.Equal(1, Count("sound voice1"));

        // The last button starts PlayAnimation. Within twelve seconds the anchor's fill is below
        // 1, the boat is in its out state and Player2 runs to about x = -20.
        Click(s.Buttons);
        RunUntil(() => Melsatro_ScenesManage.isDone, 12f, "isDone");
        Assert.True(s.Anchor.fillAmount < 1f);
        Assert.Equal("BoatOutAnimation", s.Boat.stateName);
        Assert.True(s.Player2.gameObject.activeSelf);
        Assert.Equal(-20f, s.Player2.transform.position.x, 1f);
        Assert.Equal("run", s.Player2.animation.lastAnimationName);
        Assert.Empty(Engine.Errors);
    }
}
