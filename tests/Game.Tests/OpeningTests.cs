/*
 * Checks behaviour shared by the opening chapter's scenes. Each scene is built in a Load callback,
 * and the engine is then driven with steps, timed runs, clicks and Escape presses. Each test then
 * reads Engine.Shown, the active scene name, AdManager's pop-ad request count and Engine.Errors.
 * Bag, Page and Flip form a kit for the book bag: Bag builds it with hidden pages under a hidden
 * book, Page reports which page shows, and Flip presses a turn button and waits for the turn to
 * end. State that outlives a loop iteration, such as the static isDone flag and the global Random
 * generator, is reset by hand inside the loops.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

/// <summary>What the opening chapter's scenes share: the scene end, the navigation buttons, the book
/// bag, the contact panel and the pop-up ad.</summary>
public class OpeningTests : SceneTest
{
    /// <summary>
    /// Returns the object it was given, now inactive, so a hidden object can be made inline inside
    /// an assignment or a Select.
    /// </summary>
    static GameObject Hidden(GameObject go) { go.SetActive(false); return go; }
    /// <summary>
    /// Each call makes a separate 1x1 sprite with no texture, so Assert.Same below can tell the
    /// opening sprite from the closing one.
    /// </summary>
    static Sprite NewSprite() { return Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero); }

    [Fact]
    public void SceneEndPlaysTheFadeAndSoundThenLoadsSceneNameWithAnAdHalfTheTime()
    {
        // Collects the predicted ad outcome of each seed; the loop stops once both true and false
        // have been seen or after 20 seeds, and the final assertion fails if one outcome never
        // came up.
        var outcomes = new HashSet<bool>();
        for (int seed = 0; seed < 20 && outcomes.Count < 2; seed++)
        {
            // The flag is static and may still be set from the previous iteration, so it is
            // cleared before the load to keep the new scene end from starting on a stale true.
            Melsatro_ScenesManage.isDone = false;
            Animator fade = null;
            Load("Melsatro_Scene6", () =>
            {
                GameObject go = Obj("ScenesManage");
                fade = go.AddComponent<Animator>();
                // The sound sits on the object itself, or on another one.
                AudioSource sound = Source(seed == 0 ? go : Obj("speaker"), "goto", 0.5f);
                Melsatro_ScenesManage manage = go.AddComponent<Melsatro_ScenesManage>();
                manage.SceneName = "Melsatro_Scene7";
                // With seed 0 GotoAudio is left empty and the clip sits on the scene end's own
                // object, yet "sound goto" is still expected, so both ways of reaching the sound
                // are covered.
                if (seed != 0) manage.GotoAudio = sound;
            });
            // Half a second with the flag still false must leave the fade animator in no state:
            // nothing starts until isDone is set.
            Engine.Run(0.5f);
            Assert.Equal("", fade.stateName);

            // Seeding and drawing Range(0, 2) predicts the coin, and reseeding with the same seed
            // rewinds the generator, so the prediction holds only if the scene end's first draw
            // after this point is that same Range(0, 2) call; a draw of 0 means one extra ad
            // request is expected.
            Random.InitState(seed);
            bool ad = Random.Range(0, 2) == 0;
            Random.InitState(seed);
            int ads = AdManager.Instance.popAdRequests;
            int seen = Engine.Shown.Count;
            // One step after raising the flag must consume it, setting it back to false, and log
            // the fade trigger before the sound, in that order.
            Melsatro_ScenesManage.isDone = true;
            Engine.Step();
            Assert.False(Melsatro_ScenesManage.isDone);
            Assert.Equal(new[] { "animator ScenesManage: ScheduleImageAnimationOut", "sound goto" }, ShownSince(seen));
            // The scene must still be Scene6 0.46 seconds in and become Scene7 within the next
            // 0.1, which pins the load to that window after the trigger.
            Engine.Run(0.46f);
            Assert.Equal("Melsatro_Scene6", ActiveScene);
            RunUntil(() => ActiveScene == "Melsatro_Scene7", 0.1f, "Melsatro_Scene7");
            Assert.Equal(ad ? 1 : 0, AdManager.Instance.popAdRequests - ads);
            outcomes.Add(ad);
        }
        Assert.Equal(2, outcomes.Count);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BackHomeAndSceneButtonsEachLoadTheirSceneByClickAndByEscape()
    {
        // Each entry pairs the scene a button should load with a function that adds its component
        // and returns the listener to attach; the scene button returns null, so nothing is
        // attached and its click must work through the component alone.
        var kinds = new (string scene, System.Func<GameObject, UnityAction> wire)[]
        {
            ("MelsatroSelect", go => go.AddComponent<MelsatroButtonBack>().BackScene),
            ("MelsatroHome", go => go.AddComponent<MelsatroButtonHome>().HomeScene),
            ("Melsatro_Scene3", go => { go.AddComponent<Melsatro_ScenesButtonEvent>().SceneName = "Melsatro_Scene3"; return null; }),
        };
        // Every kind runs twice, once clicked and once by Escape, for six loads of Scene2 in all.
        foreach (var kind in kinds)
            foreach (bool escape in new[] { false, true })
            {
                Button button = null;
                Load("Melsatro_Scene2", () =>
                {
                    GameObject go = Obj("button");
                    Source(go, "press", 0.3f);
                    button = go.AddComponent<Button>();
                    UnityAction click = kind.wire(go);
                    if (click != null) button.onClick.AddListener(click);
                });
                // One frame before the press lets the scene's components start.
                Engine.Step();
                int seen = Engine.Shown.Count;
                if (escape) Engine.PressEscape(); else button.onClick.Invoke();
                Engine.Step();
                // Only the scene button waits for its sound, and it plays it even on Escape; back
                // and home play the press sound on a click but not on Escape.
                bool waitsForSound = kind.scene == "Melsatro_Scene3";
                Assert.Equal(waitsForSound || !escape, ShownSince(seen).Contains("sound press"));
                // The press clip lasts 0.3 seconds, so 0.2 seconds in, the scene button must not
                // have left Scene2 yet.
                if (waitsForSound)
                {
                    Engine.Run(0.2f);
                    Assert.Equal("Melsatro_Scene2", ActiveScene);
                }
                RunUntil(() => ActiveScene == kind.scene, 0.2f, kind.scene);
                // Exactly one scene entry since the press guards against a button loading its
                // scene twice.
                Assert.Equal(1, ShownSince(seen).Count(x => x.StartsWith("scene")));
            }
        // The scene button's sound may sit on another object.
        Load("Melsatro_Scene2", () =>
        {
            GameObject go = Obj("button");
            go.AddComponent<Button>();
            Melsatro_ScenesButtonEvent e = go.AddComponent<Melsatro_ScenesButtonEvent>();
            e.SceneName = "Melsatro_Scene3";
            // GotoAudio points at a source on a separate speaker object; Escape alone must still
            // reach Scene3 within half a second.
            e.GotoAudio = Source(Obj("speaker"), "press", 0.3f);
        });
        Engine.Step();
        Engine.PressEscape();
        RunUntil(() => ActiveScene == "Melsatro_Scene3", 0.5f, "Melsatro_Scene3");
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// Builds a book bag with the given number of pages, all hidden under a hidden Book; the scene
    /// is expected to make one page active on start, which Page reads back.
    /// </summary>
    MelsatroBookBag Bag(int pages)
    {
        GameObject go = Obj("bag");
        go.AddComponent<Image>().sprite = NewSprite();
        go.AddComponent<Animator>();
        MelsatroBookBag bag = go.AddComponent<MelsatroBookBag>();
        bag.Openaudio = Source(go, "open", 0.1f);
        bag.clickaudio = Source(go, "page", 0.1f);
        bag.BagOpeningS = NewSprite();
        bag.BagClosingS = NewSprite();
        bag.flipAnima = Obj("flip");
        bag.flipAnima.AddComponent<Animator>();
        bag.Book = Hidden(Obj("Book"));
        // Pages are children of Book, so hiding the book hides whichever page is active along with
        // it.
        bag.arithmeticsList = Enumerable.Range(0, pages).Select(i => Hidden(Obj("page" + i, 0, 0, bag.Book.transform))).ToArray();
        return bag;
    }

    /// <summary>
    /// Index of the first active page, or -1 when none is active.
    /// </summary>
    static int Page(MelsatroBookBag bag) { return System.Array.FindIndex(bag.arithmeticsList, p => p.activeSelf); }

    /// <summary>
    /// Presses a turn button, then waits the placeholder animation length plus 0.3 seconds so the
    /// turn has ended before the next press.
    /// </summary>
    static void Flip(System.Action button)
    {
        button();
        Engine.Run(Animator.PlaceholderLength + 0.3f);
    }

    [Fact]
    public void BookBagOpensBlocksInputTurnsTheScenesPagesAndCloses()
    {
        MelsatroGameManager manager = MelsatroGameManager.getInstance();
        // The page showing at first depends on the scene: page 0 in Add_Scene123 and page 2 in
        // Sub_Scene130.
        foreach (var (scene, first) in new[] { ("Add_Scene123", 0), ("Sub_Scene130", 2) })
        {
            MelsatroBookBag bag = null;
            Load(scene, () => bag = Bag(4));
            int seen = Engine.Shown.Count;
            Image image = bag.GetComponent<Image>();
            Assert.Equal(first, Page(bag));
            // Input is set on first so that opening the bag can be seen turning it off.
            manager.ephemeralData.b_input = true;

            // The first OpenBag opens the bag: opening sprite, book shown, bag animator stopped
            // and player input blocked.
            bag.OpenBag();
            Assert.Equal(BagState.Opening, bag.GetBagCurState());
            Assert.Same(bag.BagOpeningS, image.sprite);
            Assert.True(bag.Book.activeSelf);
            Assert.False(bag.GetComponent<Animator>().enabled);
            Assert.False(manager.ephemeralData.b_input);

            // Next then last must return to the first page, each turn playing its own flip state.
            Flip(bag.flipButtonNext);
            Assert.Equal("next", bag.flipAnima.GetComponent<Animator>().stateName);
            Assert.Equal(first + 1, Page(bag));
            Flip(bag.flipButtonLast);
            Assert.Equal("last", bag.flipAnima.GetComponent<Animator>().stateName);
            Assert.Equal(first, Page(bag));

            // A second OpenBag closes the bag and undoes each change the opening made; the open
            // sound is expected on both calls.
            bag.OpenBag();
            Assert.Equal(BagState.Closing, bag.GetBagCurState());
            Assert.Same(bag.BagClosingS, image.sprite);
            Assert.False(bag.Book.activeSelf);
            Assert.True(bag.GetComponent<Animator>().enabled);
            Assert.True(manager.ephemeralData.b_input);
            Assert.Equal(2, ShownSince(seen).Count(x => x == "sound open"));
        }
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BookFlipsOnePageAtATimeEachWayRoundTheWholeSetInAnASCScene()
    {
        MelsatroBookBag bag = null;
        // Five pages in an ASC scene, starting on page 0.
        Load("ASC_Scene143_1", () => bag = Bag(5));
        Assert.Equal(0, Page(bag));
        bag.OpenBag();

        // A press while a page is turning only clicks.
        bag.flipButtonNext();
        // The unwaited press above starts a turn, so this press comes mid-turn: only one page is
        // turned, yet both presses play the page sound.
        Flip(bag.flipButtonNext);
        Assert.Equal(1, Page(bag));
        Assert.Equal(2, Engine.Shown.Count(x => x == "sound page"));

        Flip(bag.flipButtonLast);
        Assert.Equal(0, Page(bag));
        // Turning back from page 0 wraps to the last page, 4, and turning forward from 4 wraps to
        // 0.
        Flip(bag.flipButtonLast);
        Assert.Equal(4, Page(bag));
        Flip(bag.flipButtonNext);
        Assert.Equal(0, Page(bag));
        // After the wraps, exactly one page is still active.
        Assert.Single(bag.arithmeticsList.Where(p => p.activeSelf));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ContactPanelOpensAndClosesAndThePrivacyLinkDoesNothingOffAndroid()
    {
        ContactBtnClk contact = null;
        Button open = null, privacy = null, close = null;
        Load("MelsatroHome", () =>
        {
            contact = Obj("contact").AddComponent<ContactBtnClk>();
            contact.contactPannel = Hidden(Obj("contactPannel"));
            open = contact.gameObject.AddComponent<Button>();
            open.onClick.AddListener(contact.onClick);
            privacy = Obj("privacy", 0, 0, contact.contactPannel.transform).AddComponent<Button>();
            privacy.onClick.AddListener(contact.onClickPrivacy);
            close = Obj("close", 0, 0, contact.contactPannel.transform).AddComponent<Button>();
            close.onClick.AddListener(contact.onClose);
        });
        // Opening shows the panel, the privacy button leaves it open and the scene unchanged, and
        // close hides it.
        open.onClick.Invoke();
        Assert.True(contact.contactPannel.activeSelf);
        privacy.onClick.Invoke();
        Assert.True(contact.contactPannel.activeSelf);
        close.onClick.Invoke();
        Assert.False(contact.contactPannel.activeSelf);
        Assert.Equal("MelsatroHome", ActiveScene);
    }

    [Fact]
    public void PopAdObjectAsksForOneAdWhenItsSceneStarts()
    {
        // The ad request is expected during the load itself, and a further second of running must
        // not ask again.
        int before = AdManager.Instance.popAdRequests;
        Load("MelsatroSelect", () => Obj("popAd").AddComponent<MelsatroLoadPopAd>());
        Assert.Equal(before + 1, AdManager.Instance.popAdRequests);
        Engine.Run(1f);
        Assert.Equal(before + 1, AdManager.Instance.popAdRequests);
    }
}
