/*
 * Drives each scene of the addition chapter through the SceneTest harness. Each test builds the
 * scene's objects by hand inside Scene(), which adds a raycaster and the main camera before the
 * builder runs. The test then steps the simulated engine, taps and drags, and checks the ordered
 * record of sounds and armature animations in Engine.Shown. Helpers such as Marked, Boats,
 * PanelNumber and UseTool find state by walking the built hierarchy, so they depend on the child
 * order the builders create. Tests that depend on random layouts seed Random first, and each scene
 * test ends by waiting for the next scene and asserting that Engine.Errors is empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The addition chapter from the cannon to the boat home: Add_Scene123 to Add_Scene127.</summary>
public class AdditionCannonTests : SceneTest
{
    /// <summary>
    /// Sprites here only carry a name: assertions compare sprite.name, for example "num1" or
    /// "open", rather than any image.
    /// </summary>
    static Sprite Named(string name)
    {
        Sprite s = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
        s.name = name;
        return s;
    }

    /// <summary>
    /// Numbering starts at 1, so Sprites("num", 9) holds num1..num9 and index 0 is "num1"; with
    /// that numbering a round of 1 + 2 shows num1 and num2.
    /// </summary>
    static Sprite[] Sprites(string prefix, int n) { return Enumerable.Range(1, n).Select(i => Named(prefix + i)).ToArray(); }

    /// <summary>
    /// Returns the added component, so builders can add it and set its fields in one expression.
    /// </summary>
    static T With<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

    /// <summary>
    /// Deactivates and returns the same object, so objects can be created hidden inline.
    /// </summary>
    static GameObject Hidden(GameObject go) { go.SetActive(false); return go; }

    /// <summary>A closed book bag, hidden until the first mistake shows it.</summary>
    static GameObject Bag()
    {
        // The Book and four pages are built as hidden children first, and the bag itself is hidden
        // last, so nothing of it shows before the scene activates it.
        GameObject bag = Obj("BookBag");
        With<Image>(bag);
        With<Animator>(bag);
        MelsatroBookBag b = With<MelsatroBookBag>(bag);
        b.Openaudio = Source(bag, "bagOpen", 0.1f);
        b.Book = Hidden(Obj("Book", 0, 0, bag.transform));
        b.arithmeticsList = Enumerable.Range(0, 4).Select(i => Hidden(Obj("page" + i, 0, 0, bag.transform))).ToArray();
        return Hidden(bag);
    }

    /// <summary>
    /// Adds the named armature as a child and returns the host, so an armature's animations are
    /// recorded as "armature &lt;name&gt;: &lt;animation&gt;".
    /// </summary>
    static GameObject WithArmature(GameObject go, string armature)
    {
        Armature(armature, go.transform);
        return go;
    }

    /// <summary>
    /// Counts exact matches in Engine.Shown; for example, Count("sound aVoice41") == 2 means that
    /// voice has started twice.
    /// </summary>
    static int Count(string shown) { return Engine.Shown.Count(s => s == shown); }

    /// <summary>
    /// The raycaster and camera are created before build() so that every scene component built
    /// afterwards finds them during load.
    /// </summary>
    static void Scene(string scene, System.Action build)
    {
        Load(scene, () =>
        {
            new GameObject("Melsatro_RayCast").AddComponent<Melsatro_RayCast>();
            MainCamera();
            build();
        });
    }

    // ---------------- Add_Scene123 ----------------

    static GameObject Shell(string name, float x, float y, Transform parent)
    {
        // A shell is a tappable with a hidden "mark" child; Marked later reads that child's active
        // state, so the mark must stay the shell's first child.
        GameObject shell = Tappable(name, x, y, parent, 0.8f);
        With<SpriteRenderer>(shell);
        With<SpriteRenderer>(Hidden(Obj("mark", 0, 0, shell.transform)));
        return shell;
    }

    /// <summary>
    /// Builds Add_Scene123 with nine shell slots in a 3 by 3 grid, each starting with one shell,
    /// plus an asset shell at y = 5 as the prefab for refills.
    /// </summary>
    Add_Scene123 Build123()
    {
        Add_Scene123 s = new GameObject("Add_Scene123").AddComponent<Add_Scene123>();
        s.game = Hidden(Obj("game"));
        With<Animator>(s.game).enabled = false;
        s.ButtonBag = Bag();
        s.dog = Hidden(Obj("dog", -6, -2));
        Armature("dogArm", s.dog.transform);
        Hidden(Obj("dogRun", 0, 0, s.dog.transform));
        s.dog_Run = Obj("dog_Run", 6, -2);
        s.panel = Obj("panel", 10, 0);
        s.addnumL = Obj("addnumL", -0.5f, 0, s.panel.transform);
        s.addnumR = Obj("addnumR", 0.5f, 0, s.panel.transform);
        With<SpriteRenderer>(s.addnumL); With<SpriteRenderer>(s.addnumR);
        s.MaskError = Obj("MaskError");
        With<SpriteRenderer>(s.MaskError).SetColorAlpha(0);
        s.Numsprites = Sprites("num", 9);
        s.bombdestposs = new GameObject[9];
        for (int i = 0; i < 9; i++)
        {
            // Column is -1 + i % 3 and row is 2 - i / 3; for example, slot 4 is at (0, 1), the
            // centre, and slot 7 is at (0, 0).
            s.bombdestposs[i] = Obj("slot" + i, -1 + i % 3, 2 - i / 3);
            Shell("shell", 0, 0, s.bombdestposs[i].transform);
        }
        s.bombprefab = Engine.Asset(Shell("shell", 0, 5, null));
        s.cannon = Obj("cannon", -5, 2);
        With<Animator>(s.cannon).enabled = false;
        Hidden(Obj("flash", 0, 0, s.cannon.transform));
        s.HandPoint = Hidden(Tappable("Add_HandPoint", -5, -4));
        s.clickparticle = Particle("click");
        s.ExplodeParticle = Particle("explode");
        s.yesButtonAnima = With<Animator>(Tappable("yesButton", 3.6f, -3));
        GameObject g = s.gameObject;
        s.clickaudio1 = Source(g, "click1", 0.1f); s.clickaudio2 = Source(g, "click2", 0.1f);
        s.rightaudio = Source(g, "right", 0.3f); s.bombRidyaudio = Source(g, "bombRidy", 0.1f);
        s.Openaudio = Source(g, "open", 0.1f); s.Explodeaudio = Source(g, "Explode", 0.1f);
        s.runing = Source(g, "run", 0.5f); s.Explodeaudio1 = Source(g, "Explode1", 0.3f);
        s.HC_fire = Source(g, "HC_fire", 0.5f);
        s.aVoice40 = Clip("aVoice40", 0.3f); s.aVoice41 = Clip("aVoice41", 0.3f); s.aVoice42 = Clip("aVoice42", 0.3f);
        s.aVoice43 = Clip("aVoice43", 0.3f); s.aVoice45 = Clip("aVoice45", 0.3f); s.aVoice57 = Clip("aVoice57", 0.3f);
        s.aVoice58 = Clip("aVoice58", 0.3f);
        return s;
    }

    /// <summary>Waits for the round's voice to end, which opens the marking.</summary>
    static void WaitForRound(string voice)
    {
        // The "sound" entry appears when the voice starts; the builders' voice clips are 0.3 s
        // long, so running 0.4 s more outlasts it.
        RunUntil(() => Engine.Shown.Contains("sound " + voice), 30f, voice);
        Engine.Run(0.4f);
    }

    static void Mark(Add_Scene123 s, params int[] slots)
    {
        // Each slot index is tapped in turn, so a repeated index taps the same shell twice.
        foreach (int i in slots) Engine.Tap(s.bombdestposs[i].transform.position);
    }

    static int Marked(Add_Scene123 s)
    {
        // GetChild(0).GetChild(0) is a slot's shell and then its mark; a slot with no shell or
        // with two (a refill still arriving) is not counted.
        return s.bombdestposs.Count(p => p.transform.childCount == 1 && p.transform.GetChild(0).GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void Scene123MarkingTheSumLoadsShellsThatTheDogFiresOncePerUnit()
    {
        Add_Scene123 s = null;
        Scene("Add_Scene123", () => s = Build123());
        WaitForRound("aVoice41");
        Assert.True(s.dog.activeSelf);
        Assert.False(s.dog_Run.activeSelf);
        // The panel has slid in from x = 10 to local x = 3.6.
        Assert.True(new Vector3(3.6f, 0, 0) == s.panel.transform.localPosition);
        Assert.Equal(new[] { "num1", "num2" }, new[] { s.addnumL, s.addnumR }.Select(n => n.GetComponent<SpriteRenderer>().sprite.name));

        // Round 1 shows 1 + 2: two marks are wrong; tapping a shell twice leaves it unmarked.
        Mark(s, 0, 1, 4, 4);
        // The marks on 0, 1 and 4, with 4 tapped again, leave only slots 0 and 1 marked: two marks
        // against a sum of 3.
        Assert.Equal(2, Marked(s));
        // A wrong answer may add at most one pop-ad request.
        int ads = AdManager.Instance.popAdRequests;
        Engine.Tap("yesButton");
        Engine.Run(0.1f);
        Assert.Contains("sound Explode1", Engine.Shown);
        Assert.True(s.game.GetComponent<Animator>().enabled);
        // The error mask is fully opaque right after the wrong answer.
        Assert.InRange(s.MaskError.GetComponent<SpriteRenderer>().color.a, 0.99f, 1f);
        Assert.Contains("sound aVoice57", Engine.Shown);
        RunUntil(() => s.ButtonBag.activeSelf, 2f, "the book bag");
        Assert.InRange(AdManager.Instance.popAdRequests - ads, 0, 1);
        // The round restarts when aVoice41 plays a second time, and the two earlier marks are
        // still in place.
        RunUntil(() => Count("sound aVoice41") == 2, 5f, "the round again");
        Engine.Run(0.4f);
        Assert.Equal(2, Marked(s));

        // Round 1 adds slot 2 to the two kept marks, giving 3 = 1 + 2; rounds 2 and 3 start from a
        // cleared board with 4 and 5 marks, so each round needs round + 2 marks.
        int[][] picks = { new[] { 2 }, new[] { 0, 1, 2, 3 }, new[] { 0, 1, 2, 3, 4 } };
        for (int round = 1; round <= 3; round++)
        {
            // Rounds 2 and 3 are announced by aVoice42 and aVoice43.
            if (round > 1) WaitForRound("aVoice4" + round);
            Mark(s, picks[round - 1]);
            Assert.Equal(round + 2, Marked(s));
            int shots = Count("sound Explode"), flown = Count("sound bombRidy");
            Engine.Tap("yesButton");
            RunUntil(() => s.HandPoint.activeSelf, 10f, "the hand point");
            // One bombRidy sound per marked shell as it is loaded.
            Assert.Equal(round + 2, Count("sound bombRidy") - flown);
            Assert.Equal(0, Marked(s));
            // After loading, the marks are cleared and every slot holds exactly one shell again.
            Assert.All(s.bombdestposs, p => Assert.Equal(1, p.transform.childCount));

            // The dog's look2 animation marks the end of the firing, so it is counted before the
            // tap and awaited after it.
            int looks = Count("armature dogArm: look2");
            Engine.Tap("Add_HandPoint");
            Assert.False(s.HandPoint.activeSelf);
            RunUntil(() => Count("armature dogArm: look2") > looks, 30f, "the shots");
            // One Explode per unit of the sum; for example, round 3 fires five times.
            Assert.Equal(round + 2, Count("sound Explode") - shots);
            Assert.True(new Vector3(-6, -2, 0) == s.dog.transform.localPosition);
        }
        // After the third round, the scene moves on to Add_Scene124, whose opening includes
        // aVoice45.
        RunUntil(() => ActiveScene == "Add_Scene124", 5f, "Add_Scene124");
        Assert.Contains("sound aVoice45", Engine.Shown);
        Assert.Empty(Engine.Errors);
    }

    // ---------------- Add_Scene124 ----------------

    static readonly Vector2[] BoatSlots = { new Vector2(-5, 2), new Vector2(-3, 2), new Vector2(-4, 1), new Vector2(-5, 0), new Vector2(-3, 0) };

    /// <summary>
    /// Builds Add_Scene124: three number panels, a fire button wired to ButtonFireFunction, a
    /// joystick on TouchZone, ten boat spawn points, and prefabs for the boat, bomb, splash and
    /// count label.
    /// </summary>
    Add_Scene124 Build124()
    {
        Add_Scene124 s = new GameObject("Manager").AddComponent<Add_Scene124>();
        s.game = Hidden(Obj("game"));
        With<Animator>(s.game).enabled = false;
        s.BookBag = Bag();
        s.MaskBack = Obj("MaskBack");
        s.MaskError = Obj("MaskError");
        With<SpriteRenderer>(s.MaskError).SetColorAlpha(0);
        s.MaskCamera = Tappable("maskCamera", 0, 1, null, 1f);
        // The panels sit at x = -3, 0 and 3, and each holds a "num" child whose sprite names the
        // number it offers.
        GameObject[] panels = new[] { "panel_L", "panel_C", "panel_R" }.Select((n, i) => Tappable(n, -3 + 3 * i, -3.5f)).ToArray();
        foreach (GameObject p in panels) With<SpriteRenderer>(Obj("num", 0, 0, p.transform));
        s.panel_L = panels[0]; s.panel_C = panels[1]; s.panel_R = panels[2];
        s.ButtonBack = Obj("ButtonBack");
        s.ButtonFire = Obj("ButtonFire");
        With<Button>(s.ButtonFire).onClick.AddListener(s.ButtonFireFunction);
        s.TouchZone = Obj("TouchZone");
        Add_Joystick stick = With<Add_Joystick>(s.TouchZone);
        // JoyStick is parented under JoyBack, which sits under TouchZone; max_r = 1 and movelen =
        // 0.2 are the joystick's settings for these tests.
        stick.JoyBack = new GameObject("JoyBack", typeof(RectTransform)).GetComponent<RectTransform>();
        stick.JoyBack.SetParent(s.TouchZone.transform, false);
        stick.JoyStick = new GameObject("JoyStick", typeof(RectTransform)).GetComponent<RectTransform>();
        stick.JoyStick.SetParent(stick.JoyBack, false);
        stick.max_r = 1f; stick.movelen = 0.2f;
        stick.clickparticle1 = Particle("joyClick");
        stick.BookBag = s.BookBag;
        s.aim = Obj("aim");
        With<SpriteRenderer>(s.aim); With<Add_aim>(s.aim);
        // Points 0 to 4 use BoatSlots on the left, and points 5 to 9 mirror them in x; for
        // example, point 7 is at (4, 1), the mirror of BoatSlots[2] = (-4, 1).
        s.enemyboatCreatPos = Enumerable.Range(0, 10).Select(i =>
            Obj("boatPos" + i, i < 5 ? BoatSlots[i].x : -BoatSlots[i - 5].x, BoatSlots[i % 5].y)).ToArray();
        // The boat's collider is a trigger, and Boats later treats a boat with a disabled collider
        // as gone.
        GameObject boat = Tappable("boat", 0, 0, null, 0.9f);
        boat.GetComponent<BoxCollider2D>().isTrigger = true;
        With<Add_EnemyBoatTrigger>(WithArmature(boat, "boatArm"));
        s.enemyboatPrefab = Engine.Asset(boat);
        GameObject bomb = Obj("bomb");
        With<CircleCollider2D>(bomb).radius = 0.3f;
        With<Add_IParabolicTo>(bomb);
        With<Add_bombTrigger>(bomb).waterbombparticle = Engine.Asset(Obj("splash"));
        With<Add_waterbombparticle>(bomb.GetComponent<Add_bombTrigger>().waterbombparticle);
        s.bombPrefab = Engine.Asset(bomb);
        s.bombCreatPos = Obj("bombCreatPos", 0, -4.5f);
        s.EnemyNumShowPrefab = Engine.Asset(Obj("label"));
        With<SpriteRenderer>(s.EnemyNumShowPrefab);
        s.clickparticle1 = Particle("click1"); s.clickparticle2 = Particle("click2"); s.ExplodeParticle = Particle("explode");
        GameObject g = s.gameObject;
        s.click1_audio = Source(g, "click1", 0.1f); s.click2_audio = Source(g, "click2", 0.1f);
        s.right_audio = Source(g, "right", 0.3f); s.enemyBoom_audio = Source(g, "enemyBoom", 0.3f);
        // The 30 s "sae" source is the long-running ambient clip, unlike the short effects.
        s.bombmove_audio = Source(g, "bombmove", 0.3f); s.sae_audio = Source(g, "sae", 30f);
        s.boatHit_audio = Source(g, "boatHit", 0.3f);
        s.aVoice46 = Clip("aVoice46", 0.3f); s.aVoice56 = Clip("aVoice56", 0.3f);
        s.aVoice57 = Clip("aVoice57", 0.3f); s.aVoice58 = Clip("aVoice58", 0.3f);
        s.NumVoiceS = Enumerable.Range(1, 9).Select(i => Clip("say" + i, 0.3f)).ToArray();
        s.Numsprites = Sprites("num", 9);
        s.NUmsprites1 = Sprites("label", 9);
        return s;
    }

    static List<GameObject> Boats(Add_Scene124 s)
    {
        // A live boat is the first child of a spawn point whose BoxCollider2D is still enabled.
        return s.enemyboatCreatPos.Where(p => p.transform.childCount > 0).Select(p => p.transform.GetChild(0).gameObject)
            .Where(b => b.GetComponent<BoxCollider2D>().enabled).ToList();
    }

    static GameObject[] Panels(Add_Scene124 s) { return new[] { s.panel_L, s.panel_C, s.panel_R }; }

    /// <summary>
    /// Reads the name of the sprite on the panel's first child, for example "num5".
    /// </summary>
    static string PanelNumber(GameObject panel) { return panel.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name; }

    static GameObject RightPanel(Add_Scene124 s)
    {
        // Single throws unless exactly one panel shows the live boat count, so the check also
        // proves that the right panel is unique.
        return Panels(s).Single(p => PanelNumber(p) == "num" + Boats(s).Count);
    }

    /// <summary>Holds the joystick, steering, until the aim is on the point, as a player would.</summary>
    static void AimAt(Add_Scene124 s, Vector3 target)
    {
        // The pointer is held at (0, -2) and OnPointerDown is called on the joystick directly.
        // Each frame, the pointer moves 0.8 units from the hold point toward the remaining offset,
        // so only the steering direction changes, until the aim is within 0.1 units of the target.
        Vector3 hold = new Vector3(0, -2, 0);
        Engine.PressAt(hold);
        s.TouchZone.GetComponent<Add_Joystick>().OnPointerDown(new PointerEventData(EventSystem.current));
        Engine.Step();
        RunUntil(() =>
        {
            Vector3 d = target - s.aim.transform.position;
            d.z = 0;
            Engine.MoveTo(hold + d.normalized * 0.8f);
            return d.magnitude < 0.1f;
        }, 10f, "the aim");
        Engine.Release();
        Engine.Step();
    }

    static void Fire(Add_Scene124 s)
    {
        // The click is invoked directly, and the wait ends when the bomb child under bombCreatPos
        // is gone.
        s.ButtonFire.GetComponent<Button>().onClick.Invoke();
        RunUntil(() => s.bombCreatPos.transform.childCount == 0, 3f, "the bomb to land");
    }

    [Fact]
    public void Scene124CountingTheBoatsAndBombingThemAllThreeTimesLoadsScene125()
    {
        // The joystick axes are static, so they are reset here; seed 124 fixes the boat layout.
        Add_Joystick.x = Add_Joystick.y = 0;
        Random.InitState(124);
        Add_Scene124 s = null;
        Scene("Add_Scene124", () => s = Build124());
        for (int round = 1; round <= 3; round++)
        {
            // Each round is ready only once boats are counted and input is enabled.
            RunUntil(() => s.allEnemyNum > 0 && MelsatroGameManager.getInstance().ephemeralData.b_input, 10f, "round " + round);
            List<GameObject> boats = Boats(s);
            Assert.Equal(boats.Count, s.allEnemyNum);
            if (round == 1)
            {
                // The spyglass over the left boats counts them aloud, one a second.
                int left = boats.Count(b => b.transform.position.x < 0);
                // The spyglass is dragged to (-4, 1) over the left boats and released. The run
                // then allows 1.5 s plus one second per counted boat, and only say1 to say<left>
                // may have played, in that order.
                Engine.PressAt(s.MaskCamera.transform.position);
                Engine.Step();
                Engine.MoveTo(new Vector3(-4, 1, 0));
                Engine.Run(2f);
                Engine.Release();
                Engine.Run(1.5f + left);
                Assert.True(s.MaskCamera.transform.position.x < -3.9f);
                Assert.Equal(Enumerable.Range(1, left).Select(i => "sound say" + i), Engine.Shown.Where(e => e.StartsWith("sound say")));

                // A wrong panel: the boats attack, the screen shakes, the bag appears.
                Engine.Tap(Panels(s).First(p => p != RightPanel(s)).name);
                Engine.Run(1.1f);
                // Each boat plays boat_attack once and then returns to boat once.
                Assert.Equal(boats.Count, Count("armature boatArm: boat_attack"));
                Assert.Equal(boats.Count, Count("armature boatArm: boat"));
                Assert.True(s.game.GetComponent<Animator>().enabled);
                RunUntil(() => s.BookBag.activeSelf, 2f, "the book bag");
                Engine.Run(0.5f);
                Assert.True(s.MaskCamera.activeSelf);
            }
            // The right panel switches to attack mode: the aim, fire button and joystick appear,
            // and the spyglass and panels hide.
            Engine.Tap(RightPanel(s).name);
            RunUntil(() => s.aim.activeSelf, 3f, "attack mode");
            Assert.False(s.MaskCamera.activeSelf || s.panel_C.activeSelf);
            Assert.True(s.ButtonFire.activeSelf && s.TouchZone.activeSelf);
            int deaths = Count("armature boatArm: boat_death");
            // Each boat is aimed at and bombed in turn, and every boat must die before allEnemyNum
            // reaches 0.
            foreach (GameObject b in boats)
            {
                AimAt(s, b.transform.position);
                Fire(s);
            }
            Assert.Equal(boats.Count, Count("armature boatArm: boat_death") - deaths);
            Assert.Equal(0, s.allEnemyNum);
        }
        RunUntil(() => ActiveScene == "Add_Scene125", 5f, "Add_Scene125");
        Assert.Empty(Engine.Errors);
    }

    // ---------------- Add_Scene125 ----------------

    [Fact]
    public void Scene125TheDogSpeaksTwoLinesThenTheHandLoadsScene126()
    {
        Add_Scene125 s = null;
        // Loading Add_Scene125 must add exactly one pop-ad request.
        int ads = AdManager.Instance.popAdRequests;
        Scene("Add_Scene125", () =>
        {
            s = new GameObject("Add_Scene125").AddComponent<Add_Scene125>();
            s.dog = WithArmature(Obj("dog"), "dogArm");
            s.dogz = Hidden(WithArmature(Obj("dogz"), "dogzArm"));
            s.Handpoint = Hidden(Tappable("Add_HandPoint", 3, -2));
            s.clickparticle = Particle("click");
            s.click2_audio = Source(s.gameObject, "click2", 0.2f);
            s.aVoice47 = Clip("aVoice47", 0.6f);
            s.aVoice48 = Clip("aVoice48", 0.6f);
        });
        Assert.Equal(ads + 1, AdManager.Instance.popAdRequests);
        // Starting one entry back keeps the dog's stand, already recorded during load, in the
        // compared sequence.
        int seen = Engine.Shown.Count - 1;
        RunUntil(() => s.Handpoint.activeSelf, 10f, "the hand prompt");
        Assert.Equal(new[] { "armature dogArm: stand", "armature dogArm: look1", "armature dogzArm: talk1", "sound aVoice47",
            "armature dogzArm: stand", "armature dogzArm: talk1", "sound aVoice48", "armature dogzArm: stand" }, ShownSince(seen));
        // Once the two lines are spoken, the first dog is hidden.
        Assert.False(s.dog.activeSelf);

        Engine.Tap("Add_HandPoint");
        Assert.False(s.Handpoint.activeSelf);
        RunUntil(() => ActiveScene == "Add_Scene126", 2f, "Add_Scene126");
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void Scene124EachRoundHasTwoToNineBoatsAndOnePanelShowsTheirCount()
    {
        // Across 60 seeds, each layout has 1 to 5 boats per side and 2 to 9 in total, and the
        // boats on the left are named leftBoat.
        var rightPanels = new HashSet<string>();
        bool high = false;
        for (int seed = 0; seed < 60; seed++)
        {
            Random.InitState(seed);
            Add_Scene124 s = null;
            Scene("Add_Scene124", () => s = Build124());
            List<GameObject> boats = Boats(s);
            int left = s.enemyboatCreatPos.Take(5).Count(p => p.transform.childCount == 1);
            int right = s.enemyboatCreatPos.Skip(5).Count(p => p.transform.childCount == 1);
            int n = left + right;
            Assert.InRange(left, 1, 5);
            Assert.InRange(right, 1, 5);
            Assert.InRange(n, 2, 9);
            Assert.Equal(n, boats.Count);
            Assert.Equal(n, s.allEnemyNum);
            Assert.Equal(left, boats.Count(b => b.name.StartsWith("leftBoat")));
            rightPanels.Add(RightPanel(s).name);
            high |= n >= 8;
            // The wrong panels show n - 2 and n - 1 when n >= 8 (for example, 8 gives 6 and 7),
            // otherwise n + 1 and n + 2 (for example, 3 gives 4 and 5), so every offered number
            // stays within 1..9.
            int[] wrong = n >= 8 ? new[] { n - 2, n - 1 } : new[] { n + 1, n + 2 };
            Assert.Equal(wrong.Select(w => "num" + w), Panels(s).Where(p => p != RightPanel(s)).Select(PanelNumber).OrderBy(x => x));
        }
        // At least one seed must reach 8 or more boats, and the right panel must land in each of
        // the three positions.
        Assert.True(high);
        Assert.Equal(3, rightPanels.Count);
    }

    [Fact]
    public void Scene124OneBombFliesAtATimeAMissSparesTheBoatsAndAnOpenBagHoldsFire()
    {
        Add_Joystick.x = Add_Joystick.y = 0;
        Random.InitState(7);
        Add_Scene124 s = null;
        Scene("Add_Scene124", () => s = Build124());
        RunUntil(() => MelsatroGameManager.getInstance().ephemeralData.b_input, 5f, "the round");
        Engine.Tap(RightPanel(s).name);
        RunUntil(() => s.aim.activeSelf, 3f, "attack mode");
        int n = s.allEnemyNum;

        // A second press 0.5 s into the first bomb's flight is ignored: only one bombmove sound
        // plays.
        s.ButtonFire.GetComponent<Button>().onClick.Invoke();
        Engine.Run(0.5f);
        s.ButtonFire.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(1, Count("sound bombmove"));
        RunUntil(() => s.bombCreatPos.transform.childCount == 0, 2f, "the bomb to land");
        // The aim was never moved, so the bomb hits no boat and the count stays at n.
        Assert.Null(s.aimBoat);
        Assert.Equal(n, s.allEnemyNum);
        Assert.DoesNotContain("armature boatArm: boat_death", Engine.Shown);

        // With the bag shown and opened, the fire button neither plays bombmove nor spawns a bomb.
        s.BookBag.SetActive(true);
        Engine.Step();
        s.BookBag.GetComponent<MelsatroBookBag>().OpenBag();
        s.ButtonFire.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(1, Count("sound bombmove"));
        Assert.Equal(0, s.bombCreatPos.transform.childCount);
        Assert.Empty(Engine.Errors);
    }

    // ---------------- Add_Scene126 ----------------

    static GameObject ToolPrefab(int nails)
    {
        // A holder has the lid as child 0 and its nails as hidden children from 1 on, spaced 0.2
        // apart from x = -0.7, so eight nails span -0.7 to 0.7.
        GameObject tool = Tappable("tool" + nails, 0, 0, null, 1.5f);
        With<SpriteRenderer>(tool);
        Add_tool t = With<Add_tool>(tool);
        t.toolOpenSprite = Named("open");
        t.toolCloseSprite = Named("closed");
        Obj("lid", 0, 0, tool.transform);
        for (int j = 0; j < nails; j++) With<SpriteRenderer>(Hidden(Tappable("nail", -0.7f + 0.2f * j, 0.3f, tool.transform, 0.15f)));
        return Engine.Asset(tool);
    }

    static GameObject Piece(Transform board, float x)
    {
        // The "Removable" tag and the disabled Animator are what the drag-off test checks: removal
        // enables the animator and disables the collider.
        GameObject piece = Tappable("piece", x, -1, board, 0.8f);
        piece.tag = "Removable";
        With<SpriteRenderer>(piece).size = new Vector2(0.8f, 0.8f);
        With<Animator>(piece).enabled = false;
        With<Add_animaEvents>(piece);
        return piece;
    }

    /// <summary>
    /// Builds Add_Scene126: three removable pieces on the board at x = -1, 0 and 1, two planks
    /// inside slots at x = -5 and 5, three holder positions, five holder prefabs by nail count, and
    /// eight nail positions at x = -3.5 to 3.5.
    /// </summary>
    Add_Scene126 Build126()
    {
        Add_Scene126 s = new GameObject("Manager").AddComponent<Add_Scene126>();
        s.game = Hidden(Obj("game"));
        s.Hammer = Hidden(Obj("Hammer", 20, 0));
        With<Animator>(Obj("hammerHead", 0, 0, s.Hammer.transform)).enabled = false;
        s.BookBag = Bag();
        s.board = Obj("board", 0, 2);
        for (int i = -1; i <= 1; i++) Piece(s.board.transform, i);
        GameObject[] woods = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            woods[i] = Tappable("wood_choice" + (i + 1), 0, -4, Obj("woodslot" + i, i == 0 ? -5 : 5, -1).transform);
            With<SpriteRenderer>(woods[i]);
        }
        s.wood1 = woods[0]; s.wood2 = woods[1];
        s.woodSprite1 = Named("plank1"); s.woodSprite2 = Named("plank2");
        s.woodpos1 = Obj("woodpos1", -1.5f, -1); s.woodpos2 = Obj("woodpos2", 1.5f, -1);
        s.tool_pos = Enumerable.Range(0, 3).Select(i => Obj("tool_pos" + i, -4 + 4 * i, -4.5f)).ToArray();
        s.tool2 = ToolPrefab(2); s.tool3 = ToolPrefab(3); s.tool4 = ToolPrefab(4); s.tool6 = ToolPrefab(6); s.tool8 = ToolPrefab(8);
        s.nailposs = Enumerable.Range(0, 8).Select(i => Obj("nailpos" + i, -3.5f + i, 0.5f)).ToArray();
        s.nailintoS = Named("nailin");
        s.clickparticle = Particle("click"); s.ClearParticle = Particle("clear");
        s.Handpath1 = Hidden(Obj("Handpath1")); s.Handpath2 = Hidden(Obj("Handpath2"));
        GameObject g = s.gameObject;
        s.click1_audio = Source(g, "click1", 0.1f); s.click2_audio = Source(g, "click2", 0.1f);
        s.right2_audio = Source(g, "right2", 0.2f); s.error_audio = Source(g, "error", 0.2f);
        s.select_audio = Source(g, "select", 0.1f); s.sae_audio = Source(g, "sae", 30f);
        s.HammerHitNail_audio = Source(g, "hammer", 0.2f);
        s.aVoice49 = Clip("aVoice49", 0.3f); s.aVoice50 = Clip("aVoice50", 0.3f); s.aVoice51 = Clip("aVoice51", 0.3f);
        s.aVoice52 = Clip("aVoice52", 0.3f); s.aVoice53 = Clip("aVoice53", 0.3f); s.aVoice54 = Clip("aVoice54", 0.3f);
        s.aVoice58 = Clip("aVoice58", 0.3f);
        return s;
    }

    static bool Input126() { return MelsatroGameManager.getInstance().ephemeralData.b_input; }

    /// <summary>Opens the named holder once the holders have risen, and nails all it holds.</summary>
    static void UseTool(Add_Scene126 s, string name, ref int slot)
    {
        // A holder is ready once input is on and it has risen to local y = 2.
        RunUntil(() => Input126() && GameObject.Find(name) != null && GameObject.Find(name).transform.localPosition.y == 2f, 10f, name);
        GameObject tool = GameObject.Find(name);
        Engine.Tap(name);
        Engine.Step();
        Assert.Equal("open", tool.GetComponent<SpriteRenderer>().sprite.name);
        // After the tap, only one holder position still holds a holder.
        Assert.Equal(1, s.tool_pos.Count(p => p.transform.childCount > 0));
        // The slot index is passed by ref, so successive holders fill the next nail positions:
        // tool4 fills 0 to 3, tool2 fills 4 and 5, and the second tool2 fills 6 and 7.
        for (int n = tool.GetComponent<Add_tool>().GetNailNum(); n > 0; n--, slot++)
        {
            // Child 1 is always the first remaining nail, because each dragged nail is reparented
            // to its nail position.
            Transform nail = tool.transform.GetChild(1);
            Assert.True(nail.gameObject.activeSelf);
            Engine.Drag(nail.position, s.nailposs[slot].transform.position);
            Assert.Same(s.nailposs[slot].transform, nail.parent);
            // Each nail must turn into the hammered sprite before the next one is dragged.
            RunUntil(() => nail.GetComponent<SpriteRenderer>().sprite == s.nailintoS, 3f, "the hammer");
        }
    }

    [Fact]
    public void Scene126ClearingPlanksAndThreeNailRoundsLoadScene127()
    {
        Add_Scene126 s = null;
        Scene("Add_Scene126", () => s = Build126());
        RunUntil(() => s.Handpath1.activeSelf && Input126(), 5f, "round 1");
        // Only the first two pieces are dragged, and a short drag that stays on the board must not
        // start a piece's animation.
        GameObject[] pieces = Enumerable.Range(0, 2).Select(i => s.board.transform.GetChild(i).gameObject).ToArray();
        Engine.Drag(pieces[0].transform.position, new Vector3(0.5f, 1.5f, 0)); // still on the board
        Assert.False(pieces[0].GetComponent<Animator>().enabled);
        foreach (GameObject piece in pieces)
        {
            // Dragging a piece to (4, 1) takes it off the board: its animator starts and its
            // collider is disabled.
            Engine.Drag(piece.transform.position, new Vector3(4, 1, 0));
            Assert.True(piece.GetComponent<Animator>().enabled);
            Assert.False(piece.GetComponent<BoxCollider2D>().enabled);
        }
        Assert.Equal(2, Count("sound right2"));
        Engine.Run(Animator.PlaceholderLength);
        // After the clip length, the test calls DeleteThis on each piece itself.
        foreach (GameObject piece in pieces) piece.GetComponent<Add_animaEvents>().DeleteThis();
        RunUntil(() => s.board.transform.childCount == 0 && Input126(), 5f, "round 2");
        Assert.True(s.wood1.transform.localPosition == Vector3.zero && s.wood2.transform.localPosition == Vector3.zero);

        // Plank 1 on woodpos2 is wrong: the error sound plays and the plank returns to its slot.
        Engine.Drag(s.wood1.transform.position, s.woodpos2.transform.position);
        Assert.Contains("sound error", Engine.Shown);
        RunUntil(() => s.wood1.transform.localPosition == Vector3.zero, 3f, "the plank back");
        Engine.Drag(s.wood1.transform.position, s.woodpos1.transform.position);
        Engine.Drag(s.wood2.transform.position, s.woodpos2.transform.position);
        Assert.Same(s.woodpos1.transform, s.wood1.transform.parent);
        // The second plank shows plank2 once placed.
        Assert.Equal("plank2", s.wood2.GetComponent<SpriteRenderer>().sprite.name);

        int slot = 0;
        // The first holder brings the hammer; after the second, the book bag is showing.
        UseTool(s, "tool4", ref slot);
        Assert.True(s.Hammer.activeSelf);
        UseTool(s, "tool2", ref slot);
        Assert.True(s.BookBag.activeSelf);
        RunUntil(() => Input126() && GameObject.Find("tool3") != null && GameObject.Find("tool3").transform.localPosition.y == 2f, 10f, "tool3");
        // tool3 is the wrong holder: aVoice53 plays, and tool2 is still offered for the retry.
        Engine.Tap("tool3");
        Assert.Contains("sound aVoice53", Engine.Shown);
        Assert.NotNull(GameObject.Find("tool2"));
        int ads = AdManager.Instance.popAdRequests;
        UseTool(s, "tool2", ref slot);
        Assert.Equal(8, slot);

        // The last holder returns closed to local zero under tool_pos[0] before the scene changes.
        GameObject last = s.tool_pos[0].transform.GetChild(0).gameObject;
        RunUntil(() => last.GetComponent<SpriteRenderer>().sprite.name == "closed" && last.transform.localPosition == Vector3.zero, 3f, "the holder put away");
        RunUntil(() => ActiveScene == "Add_Scene127", 10f, "Add_Scene127");
        Assert.Equal(ads + 1, AdManager.Instance.popAdRequests);
        Assert.Contains("sound aVoice54", Engine.Shown);
        Assert.Empty(Engine.Errors);
    }

    // ---------------- Add_Scene127 ----------------

    Add_Scene127 Build127()
    {
        Add_Scene127 s = new GameObject("Add_Scene127").AddComponent<Add_Scene127>();
        // Boat_6 is the boat to tap; Berd_7 at x = 2 and Berd_8 at x = 5 each carry a bird mover
        // and their own armature.
        s.Boat = WithArmature(Tappable("Boat_6", 0, -2, null, 2f), "boatArm");
        foreach (string b in new[] { "Berd_7", "Berd_8" })
            With<Add_BerdMove>(WithArmature(Tappable(b, b == "Berd_7" ? 2 : 5, 3), b + "Arm"));
        s.clickparticle = Particle("click");
        s.Handpoint = Hidden(Obj("Handpoint"));
        s.click1_audio = Source(s.gameObject, "click1", 0.2f);
        s.berdvoice_audio = Source(s.gameObject, "berdvoice", 0.3f);
        s.aVoice55 = Clip("aVoice55", 0.5f);
        return s;
    }

    [Fact]
    public void Scene127BirdsFlapAndTheBoatSavesSubtractionAndSailsToSelect()
    {
        // The flag is cleared first, so the save read back later proves that the boat tap set it.
        MelsatroGameManager.getInstance().ephemeralData.permanentData.b_Subtraction = false;
        Add_Scene127 s = null;
        Scene("Add_Scene127", () => s = Build127());
        RunUntil(() => s.Handpoint.activeSelf, 2f, "the hand prompt");
        GameObject bird = GameObject.Find("Berd_7");

        int seen = Engine.Shown.Count;
        Engine.Tap("Berd_7");
        // The bird's collider is off during its click animation and back on after 1.1 s.
        Assert.False(bird.GetComponent<BoxCollider2D>().enabled);
        Engine.Run(1.1f);
        Assert.Equal(new[] { "sound click1", "armature Berd_7Arm: flying_click", "sound berdvoice", "armature Berd_7Arm: flying" }, ShownSince(seen));
        Assert.True(bird.GetComponent<BoxCollider2D>().enabled);
        float x = bird.transform.position.x;
        Engine.Step();
        Assert.InRange(x - bird.transform.position.x, 0.011f, 0.013f); // 0.5 + 0.1 units a second

        Engine.Tap("Boat_6");
        Assert.False(s.Handpoint.activeSelf);
        Assert.False(s.Boat.GetComponent<BoxCollider2D>().enabled);
        // Reading the save from disk shows that the boat tap stored b_Subtraction = true.
        MelsatroPerManentDATA saved = new MelsatroPerManentDATA();
        Assert.True(MelsatroGameManager.getInstance().LoadData(Application.persistentDataPath, ref saved));
        Assert.True(saved.b_Subtraction);
        RunUntil(() => ActiveScene == "MelsatroSelect", 15f, "the select scene");
        // Tilt animations are ignored; otherwise the boat only plays click and then normal on its
        // way to MelsatroSelect.
        Assert.Equal(new[] { "armature boatArm: click", "armature boatArm: normal" },
            Engine.Shown.Where(e => e.StartsWith("armature boatArm") && !e.EndsWith("tilt")).ToArray());
        Assert.Empty(Engine.Errors);
    }
}
