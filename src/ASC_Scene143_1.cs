/*
 * Runs a puzzle scene as a chain of coroutines: a difficulty panel is shown first, then a dog
 * walks in, and the player taps a stack of boxes that BoxBig enlarges and labels with formulas.
 * Picking one box moves a copy of its formula to the front. A wrong pick explodes and starts a new
 * round, and a right pick spawns a key that the player drags onto a lock with a matching number.
 * Update starts these coroutines on mouse release, and LateUpdate moves the key being dragged.
 * Cur_obj, ismove, keyNum and b_key carry state between them, and End runs after the third key is
 * placed, opening the door and loading the next scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ASC_Scene143_1 : MonoBehaviour
{
    /// <summary>
    /// Target point passed to the movement coroutine when Dog_b walks in during Init.
    /// </summary>
    Vector3 dogFirstPos = new Vector3(-1, -3.8f);
    public GameObject Dog_b;
    public GameObject Dog_z;
    public GameObject HandPoint;
    /// <summary>
    /// Both armatures are read from child 0 of their dog in Awake, so each dog object needs its
    /// armature on its first child.
    /// </summary>
    DragonBones.UnityArmatureComponent Dog_b_Armature;
    DragonBones.UnityArmatureComponent Dog_z_Armature;
    /// <summary>
    /// Movement speed passed to the coroutines that move the dog and the door.
    /// </summary>
    float speed = 2;

    /// <summary>
    /// Object hit at mouse-down; it is cleared on every release, so it is non-null only during a
    /// press.
    /// </summary>
    GameObject Cur_obj;
    /// <summary>
    /// Vector3.zero means no earlier sample, so LateUpdate moves nothing on the first frame of a
    /// drag and only records the position.
    /// </summary>
    Vector3 lastMousePosition = Vector3.zero;

    public GameObject clickparticle;
    public GameObject bombparticle;
    public GameObject rightparticle;

    public AudioSource clickaudio;
    public AudioSource OpenBoxaudio;
    public AudioSource lockaudio;
    public AudioSource bombaudio;
    public AudioSource Opendooraudio;
    public AudioSource erroraudio;
    //游戏选择难度界面
    public GameObject DifficultyChoicePanel;

    public GameObject boxs;
    public GameObject box_big1;
    public Sprite box_S_Sprite;
    public Sprite box_B_Sprite;
    public GameObject key;
    public GameObject[] locks;
    public Sprite[] keyS;
    /// <summary>
    /// Number of keys spawned so far. It indexes keyS, so keyS needs at least three sprites; Update
    /// starts End when a key is locked while this equals 3.
    /// </summary>
    int keyNum = 0;
    /// <summary>
    /// True while a key is held, which lets LateUpdate drag Cur_obj.
    /// </summary>
    bool ismove = false;
    /// <summary>
    /// Set by Update after a key other than the last is locked; Answerrighting waits on it before
    /// resetting the boxes, then clears it.
    /// </summary>
    bool b_key = false;
    public GameObject door;
    public GameObject BookBag;
    public AudioClip asVoice25;
    public AudioClip asVoice26;
    public AudioClip asVoice27;
    public AudioClip asVoice50;
    public AudioClip aVoice58;
    /// <summary>
    /// One-shot flags, so the bookbag hint and two of the voices play only the first time their
    /// branch is reached.
    /// </summary>
    bool b_BookBag = true;
    bool b_asVoice26 = true;
    bool b_asVoice27 = true;

    private void Awake()
    {
        Dog_b_Armature = Dog_b.transform.GetChild(0).GetComponent<DragonBones.UnityArmatureComponent>();
        Dog_z_Armature = Dog_z.transform.GetChild(0).GetComponent<DragonBones.UnityArmatureComponent>();
    }

    void Start()
    {

        StartCoroutine(DifficultyChoice());
    }

    void Update()
    {
        // All input is ignored until Init sets b_input and after End clears it.
        if (MelsatroGameManager.getInstance().ephemeralData.b_input)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Every non-null hit gets click particles and sound, whatever the object is.
                Cur_obj = Melsatro_RayCast._instance.Getfirst();
                if (Cur_obj != null)
                {
                    MelsatroGameManager.getInstance().PlayParticle(clickparticle);
                    MelsatroSoundManager.Instance.PlaySound(clickaudio, 1);
                    if (Cur_obj.name.Contains("key"))
                    {
                        ismove = true;
                        // Raises the key's draw order so it renders above other sprites while
                        // dragged; it drops to 3 once locked.
                        Cur_obj.GetComponent<SpriteRenderer>().sortingOrder = 10;
                    }
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // On release the action depends on the object's name: the stack "boxs" opens, box1
                // to box3 is a pick, and any name containing "key" is tested against the locks.
                if (Cur_obj != null)
                {
                    //开箱子 关箱子
                    if (Cur_obj.name == "boxs")
                    {
                        HandPoint.SetActive(false);
                        // Disabling the stack's collider stops repeated taps from starting BoxBig
                        // again.
                        Cur_obj.GetComponent<BoxCollider2D>().enabled = false;
                        StartCoroutine(BoxBig());

                    }
                    else if (Cur_obj.name == "box3" || Cur_obj.name == "box2" || Cur_obj.name == "box1")
                    {
                        StartCoroutine(Answerrighting(Cur_obj));
                    }
                    else if (Cur_obj.name.Contains("key"))
                    {
                        // Marks that the key was released near a lock whose number did not match.
                        bool bo_wrong = false;
                        for (int i = 0; i < locks.Length; i++)
                        {
                            // Each lock within distance 1 of the key, as judged by GetTwoObjLenth,
                            // is compared with it in array order.
                            if (MelsatroGameManager.getInstance().GetTwoObjLenth(Cur_obj, locks[i], 1))
                            {
                                // Compares character 3 of the key's name with character 4 of the
                                // lock's name. Key names come from keyS sprite names in
                                // Answerrighting, so with names like key2 and lock2 both sides
                                // read '2'.
                                if (Cur_obj.name[3].GetInt() == locks[i].name[4].GetInt())
                                {
                                    MelsatroGameManager.getInstance().PlayParticle(rightparticle, locks[i]);
                                    MelsatroSoundManager.Instance.PlayOther(lockaudio, 1);
                                    Cur_obj.transform.SetParent(locks[i].transform);
                                    Cur_obj.transform.SetLocalPositionXY(0);
                                    Cur_obj.GetComponent<SpriteRenderer>().sortingOrder = 3;
                                    Cur_obj.GetComponent<BoxCollider2D>().enabled = false;
                                    // keyNum was already incremented when the key was spawned, so
                                    // a value of 3 means the third key is being locked.
                                    if (keyNum == 3)
                                    {
                                        StartCoroutine(End());
                                    }
                                    else
                                    {
                                        // Releases Answerrighting, which is waiting on this flag
                                        // to start the next round.
                                        b_key = true;
                                    }
                                    break;
                                }
                                else
                                {
                                    bo_wrong = true;

                                }
                            }
                        }

                        if (bo_wrong)
                        {
                            MelsatroSoundManager.Instance.PlayOther(erroraudio, 1);
                        }
                        // This movement coroutine is started for the released key in every case,
                        // locked or not, with target Vector3.zero and speed 10.
                        StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Cur_obj, Vector3.zero, 10, true));
                    }
                }
                lastMousePosition = Vector3.zero;
                ismove = false;
                Cur_obj = null;
            }
        }
    }
    /// <summary>
    /// Runs after Update, so the drag uses the press state set this frame. It adds the pointer's
    /// world-space delta instead of snapping, which keeps the offset where the key was grabbed.
    /// </summary>
    private void LateUpdate()
    {
        if (ismove)
        {
            if (lastMousePosition != Vector3.zero)
            {
                Vector3 move = Camera.main.ScreenToWorldPoint(Input.mousePosition) - lastMousePosition;
                if (Cur_obj != null)
                {
                    Cur_obj.transform.position += move;
                }
            }
            lastMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }
    }
    //游戏选择难度界面
    IEnumerator DifficultyChoice()
    {
        // Shows the panel, plays a voice and waits its length, then adds the close listener and
        // polls b_Playing once per frame before starting Init.
        DifficultyChoicePanel.GetComponent<ASC_DifficultyChoice>().PanelShow();
        yield return new WaitForSeconds(0.6f);
        MelsatroSoundManager.Instance.PlayVoice(asVoice50, 1);
        yield return 0;
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice50"));
        DifficultyChoicePanel.GetComponent<ASC_DifficultyChoice>().addButton_CloseListener();
        while (!DifficultyChoicePanel.GetComponent<ASC_DifficultyChoice>().b_Playing)
        {
            yield return 0;
        }
        StartCoroutine(Init());
    }
    IEnumerator Init()
    {
        // Flips the dog horizontally, walks it to dogFirstPos, idles for one stand1 cycle, then
        // talks for the length of the voice.
        Dog_b.transform.SetLocalScaleX(-1);
        Dog_b_Armature.animation.Play("walk");
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Dog_b, dogFirstPos, speed, true));
        Dog_b_Armature.animation.Play("stand1");
        yield return 0;
        yield return new WaitForSeconds(Dog_b_Armature.animation.lastAnimationState.totalTime);
        Dog_b_Armature.animation.Play("talk02");
        MelsatroSoundManager.Instance.PlayVoice(asVoice25, 1);
        yield return 0;
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice25"));
        Dog_b_Armature.animation.Play("stand2");
        HandPoint.SetActive(true);
        // Input is first enabled here, after the intro finishes.
        MelsatroGameManager.getInstance().ephemeralData.b_input = true;

    }
    IEnumerator BoxBig()
    {
        // For each box, it re-rolls the divisor on child 1's formula, swaps in the big sprite and
        // activates all its children. Each box after the first is placed 1.8 units above the
        // previous one in local Y.
        for (int i = 0; i < boxs.transform.childCount; i++)
        {
            boxs.transform.GetChild(i).GetChild(1).GetComponent<ASC_formula143_1>().RandomDivisor();
            Transform Curtrans = boxs.transform.GetChild(i);
            Curtrans.GetComponent<SpriteRenderer>().sprite = box_B_Sprite;
            for (int j = 0; j < Curtrans.childCount; j++)
            {
                Curtrans.GetChild(j).gameObject.SetActive(true);
            }
            if (i > 0)
            {
                boxs.transform.GetChild(i).SetLocalPositionY(boxs.transform.GetChild(i - 1).localPosition.y + 1.8f);
            }
        }
        // GetRandoms(3, 0, 3) supplies the box indices. The first chosen box gets its value plus
        // 1, the second is set to its own value again, and the third gets its value minus 1.
        int[] cur_i = MelsatroGameManager.getInstance().GetRandoms(3, 0, 3);
        boxs.transform.GetChild(cur_i[0]).GetChild(1).GetComponent<ASC_formula143_1>().SetVaule(boxs.transform.GetChild(cur_i[0]).GetChild(1).GetComponent<ASC_formula143_1>().GetVaule() + 1);
        boxs.transform.GetChild(cur_i[1]).GetChild(1).GetComponent<ASC_formula143_1>().SetVaule(boxs.transform.GetChild(cur_i[1]).GetChild(1).GetComponent<ASC_formula143_1>().GetVaule());
        boxs.transform.GetChild(cur_i[2]).GetChild(1).GetComponent<ASC_formula143_1>().SetVaule(boxs.transform.GetChild(cur_i[2]).GetChild(1).GetComponent<ASC_formula143_1>().GetVaule() - 1);
        yield return 0;
        Dog_b_Armature.animation.Play("talk02");
        // The talk animation plays every round, but this voice only in the first.
        if (b_asVoice26)
        {
            b_asVoice26 = false;
            MelsatroSoundManager.Instance.PlayVoice(asVoice26, 1);
            yield return 0;
            yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice26"));
        }
        // Dog_z replaces Dog_b for the box phase; End swaps them back.
        Dog_z.SetActive(true);
        Dog_b.SetActive(false);
        Dog_z_Armature.animation.Play("stand");
        // Box colliders are enabled only after the voice, so boxes cannot be picked while it
        // plays.
        for (int i = 0; i < boxs.transform.childCount; i++)
        {
            boxs.transform.GetChild(i).GetComponent<BoxCollider2D>().enabled = true;
        }
    }

    IEnumerator Answerrighting(GameObject _curobj)
    {
        // Copies only the picked box's formula (child 1) onto box_big1, placed at local (0,
        // -0.25), and hides and disables every box in the stack.
        for (int i = 0; i < boxs.transform.childCount; i++)
        {
            if (_curobj.name == boxs.transform.GetChild(i).name)
            {
                box_big1.transform.position = _curobj.transform.position;
                GameObject cur_obj = Instantiate(_curobj.transform.GetChild(1).gameObject);
                cur_obj.transform.SetParent(box_big1.transform);
                cur_obj.transform.SetLocalPositionX(0);
                cur_obj.transform.SetLocalPositionY(-0.25f);
            }
            boxs.transform.GetChild(i).GetComponent<BoxCollider2D>().enabled = false;
            boxs.transform.GetChild(i).gameObject.SetActive(false);
        }
        box_big1.SetActive(true);
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(box_big1, new Vector3(-4, -2.3f), 5, true));
        // The original box's formula decides the branch, not the copy.
        if (!_curobj.transform.GetChild(1).GetComponent<ASC_formula143_1>().isRight())
        {
            box_big1.GetComponent<Animator>().SetTrigger("bomb");
            yield return 0;
            yield return new WaitForSeconds(0.5f);
            bombparticle.GetComponent<ParticleSystem>().Play();
            MelsatroSoundManager.Instance.PlaySound(bombaudio, 1);
            // Waits out the rest of the bomb state, minus the 0.5 seconds already waited.
            yield return new WaitForSeconds(box_big1.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length - 0.5f);
            Dog_z_Armature.animation.Play("smoke");
            yield return 0;
            yield return new WaitForSeconds(Dog_z_Armature.animation.lastAnimationState.totalTime);
            Dog_z_Armature.animation.Play("stand1");
            // The bookbag hint appears once, and never on the Troubles difficulty.
            if (b_BookBag && ASC_DifficultyChoice.cur_difficulty != Difficulty.Troubles)
            {
                b_BookBag = false;
                BookBag.SetActive(true);
                MelsatroSoundManager.Instance.PlayVoice(aVoice58, 1);
                yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice58"));
            }
            box_big1.GetComponent<Animator>().SetTrigger("default");
            // Removes child 2 of box_big1, the formula copy added above if box_big1 has two
            // children of its own, so the next pick can add a fresh one.
            Destroy(box_big1.transform.GetChild(2).gameObject);

            box_big1.SetActive(false);
            for (int i = 0; i < boxs.transform.childCount; i++)
            {
                boxs.transform.GetChild(i).gameObject.SetActive(true);
            }
            // Starts a new round; b_asVoice26 is already false, so no voice repeats.
            StartCoroutine(BoxBig());
        }
        else
        {
            box_big1.GetComponent<Animator>().SetTrigger("Open");
            yield return 0;
            yield return new WaitForSeconds(box_big1.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
            MelsatroSoundManager.Instance.PlaySound(OpenBoxaudio, 1);
            // The key takes its sprite's name, which the name matching in Update relies on.
            GameObject curkey = Instantiate(key);
            curkey.GetComponent<SpriteRenderer>().sprite = keyS[keyNum];
            curkey.name = keyS[keyNum].name;
            curkey.transform.SetParent(box_big1.transform.GetChild(0));
            curkey.transform.SetLocalPositionXY(0);
            Dog_z_Armature.animation.Play("tlak");
            if (b_asVoice27)
            {
                b_asVoice27 = false;
                MelsatroSoundManager.Instance.PlayVoice(asVoice27, 1);
                yield return 0;
                yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice27"));
            }
            Dog_z_Armature.animation.Play("stand1");
            // The key gets a collider only after the voice, so it cannot be dragged before then.
            curkey.AddComponent<BoxCollider2D>();
            keyNum++;
            // Below three keys it waits for Update to lock this key before resetting. At three the
            // coroutine simply ends, and Update starts End when that key is locked.
            if (keyNum < 3)
            {
                while (!b_key)
                {
                    yield return 0;
                }
                box_big1.GetComponent<Animator>().SetTrigger("default");
                Destroy(box_big1.transform.GetChild(2).gameObject);
                // Sets the alpha of child 0's sprite to 0.
                box_big1.transform.GetChild(0).GetComponent<SpriteRenderer>().SetColorAlpha(0);
                box_big1.SetActive(false);
                for (int i = 0; i < boxs.transform.childCount; i++)
                {
                    boxs.transform.GetChild(i).gameObject.SetActive(true);
                }
                StartCoroutine(BoxBig());
                // Cleared after the new round starts, so the next key must be locked again before
                // the following reset.
                b_key = false;
            }

        }
        yield return 0;
    }
    IEnumerator End()
    {
        // Input is switched off before the door and walk sequence, so no taps land during the
        // exit.
        box_big1.SetActive(false);
        MelsatroGameManager.getInstance().ephemeralData.b_input = false;
        Dog_b.SetActive(true);
        Dog_z.SetActive(false);
        Dog_b_Armature.animation.Play("stand1");
        Dog_b.transform.SetLocalScaleX(1);
        yield return new WaitForSeconds(1);
        MelsatroSoundManager.Instance.PlaySound(Opendooraudio, 1);
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(door, new Vector3(0, 6), speed, true));
        Dog_b_Armature.animation.Play("walk");
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Dog_b, new Vector3(1, -2.5f), speed, true));
        // After a pop ad and one more second, it loads ASC_Scene143_2.
        AdManager.Instance.LoadPopAd();
        yield return new WaitForSeconds(1);
        StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("ASC_Scene143_2", 0));
    }
}
