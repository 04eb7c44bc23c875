using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Mixed chapter, part 2: the lock (143_4), the five doors (143_5), the number soldiers
/// (144) and the closing scene (145), with the problem rules of 143_4 and 143_5.</summary>
public class MixedBattleTests : SceneTest
{
    readonly Sprite[] digits = Enumerable.Range(0, 10).Select(d => Spr("num_" + d)).ToArray();
    readonly Sprite add = Spr("add"), sub = Spr("sub");

    static Sprite Spr(string name)
    {
        Sprite s = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
        s.name = name;
        return s;
    }
    static Sprite SpriteOf(GameObject go) { return go.GetComponent<SpriteRenderer>().sprite; }
    static int Digit(Sprite s) { return s.name[s.name.Length - 1] - '0'; }
    static bool InputOn { get { return MelsatroGameManager.getInstance().ephemeralData.b_input; } }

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
    static int NumberOn(GameObject pair)
    {
        Sprite tens = SpriteOf(pair.transform.GetChild(1).gameObject);
        return (tens == null ? 0 : Digit(tens) * 10) + Digit(SpriteOf(pair.transform.GetChild(0).gameObject));
    }
    /// <summary>The problem as the player reads it: left, sign, right.</summary>
    static int Solve(GameObject l, GameObject sign, GameObject r)
    {
        return NumberOn(l) + (SpriteOf(sign).name == "add" ? 1 : -1) * NumberOn(r);
    }
    static GameObject Hidden(string name, float x = 0, float y = 0)
    {
        GameObject go = Obj(name, x, y);
        go.SetActive(false);
        return go;
    }
    static GameObject Actor(string name, float x, float y, string armature = null)
    {
        GameObject go = Obj(name, x, y);
        Armature(armature ?? name, go.transform);
        return go;
    }
    static Animator Anim(GameObject go, bool enabled)
    {
        Animator a = go.AddComponent<Animator>();
        a.enabled = enabled;
        return a;
    }
    static void Sources(MonoBehaviour s, float seconds, params string[] fields)
    {
        foreach (string f in fields) s.GetType().GetField(f).SetValue(s, Source(s.gameObject, f, seconds));
    }
    static void Clips(MonoBehaviour s, float seconds, params string[] fields)
    {
        foreach (string f in fields) s.GetType().GetField(f).SetValue(s, Clip(f, seconds));
    }
    static void RayCastAndCamera()
    {
        new GameObject("Melsatro_RayCast").AddComponent<Melsatro_RayCast>();
        MainCamera();
    }
    List<string> Armatures(string who) { return Engine.Shown.Where(s => s.StartsWith("armature " + who + ": ")).Select(s => s.Substring(s.IndexOf(": ") + 2)).ToList(); }

    // ---- the problem rules ----

    void Parts(Transform t, out GameObject l, out GameObject sign, out GameObject r)
    {
        l = Pair("l", t);
        sign = Rend("sign", t);
        r = Pair("r", t);
    }
    ASC_formula143_4 LockProblem(Transform parent)
    {
        ASC_formula143_4 f = Obj("talk", 0, 0, parent).AddComponent<ASC_formula143_4>();
        Parts(f.transform, out f.divisor_l, out f.AddorSub, out f.divisor_r);
        f.addSprite = add; f.subSprite = sub; f.NumSprites = digits;
        return f;
    }

    [Fact]
    public void LockProblemsShowWhatTheyAskAndTheirAnswersFitOneWheelDigit()
    {
        Random.InitState(7);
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
                Assert.Equal(f.GetVaule(), Solve(f.divisor_l, f.AddorSub, f.divisor_r));
                answers.Add(f.GetVaule());
            }
            Assert.Equal(level.Value, answers.OrderBy(a => a).ToArray());
        }
    }

    ASC_formula143_5 SlateProblem(Transform parent)
    {
        ASC_formula143_5 f = parent.gameObject.AddComponent<ASC_formula143_5>();
        Parts(f.transform, out f.divisor_l, out f.AddorSub, out f.divisor_r);
        f.addSprite = add; f.subSprite = sub; f.NumSprites = digits;
        return f;
    }

    [Fact]
    public void SlateProblemsAlwaysComeToTheirDoorNumber()
    {
        Random.InitState(3);
        ASC_Scene143_5 manager = new GameObject("Manager").AddComponent<ASC_Scene143_5>();
        manager.enabled = false;
        var levels = new[] { (Difficulty.Simple, 1, 5), (Difficulty.Medium, 1, 5), (Difficulty.Troubles, 6, 11) };
        foreach (var (level, min, max) in levels)
        {
            ASC_DifficultyChoice.cur_difficulty = level;
            for (int door = min; door <= max; door++)
            {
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
        for (int i = 0; i < 3; i++) LockProblem(s.TalkKuang.transform);
        s.TalkKuang.SetActive(false);
        string[] wheels = { "L", "C", "R" };
        s.NumBoxColliders = wheels.Select((w, i) => Tappable("num" + w, i * 2 - 2, 2)).Select(go => go.GetComponent<BoxCollider2D>()).ToArray();
        foreach (BoxCollider2D c in s.NumBoxColliders) c.enabled = false;
        GameObject[][] nums = wheels.Select(w => digits.Select((d, i) => Rend("digit" + w, null, 6, 2 - i * 0.2f)).ToArray()).ToArray();
        foreach (GameObject[] wheel in nums) for (int d = 0; d < 10; d++) wheel[d].GetComponent<SpriteRenderer>().sprite = digits[d];
        s.NumsL = nums[0]; s.NumsC = nums[1]; s.NumsR = nums[2];
        s.Lock = Tappable("lock", 0, -1);
        s.Lock.AddComponent<SpriteRenderer>();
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
        RunUntil(() => InputOn && s.Handpoint.activeSelf, 10f, "the tap hint");

        Engine.Tap("lock");
        Assert.False(s.Handpoint.activeSelf);
        RunUntil(() => InputOn && s.NumBoxColliders.All(c => c.enabled), 10f, "the wheels");
        Assert.True(s.TalkKuang.activeSelf && s.HandPath.activeSelf && s.BookBag.activeSelf);
        int[] answers = Enumerable.Range(0, 3).Select(i => s.TalkKuang.transform.GetChild(i).gameObject)
            .Select(t => Solve(t.transform.GetChild(0).gameObject, t.transform.GetChild(1).gameObject, t.transform.GetChild(2).gameObject)).ToArray();
        Assert.Contains(answers, a => a > 4);
        Assert.Contains(answers, a => a < 4);

        string[] wheels = { "numL", "numC", "numR" };
        for (int w = 0; w < 3; w++)
        {
            for (int k = 0; k < System.Math.Abs(answers[w] - 4); k++)
            {
                Assert.Equal(ads, AdManager.Instance.popAdRequests);
                Assert.False(s.Door.GetComponent<Animator>().enabled);
                Vector3 from = Engine.PointOn(wheels[w]);
                Engine.Drag(from, from + new Vector3(0, answers[w] > 4 ? 0.5f : -0.5f, 0), 5);
                Engine.Run(0.2f);
            }
            Assert.False(s.HandPath.activeSelf);
        }
        Engine.Tap("numL");
        RunUntil(() => AdManager.Instance.popAdRequests == ads + 1, 15f, "the ad request");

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
        GameObject slate = Tappable("slate", 0, 0);
        slate.AddComponent<SpriteRenderer>();
        SlateProblem(slate.transform);
        s.slatePrefab = Engine.Asset(slate);
        s.slatePos = Obj("slatePos", 0, -3);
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
        RunUntil(() => InputOn && s.slatePos.transform.childCount == 1, 20f, "a slate");
        Engine.Step();
        ASC_formula143_5 f = s.slatePos.transform.GetChild(0).GetComponent<ASC_formula143_5>();
        int answer = Solve(f.divisor_l, f.AddorSub, f.divisor_r);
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
            Assert.True(door.GetComponent<Animator>().enabled);
            Transform slot = door.transform.GetChild(0);
            Assert.Equal(1, slot.childCount);
            Assert.False(slot.GetChild(0).GetChild(0).gameObject.activeSelf);
        }
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, s.DoorS.Select(d => NumberOn(d.transform.GetChild(1).gameObject)).OrderBy(x => x).ToArray());
        RunUntil(() => ActiveScene == "ASC_Scene144", 30f, "the soldiers' scene");
        Assert.Contains("armature Captain: talk_angry", Engine.Shown);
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
        GameObject opened = DragSlate(s, true);
        for (int n = 1; n <= 2; n++)
        {
            int[] before = DoorNumbers(s);
            GameObject wrong = DragSlate(s, false);
            Assert.Contains("sound stoneDownaudio", Engine.Shown);
            Assert.NotNull(GameObject.Find("stone(Clone)"));
            Assert.False(InputOn);
            RunUntil(() => InputOn, 10f, "the next slate");
            Assert.Equal(0, opened.transform.GetChild(0).childCount);
            Assert.Equal(0, wrong.transform.GetChild(0).childCount);
            Assert.Equal("Close", opened.GetComponent<Animator>().stateName);
            Assert.Equal(ads + n, AdManager.Instance.popAdRequests);
            Assert.True(s.BookBag.activeSelf);
            Assert.NotEqual(before, DoorNumbers(s));
        }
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
        for (int n = 0; n < 4; n++)
        {
            DragSlate(s, false);
            RunUntil(() => InputOn, 10f, "the next slate");
            Assert.Equal(5, DoorNumbers(s).Distinct().Count());
            seen.UnionWith(DoorNumbers(s));
        }
        Assert.Equal(Enumerable.Range(6, 6), seen.OrderBy(x => x));
        Assert.False(s.BookBag.activeSelf);
        Assert.DoesNotContain("sound aVoice58", Engine.Shown);
        Assert.Empty(Engine.Errors);
    }
}
