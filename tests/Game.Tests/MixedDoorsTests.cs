/*
 * Plays the first scenes of the mixed chapter, ASC_Scene140 through ASC_Scene143_3, plus the
 * difficulty panel, the problem formulas and the grass tap, through the test Engine. Each Build
 * method creates the objects a scene script needs, with names, positions and child orders that the
 * helpers later read back, and is handed to Load. Tests then wait on the shared input flag or some
 * object state, tap and drag by name or position, and assert on object state, ad-request counts
 * and Engine.Shown, the ordered log of sounds, animator states, armature animations and scene
 * loads. The formulas are checked alone by drawing them many times under a fixed seed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The mixed chapter's start: ASC_Scene140 to ASC_Scene143_3, the difficulty panel and the
/// formulas. Each scene's objects are named and laid out as its script reads them.</summary>
public class MixedDoorsTests : SceneTest
{
    // ---- helpers ----

    static bool InputOn { get { return MelsatroGameManager.getInstance().ephemeralData.b_input; } }

    /// <summary>
    /// Creates the ray-cast object and main camera each scene needs, returning the camera so
    /// Build140 can move it.
    /// </summary>
    static Camera Stage()
    {
        new GameObject("Melsatro_RayCast").AddComponent<Melsatro_RayCast>();
        return MainCamera();
    }

    /// <summary>
    /// A named object, optionally parented, that starts inactive for the script to show.
    /// </summary>
    static GameObject Hidden(string name, Transform parent = null)
    {
        GameObject go = Obj(name, 0, 0, parent);
        go.SetActive(false);
        return go;
    }

    static GameObject SR(string name, float x = 0, float y = 0, Transform parent = null)
    {
        GameObject go = Obj(name, x, y, parent);
        go.AddComponent<SpriteRenderer>();
        return go;
    }

    static Sprite Spr(string name)
    {
        Sprite s = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
        s.name = name;
        return s;
    }

    /// <summary>
    /// Sprites num0 to num9, index equal to digit; each call builds a fresh set.
    /// </summary>
    static Sprite[] Nums() { return Enumerable.Range(0, 10).Select(i => Spr("num" + i)).ToArray(); }

    /// <summary>
    /// Digit from the last character of the renderer's sprite name, so num3 gives 3.
    /// </summary>
    static int D(GameObject go) { string n = go.GetComponent<SpriteRenderer>().sprite.name; return n[n.Length - 1] - '0'; }

    /// <summary>
    /// Every voice clip here lasts 0.1 s, except asVoice50, built longer in Build143_1.
    /// </summary>
    static AudioClip V(string name) { return Clip(name, 0.1f); }

    /// <summary>The items appear in Engine.Shown in this order (others may come between).</summary>
    static void InOrder(params string[] items)
    {
        // Each search starts just past the previous match, so a repeated item must occur again
        // later: a, b, a passes on the log a, x, b, a with matches at 0, 2 and 3, but fails on a,
        // b.
        int at = 0;
        foreach (string item in items)
        {
            at = Engine.Shown.IndexOf(item, at);
            Assert.True(at >= 0, "not shown in order: " + item);
            at++;
        }
    }

    /// <summary>
    /// Exact matches in the log, for sounds that must play a set number of times.
    /// </summary>
    static int Count(string item) { return Engine.Shown.Count(s => s == item); }

    /// <summary>
    /// Tolerance of 0.01 on x and y; z is ignored.
    /// </summary>
    static void Near(float x, float y, Vector3 p) { Assert.True(Mathf.Abs(p.x - x) < 0.01f && Mathf.Abs(p.y - y) < 0.01f, "at " + p); }

    // ---- ASC_Scene140 ----

    ASC_Scene140 Build140()
    {
        // The camera starts off the origin at (1, 1); the return visit expects it back at (0, 0).
        Stage().transform.localPosition = new Vector3(1, 1, -10);
        ASC_Scene140 s = new GameObject("Manager").AddComponent<ASC_Scene140>();
        s.Dog_z = Obj("Dog_z");
        Armature("dog_z", s.Dog_z.transform);
        s.Dog_stand = Hidden("Dog_stand");
        s.HandPoint = Hidden("HandPoint");
        // mg and mountain_4 are the two map spots, children of the manager, tapped by name.
        Tappable("mg", -2f, 1f, s.transform, 1.5f);
        Tappable("mountain_4", 5f, 0f, s.transform, 1.5f);
        s.clickparticle = Particle("clickparticle");
        s.BackMusic = Source(s.gameObject, "bgm140", 60f);
        s.clickAudio = Source(s.gameObject, "click", 0.1f);
        s.asVoice1 = V("asVoice1");
        s.asVoice20_1 = V("asVoice20_1");
        return s;
    }

    [Fact]
    public void Scene140FirstVisitTalksThenMgLoads141AndBackFrom141TheMapLeadsToMountain4And142()
    {
        int ads = AdManager.Instance.popAdRequests;
        ASC_Scene140 s = null;
        Load("ASC_Scene140", () => s = Build140());
        // A tap on mg before the intro ends does not load anything: the ad count stays put.
        Engine.Tap("mg");
        RunUntil(() => s.HandPoint.activeSelf, 5f, "the hand hint");
        // First visit: music, then dog_z sits, talks with asVoice1 and sits again.
        InOrder("sound bgm140", "armature dog_z: sit", "armature dog_z: sit_talk", "sound asVoice1", "armature dog_z: sit");
        Near(-2.06f, 1.65f, s.HandPoint.transform.position);
        Assert.Equal(ads, AdManager.Instance.popAdRequests);
        // mountain_4 is not open on the first visit; 1.5 s later the scene is unchanged.
        Engine.Tap("mountain_4");
        Engine.Run(1.5f);
        Assert.Equal("ASC_Scene140", ActiveScene);
        Engine.Tap("mg");
        Assert.False(s.HandPoint.activeSelf);
        // Leaving for ASC_Scene141 makes one ad request.
        RunUntil(() => ActiveScene == "ASC_Scene141", 3f, "ASC_Scene141");
        Assert.Equal(ads + 1, AdManager.Instance.popAdRequests);

        // Sets what ASC_Scene141 records when it ends, so this load takes the return path.
        MelsatroGameManager.getInstance().ephemeralData.LastSceneName = "ASC_Scene141";
        Load("ASC_Scene140", () => s = Build140());
        RunUntil(() => s.HandPoint.activeSelf, 5f, "the hand hint");
        // Return path: dog_z shows the map and plays asVoice20_1, the camera sits at the origin,
        // Dog_stand replaces Dog_z and the hint moves to mountain_4.
        InOrder("armature dog_z: map", "sound asVoice20_1");
        Near(0, 0, Camera.main.transform.position);
        Assert.True(!s.Dog_z.activeSelf && s.Dog_stand.activeSelf);
        Near(5.45f, 0.46f, s.HandPoint.transform.position);
        // Now mg does nothing and mountain_4 loads ASC_Scene142 with a second ad request.
        Engine.Tap("mg");
        Engine.Run(1.5f);
        Assert.Equal("ASC_Scene140", ActiveScene);
        Engine.Tap("mountain_4");
        RunUntil(() => ActiveScene == "ASC_Scene142", 3f, "ASC_Scene142");
        Assert.Equal(ads + 2, AdManager.Instance.popAdRequests);
    }

    // ---- ASC_Scene141 ----

    ASC_Scene141 Build141()
    {
        Stage();
        ASC_Scene141 s = new GameObject("Manager").AddComponent<ASC_Scene141>();
        s.Dog = Obj("Dog", -1.98f, -3.52f);
        Armature("dog", s.Dog.transform);
        s.Dog_z = Hidden("Dog_z");
        Armature("dog_z", s.Dog_z.transform);
        s.HandPoint = Hidden("HandPoint");
        s.HandPath1 = Hidden("HandPath1");
        s.HandPath2 = Hidden("HandPath2");
        s.Scene1 = Obj("Scene1");
        s.Scene2 = Hidden("Scene2");
        // wood1 sits under a separate woods object; after being dragged onto the frame it is
        // expected to be gone.
        s.wood1 = Tappable("wood1", -0.81f, -2.52f, Obj("woods").transform);
        s.coconutsArmatureCompoent = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // Three trees in Scene1, all on an armature named tree, whose empty animations the
            // test orders.
            s.coconutsArmatureCompoent[i] = Obj("tree" + i, i * 3 - 3, 1, s.Scene1.transform);
            Armature("tree", s.coconutsArmatureCompoent[i].transform);
        }
        // One coconut per hint clip, in a row above the slingshot.
        s.Coconuts = new GameObject[9];
        for (int i = 0; i < 9; i++)
        {
            s.Coconuts[i] = Tappable("coconut" + i, i - 4, 2, s.Scene2.transform, 0.5f);
            s.Coconuts[i].AddComponent<SpriteRenderer>();
        }
        // Where every hit coconut is expected to land: y -4.5.
        s.coconutsDown = Obj("coconutsDown", 0, -4.5f, s.Scene2.transform);
        Transform stand = Obj("stand", 0, -3, s.Scene2.transform).transform;
        s.slingshot_x = Obj("slingshot_x", 0, 0, stand);
        // The band slingshot1 with its stone spawn point and hidden line; the band and
        // slingshot2/3 stay hidden until the frame is built.
        GameObject band = Tappable("slingshot1", 0, 0, s.slingshot_x.transform);
        band.transform.localScale = new Vector3(1, 0.6f, 1);
        Obj("CreatStonePos", 0, -1.81f, band.transform);
        Hidden("line", band.transform);
        band.SetActive(false);
        Hidden("slingshot2", s.slingshot_x.transform);
        Hidden("slingshot3", s.slingshot_x.transform);
        s.slingshot_x.SetActive(false);
        // The three pieces the player drags onto the frame, hidden until called for.
        s.slingshot6 = Tappable("slingshot6", 5, -3, s.Scene2.transform);
        s.slingshot5 = Tappable("slingshot5", 5, -1, s.Scene2.transform);
        s.slingshot4 = Tappable("slingshot4", -5, -1, s.Scene2.transform);
        foreach (GameObject piece in new[] { s.slingshot6, s.slingshot5, s.slingshot4 }) piece.SetActive(false);
        // Stone template with a small trigger collider and the bullet mover; its clones are named
        // stone(Clone).
        GameObject stone = SR("stone");
        BoxCollider2D hit = stone.AddComponent<BoxCollider2D>();
        hit.size = new Vector2(0.3f, 0.3f);
        hit.isTrigger = true;
        stone.AddComponent<ASC_BulletMove>();
        s.stoneprefab = Engine.Asset(stone);
        s.clickparticle = Particle("clickparticle");
        s.rightparticle = Particle("rightparticle");
        s.clickaudio = Source(s.gameObject, "click", 0.1f);
        s.stonemoveaudio = Source(s.gameObject, "stonemove", 0.1f);
        s.rightaudio = Source(s.gameObject, "right", 0.1f);
        s.attackcoconuts = Source(s.gameObject, "attack", 0.1f);
        s.asVoice2 = V("asVoice2"); s.asVoice3 = V("asVoice3"); s.asVoice4 = V("asVoice4");
        s.asVoice5 = V("asVoice5"); s.asVoice6 = V("asVoice6"); s.asVoice7 = V("asVoice7");
        // Range(8, 9) yields asVoice8 to asVoice16, nine clips.
        s.asVoice8to16 = Enumerable.Range(8, 9).Select(n => V("asVoice" + n)).ToArray();
        s.asVoice17 = V("asVoice17"); s.asVoice18 = V("asVoice18"); s.asVoice19 = V("asVoice19");
        s.asVoice20_2 = V("asVoice20_2");
        return s;
    }

    /// <summary>Plays ASC_Scene141 up to the loaded slingshot: the wood carried, dropped on the
    /// frame and the three pieces built on.</summary>
    ASC_Scene141 Ready141()
    {
        ASC_Scene141 s = null;
        Load("ASC_Scene141", () => s = Build141());
        // After the intro the wood is tapped, carried to Scene2 and dropped on the frame.
        RunUntil(() => InputOn, 10f, "the dog's intro");
        Engine.Tap("wood1");
        RunUntil(() => s.HandPath2.activeSelf && InputOn, 10f, "the wood in Scene2");
        Engine.Drag(Engine.PointOn("wood1"), s.slingshot_x.transform.position);
        // Pieces go on in the order 6, 5, 4, each awaited as it appears.
        foreach (GameObject piece in new[] { s.slingshot6, s.slingshot5, s.slingshot4 })
        {
            RunUntil(() => piece.activeSelf && InputOn, 5f, piece.name);
            Engine.Drag(piece.transform.position, s.slingshot_x.transform.position);
        }
        RunUntil(() => s.HandPath1.activeSelf && InputOn, 5f, "the first hint");
        return s;
    }

    /// <summary>Pulls the band from its centre toward the given point and lets go.</summary>
    static void Shoot(Vector3 toward)
    {
        // Pulls from the band's centre two units toward the target, a unit vector times 2, then
        // releases.
        Vector3 from = Engine.PointOn("slingshot1");
        Engine.Drag(from, from + (toward - from).normalized * 2f);
    }

    [Fact]
    public void Scene141CarriesTheWoodBuildsTheSlingshotAndShootsEveryCoconutThroughTheBoutsBackTo140()
    {
        int ads = AdManager.Instance.popAdRequests;
        ASC_Scene141 s = Ready141();
        InOrder("armature dog: walk", "armature dog: talk4", "armature dog: talk01", "sound asVoice2", "armature dog: talk3",
            "sound asVoice3", "armature dog: stand2", "armature dog: talk02", "sound asVoice4", "sound asVoice5", "sound asVoice6",
            "sound right", "sound asVoice7", "sound asVoice8");
        // Scene2 has replaced Scene1, the dog is hidden and the wood destroyed, while all three
        // band parts exist.
        Assert.True(s.Scene2.activeSelf && !s.Scene1.activeSelf && !s.Dog.activeSelf && GameObject.Find("wood1") == null);
        Assert.All(new[] { "slingshot1", "slingshot2", "slingshot3" }, n => Assert.NotNull(GameObject.Find(n)));

        // Coconuts are shot in array order; input closes while the stone flies, and the wait ends
        // on input or on dog_z showing, to cover the last hit.
        foreach (GameObject coconut in s.Coconuts)
        {
            Shoot(coconut.transform.position);
            Assert.False(InputOn);
            RunUntil(() => InputOn || s.Dog_z.activeSelf, 10f, "the stone's outcome");
            // Each hit coconut falls to y -4.5.
            Assert.Equal(-4.5f, coconut.transform.position.y, 3);
        }
        Assert.Equal(9, Count("sound attack"));
        // asVoice9 to asVoice16 follow in order, then asVoice19 and the empty animations of trees
        // 0 and 2.
        InOrder(Enumerable.Range(9, 8).Select(n => "sound asVoice" + n)
            .Concat(new[] { "sound asVoice19", "armature tree: tree0_nothing0", "armature tree: tree2_nothing0" }).ToArray());
        // asVoice18 plays four times and the miss line asVoice17 never, since every stone hits.
        Assert.Equal(4, Count("sound asVoice18"));
        Assert.Equal(0, Count("sound asVoice17"));
        Assert.True(s.Scene1.activeSelf && !s.Scene2.activeSelf);
        // The scene records itself as the last one, which ASC_Scene140 reads to choose its return
        // path.
        Assert.Equal("ASC_Scene141", MelsatroGameManager.getInstance().ephemeralData.LastSceneName);
        RunUntil(() => ActiveScene == "ASC_Scene140", 10f, "ASC_Scene140");
        InOrder("armature dog_z: sit_eat_talk", "sound asVoice20_2", "armature dog_z: sit", "scene ASC_Scene140");
        Assert.Equal(ads + 1, AdManager.Instance.popAdRequests);
    }

    [Fact]
    public void Scene141AMissedStoneCallsForAnotherTryAndUsesNoBout()
    {
        ASC_Scene141 s = Ready141();
        int seen = Engine.Shown.Count;
        // Aims at (5, 2), right of every coconut, so the stone misses.
        Shoot(new Vector3(5, 2, 0));
        Assert.False(InputOn);
        RunUntil(() => InputOn, 5f, "the band back");
        Assert.Contains("sound asVoice17", ShownSince(seen));
        Assert.DoesNotContain("sound attack", ShownSince(seen));
        // A miss keeps the bout at 2, leaves every coconut at y 2 and removes the stone clone.
        Assert.Equal(2, s.i_bout);
        Assert.All(s.Coconuts, c => Assert.Equal(2f, c.transform.position.y, 3));
        Assert.Null(GameObject.Find("stone(Clone)"));

        // Hitting coconut 8 then moves the bout to 3, with the hit sound, asVoice9 and asVoice18.
        Shoot(s.Coconuts[8].transform.position);
        RunUntil(() => InputOn, 5f, "the next bout");
        Assert.Equal(3, s.i_bout);
        InOrder("sound attack", "sound asVoice9", "sound asVoice18");
        Assert.Equal(-4.5f, s.Coconuts[8].transform.position.y, 3);
    }

    // ---- ASC_Scene142 ----

    [Fact]
    public void Scene142OpensAndClosesTheLetterThenLoads143_1()
    {
        int ads = AdManager.Instance.popAdRequests;
        ASC_Scene142 s = null;
        Load("ASC_Scene142", () =>
        {
            Stage();
            s = new GameObject("Manager").AddComponent<ASC_Scene142>();
            s.Dog_b = Obj("Dog_b", 0.78f, -1.93f);
            Armature("dog_b", s.Dog_b.transform);
            s.Dog_z = Hidden("Dog_z");
            Armature("dog_z", s.Dog_z.transform);
            s.HandPoint = Hidden("HandPoint");
            // The letter's sprite is cleared once opened; letter1 stays inert, collider and
            // animator off, until the letter is tapped.
            s.letter = Tappable("letter", -3, 0);
            s.letter.AddComponent<SpriteRenderer>().sprite = Spr("letter");
            s.letter1 = Tappable("letter1", 1, 0);
            s.letter1.GetComponent<BoxCollider2D>().enabled = false;
            s.letter1.AddComponent<Animator>().enabled = false;
            // wood1's sprite is expected to switch to the wood2 sprite.
            s.wood1 = SR("wood1");
            s.wood2 = Spr("wood2");
            s.clickparticle = Particle("clickparticle");
            s.clickaudio = Source(s.gameObject, "click", 0.1f);
            s.asVoice21 = V("asVoice21"); s.asVoice22 = V("asVoice22"); s.asVoice23 = V("asVoice23"); s.asVoice24 = V("asVoice24");
        });
        RunUntil(() => s.HandPoint.activeSelf, 5f, "the hand hint");
        Engine.Tap("letter");
        // The open letter's collider turning on marks the end of the reading.
        RunUntil(() => s.letter1.GetComponent<BoxCollider2D>().enabled, 5f, "the open letter");
        Assert.True(s.Dog_z.activeSelf && !s.Dog_b.activeSelf && s.letter1.GetComponent<Animator>().enabled);
        Assert.Null(s.letter.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal("wood2", s.wood1.GetComponent<SpriteRenderer>().sprite.name);
        Assert.True(s.HandPoint.activeSelf);
        Near(3.21f, -2f, s.HandPoint.transform.position);
        Engine.Tap("letter1");
        RunUntil(() => ActiveScene == "ASC_Scene143_1", 10f, "ASC_Scene143_1");
        // The whole reading in order: voices 21 to 24 between the dog's paper animations, the
        // letter's Exit state, then dog_b walking off.
        InOrder("sound asVoice21", "armature dog_z: paper_see", "sound asVoice22", "animator letter1: Exit", "armature dog_z: paper_talk",
            "sound asVoice23", "armature dog_z: paper_see", "sound asVoice24", "armature dog_b: walk", "armature dog_b: stand1");
        Assert.Equal(ads + 1, AdManager.Instance.popAdRequests);
    }

    // ---- the formulas and ASC_Scene143_1 with its difficulty panel ----

    /// <summary>An ASC_formula143_1: each number shows tens on itself and ones on child 0.</summary>
    static ASC_formula143_1 Formula1(Transform parent, Sprite[] nums)
    {
        // A formula with l, op, r, eq and value, each number holding a ones child; the value
        // starts hidden.
        ASC_formula143_1 f = Obj("formula", 0, 0, parent).AddComponent<ASC_formula143_1>();
        f.divisor_l = SR("l", 0, 0, f.transform); SR("ones", 0, 0, f.divisor_l.transform);
        f.AddorSub = SR("op", 0, 0, f.transform);
        f.divisor_r = SR("r", 0, 0, f.transform); SR("ones", 0, 0, f.divisor_r.transform);
        f.DenYu = SR("eq", 0, 0, f.transform);
        f.Vaule = SR("value", 0, 0, f.transform); SR("ones", 0, 0, f.Vaule.transform);
        f.Vaule.SetActive(false);
        f.NumSprites = nums;
        f.addSprite = Spr("add");
        f.subSprite = Spr("sub");
        return f;
    }

    /// <summary>
    /// A two-digit number shows its tens on itself and its ones on the active child: num1 with ones
    /// num4 gives 14; with the ones child inactive, num7 gives 7.
    /// </summary>
    static int Read1(GameObject num) { GameObject ones = num.transform.GetChild(0).gameObject; return ones.activeSelf ? D(num) * 10 + D(ones) : D(num); }
    static bool Adds(ASC_formula143_1 f) { return f.AddorSub.GetComponent<SpriteRenderer>().sprite.name == "add"; }

    /// <summary>Left and right operands shown, checked against the ranges of the level.</summary>
    static void AssertInRange(Difficulty level, ASC_formula143_1 f)
    {
        int l = Read1(f.divisor_l), r = Read1(f.divisor_r);
        // add holds four bounds per level (left min, left max, right min, right max), sub two
        // (left min and max) with the right from 0 to one below the left; Medium, k 1, allows 3+2
        // up to 5+5 and a left of 6 to 9 when subtracting.
        int[] add = { 1, 3, 1, 3, 3, 5, 2, 5, 5, 10, 5, 10 }, sub = { 1, 5, 6, 9, 10, 20 };
        // k is the level as an integer, the same mapping the difficulty test uses for its buttons.
        int k = (int)level;
        if (Adds(f)) Assert.True(l >= add[k * 4] && l <= add[k * 4 + 1] && r >= add[k * 4 + 2] && r <= add[k * 4 + 3], level + ": " + l + "+" + r);
        else Assert.True(l >= sub[k * 2] && l <= sub[k * 2 + 1] && r >= 0 && r < l, level + ": " + l + "-" + r);
    }

    [Fact]
    public void Formula143_1DrawsInTheRangesOfEachDifficultyAndOnlyItsOwnValueIsRight()
    {
        ASC_formula143_1 f = Formula1(null, Nums());
        // A fixed seed so 300 draws per level reach the ends the last assertion asks for.
        Random.InitState(7);
        foreach (Difficulty level in new[] { Difficulty.Simple, Difficulty.Medium, Difficulty.Troubles })
        {
            ASC_DifficultyChoice.cur_difficulty = level;
            var ends = new HashSet<string>();
            for (int n = 0; n < 300; n++)
            {
                f.RandomDivisor();
                AssertInRange(level, f);
                int l = Read1(f.divisor_l), r = Read1(f.divisor_r), v = f.GetVaule();
                // The value follows the shown operator.
                Assert.Equal(Adds(f) ? l + r : l - r, v);
                // Showing a value one off must make isRight false, and showing the true value
                // again must make it true.
                f.SetVaule(v + 1);
                Assert.Equal(v + 1, Read1(f.Vaule));
                Assert.False(f.isRight());
                f.SetVaule(v);
                Assert.True(f.isRight());
                // Records operator and left operand for the end check below.
                ends.Add((Adds(f) ? "+" : "-") + l);
            }
            // Both operators, and the left operand reaches both ends of each range.
            int[] lo = { 1, 3, 5 }, hiAdd = { 3, 5, 10 }, hiSub = { 5, 9, 20 };
            int k = (int)level;
            // Troubles, for example, must draw +5, +10 and -20 at least once.
            Assert.Subset(ends, new HashSet<string> { "+" + lo[k], "+" + hiAdd[k], "-" + hiSub[k] });
        }
    }

    [Fact]
    public void Formula143_2AlwaysComesToTheAskedValueWithOperandsShownDigitByDigit()
    {
        // Numbers here hold ones as child 0 and tens as child 1, the layout Read2 decodes.
        ASC_formula143_2 f = Obj("formula").AddComponent<ASC_formula143_2>();
        f.divisor_l = Obj("l"); SR("ones", 0, 0, f.divisor_l.transform); SR("tens", 0, 0, f.divisor_l.transform);
        f.divisor_r = Obj("r"); SR("ones", 0, 0, f.divisor_r.transform); SR("tens", 0, 0, f.divisor_r.transform);
        f.AddorSub = SR("op");
        f.NumSprites = Nums();
        f.addSprite = Spr("add");
        f.subSprite = Spr("sub");
        Random.InitState(11);
        var ops = new HashSet<string>();
        // For each asked value from 1 to 14, twenty draws.
        for (int n = 1; n <= 14; n++)
            for (int k = 0; k < 20; k++)
            {
                f.RandomDivisor(n);
                int l = Read2(f.divisor_l), r = Read2(f.divisor_r);
                string op = f.AddorSub.GetComponent<SpriteRenderer>().sprite.name;
                ops.Add(op);
                // Whatever operator is drawn, the operands combine to n, both are non-negative,
                // and the left addend or the subtrahend stays below n.
                Assert.Equal(n, op == "add" ? l + r : l - r);
                Assert.Equal(n, f.Geti_vaule());
                Assert.True(l >= 0 && r >= 0 && (op == "add" ? l < n : r < n));
            }
        // Both add and sub occur over all draws.
        Assert.Equal(2, ops.Count);
    }

    /// <summary>Digits on child 1 (tens, none when its sprite is null) and child 0 (ones).</summary>
    static int Read2(GameObject num)
    {
        // tens num1 and ones num3 give 13; a null tens sprite with ones num6 gives 6.
        GameObject tens = num.transform.GetChild(1).gameObject;
        return (tens.GetComponent<SpriteRenderer>().sprite == null ? 0 : D(tens) * 10) + D(num.transform.GetChild(0).gameObject);
    }

    static ASC_DifficultyChoice Panel()
    {
        GameObject p = new GameObject("DifficultyChoice");
        p.AddComponent<Animator>().enabled = false;
        ASC_DifficultyChoice d = p.AddComponent<ASC_DifficultyChoice>();
        d.StarSprites = new[] { Spr("star_off"), Spr("star_on") };
        GameObject[] buttons = new GameObject[3];
        for (int level = 0; level < 3; level++)
        {
            // A copy per pass, so each listener captures its own level; the loop variable itself
            // would be shared by all three lambdas and end at 3.
            int i_state = level;
            buttons[level] = Obj("level" + level, 0, level, p.transform);
            buttons[level].AddComponent<Button>().onClick.AddListener(() => d.SetCur_difficulty(i_state));
            // Button n gets n + 1 star images; Lit needs all of them on.
            for (int j = 0; j <= level; j++) Obj("star", j, 0, buttons[level].transform).AddComponent<Image>();
        }
        d.Button_Simple = buttons[0];
        d.Button_Medium = buttons[1];
        d.Button_Troubles = buttons[2];
        d.Button_close = Obj("Button_close", 0, 0, p.transform);
        d.Button_close.AddComponent<Button>();
        d.clickparticle = Particle("clickparticle");
        d.Openaudio = Source(p, "open", 0.1f);
        d.selectaudio = Source(p, "select", 0.1f);
        d.clickaudio = Source(p, "click", 0.1f);
        return d;
    }

    static bool Lit(GameObject button)
    {
        // True only when every star image under the button shows star_on.
        return button.GetComponentsInChildren<Image>().All(i => i.sprite != null && i.sprite.name == "star_on");
    }

    /// <summary>
    /// Invokes the button's listeners directly, without a tap.
    /// </summary>
    static void Click(GameObject button) { button.GetComponent<Button>().onClick.Invoke(); }

    ASC_Scene143_1 Build143_1()
    {
        Stage();
        ASC_Scene143_1 s = new GameObject("Manager").AddComponent<ASC_Scene143_1>();
        s.DifficultyChoicePanel = Panel().gameObject;
        s.Dog_b = Obj("Dog_b", -1, -3.8f);
        Armature("dog_b", s.Dog_b.transform);
        s.Dog_z = Hidden("Dog_z");
        Armature("dog_z", s.Dog_z.transform);
        s.HandPoint = Hidden("HandPoint");
        s.clickparticle = Particle("clickparticle");
        s.bombparticle = Particle("bombparticle");
        s.rightparticle = Particle("rightparticle");
        s.clickaudio = Source(s.gameObject, "click", 0.1f);
        s.OpenBoxaudio = Source(s.gameObject, "openbox", 0.1f);
        s.lockaudio = Source(s.gameObject, "lock", 0.1f);
        s.bombaudio = Source(s.gameObject, "bomb", 0.1f);
        s.Opendooraudio = Source(s.gameObject, "opendoor", 0.1f);
        s.erroraudio = Source(s.gameObject, "error", 0.1f);
        Sprite[] nums = Nums();
        // boxs is tapped to reveal three boxes, each with a disabled collider, a hidden lid as
        // child 0 and a hidden formula as child 1, where BoxFormula reads it.
        s.boxs = Tappable("boxs", 3, -3);
        for (int i = 1; i <= 3; i++)
        {
            GameObject box = Tappable("box" + i, 0, 0, s.boxs.transform);
            box.GetComponent<BoxCollider2D>().enabled = false;
            box.AddComponent<SpriteRenderer>();
            Hidden("lid", box.transform);
            Formula1(box.transform, nums).gameObject.SetActive(false);
        }
        s.box_B_Sprite = Spr("box_big");
        // box_big1 holds the key: child 0 holder, where a rejected key returns, and child 1 cover;
        // a wrong box must leave it at these two children.
        s.box_big1 = Obj("box_big1");
        s.box_big1.AddComponent<Animator>();
        SR("holder", 0, 0, s.box_big1.transform);
        Obj("cover", 0, 0, s.box_big1.transform);
        s.box_big1.SetActive(false);
        s.key = Engine.Asset(SR("keyprefab"));
        s.keyS = new[] { Spr("key1"), Spr("key2"), Spr("key3") };
        // Locks 1 to 3 at x -3, 0 and 3; key k belongs in lock k.
        s.locks = Enumerable.Range(1, 3).Select(i => Obj("lock" + i, i * 3 - 6, 2)).ToArray();
        s.door = Obj("door", 0, 5.5f);
        s.BookBag = Hidden("BookBag");
        s.asVoice25 = V("asVoice25"); s.asVoice26 = V("asVoice26"); s.asVoice27 = V("asVoice27");
        // asVoice50 lasts 1 second; Open143_1 waits past it.
        s.asVoice50 = Clip("asVoice50", 1f); s.aVoice58 = V("aVoice58");
        return s;
    }

    /// <summary>Loads ASC_Scene143_1 and waits until the panel's close button listens.</summary>
    ASC_Scene143_1 Open143_1()
    {
        ASC_Scene143_1 s = null;
        Load("ASC_Scene143_1", () => s = Build143_1());
        // Once the panel's voice starts, 1.1 s more covers the 1-second clip.
        RunUntil(() => Engine.Shown.Contains("sound asVoice50"), 3f, "the panel's voice");
        Engine.Run(1.1f);
        return s;
    }

    /// <summary>
    /// Boxes in child order, box1 to box3.
    /// </summary>
    static List<Transform> Boxes(ASC_Scene143_1 s) { return s.boxs.transform.Cast<Transform>().ToList(); }
    static ASC_formula143_1 BoxFormula(Transform box) { return box.GetChild(1).GetComponent<ASC_formula143_1>(); }
    /// <summary>
    /// True when every box is active and its collider enabled.
    /// </summary>
    static bool BoxesOpen(ASC_Scene143_1 s) { return Boxes(s).All(b => b.gameObject.activeSelf && b.GetComponent<BoxCollider2D>().enabled); }

    [Fact]
    public void DifficultyButtonsSetTheLevelLightOnlyTheirStarsAndTheBoxFormulasFollow()
    {
        ASC_DifficultyChoice.cur_difficulty = Difficulty.Simple;
        ASC_Scene143_1 s = Open143_1();
        ASC_DifficultyChoice d = s.DifficultyChoicePanel.GetComponent<ASC_DifficultyChoice>();
        // Simple was set beforehand, so its stars are lit when the panel opens.
        Assert.True(Lit(d.Button_Simple));
        GameObject[] buttons = { d.Button_Simple, d.Button_Medium, d.Button_Troubles };
        // Clicks Troubles, Simple, Medium, Troubles: each sets the level and lights its own stars
        // only, ending on Troubles.
        foreach (int level in new[] { 2, 0, 1, 2 })
        {
            Click(buttons[level]);
            Assert.Equal((Difficulty)level, ASC_DifficultyChoice.cur_difficulty);
            for (int i = 0; i < 3; i++) Assert.Equal(i == level, Lit(buttons[i]));
        }
        // b_Playing stays false until the close button is used.
        Assert.False(d.b_Playing);
        Click(d.Button_close);
        RunUntil(() => InputOn, 10f, "the dog's intro");
        Assert.True(d.b_Playing);
        // Closing plays the panel animator's Exit state.
        Assert.Contains("animator DifficultyChoice: Exit", Engine.Shown);
        Engine.Tap("boxs");
        RunUntil(() => BoxesOpen(s), 5f, "the boxes");
        // The boxes drawn after closing use the last choice, Troubles.
        foreach (Transform box in Boxes(s)) AssertInRange(Difficulty.Troubles, BoxFormula(box));
    }

    [Fact]
    public void Scene143_1AWrongBoxExplodesAndThreeRightKeysInTheirLocksOpenTheDoorTo143_2()
    {
        int ads = AdManager.Instance.popAdRequests;
        ASC_DifficultyChoice.cur_difficulty = Difficulty.Medium;
        ASC_Scene143_1 s = Open143_1();
        Click(s.DifficultyChoicePanel.GetComponent<ASC_DifficultyChoice>().Button_close);
        RunUntil(() => InputOn, 10f, "the dog's intro");
        Engine.Tap("boxs");
        for (int k = 1; k <= 3; k++)
        {
            RunUntil(() => BoxesOpen(s), 10f, "the boxes");
            // Each round exactly one box holds a right formula.
            Assert.Single(Boxes(s), b => BoxFormula(b).isRight());
            if (k == 1)
            {
                // Round 1 first opens a wrong box: it explodes, dog_z smokes, aVoice58 plays, the
                // book bag shows and the boxes open again.
                Engine.Tap(Boxes(s).First(b => !BoxFormula(b).isRight()).position);
                RunUntil(() => BoxesOpen(s), 10f, "the boxes again");
                InOrder("animator box_big1: bomb", "sound bomb", "armature dog_z: smoke", "sound aVoice58", "animator box_big1: default");
                Assert.True(s.BookBag.activeSelf);
                Assert.Equal(2, s.box_big1.transform.childCount);
            }
            Engine.Tap(Boxes(s).First(b => BoxFormula(b).isRight()).position);
            // Waits for key k to exist with a collider, ready to drag.
            RunUntil(() => GameObject.Find("key" + k) != null && GameObject.Find("key" + k).GetComponent<BoxCollider2D>() != null, 10f, "key" + k);
            GameObject key = GameObject.Find("key" + k);
            Assert.Contains("animator box_big1: Open", Engine.Shown);
            if (k == 1)
            {
                // Key 1 dropped on lock 2 plays the error sound and returns to local zero under
                // the holder.
                Engine.Drag(key.transform.position, s.locks[1].transform.position);
                Assert.Contains("sound error", Engine.Shown);
                RunUntil(() => key.transform.localPosition == Vector3.zero, 2f, "the key back");
                Assert.Equal("holder", key.transform.parent.name);
            }
            // Dropped on its own lock, the key is parented to that lock.
            Engine.Drag(key.transform.position, s.locks[k - 1].transform.position);
            Assert.Same(s.locks[k - 1].transform, key.transform.parent);
        }
        RunUntil(() => ActiveScene == "ASC_Scene143_2", 10f, "ASC_Scene143_2");
        // One lock sound per placed key, then the door opens and ASC_Scene143_2 loads with one ad
        // request.
        Assert.Equal(3, Count("sound lock"));
        InOrder("sound opendoor", "armature dog_b: walk", "scene ASC_Scene143_2");
        Assert.Equal(ads + 1, AdManager.Instance.popAdRequests);
    }

    // ---- ASC_Scene143_2 ----

    ASC_Scene143_2 Build143_2()
    {
        Stage();
        ASC_Scene143_2 s = new GameObject("Manager").AddComponent<ASC_Scene143_2>();
        s.dog_b = Obj("dog_b", -5.24f, -4);
        Armature("dog_b", s.dog_b.transform);
        s.dog_z = Hidden("dog_z");
        Armature("dog_z", s.dog_z.transform);
        s.Sprites = Nums();
        s.formulapos = new GameObject[4];
        s.stoneCardPos = new GameObject[4];
        s.stoneDestPoss = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            // Four columns at x -4.5, -1.5, 1.5 and 4.5: formula i at y 3.5 with its renderer off
            // until solved, a blink animator as child 0 and the numbers holder as child 1, card
            // spot i at y -1.5 and drop slot i under frame i at y 1.
            float x = i * 3 - 4.5f;
            GameObject f = SR("formula" + i, x, 3.5f);
            f.GetComponent<SpriteRenderer>().enabled = false;
            Obj("blink", 0, 0, f.transform).AddComponent<Animator>().enabled = false;
            Transform numbers = Obj("numbers", 0, 0, f.transform).transform;
            ASC_formula143_2 fm = f.AddComponent<ASC_formula143_2>();
            fm.divisor_l = Obj("l", 0, 0, numbers); SR("ones", 0, 0, fm.divisor_l.transform); SR("tens", 0, 0, fm.divisor_l.transform);
            fm.divisor_r = Obj("r", 0, 0, numbers); SR("ones", 0, 0, fm.divisor_r.transform); SR("tens", 0, 0, fm.divisor_r.transform);
            fm.AddorSub = SR("op", 0, 0, numbers);
            fm.NumSprites = s.Sprites;
            fm.addSprite = Spr("add");
            fm.subSprite = Spr("sub");
            s.formulapos[i] = f;
            s.stoneCardPos[i] = Obj("card" + i, x, -1.5f);
            s.stoneDestPoss[i] = Obj("slot", 0, 0, SR("frame" + i, x, 1).transform);
        }
        // Stone template with units as child 0 and tens as child 1, so Read2 decodes a card stone.
        GameObject stone = SR("stoneprefab");
        stone.AddComponent<BoxCollider2D>();
        stone.AddComponent<ASC_StoneMove>().enabled = false;
        SR("units", 0, 0, stone.transform);
        SR("tens", 0, 0, stone.transform);
        s.stonePrefab = Engine.Asset(stone);
        s.stoneSprite = Spr("stone");
        s.stone_shineSprite = Spr("stone_shine");
        s.clock = Obj("clock");
        s.clock.AddComponent<Animator>().enabled = false;
        s.doorl = Obj("doorl", -4.3f, 0);
        s.doorr = Obj("doorr", 4.3f, 0);
        s.BookBag = Hidden("BookBag");
        s.clickparticle = Particle("clickparticle");
        s.clickaudio = Source(s.gameObject, "click", 0.1f);
        s.rightaudio = Source(s.gameObject, "right", 0.1f);
        s.stoneDownaudio = Source(s.gameObject, "stonedown", 0.1f);
        s.Opendooraudio = Source(s.gameObject, "opendoor", 0.1f);
        s.ToontownAudio = Source(s.gameObject, "toontown", 0.1f);
        s.asVoice28 = V("asVoice28"); s.asVoice29 = V("asVoice29"); s.asVoice48 = V("asVoice48"); s.aVoice58 = V("aVoice58");
        return s;
    }

    static List<GameObject> CardStones(ASC_Scene143_2 s)
    {
        // The stones still on the cards, one per occupied card spot, in card order.
        return s.stoneCardPos.Where(c => c.transform.childCount > 0).Select(c => c.transform.GetChild(0).gameObject).ToList();
    }

    static int FormulaValue(ASC_Scene143_2 s, int i) { return s.formulapos[i].GetComponent<ASC_formula143_2>().Geti_vaule(); }

    [Fact]
    public void Scene143_2AWrongStoneBringsTheFallingStoneAndANewDealThenFourRightStonesOpenTheDoorTo143_3()
    {
        int ads = AdManager.Instance.popAdRequests;
        ASC_DifficultyChoice.cur_difficulty = Difficulty.Troubles;
        ASC_Scene143_2 s = null;
        Load("ASC_Scene143_2", () => s = Build143_2());
        RunUntil(() => InputOn, 10f, "the dog's intro");
        // The dog has walked off and formula 0 blinks as the first to solve.
        Assert.False(s.dog_b.activeSelf);
        Assert.True(s.formulapos[0].transform.GetChild(0).GetComponent<Animator>().enabled);
        List<int> values = CardStones(s).Select(Read2).ToList();
        // On Troubles the four cards show four different values from 10 to 14.
        Assert.Equal(4, values.Distinct().Count());
        Assert.All(values, v => Assert.InRange(v, 10, 14));

        // Any card not matching formula 0's value counts as wrong.
        GameObject wrong = CardStones(s).First(st => Read2(st) != FormulaValue(s, 0));
        // A drop at (0, -3.5), away from every slot, snaps the stone back to its card.
        Engine.Drag(wrong.transform.position, new Vector3(0, -3.5f, 0));
        Assert.Equal(Vector3.zero, wrong.transform.localPosition);
        // Dropped on slot 2, the wrong stone stays there while a stone falls from above.
        Engine.Drag(wrong.transform.position, s.stoneDestPoss[2].transform.position);
        Assert.Same(s.stoneDestPoss[2].transform, wrong.transform.parent);
        Engine.Run(0.3f);
        GameObject falling = GameObject.Find("stoneprefab(Clone)");
        Assert.True(falling.GetComponent<ASC_StoneMove>().enabled);
        // After 0.3 s the falling stone is at x -1.45 and already below y 5.
        Assert.Equal(-1.45f, falling.transform.position.x, 3);
        Assert.True(falling.transform.position.y < 5f);
        RunUntil(() => InputOn, 5f, "the new deal");
        InOrder("sound stonedown", "armature dog_z: jump_stone");
        // On Troubles a mistake leaves the book bag hidden; the slot is emptied and four stones
        // are dealt again.
        Assert.False(s.dog_z.activeSelf);
        Assert.False(s.BookBag.activeSelf);
        Assert.Equal(0, s.stoneDestPoss[2].transform.childCount);
        Assert.Equal(4, CardStones(s).Count);
        // Three seconds later the falling stone is gone.
        Engine.Run(3f);
        Assert.Null(GameObject.Find("stoneprefab(Clone)"));

        // The right stones go into the slots from the last to the first.
        for (int k = 0; k < 4; k++)
        {
            RunUntil(() => InputOn, 5f, "formula " + k);
            GameObject right = CardStones(s).First(st => Read2(st) == FormulaValue(s, k));
            // Formula k's value is found among the cards; once placed, the formula's renderer
            // turns on, its numbers holder hides and the stone keeps the plain stone sprite.
            Engine.Drag(right.transform.position, s.stoneDestPoss[3 - k].transform.position);
            Assert.Same(s.stoneDestPoss[3 - k].transform, right.transform.parent);
            RunUntil(() => s.formulapos[k].GetComponent<SpriteRenderer>().enabled, 3f, "formula " + k + " lit");
            Assert.False(s.formulapos[k].transform.GetChild(1).gameObject.activeSelf);
            Assert.Equal("stone", right.GetComponent<SpriteRenderer>().sprite.name);
        }
        RunUntil(() => ActiveScene == "ASC_Scene143_3", 15f, "ASC_Scene143_3");
        InOrder("sound toontown", "sound opendoor", "armature dog_b: walk", "scene ASC_Scene143_3");
        // One right sound per placed stone.
        Assert.Equal(4, Count("sound right"));
        Assert.Equal(ads + 1, AdManager.Instance.popAdRequests);
    }

    // ---- ASC_Scene143_3 ----

    ASC_Scene143_3 Build143_3()
    {
        Stage();
        ASC_Scene143_3 s = new GameObject("Manager").AddComponent<ASC_Scene143_3>();
        s.dog_b = Obj("dog_b", -4, -4);
        Armature("dog_b", s.dog_b.transform);
        s.dog_z = Hidden("dog_z");
        Armature("dog_z", s.dog_z.transform);
        s.Minuendnum = SR("minuend", -2, 3.5f);
        s.Subtractounum = SR("subtrahend", 0, 3.5f);
        s.SpriteNums = Nums();
        s.doorS = new GameObject[3];
        for (int d = 0; d < 3; d++)
        {
            s.doorS[d] = Obj("door" + d);
            Obj("doorL", -3.6f, 0.1f, s.doorS[d].transform);
            Obj("doorR", 3.2f, 0.1f, s.doorS[d].transform);
            // Door d has 5 - d bars, so 5, 4 and 3, stacked at y = 0.9b - 2; only door 0's bars
            // take drags at first.
            for (int b = 0; b < 5 - d; b++)
            {
                GameObject bar = Tappable("bar" + b, -0.1f, b * 0.9f - 2, s.doorS[d].transform);
                bar.GetComponent<BoxCollider2D>().size = new Vector2(2, 0.5f);
                bar.GetComponent<BoxCollider2D>().enabled = d == 0;
                bar.AddComponent<SpriteRenderer>();
            }
        }
        s.SwitchBox = Tappable("switch0", 6, -3);
        s.HandPath = Hidden("HandPath");
        s.Handpoint = Hidden("Handpoint");
        s.BookBag = Hidden("BookBag");
        GameObject stone = SR("stoneprefab");
        stone.AddComponent<ASC_StoneMove>().enabled = false;
        s.stonePrefab = Engine.Asset(stone);
        s.clickparticle = Particle("clickparticle");
        s.clickaudio = Source(s.gameObject, "click", 0.1f);
        s.selectaudio = Source(s.gameObject, "select", 0.1f);
        s.rightaudio = Source(s.gameObject, "right", 0.1f);
        s.stoneDownaudio = Source(s.gameObject, "stonedown", 0.1f);
        s.Opendooraudio = Source(s.gameObject, "opendoor", 0.1f);
        s.asVoice30 = V("asVoice30"); s.asVoice31 = V("asVoice31"); s.asVoice32 = V("asVoice32"); s.aVoice58 = V("aVoice58");
        return s;
    }

    /// <summary>
    /// Skips doorL and doorR, children 0 and 1, leaving only the bars.
    /// </summary>
    static List<Transform> Bars(GameObject door) { return door.transform.Cast<Transform>().Skip(2).ToList(); }

    static void DragOff(List<Transform> bars, int n)
    {
        // Takes the first n bars still active and drags each to x 4.5 at its own height; the list
        // is copied first so the drags cannot change which bars are picked.
        foreach (Transform bar in bars.Where(b => b.gameObject.activeSelf).Take(n).ToList())
            Engine.Drag(bar.position, new Vector3(4.5f, bar.position.y, 0));
        Engine.Run(0.1f);
    }

    [Fact]
    public void Scene143_3AWrongCountBringsTheBarsBackAndThreeRightCountsOpenTheDoorsTo143_4()
    {
        int ads = AdManager.Instance.popAdRequests;
        ASC_Scene143_3 s = null;
        Load("ASC_Scene143_3", () => s = Build143_3());
        RunUntil(() => InputOn, 15f, "the dog's intro");
        Assert.True(s.HandPath.activeSelf);
        // The first door starts with minuend 5.
        Assert.Equal(5, D(s.Minuendnum));

        // One bar off is never right: the subtrahend of the first door is 2 or more.
        DragOff(Bars(s.doorS[0]), 1);
        // A bar dragged off is no longer fully opaque.
        Assert.False(Bars(s.doorS[0])[0].GetComponent<SpriteRenderer>().color.a == 1f);
        Engine.Tap("switch0");
        // Tapping the switch flips it to y scale -1; it is back at 1 once the bars return.
        Assert.Equal(-1f, s.SwitchBox.transform.localScale.y);
        RunUntil(() => InputOn, 10f, "the bars back");
        // A wrong count drops a stone, dog_z jumps and talks, and aVoice58 plays.
        InOrder("sound stonedown", "armature dog_z: jump_tlak", "sound asVoice32", "sound aVoice58");
        Assert.True(s.BookBag.activeSelf && s.dog_b.activeSelf && !s.dog_z.activeSelf);
        Assert.Equal(1f, s.SwitchBox.transform.localScale.y);
        List<Transform> first = Bars(s.doorS[0]);
        for (int b = 0; b < 5; b++)
        {
            Assert.True(first[b].gameObject.activeSelf);
            Near(-0.1f, b * 0.9f - 2, first[b].localPosition);
        }
        Near(-3.6f, 0.1f, s.doorS[0].transform.GetChild(0).localPosition);

        for (int d = 0; d < 3; d++)
        {
            int m = D(s.Minuendnum), sub = D(s.Subtractounum);
            // Doors ask 5, 4 and 3 minus a subtrahend below the minuend, at least 2 on the first
            // two doors and at least 1 on the last.
            Assert.Equal(5 - d, m);
            Assert.InRange(sub, d == 2 ? 1 : 2, m - 1);
            if (d == 0)
            {
                // A bar grabbed again while it fades and dragged out once more counts once.
                Transform bar = Bars(s.doorS[0])[0];
                // The first bar is dragged off, then grabbed while fading and moved 0.5 further;
                // after 1.5 s only sub - 1 other bars are taken, so that bar must count once.
                Engine.Drag(bar.position, new Vector3(4.5f, bar.position.y, 0));
                Engine.Drag(bar.position, bar.position + new Vector3(0.5f, 0, 0));
                Engine.Run(1.5f);
                DragOff(Bars(s.doorS[0]), sub - 1);
                // With the right count off, the tap hint shows.
                Assert.True(s.Handpoint.activeSelf);
            }
            else DragOff(Bars(s.doorS[d]), sub);
            Engine.Tap("switch0");
            Assert.False(s.Handpoint.activeSelf);
            GameObject door = s.doorS[d];
            // Door d is open when doorR reaches x 3.3 and doorL -3.7; after the last door input
            // may stay off.
            RunUntil(() => door.transform.GetChild(1).localPosition == new Vector3(3.3f, 0.1f, 0) && (InputOn || d == 2), 10f, "door " + d);
            Near(-3.7f, 0.1f, door.transform.GetChild(0).localPosition);
            Assert.All(Bars(door), b => Assert.False(b.gameObject.activeSelf));
            // Opening a door enables the next door's bars.
            if (d < 2) Assert.All(Bars(s.doorS[d + 1]), b => Assert.True(b.GetComponent<BoxCollider2D>().enabled));
        }
        RunUntil(() => ActiveScene == "ASC_Scene143_4", 10f, "ASC_Scene143_4");
        Assert.Equal(ads + 1, AdManager.Instance.popAdRequests);
    }

    // ---- ASC_GrassClick ----

    [Fact]
    public void TappingTheGrassPlaysItsAnimationOnceThenGoesBackToTheFormerOne()
    {
        ASC_GrassClick grass = null;
        Load("ASC_Scene140", () =>
        {
            MainCamera();
            grass = Tappable("grass", 2, -3).AddComponent<ASC_GrassClick>();
            grass.anima_name = "grass_shake";
            // The armature rests on grass_idle and the tap plays grass_shake.
            Armature("grass_armature", grass.transform).animationName = "grass_idle";
        });
        Engine.Tap("grass");
        Assert.Equal("grass_shake", grass.GetComponentInChildren<DragonBones.UnityArmatureComponent>().animation.lastAnimationName);
        // The collider turns off during the shake, so the second tap is ignored and the shake is
        // logged once.
        Assert.False(grass.GetComponent<BoxCollider2D>().enabled);
        Engine.Tap("grass");
        Assert.Equal(1, Count("armature grass_armature: grass_shake"));
        RunUntil(() => grass.GetComponent<BoxCollider2D>().enabled, 2f, "the grass again");
        // With the collider back on, the last log entry is the return to grass_idle.
        Assert.Equal("armature grass_armature: grass_idle", Engine.Shown.Last());
    }
}
