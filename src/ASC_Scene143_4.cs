/*
 * Runs a three-column number-lock puzzle scene. Start gathers the three digit columns and their
 * shared slot positions, then Init walks the dog in, plays a voice line and opens input. Update
 * reads clicks and swipes through the shared b_input flag. A click on the lock runs Feature_in,
 * and vertical swipes on a column run LockNumLoop to roll that column. After each release on a
 * column, isRight compares the digits in row cur_showIndex with the values of the TalkKuang
 * children, and a full match runs Feature_Out, which opens the door, walks the dog on and loads
 * the next scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ASC_Scene143_4 : MonoBehaviour {

    public GameObject dog_b;
    DragonBones.UnityArmatureComponent Dog_b_Armature;
    public GameObject HandPath;
    public GameObject Handpoint;
    GameObject Cur_obj;
    public GameObject FeatureMg;
    public GameObject TalkKuang;
    public BoxCollider2D[] NumBoxColliders;
    public GameObject[] NumsL;
    public GameObject[] NumsC;
    public GameObject[] NumsR;

    public GameObject Lock;
    public GameObject Door;
    public GameObject BookBag;

    public GameObject clickparticle;
    public GameObject rightparticle;

    public AudioSource clickaudio1;
    public AudioSource clickaudio2;
    public AudioSource rightaudio;
    public AudioSource stoneDownaudio;
    public AudioSource Opendooraudio;
    public AudioClip asVoice33;
    public AudioClip asVoice34;

    float speed = 2;
    Vector3 dogFirstpos = new Vector3(-4.8f, -3.4f, 0);
    Vector3 dogSecondpos = new Vector3(0, -2.5f, 0);

    Vector3 TouchBegin = Vector3.zero, TouchEnd = Vector3.zero;
    /// <summary>
    /// One array per column, in the order L, C, R. LockNumLoop reorders these arrays in place, so
    /// NumList[i][k] is always the object currently at slot k.
    /// </summary>
    List<GameObject[]> NumList = new List<GameObject[]>();
    /// <summary>
    /// Slot positions are taken from NumsL only, so all three columns share them and must have the
    /// same length and layout as NumsL.
    /// </summary>
    List<Vector3> PosList = new List<Vector3>();

    /// <summary>
    /// Row whose digits are read for the answer and copied onto the lock.
    /// </summary>
    int cur_showIndex = 4;
    /// <summary>
    /// True while the column is idle; LockNumLoop clears it during a roll, which blocks new swipes
    /// on that column and holds Feature_Out back.
    /// </summary>
    bool b_NumL = true;
    bool b_NumC = true;
    bool b_NumR = true;

    bool b_BookBag = true;

    void Start() {
        NumList.Add(NumsL);
        NumList.Add(NumsC);
        NumList.Add(NumsR);

        // Recorded before any roll, so PosList[k] keeps the starting local position of slot k.
        for (int i = 0; i < NumsL.Length; i++) {
            PosList.Add(NumsL[i].transform.localPosition);
        }

        Dog_b_Armature = dog_b.transform.GetChild(0).GetComponent<DragonBones.UnityArmatureComponent>();

        StartCoroutine(Init());
    }

    void Update() {
        // Input stays off until Init finishes, and the coroutines switch it off while they
        // animate.
        if (MelsatroGameManager.getInstance().ephemeralData.b_input) {
            if (Input.GetMouseButtonDown(0)) {
                Cur_obj = Melsatro_RayCast._instance.Getfirst();
                if (Cur_obj != null) {
                    if (Cur_obj.name.Contains("num")) {
                        MelsatroSoundManager.Instance.PlaySound(clickaudio1, 1);

                        MelsatroGameManager.getInstance().PlayParticle(clickparticle);
                         
                        // Set only when the press lands on a column; the release compares its own
                        // point with this one.
                        TouchBegin = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                        if (HandPath.activeSelf) {
                            HandPath.SetActive(false);
                        }
                    }
                }
            } else if (Input.GetMouseButtonUp(0)) {
                if (Cur_obj != null) {
                    if (Cur_obj.name == "lock") {
                        MelsatroSoundManager.Instance.PlaySound(clickaudio2, 1);
                        Cur_obj.GetComponent<BoxCollider2D>().enabled = false;
                        Handpoint.SetActive(false);
                        StartCoroutine(Feature_in());
                    } else if (Cur_obj.name.Contains("num")) {
                        TouchEnd = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        // Movements shorter than 0.3 world units count as taps and do not roll the
                        // column. An upward swipe passes direction 0 and a downward swipe passes
                        // direction 1. The column flag skips the swipe if that column is still
                        // rolling.
                        if (MelsatroGameManager.getInstance().GetTwoObjLenth(TouchBegin, TouchEnd) >= 0.3f) {
                            if (TouchEnd.y > TouchBegin.y) {
                                if (Cur_obj.name == "numL" && b_NumL) {
                                    StartCoroutine(LockNumLoop(0, 0));
                                }
                                if (Cur_obj.name == "numC" && b_NumC) {
                                    StartCoroutine(LockNumLoop(0, 1));
                                }
                                if (Cur_obj.name == "numR" && b_NumR) {
                                    StartCoroutine(LockNumLoop(0, 2));
                                }
                            } else if (TouchEnd.y < TouchBegin.y) {
                                if (Cur_obj.name == "numL" && b_NumL) {
                                    StartCoroutine(LockNumLoop(1, 0));
                                }
                                if (Cur_obj.name == "numC" && b_NumC) {
                                    StartCoroutine(LockNumLoop(1, 1));
                                }
                                if (Cur_obj.name == "numR" && b_NumR) {
                                    StartCoroutine(LockNumLoop(1, 2));
                                }
                            }

                        }

                        // Runs after every release on a column, taps included. At this point
                        // LockNumLoop has already reassigned slot 4 before its first real wait, so
                        // the check sees the new digit.
                        if (isRight()) {
                            StartCoroutine(Feature_Out());
                        }
                    }
                }

                // Cleared on every release, so a press that missed a column cannot be paired with
                // a later release.
                Cur_obj = null;
                TouchBegin = Vector3.zero;
                TouchEnd = Vector3.zero;
            }
        }
    }

    IEnumerator Init() {
        Dog_b_Armature.animation.Play("walk");

        // Waits until the dog reaches dogFirstpos before it starts talking.
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(dog_b, dogFirstpos, speed, true));

        Dog_b_Armature.animation.Play("talk1");
        MelsatroSoundManager.Instance.PlayVoice(asVoice33, 1);

        // Waits one frame before the voice length is read.
        yield return 0;

        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice33"));
        Dog_b_Armature.animation.Play("stand2");

        Handpoint.SetActive(true);

        MelsatroGameManager.getInstance().ephemeralData.b_input = true;
    }

    IEnumerator Feature_in() {
        MelsatroGameManager.getInstance().ephemeralData.b_input = false;

        // On the first run, enabling the Animator starts its default animation. On later runs the
        // "ToZero" trigger is used.
        if (!FeatureMg.GetComponent<Animator>().enabled) {
            FeatureMg.GetComponent<Animator>().enabled = true;
        } else {
            FeatureMg.GetComponent<Animator>().SetTrigger("ToZero");
        }

        // Waits one frame so the state info read below belongs to the new animation.
        yield return 0;

        yield return new WaitForSeconds(0.5f);

        dog_b.SetActive(false);

        // Subtracts the 0.5 s already waited, so the total wait matches the clip length.
        yield return new WaitForSeconds(FeatureMg.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length - 0.5f);

        for (int i = 0; i < TalkKuang.transform.childCount; i++) {
            // Gives each of the TalkKuang children a new random value before they are shown.
            TalkKuang.transform.GetChild(i).GetComponent<ASC_formula143_4>().RandomDivisor();
        }

        TalkKuang.SetActive(true);

        // The book bag appears only once and never on the Troubles difficulty.
        if (b_BookBag && ASC_DifficultyChoice.cur_difficulty != Difficulty.Troubles) {
            b_BookBag = false;
            BookBag.SetActive(true);
        }

        HandPath.SetActive(true);

        MelsatroGameManager.getInstance().ephemeralData.b_input = true;

        SpriteRenderer lockSp = Lock.GetComponent<SpriteRenderer>();
        // Raises the lock and its three digit sprites by 3 sorting layers.
        lockSp.sortingOrder = lockSp.sortingOrder + 3;
        SpriteRenderer lockSpL = Lock.transform.GetChild(0).GetComponent<SpriteRenderer>();
        lockSpL.sortingOrder = lockSpL.sortingOrder + 3;
        SpriteRenderer lockSpC = Lock.transform.GetChild(1).GetComponent<SpriteRenderer>();
        lockSpC.sortingOrder = lockSpC.sortingOrder + 3;
        SpriteRenderer lockSpR = Lock.transform.GetChild(2).GetComponent<SpriteRenderer>();
        lockSpR.sortingOrder = lockSpR.sortingOrder + 3;

        for (int i = 0; i < NumBoxColliders.Length; i++) {
            NumBoxColliders[i].enabled = true;
        }
    }

    IEnumerator Feature_Out() {
        MelsatroGameManager.getInstance().ephemeralData.b_input = false;

        // Waits until no column is mid-roll, so the lock shows the digits where they settled.
        while (!(b_NumC && b_NumL && b_NumR)) {
            yield return 0;
        }

        yield return new WaitForSeconds(1);

        // Copies the matching row's sprites onto the lock's three digit children, in the order L,
        // C, R.
        Lock.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = NumsL[cur_showIndex].GetComponent<SpriteRenderer>().sprite;
        Lock.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = NumsC[cur_showIndex].GetComponent<SpriteRenderer>().sprite;
        Lock.transform.GetChild(2).GetComponent<SpriteRenderer>().sprite = NumsR[cur_showIndex].GetComponent<SpriteRenderer>().sprite;

        if (!FeatureMg.GetComponent<Animator>().enabled) {
            FeatureMg.GetComponent<Animator>().enabled = true;
        } else {
            FeatureMg.GetComponent<Animator>().SetTrigger("ToOne");
        }

        BookBag.SetActive(false);

        yield return 0;

        yield return new WaitForSeconds(0.5f);

        dog_b.SetActive(true);

        MelsatroSoundManager.Instance.PlayOther(rightaudio, 1);

        MelsatroGameManager.getInstance().PlayParticle(rightparticle, Lock);

        // Waits out the rest of the "ToOne" animation, then starts the door animation.
        yield return new WaitForSeconds(FeatureMg.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length - 0.5f);

        Door.GetComponent<Animator>().enabled = true;
        MelsatroSoundManager.Instance.PlaySound(Opendooraudio, 1);

        yield return 0;

        // Waits one frame first so the door state's length is valid.
        yield return new WaitForSeconds(Door.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);

        Dog_b_Armature.animation.Play("walk");

        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(dog_b, dogSecondpos, speed, true));

        AdManager.Instance.LoadPopAd();
        yield return new WaitForSeconds(1);

        // The next scene is loaded only after the dog has reached dogSecondpos and a one-second
        // pause has passed.
        StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("ASC_Scene143_5", 0));

    }

    /// <summary>
    /// Rolls column index by one slot: direction 0 shifts every object one slot lower and wraps
    /// slot 0 to the end, and direction 1 does the reverse. Only moves that end in slots 3 to 5 are
    /// animated, and all other objects jump. The coroutine yields once, on the last animated move,
    /// and then frees the column.
    /// </summary>
    IEnumerator LockNumLoop(int direct, int index) {
        if (index == 0) {
            b_NumL = false;
        } else if (index == 1) {
            b_NumC = false;
        } else if (index == 2) {
            b_NumR = false;
        }

        if (direct == 0) {
            // Example with 10 slots: the object at slot 0 is held in tmp. Objects 1–3 jump down
            // one slot, and objects 4, 5 and 6 slide to slots 3, 4 and 5, waiting on the slide to
            // slot 5. The held object is then placed at slot 9.
            GameObject tmp = NumList[index][0];
            for (int i = 0; i < NumList[index].Length; i++) {
                if (i == NumList[index].Length - 1) {
                    NumList[index][i] = tmp;
                    NumList[index][i].transform.localPosition = PosList[i];
                } else {
                    if (i > 2 && i < 6) {
                        if (i == 5) {
                            yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(NumList[index][i + 1], PosList[i], speed, true));
                        } else {
                            StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(NumList[index][i + 1], PosList[i], speed, true));
                        }
                        // The array entry is reassigned right after its move starts, so the array
                        // order leads the visible motion.
                        NumList[index][i] = NumList[index][i + 1];
                    } else {
                        NumList[index][i + 1].transform.localPosition = PosList[i];
                        NumList[index][i] = NumList[index][i + 1];
                    }
                }
            }
        } else if (direct == 1) {
            // Mirror of the case above: the last object is held, each object moves up one slot
            // from the end downward, and the held object wraps to slot 0. Here the wait falls on
            // the slide into slot 3.
            GameObject tmp = NumList[index][NumList[index].Length - 1];
            for (int i = NumList[index].Length - 1; i >= 0; i--) {
                if (i == 0) {
                    NumList[index][i] = tmp;
                    NumList[index][i].transform.localPosition = PosList[i];
                } else {
                    if (i > 2 && i < 6) {
                        if (i == 3) {
                            yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(NumList[index][i - 1], PosList[i], speed, true));
                        } else {
                            StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(NumList[index][i - 1], PosList[i], speed, true));
                        }
                        NumList[index][i] = NumList[index][i - 1];
                    } else {
                        NumList[index][i - 1].transform.localPosition = PosList[i];
                        NumList[index][i] = NumList[index][i - 1];
                    }
                }
            }
        }

        if (index == 0) {
            b_NumL = true;
        } else if (index == 1) {
            b_NumC = true;
        } else if (index == 2) {
            b_NumR = true;
        }
    }

    bool isRight() {
        for (int i = 0; i < 3; i++) {
            // The first three TalkKuang children match the columns L, C, R by index. Each child's
            // value must equal the number that MyExtension reads from the sprite name in row
            // cur_showIndex of its column.
            if (TalkKuang.transform.GetChild(i).GetComponent<ASC_formula143_4>().GetVaule() != MyExtension.GetInt(MyExtension.GetLastIndexofStr(NumList[i][cur_showIndex].GetComponent<SpriteRenderer>().sprite.name))) {
                return false;
            }
        }

        return true;
    }
}
