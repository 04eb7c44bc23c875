/*
 * Drives the scene scripts of the mixed chapter's later half, from the combination lock through
 * the five doors and the number soldiers to the closing scene, by way of the test Engine. Builders
 * such as BuildLock, BuildDoors, BuildBattle and BuildEnding create each scene's objects under the
 * names and child orders the script reads, and are passed to Load so the objects exist when the
 * scene starts. Each test fixes Unity's random seed, waits with RunUntil for the shared input flag
 * or some object state, taps or drags by name or position, and asserts on object state and on
 * Engine.Shown, an ordered log of entries such as "sound Opendooraudio" or "armature Pirate:
 * run1". The two problem formulas are also drawn hundreds of times on their own to check the
 * answers each level can produce.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The mixed chapter from the lock to the end: the lock (143_4), the five doors (143_5),
/// the number soldiers (144) and the closing scene (145), with the problem rules of 143_4 and
/// 143_5.</summary>
public class MixedBattleTests : SceneTest
{
    /// <summary>
    /// Sprite d of this array is named num_d, so a sprite's index equals the digit that Digit reads
    /// back from its name; the lock, slate and battle scripts are handed this array and the tests
    /// decode what they display.
    /// </summary>
    readonly Sprite[] digits = Enumerable.Range(0, 10).Select(d => Spr("num_" + d)).ToArray();
    /// <summary>
    /// The scripts get these two sign sprites; Solve tells them apart by the name add, Round by
    /// reference to add.
    /// </summary>
    readonly Sprite add = Spr("add"), sub = Spr("sub");

    /// <summary>
    /// A 1×1 sprite with no texture, used only for its name, which the decoding helpers read.
    /// </summary>
    static Sprite Spr(string name)
    {
        Sprite s = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
        s.name = name;
        return s;
    }
    static Sprite SpriteOf(GameObject go) { return go.GetComponent<SpriteRenderer>().sprite; }
    /// <summary>
    /// Reads the last character of the sprite name as a digit, so num_7 gives '7' - '0' = 7; it
    /// only has meaning for the num_ sprites.
    /// </summary>
    static int Digit(Sprite s) { return s.name[s.name.Length - 1] - '0'; }
    /// <summary>
    /// True while the game manager's shared input flag is set; most waits poll it to know when the
    /// scene takes the next tap or drag.
    /// </summary>
    static bool InputOn { get { return MelsatroGameManager.getInstance().ephemeralData.b_input; } }

    /// <summary>
    /// A named object with an empty SpriteRenderer for the script under test to fill.
    /// </summary>
    static GameObject Rend(string name, Transform parent, float x = 0, float y = 0)
    {
        GameObject go = Obj(name, x, y, parent);
        go.AddComponent<SpriteRenderer>();
        return go;
    }
    /// <summary>A number of up to two digits: child 0 the ones, child 1 the tens.</summary>
    static GameObject Pair(string name, Transform parent, float y = 0)
    {
        GameObject go = Obj(name, 0, y, parent);
        Rend("ones", go.transform);
        Rend("tens", go.transform);
        return go;
    }
    /// <summary>
    /// Decodes a Pair: a null tens sprite means one digit, so tens num_1 with ones num_2 gives 12,
    /// while tens null with ones num_6 gives 6.
    /// </summary>
    static int NumberOn(GameObject pair)
    {
        Sprite tens = SpriteOf(pair.transform.GetChild(1).gameObject);
        return (tens == null ? 0 : Digit(tens) * 10) + Digit(SpriteOf(pair.transform.GetChild(0).gameObject));
    }
    /// <summary>The problem as the player reads it: left, sign, right.</summary>
    static int Solve(GameObject l, GameObject sign, GameObject r)
    {
        // Any sign whose sprite is not named add counts as minus: 9, add, 3 gives 12 and 9, sub, 3
        // gives 6.
        return NumberOn(l) + (SpriteOf(sign).name == "add" ? 1 : -1) * NumberOn(r);
    }
    static void At(Vector2 expected, GameObject go)
    {
        // Only x and y are compared, since the cast to Vector2 drops z; the message names the
        // object and both positions.
        Assert.True(expected == (Vector2)go.transform.position, go.name + " at " + go.transform.position + ", not " + expected);
    }
    static GameObject Hidden(string name)
    {
        GameObject go = Obj(name);
        go.SetActive(false);
        return go;
    }
    /// <summary>
    /// The armature is named after the actor unless another name is given, as BuildEnding does for
    /// Num0 with s0; Armatures filters the log by that armature name.
    /// </summary>
    static GameObject Actor(string name, float x, float y, string armature = null)
    {
        GameObject go = Obj(name, x, y);
        Armature(armature ?? name, go.transform);
        return go;
    }
    static void Anim(GameObject go, bool enabled)
    {
        go.AddComponent<Animator>().enabled = enabled;
    }
    static void Sources(MonoBehaviour s, float seconds, params string[] fields)
    {
        // Each name must be a public field of the script's type, because GetField looks it up by
        // name and SetValue would fail on a null result; every field gets a source named after
        // itself, so the log reads e.g. sound Opendooraudio.
        foreach (string f in fields) s.GetType().GetField(f).SetValue(s, Source(s.gameObject, f, seconds));
    }
    static void Clips(MonoBehaviour s, float seconds, params string[] fields)
    {
        // Same reflection lookup as Sources, filling AudioClip fields with clips of the given
        // length, each named after its field.
        foreach (string f in fields) s.GetType().GetField(f).SetValue(s, Clip(f, seconds));
    }
    static void RayCastAndCamera()
    {
        // Every scene builder starts with this ray-cast object and a main camera before creating
        // the scene's objects.
        new GameObject("Melsatro_RayCast").AddComponent<Melsatro_RayCast>();
        MainCamera();
    }
    /// <summary>
    /// Returns, in log order, the animation names played on one armature: the entry "armature
    /// Pirate: run1" yields run1.
    /// </summary>
    List<string> Armatures(string who) { return Engine.Shown.Where(s => s.StartsWith("armature " + who + ": ")).Select(s => s.Substring(s.IndexOf(": ") + 2)).ToList(); }

    // ---- the problem rules ----

    void Parts(Transform t, out GameObject l, out GameObject sign, out GameObject r)
    {
        // Children are made in the order l, sign, r, so they sit at child indexes 0, 1 and 2 of
        // the holder, which the lock test reads back by index.
        l = Pair("l", t);
        sign = Rend("sign", t);
        r = Pair("r", t);
    }
    ASC_formula143_4 LockProblem(Transform parent)
    {
        // Each problem gets its own child named talk, so three calls on TalkKuang leave three
        // problems at its children 0 to 2.
        ASC_formula143_4 f = Obj("talk", 0, 0, parent).AddComponent<ASC_formula143_4>();
        Parts(f.transform, out f.divisor_l, out f.AddorSub, out f.divisor_r);
        f.addSprite = add; f.subSprite = sub; f.NumSprites = digits;
        return f;
    }

    [Fact]
    public void LockProblemsShowWhatTheyAskAndTheirAnswersFitOneWheelDigit()
    {
        // A fixed seed makes the 400 draws per level repeatable, so the exact answer sets below
        // are reached.
        Random.InitState(7);
        // The exact answers each level must produce: Simple 0 to 5, Medium 0 to 9, Troubles 1 to
        // 9, all single digits one wheel can show.
        var expected = new Dictionary<Difficulty, int[]> {
            { Difficulty.Simple, Enumerable.Range(0, 6).ToArray() },
            { Difficulty.Medium, Enumerable.Range(0, 10).ToArray() },
            { Difficulty.Troubles, Enumerable.Range(1, 9).ToArray() } };
        ASC_formula143_4 f = LockProblem(null);
        foreach (var level in expected)
        {
            ASC_DifficultyChoice.cur_difficulty = level.Key;
            var answers = new HashSet<int>();
            for (int n = 0; n < 400; n++)
            {
                f.RandomDivisor();
                // The answer the script reports must equal the problem its sprites display, read
                // as the player would.
                Assert.Equal(f.GetVaule(), Solve(f.divisor_l, f.AddorSub, f.divisor_r));
                answers.Add(f.GetVaule());
            }
            // The sorted set is compared whole, so an answer outside the range fails as surely as
            // one never drawn.
            Assert.Equal(level.Value, answers.OrderBy(a => a).ToArray());
        }
    }

    ASC_formula143_5 SlateProblem(Transform parent)
    {
        // Unlike LockProblem, the formula goes on the given object itself, so the slate holds l,
        // sign and r as its own children.
        ASC_formula143_5 f = parent.gameObject.AddComponent<ASC_formula143_5>();
        Parts(f.transform, out f.divisor_l, out f.AddorSub, out f.divisor_r);
        f.addSprite = add; f.subSprite = sub; f.NumSprites = digits;
        return f;
    }

    [Fact]
    public void SlateProblemsAlwaysComeToTheirDoorNumber()
    {
        Random.InitState(3);
        // The manager is kept disabled; it serves only to hold the door numbers and the index that
        // each drawn slate is expected to answer.
        ASC_Scene143_5 manager = new GameObject("Manager").AddComponent<ASC_Scene143_5>();
        manager.enabled = false;
        // Door numbers tried per level: 1 to 5 on Simple and Medium, 6 to 11 on Troubles.
        var levels = new[] { (Difficulty.Simple, 1, 5), (Difficulty.Medium, 1, 5), (Difficulty.Troubles, 6, 11) };
        foreach (var (level, min, max) in levels)
        {
            ASC_DifficultyChoice.cur_difficulty = level;
            for (int door = min; door <= max; door++)
            {
                // With door slot 2 set and _index pointing at it, each of the 40 slates drawn must
                // come to that number, both by GetVaule and by its sprites.
                manager.Out_iDoorNums[2] = door;
                manager._index = 2;
                ASC_formula143_5 f = SlateProblem(Obj("slate").transform);
                for (int n = 0; n < 40; n++)
                {
                    f.RandomDivisor();
                    Assert.Equal(door, f.GetVaule());
                    Assert.Equal(door, Solve(f.divisor_l, f.AddorSub, f.divisor_r));
                }
            }
        }
    }

    // ---- ASC_Scene143_4: the combination lock ----

    ASC_Scene143_4 BuildLock()
    {
        RayCastAndCamera();
        ASC_Scene143_4 s = new GameObject("Manager").AddComponent<ASC_Scene143_4>();
        s.dog_b = Actor("dog_b", -5f, -3.4f);
        s.HandPath = Hidden("HandPath");
        s.Handpoint = Hidden("Handpoint");
        s.FeatureMg = Obj("FeatureMg");
        Anim(s.FeatureMg, false);
        s.TalkKuang = Obj("TalkKuang");
        // Three problems become TalkKuang's children 0 to 2, one per wheel from left to right; the
        // test solves them in that order.
        for (int i = 0; i < 3; i++) LockProblem(s.TalkKuang.transform);
        s.TalkKuang.SetActive(false);
        string[] wheels = { "L", "C", "R" };
        // Wheel colliders numL, numC and numR at x -2, 0 and 2, disabled until the script turns
        // them on; the test waits for all three.
        s.NumBoxColliders = wheels.Select((w, i) => Tappable("num" + w, i * 2 - 2, 2)).Select(go => go.GetComponent<BoxCollider2D>()).ToArray();
        foreach (BoxCollider2D c in s.NumBoxColliders) c.enabled = false;
        // Each wheel gets ten digit objects, digit i placed at y = 2 - 0.2i and showing sprite i.
        GameObject[][] nums = wheels.Select(w => digits.Select((d, i) => Rend("digit" + w, null, 6, 2 - i * 0.2f)).ToArray()).ToArray();
        foreach (GameObject[] wheel in nums) for (int d = 0; d < 10; d++) wheel[d].GetComponent<SpriteRenderer>().sprite = digits[d];
        s.NumsL = nums[0]; s.NumsC = nums[1]; s.NumsR = nums[2];
        s.Lock = Tappable("lock", 0, -1);
        s.Lock.AddComponent<SpriteRenderer>();
        // Three renderers under the lock, shown0 to shown2; after the unlock the test reads the
        // digits they display as children 0 to 2.
        for (int i = 0; i < 3; i++) Rend("shown" + i, s.Lock.transform);
        s.Door = Obj("Door");
        Anim(s.Door, false);
        s.BookBag = Hidden("BookBag");
        s.clickparticle = Particle("clickparticle");
        s.rightparticle = Particle("rightparticle");
        Sources(s, 0.1f, "clickaudio1", "clickaudio2", "rightaudio", "stoneDownaudio", "Opendooraudio");
        Clips(s, 0.1f, "asVoice33", "asVoice34");
        return s;
    }

    [Fact]
    public void TurningTheThreeWheelsToTheAnswersOpensTheDoorAndLoadsTheFiveDoors()
    {
        ASC_DifficultyChoice.cur_difficulty = Difficulty.Simple;
        Random.InitState(11);
        int ads = AdManager.Instance.popAdRequests;
        ASC_Scene143_4 s = null;
        Load("ASC_Scene143_4", () => s = BuildLock());
        // The tap hint appears once input opens; the first tap goes to the lock and hides it.
        RunUntil(() => InputOn && s.Handpoint.activeSelf, 10f, "the tap hint");

        Engine.Tap("lock");
        Assert.False(s.Handpoint.activeSelf);
        RunUntil(() => InputOn && s.NumBoxColliders.All(c => c.enabled), 10f, "the wheels");
        Assert.True(s.TalkKuang.activeSelf && s.HandPath.activeSelf && s.BookBag.activeSelf);
        // The three problems' answers, read from each talk object's children l, sign and r, in
        // wheel order.
        int[] answers = Enumerable.Range(0, 3).Select(i => s.TalkKuang.transform.GetChild(i).gameObject)
            .Select(t => Solve(t.transform.GetChild(0).gameObject, t.transform.GetChild(1).gameObject, t.transform.GetChild(2).gameObject)).ToArray();
        // The test requires one answer above 4 and one below, so both drag directions are
        // exercised under seed 11 on Simple.
        Assert.Contains(answers, a => a > 4);
        Assert.Contains(answers, a => a < 4);

        string[] wheels = { "numL", "numC", "numR" };
        for (int w = 0; w < 3; w++)
        {
            // Each wheel is taken to start at 4 and to move one digit per drag: an answer of 7
            // takes three upward drags, 1 takes three downward ones, 4 takes none.
            for (int k = 0; k < System.Math.Abs(answers[w] - 4); k++)
            {
                // Until every wheel is set, no ad request is made and the door's animator stays
                // off.
                Assert.Equal(ads, AdManager.Instance.popAdRequests);
                Assert.False(s.Door.GetComponent<Animator>().enabled);
                Vector3 from = Engine.PointOn(wheels[w]);
                Engine.Drag(from, from + new Vector3(0, answers[w] > 4 ? 0.5f : -0.5f, 0), 5);
                Engine.Run(0.2f);
            }
            // The drag hint is gone once a wheel has been turned.
            Assert.False(s.HandPath.activeSelf);
        }
        // With all three wheels on their answers, a tap on the left wheel must be followed by the
        // ad request.
        Engine.Tap("numL");
        RunUntil(() => AdManager.Instance.popAdRequests == ads + 1, 15f, "the ad request");

        // The lock's shown digits must equal the three answers in wheel order.
        Assert.Equal(answers, Enumerable.Range(0, 3).Select(i => Digit(SpriteOf(s.Lock.transform.GetChild(i).gameObject))).ToArray());
        Assert.True(s.Door.GetComponent<Animator>().enabled);
        Assert.False(s.BookBag.activeSelf);
        Assert.Contains("sound Opendooraudio", Engine.Shown);
        RunUntil(() => ActiveScene == "ASC_Scene143_5", 3f, "the next scene");
        Assert.Empty(Engine.Errors);
    }

    // ---- ASC_Scene143_5: the five doors ----

    ASC_Scene143_5 BuildDoors()
    {
        RayCastAndCamera();
        ASC_Scene143_5 s = new GameObject("Manager").AddComponent<ASC_Scene143_5>();
        s.dog_b = Actor("dog_b", -3.2f, -3.9f);
        s.dog_z = Actor("dog_z", 0, -4);
        s.dog_z.SetActive(false);
        s.Captain = Actor("Captain", 0, 0);
        s.Captain.transform.GetChild(0).localPosition = new Vector3(-2.4f, -0.17f, 0);
        s.Pirate = Actor("Pirate", -0.7f, -3.4f);
        s.Pirate.transform.GetChild(0).localPosition = new Vector3(0, -0.1f, 0);
        // The slate template: a tappable with a renderer and the problem parts, registered as the
        // prefab the script places under slatePos.
        GameObject slate = Tappable("slate", 0, 0);
        slate.AddComponent<SpriteRenderer>();
        SlateProblem(slate.transform);
        s.slatePrefab = Engine.Asset(slate);
        s.slatePos = Obj("slatePos", 0, -3);
        // Five doors at x -4 to 4 in steps of 2; each holds its slot as child 0 and its number
        // Pair as child 1, the indexes DragSlate and DoorNumbers read.
        s.DoorS = Enumerable.Range(0, 5).Select(i => Obj("door" + i, i * 2 - 4, 2)).ToArray();
        foreach (GameObject door in s.DoorS)
        {
            Anim(door, false);
            Obj("slot", 0, 0, door.transform);
            Pair("number", door.transform, 1);
        }
        s.Sprites = digits;
        s.PanelMask = Obj("PanelMask");
        Anim(s.PanelMask, true);
        s.BookBag = Hidden("BookBag");
        GameObject stone = Obj("stone");
        // The stone template starts with its mover off; the wrong-slate test finds its clone by
        // the name stone(Clone).
        stone.AddComponent<ASC_StoneMove>().enabled = false;
        s.stonePrefab = Engine.Asset(stone);
        s.clickparticle = Particle("clickparticle");
        s.rightparticle = Particle("rightparticle");
        Sources(s, 0.1f, "clickaudio1", "rightaudio", "stoneDownaudio", "Opendooraudio");
        Clips(s, 0.1f, "asVoice34", "asVoice35", "asVoice36", "asVoice37", "asVoice38", "BigCaptainVoice1", "BigCaptainVoice2",
            "BigCaptainVoice3", "BigCaptainVoice4", "asVoice49", "aVoice58");
        return s;
    }

    /// <summary>Waits for the next slate, reads its problem and the door numbers, and drags it onto
    /// the door with its answer (or, when wrong, onto another door); returns that door.</summary>
    static GameObject DragSlate(ASC_Scene143_5 s, bool right)
    {
        // Waits for input and for exactly one slate under slatePos, then steps one more frame
        // before reading its problem.
        RunUntil(() => InputOn && s.slatePos.transform.childCount == 1, 20f, "a slate");
        Engine.Step();
        ASC_formula143_5 f = s.slatePos.transform.GetChild(0).GetComponent<ASC_formula143_5>();
        int answer = Solve(f.divisor_l, f.AddorSub, f.divisor_r);
        // With right set, picks the first door whose number equals the answer; with right cleared,
        // the first whose number differs.
        GameObject door = s.DoorS.First(d => (NumberOn(d.transform.GetChild(1).gameObject) == answer) == right);
        Engine.Drag(f.transform.position, door.transform.position);
        return door;
    }

    [Fact]
    public void SlatesOnTheirDoorsOpenAllFiveAndTheCaptainSceneLeadsToTheSoldiers()
    {
        ASC_DifficultyChoice.cur_difficulty = Difficulty.Medium;
        Random.InitState(5);
        ASC_Scene143_5 s = null;
        Load("ASC_Scene143_5", () => s = BuildDoors());
        for (int n = 0; n < 5; n++)
        {
            GameObject door = DragSlate(s, true);
            // Each right slate starts its door's animator, lands as the only child of the door's
            // slot and leaves its own first child inactive.
            Assert.True(door.GetComponent<Animator>().enabled);
            Transform slot = door.transform.GetChild(0);
            Assert.Equal(1, slot.childCount);
            Assert.False(slot.GetChild(0).GetChild(0).gameObject.activeSelf);
        }
        // On Medium the doors show each of 1 to 5 once.
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, s.DoorS.Select(d => NumberOn(d.transform.GetChild(1).gameObject)).OrderBy(x => x).ToArray());
        RunUntil(() => ActiveScene == "ASC_Scene144", 30f, "the soldiers' scene");
        Assert.Contains("armature Captain: talk_angry", Engine.Shown);
        // No wrong drop happened, so no stone fell.
        Assert.DoesNotContain("sound stoneDownaudio", Engine.Shown);
        Assert.Empty(Engine.Errors);
    }

    static int[] DoorNumbers(ASC_Scene143_5 s) { return s.DoorS.Select(d => NumberOn(d.transform.GetChild(1).gameObject)).ToArray(); }

    [Fact]
    public void AWrongSlateDropsTheStoneClearsTheSlatesAsksForAnAdAndDrawsNewNumbers()
    {
        ASC_DifficultyChoice.cur_difficulty = Difficulty.Simple;
        Random.InitState(2);
        int ads = AdManager.Instance.popAdRequests;
        ASC_Scene143_5 s = null;
        Load("ASC_Scene143_5", () => s = BuildDoors());
        // One door is opened first so the test can check that a later mistake closes it again.
        GameObject opened = DragSlate(s, true);
        for (int n = 1; n <= 2; n++)
        {
            // Numbers before the mistake, compared afterwards to show a new draw.
            int[] before = DoorNumbers(s);
            GameObject wrong = DragSlate(s, false);
            Assert.Contains("sound stoneDownaudio", Engine.Shown);
            // A stone clone falls, and input stays off until the scene resets.
            Assert.NotNull(GameObject.Find("stone(Clone)"));
            Assert.False(InputOn);
            RunUntil(() => InputOn, 10f, "the next slate");
            // Both the opened door's slot and the wrong door's slot are emptied, and the opened
            // door returns to its Close state.
            Assert.Equal(0, opened.transform.GetChild(0).childCount);
            Assert.Equal(0, wrong.transform.GetChild(0).childCount);
            Assert.Equal("Close", opened.GetComponent<Animator>().stateName);
            // Each mistake adds one ad request: n in all after the nth.
            Assert.Equal(ads + n, AdManager.Instance.popAdRequests);
            Assert.True(s.BookBag.activeSelf);
            Assert.NotEqual(before, DoorNumbers(s));
        }
        // aVoice58 plays only once over the two mistakes, while dog_z jumps at the stone both
        // times.
        Assert.Single(Engine.Shown, "sound aVoice58");
        Assert.Equal(new[] { "jump_stone", "jump_stone" }, Armatures("dog_z"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void OnTroublesTheDoorsShowSixToElevenAndAWrongSlateBringsNoBookBag()
    {
        ASC_DifficultyChoice.cur_difficulty = Difficulty.Troubles;
        Random.InitState(4);
        ASC_Scene143_5 s = null;
        Load("ASC_Scene143_5", () => s = BuildDoors());
        var seen = new HashSet<int>();
        // Four wrong drops, each followed by five distinct numbers; under seed 4 their union
        // covers every number from 6 to 11.
        for (int n = 0; n < 4; n++)
        {
            DragSlate(s, false);
            RunUntil(() => InputOn, 10f, "the next slate");
            Assert.Equal(5, DoorNumbers(s).Distinct().Count());
            seen.UnionWith(DoorNumbers(s));
        }
        Assert.Equal(Enumerable.Range(6, 6), seen.OrderBy(x => x));
        // On Troubles a mistake neither shows the book bag nor plays aVoice58.
        Assert.False(s.BookBag.activeSelf);
        Assert.DoesNotContain("sound aVoice58", Engine.Shown);
        Assert.Empty(Engine.Errors);
    }

    // ---- ASC_Scene144: the number soldiers ----

    static readonly Vector2[] slots = { new Vector2(2.37f, -0.8f), new Vector2(4.82f, -0.9f), new Vector2(6.68f, -2.0f) };

    ASC_Scene144 BuildBattle()
    {
        RayCastAndCamera();
        ASC_Scene144 s = new GameObject("Manager").AddComponent<ASC_Scene144>();
        s.dog_c = Actor("dog_c", 0, -2);
        s.dog_ce = Actor("dog_ce", 1.5f, -2.25f);
        s.dog_ce.SetActive(false);
        s.Captain = Actor("Captain", -4.25f, -2.32f);
        s.Pirate = Actor("Pirate", 3f, -2.8f);
        s.chest = Obj("chest", 0, 0, s.Pirate.transform);
        s.blood = Obj("blood", -2.4f, 0);
        s.blood.AddComponent<Melsatro_Blood>();
        // The fill is the blood bar's child 0, whose x scale the battle test reads.
        Rend("fill", s.blood.transform);
        s.blood.SetActive(false);
        // Start positions of soldiers 0, 3, 4 and 7; every other soldier begins at (11, -2).
        var start = new Dictionary<int, Vector2> { { 0, new Vector2(5.2f, -1.56f) }, { 3, new Vector2(6f, -1.3f) }, { 4, new Vector2(7f, -2.2f) }, { 7, new Vector2(3f, -1.23f) } };
        s.SoldierNum = Enumerable.Range(0, 10).Select(d =>
        {
            GameObject go = Tappable("Num" + d, start.ContainsKey(d) ? start[d].x : 11, start.ContainsKey(d) ? start[d].y : -2);
            // Each soldier carries the parabolic mover, an armature named s plus its digit, and a
            // hidden mark child.
            go.AddComponent<ASC_IParabolicTo>();
            Armature("s" + d, go.transform);
            Obj("mark", 0, 0, go.transform).SetActive(false);
            return go;
        }).ToArray();
        s.PanelMask = Obj("PanelMask");
        Anim(s.PanelMask, true);
        s.Panel = Obj("Panel", 0, 3);
        s.Minuendnum = Rend("Minuendnum", s.Panel.transform);
        s.symbol = Rend("symbol", s.Panel.transform);
        s.Subtractounum = Rend("Subtractounum", s.Panel.transform);
        s.SpriteNums = digits; s.addSprite = add; s.subSprite = sub;
        s.clickparticle = Particle("clickparticle");
        s.SwordAttackParticle = Particle("SwordAttackParticle");
        Sources(s, 0.1f, "clickaudio", "jumpdownaudio", "attackaudio1", "attackaudio2", "attackaudio3", "attackaudio4", "attackaudio5",
            "Num8attackaudio", "PirateDeath", "captainShoushang", "backaudio1", "backaudio2");
        Clips(s, 0.1f, "BigCaptainVoice5", "BigCaptainVoice7", "BigCaptainVoice8", "asVoice41", "asVoice42",
            "NumsoldiderVoice1", "NumsoldiderVoice2", "NumsoldiderVoice3", "NumsoldiderVoice4", "Runing");
        // These two clips are made 2 seconds long, all others 0.1.
        Clips(s, 2f, "asVoice39", "BigCaptainVoice6");
        return s;
    }

    /// <summary>Waits for the round, reads the problem off the panel and checks the three soldiers
    /// on show: the answer in the middle, its neighbours (8 and 7 for 9) on either side. Returns the
    /// soldiers from the left slot to the right.</summary>
    int[] Round(ASC_Scene144 s)
    {
        RunUntil(() => InputOn, 60f, "the round");
        Assert.True(s.Panel.activeSelf);
        bool adding = SpriteOf(s.symbol) == add;
        // Adding 3 and 4 gives 7; subtracting 2 from 6 gives 4.
        int answer = Digit(SpriteOf(s.Minuendnum)) + (adding ? 1 : -1) * Digit(SpriteOf(s.Subtractounum));
        // Answers must lie between 2 and 9 when adding and between 2 and 4 when subtracting.
        Assert.InRange(answer, 2, adding ? 9 : 4);
        // Neighbours on either side: answer 5 puts soldiers 4, 5, 6 in the slots; 9 has no 10
        // beside it, so 8, 9, 7 are expected.
        int[] shown = answer == 9 ? new[] { 8, 9, 7 } : new[] { answer - 1, answer, answer + 1 };
        for (int i = 0; i < 3; i++) At(slots[i], s.SoldierNum[shown[i]]);
        return shown;
    }

    [Fact]
    public void RightSoldiersBeatThreePiratesAndTheCaptainAndTheDogIsRescued()
    {
        Random.InitState(8);
        int ads = AdManager.Instance.popAdRequests;
        ASC_Scene144 s = null;
        Load("ASC_Scene144", () => s = BuildBattle());
        Transform fill = s.blood.transform.GetChild(0);
        // Seven rounds: pirates in rounds 0 to 2, then the Captain from round 3, with round 4
        // answered wrongly on purpose.
        for (int r = 0; r < 7; r++)
        {
            int[] shown = Round(s);
            // The health bar shows from round 3 on and is hidden before.
            Assert.Equal(r >= 3, s.blood.activeSelf);
            // Fill at the start of rounds 3 to 6: 1, then 2/3 after one right answer, still 2/3
            // after the wrong round 4, then 1/3, and 0 at the end, three hits in all.
            if (r >= 3) Assert.Equal(new[] { 1f, 2 / 3f, 2 / 3f, 1 / 3f }[r - 3], fill.localScale.x, 4);
            if (r == 4)
            {
                // Taps the right-slot soldier, never the answer, and expects all three shown
                // soldiers to die; 7 and 8 play death, any other d plays d followed by death.
                Engine.Tap("Num" + shown[2]);
                RunUntil(() => InputOn, 30f, "the captain's blow");
                Assert.All(shown, d => Assert.Contains(d == 7 || d == 8 ? "death" : d + "death", Armatures("s" + d)));
                continue;
            }
            GameObject soldier = s.SoldierNum[shown[1]];
            Vector3 from = soldier.transform.position;
            Engine.Tap("Num" + shown[1]);
            float top = from.y;
            // Tracks the highest y over 50 frames; a peak above 0.5 shows the soldier leaps in an
            // arc rather than sliding.
            for (int f = 0; f < 50; f++) { Engine.Step(); top = System.Math.Max(top, soldier.transform.position.y); }
            Assert.True(top > 0.5f, "the soldier leaps in an arc");
            // Landing point: y -2.5 against pirates, -2 against the Captain.
            At(new Vector2(0, r < 3 ? -2.5f : -2f), soldier);
            // The soldier must come back exactly to where it started.
            RunUntil(() => soldier.transform.position == from, 10f, "the leap back");
        }
        RunUntil(() => AdManager.Instance.popAdRequests == ads + 1, 30f, "the ad request");
        // Pirate death animations in order death1, death2, death3.
        Assert.Equal(new[] { "death1", "death2", "death3" }, Armatures("Pirate").Where(a => a.StartsWith("death")));
        Assert.Equal(3, Armatures("Captain").Count(a => a == "hit"));
        Assert.Single(Armatures("Captain"), "attack");
        Assert.False(s.blood.activeSelf);
        Assert.Equal(0f, fill.localScale.x);
        // After the battle dog_c ends at (1.78, -2.25) and its last animation is stand.
        At(new Vector2(1.78f, -2.25f), s.dog_c);
        Assert.Equal("stand", Armatures("dog_c").Last());
        Assert.Contains("sound asVoice42", Engine.Shown);
        RunUntil(() => ActiveScene == "ASC_Scene145", 3f, "the closing scene");
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AWrongSoldierIsKilledByThePirateWhoStaysForTheNextRound()
    {
        Random.InitState(9);
        ASC_Scene144 s = null;
        Load("ASC_Scene144", () => s = BuildBattle());
        int[] shown = Round(s);
        // Log length before the tap, so ShownSince returns only entries the wrong answer caused.
        int seen = Engine.Shown.Count;
        Engine.Tap("Num" + shown[0]);
        RunUntil(() => InputOn, 30f, "the next round");
        List<string> pirate = ShownSince(seen).Where(x => x.StartsWith("armature Pirate")).ToList();
        // The first four Pirate entries after a wrong tap: run1, attack1, run1, 1stand.
        Assert.Equal(new[] { "armature Pirate: run1", "armature Pirate: attack1", "armature Pirate: run1", "armature Pirate: 1stand" }, pirate.Take(4));
        Assert.Contains(shown[0] == 7 || shown[0] == 8 ? "death" : shown[0] + "death", Armatures("s" + shown[0]));
        Assert.Contains("armature Captain: command", ShownSince(seen));
        // The pirate ends at (-2.4, -2.8) and stays for the next round.
        At(new Vector2(-2.4f, -2.8f), s.Pirate);

        shown = Round(s);
        Engine.Tap("Num" + shown[1]);
        RunUntil(() => InputOn, 30f, "the next pirate");
        // Only one pirate has died, the one that survived round 1 and was beaten in round 2.
        Assert.Equal(new[] { "death1" }, Armatures("Pirate").Where(a => a.StartsWith("death")));
        Assert.Empty(Engine.Errors);
    }

    // ---- ASC_Scene145: the closing scene ----

    ASC_Scene145 BuildEnding()
    {
        RayCastAndCamera();
        ASC_Scene145 s = new GameObject("Manager").AddComponent<ASC_Scene145>();
        s.dog_b = Actor("dog_b", -3, -2);
        // Num0 uses the s0 armature.
        s.Num0 = Actor("Num0", -1, -2, "s0");
        s.bg1 = Obj("bg1");
        Rend("bg1front", s.bg1.transform);
        s.bg = Obj("bg");
        s.bg.AddComponent<AudioSource>();
        // These four start with their animators off.
        foreach (GameObject go in new[] { s.dog_b, s.Num0, s.bg1, s.bg }) Anim(go, false);
        s.dog_z = Actor("dog_z", 2, -2);
        s.dog_z.SetActive(false);
        s.box = Obj("box");
        s.isle2 = Obj("isle2");
        s.mountain = Actor("mountain", 4, 0);
        s.HintPoint = Hidden("HintPoint");
        s.starparticle = Hidden("starparticle");
        s.clickparticle = Particle("clickparticle");
        Sources(s, 0.1f, "clickaudio");
        Clips(s, 0.1f, "asVoice43", "asVoice44", "asVoice45", "asVoice46", "asVoice47", "MountainVoice1", "MountainVoice3", "isleshowing");
        GameObject light = Tappable("light", 0, -2.2f);
        light.AddComponent<SpriteRenderer>();
        // The light bobs with speed 1 from y -2.2; the test measures how far it moves.
        light.AddComponent<ASC_GameObject_UpDown>().moveSpeed = 1;
        return s;
    }

    [Fact]
    public void TappingTheBobbingLightRevealsTheIslandAndGoesBackToSelect()
    {
        ASC_Scene145 s = null;
        Load("ASC_Scene145", () => s = BuildEnding());
        GameObject light = GameObject.Find("light");
        // Starting values chosen so the samples replace them: low starts at 0, above the light,
        // and high at -5, below it.
        float low = 0, high = -5;
        // Samples every frame until input opens, capped at 60 seconds of game time.
        while (!InputOn && Time.time < 60)
        {
            Engine.Step();
            low = System.Math.Min(low, light.transform.position.y);
            high = System.Math.Max(high, light.transform.position.y);
        }
        Assert.True(InputOn && s.HintPoint.activeSelf);
        // The bob spans -2.2 to -1.7, half a unit, checked to three decimals.
        Assert.Equal(-2.2f, low, 3);
        Assert.Equal(-1.7f, high, 3);
        // The background's audio source has been removed by the time input opens.
        Assert.Null(s.bg.GetComponent<AudioSource>());

        Engine.Tap("light");
        Assert.False(s.HintPoint.activeSelf);
        // After the tap the background reaches the befauleIsle state, and the light, bg1front and
        // dog_b are hidden.
        RunUntil(() => s.bg.GetComponent<Animator>().stateName == "befauleIsle", 5f, "the isle");
        Assert.False(light.activeSelf || s.bg1.transform.GetChild(0).gameObject.activeSelf || s.dog_b.activeSelf);
        // The light ends at (0, -2.7) and fully transparent.
        At(new Vector2(0, -2.7f), light);
        Assert.Equal(0f, light.GetComponent<SpriteRenderer>().color.a);
        // dog_z showing marks the dog's last line; the star particles and MountainVoice3 come with
        // it, then MelsatroSelect loads.
        RunUntil(() => s.dog_z.activeSelf, 10f, "the dog's last line");
        Assert.True(s.starparticle.activeSelf);
        Assert.Contains("sound MountainVoice3", Engine.Shown);
        RunUntil(() => ActiveScene == "MelsatroSelect", 3f, "the select scene");
        Assert.Empty(Engine.Errors);
    }
}
