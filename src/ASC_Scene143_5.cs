/*
 * Runs a drag-and-drop number puzzle with DragonBones characters. After an intro where dog_b walks
 * in and speaks, one slate at a time is spawned under slatePos for the player to drag onto one of
 * five doors. Update and LateUpdate handle the drag only while the shared ephemeralData.b_input
 * flag is on. Dropping a slate near an empty door slot snaps it there and starts IsRight, which
 * turns input off while it compares the slate's value with that door's number. Right answers open
 * doors until five are open, then a scripted captain and pirate dialogue plays and the next scene
 * loads; a wrong answer drops a stone, clears every door, re-rolls the numbers and restarts the
 * round.
 */
using UnityEngine;
using System.Collections;
using DragonBones;

public class ASC_Scene143_5 : MonoBehaviour
{
    [Header("Dog_N")]
    public GameObject dog_b;
    public GameObject dog_z;
    private UnityArmatureComponent Dog_b_Armature;
    private UnityArmatureComponent Dog_z_Armature;
    [Header("BigCaptain")]
    public GameObject Captain;
    public GameObject Pirate;
    private UnityArmatureComponent Captain_Armature;
    private UnityArmatureComponent Pirate_Armature;
    /// <summary>
    /// Object hit on mouse down, kept until mouse up so that LateUpdate's drag and Update's drop
    /// check act on the same object; it is cleared on every release.
    /// </summary>
    private GameObject Cur_obj;
    /// <summary>
    /// Set only when the pressed object's name contains "slate", so other clicks get click feedback
    /// but are never dragged.
    /// </summary>
    private bool ismove=false;
    /// <summary>
    /// Init walks dog_b to dogFirstpos, then moves it to dogSecondpos while hidden, so it reappears
    /// there, flipped, when all doors are open.
    /// </summary>
    private Vector3 dogFirstpos = new Vector3(-3.0f, -3.9f, 0.0f);
    private Vector3 dogSecondpos = new Vector3(1.4f, -3.5f, 0.0f);
    private float speed=2.0f;
    /// <summary>
    /// Zero means there is no previous pointer sample, so LateUpdate only records the pointer and
    /// does not move the slate by the pointer's full world position on the first frame of a drag.
    /// </summary>
    private Vector3 lastMouseposition = Vector3.zero;

    [Header("石板")]
    public GameObject slatePrefab;
    public GameObject slatePos;
    /// <summary>
    /// Child 0 of each door, filled in Start: the slot a slate snaps into. A slot counts as free
    /// while it has no children.
    /// </summary>
    private GameObject[] slateDestPos = new GameObject[5];
    public GameObject[] DoorS;
    /// <summary>
    /// Child 1 of each door, whose two children show the digit sprites set by RandomDoorNum.
    /// </summary>
    private GameObject[] DoorNums = new GameObject[5];
    /// <summary>
    /// Numbers currently shown on the doors; IsRight compares a slate's value with the entry for
    /// the door it landed on.
    /// </summary>
    private int[] i_DoorNums = new int[5];
    public int[] Out_iDoorNums = new int[5];
    /// <summary>
    /// Doors opened in the current round; reaching 5 starts the ending, and a wrong answer resets
    /// it to 0.
    /// </summary>
    public int _index=0;
    public Sprite[] Sprites;
    public GameObject PanelMask;

    [Header("背包栏")]
    public GameObject BookBag;

    [Header("石板落下重置")]
    public GameObject stonePrefab;

    [Header("特效")]
    public GameObject clickparticle;
    public GameObject rightparticle;

    [Header("音效")]
    public AudioSource clickaudio1;
    public AudioSource rightaudio;
    public AudioSource stoneDownaudio;
    public AudioSource Opendooraudio;

    [Header("语音")]
    public AudioClip asVoice34;
    public AudioClip asVoice35;
    public AudioClip asVoice36;
    public AudioClip asVoice37;
    public AudioClip asVoice38;
    public AudioClip BigCaptainVoice1;
    public AudioClip BigCaptainVoice2;
    public AudioClip BigCaptainVoice3;
    public AudioClip BigCaptainVoice4;

    public AudioClip asVoice49;
    public AudioClip aVoice58;

    /// <summary>
    /// Lets BookBag open at most once per scene, on the first wrong answer outside Troubles.
    /// </summary>
    private bool b_BookBag = true;
    void Start()
    {
        Dog_b_Armature = dog_b.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
        Dog_z_Armature = dog_z.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
        Captain_Armature = Captain.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
        Pirate_Armature = Pirate.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
        // Each door needs at least two children: child 0 becomes its slot and child 1 its number
        // holder.
        for (int i = 0; i < DoorS.Length; i++)
        {
            slateDestPos[i] = DoorS[i].transform.GetChild(0).gameObject;
           DoorNums [i] = DoorS [i].transform.GetChild (1).gameObject;

        }
        // Init starts only after the caches above are set, since it plays on Dog_b_Armature and
        // RandomDoorNum writes to DoorNums.
        StartCoroutine(Init());
    }

    void Update()
    {
        // All pointer handling is gated by b_input; Init turns it on at its end and IsRight turns
        // it off while checking.
        if (MelsatroGameManager.getInstance().ephemeralData.b_input)
        {
            if (Input.GetMouseButtonDown(0))
            {
                Cur_obj = Melsatro_RayCast._instance.Getfirst();
                if (Cur_obj != null)
                {
                        // Click particle and sound play for any hit object, not only slates.
                        MelsatroGameManager.getInstance().PlayParticle(clickparticle);
                        MelsatroSoundManager.Instance.PlaySound(clickaudio1);
                    if (Cur_obj.name.Contains("slate"))
                    {
                        ismove = true;
                    }
                   
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (Cur_obj != null)
                {
                    if (Cur_obj.name.Contains("slate"))
                    {
                        // The slate snaps into the first slot, in door order, that GetTwoObjLenth
                        // finds within 1.0 and that has no child, so a slate never stacks on a
                        // filled slot.
                        bool b_isFalse = true;
                        for (int i = 0; i < slateDestPos.Length; i++)
                        {

                            if (MelsatroGameManager.getInstance().GetTwoObjLenth(Cur_obj, slateDestPos[i], 1.0f) && slateDestPos[i].transform.childCount == 0)
                            {
                                // Parenting under the slot marks it as occupied for later drops,
                                // and it is what the wrong-answer cleanup destroys.
                                Cur_obj.transform.SetParent(slateDestPos[i].transform);
                                Cur_obj.transform.SetLocalScaleXY(1.0f);
                                Cur_obj.transform.SetLocalPositionXY();
                            
                                StartCoroutine(IsRight(Cur_obj, i));
                                b_isFalse = false;
                                break;
                            }
                        }
                        // With no free slot close enough, the slate is sent back toward
                        // Vector3.zero at speed 8.
                        if (b_isFalse)
                            StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Cur_obj, Vector3.zero, 8.0f, true));
                    }
                }
                ismove = false;
                lastMouseposition = Vector3.zero;
                Cur_obj = null;
            }
        }

    }

    void LateUpdate()
    {
        if (ismove)
        {
            if (lastMouseposition != Vector3.zero)
            {
                // The slate moves by the pointer's world-space change since the previous frame, so
                // the offset between pointer and slate where it was grabbed is kept.
                Vector3 offsetposition = Camera.main.ScreenToWorldPoint(Input.mousePosition) - lastMouseposition;
                if (Cur_obj != null)
                    Cur_obj.transform.position += offsetposition;
            }
                lastMouseposition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }
    }

    IEnumerator Init()
    {
        RandomDoorNum();
        Dog_b_Armature.animation.Play("walk");
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(dog_b, dogFirstpos, speed, true));
        Dog_b_Armature.animation.Play("talk3");
        // Each voice step yields one frame, then waits for the length GetAudioLenth reports for
        // the clip's name string.
        MelsatroSoundManager.Instance.PlayVoice(asVoice34);
        yield return 0;
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice34"));

        MelsatroSoundManager.Instance.PlayVoice(asVoice35);
        yield return 0;
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice35"));
        Dog_b_Armature.animation.Play("stand2");
        yield return 0;
        yield return new WaitForSeconds(Dog_b_Armature.animation.lastAnimationState.totalTime);

        // The dog is hidden, moved and flipped before the first slate appears, ready for the
        // ending in IsRight.
        dog_b.SetActive(false);
        dog_b.transform.position = dogSecondpos;
        dog_b.transform.SetLocalScaleX(-1.0f);
        Transform tf = Instantiate(slatePrefab).transform;
        tf.SetParent(slatePos.transform);
        tf.SetLocalPositionXY();

        MelsatroSoundManager.Instance.PlayVoice(asVoice49);
        yield return 0;
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice49"));
        // Input first turns on here, after the last intro voice.
        MelsatroGameManager.getInstance().ephemeralData.b_input = true;
    }

    IEnumerator IsRight(GameObject cur_go, int i)
    {
        // Input stays off for the whole check; on a right answer it returns only if slates remain,
        // and after the fifth door it stays off through the ending.
        MelsatroGameManager.getInstance().ephemeralData.b_input = false;
        if (cur_go.GetComponent<ASC_formula143_5>().GetVaule() == i_DoorNums[i])
        {
            // A right slate gets sorting order 4 and its children are hidden while it stays in the
            // slot.
            cur_go.GetComponent<SpriteRenderer>().sortingOrder = 4;
            for (int j = 0; j < cur_go.transform.childCount; j++)
            {
                cur_go.transform.GetChild(j).gameObject.SetActive(false);
            }
            MelsatroSoundManager.Instance.PlayOther(rightaudio);
            // Door 0 gets no right-answer particle.
            if(i!=0)
                MelsatroGameManager.getInstance().PlayParticle(rightparticle, DoorS[i]);
            // A door's first opening enables its Animator; after a reset has closed it, the
            // Animator is still enabled, so the "Open" trigger is used instead.
            if (!DoorS[i].GetComponent<Animator>().enabled)
            {
                DoorS[i].GetComponent<Animator>().enabled = true;
            }        
            else
            {
                DoorS[i].GetComponent<Animator>().SetTrigger("Open");
            }
         
            // One frame passes so the Animator has updated before its current state's length is
            // read as the opening time.
            yield return 0;
            MelsatroSoundManager.Instance.PlaySound(Opendooraudio);
            yield return new WaitForSeconds(DoorS[i].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
            _index++;

            // After the first right drop _index is 1 and a new slate spawns; the fifth right drop
            // makes it 5 and starts the ending.
            if (_index < 5)
            {              
                Transform tf = Instantiate(slatePrefab).transform;
                tf.SetParent(slatePos.transform);
                tf.SetLocalPositionXY();
                MelsatroGameManager.getInstance().ephemeralData.b_input = true;
            }
            else if (_index == 5)
            {

                dog_b.SetActive(true);
                Dog_b_Armature.animation.Play("talk3");
                MelsatroSoundManager.Instance.PlayVoice(asVoice36);
                yield return 0;
                yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice36"));
                Dog_b_Armature.animation.Play("stand2");

                // CaptainMove returns when the captain reaches the left point, and its walk back
                // then runs alongside the dialogue below.
                yield return StartCoroutine(CaptainMove());
                // Not awaited: the pirate walks while the dog plays scared2.
                StartCoroutine(PirateMove());

                Dog_b_Armature.animation.Play("scared2");
                yield return 0;
                yield return new WaitForSeconds(Dog_b_Armature.animation.lastAnimationState.totalTime);

                Dog_b_Armature.animation.Play("talk02");
                MelsatroSoundManager.Instance.PlayVoice(asVoice37);
                yield return 0;
                yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice37"));
                Dog_b_Armature.animation.Play("stand2");

                Captain.transform.SetLocalScaleX(1.0f);
                Captain_Armature.animation.Play("talk_happy2");
                MelsatroSoundManager.Instance.PlayVoice(BigCaptainVoice2);
                yield return 0;
                // The second captain line starts 0.5 s before BigCaptainVoice2 ends.
                yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("BigCaptainVoice2") - 0.5f);
                Captain_Armature.animation.Play("talk_happy2");
                MelsatroSoundManager.Instance.PlayVoice(BigCaptainVoice3);
                yield return 0;
                yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("BigCaptainVoice3"));

                Captain.transform.SetLocalScaleX(-1.0f);
                Captain_Armature.animation.Play("stand");
                Dog_b_Armature.animation.Play("talk02");
                MelsatroSoundManager.Instance.PlayVoice(asVoice38);
                yield return 0;
                yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice38"));
                Dog_b_Armature.animation.Play("stand2");

                Captain.transform.SetLocalScaleX(1.0f);
                Captain_Armature.animation.Play("talk_happy2");
                MelsatroSoundManager.Instance.PlayVoice(BigCaptainVoice4);
                yield return 0;

                // 1.8 s before BigCaptainVoice4 ends the captain switches to talk_angry, and the
                // wait covers that animation's total time.
                yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("BigCaptainVoice4") - 1.8f);
                Captain_Armature.animation.Play("talk_angry");
                yield return 0;

                yield return new WaitForSeconds(Captain_Armature.animation.lastAnimationState.totalTime);

                Captain.transform.SetLocalScaleX(-1.0f);
                Captain_Armature.animation.Play("stand");
                Pirate_Armature.animation.Play("walk1");
                // The Pirate root walks while PanelMask plays "ToOne"; the scene load starts after
                // the mask state's length.
                StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Pirate, new Vector3(-0.7f, -3.4f, 0.0f), speed, true));
                PanelMask.GetComponent<Animator>().SetTrigger("ToOne");
                yield return 0;
                yield return new WaitForSeconds(PanelMask.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
                StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("ASC_Scene144"));
            }
        }
        else
        {
            // Wrong answer: a stone with ASC_StoneMove enabled is spawned at (-0.26, 5.0), and 0.6
            // s later dog_z plays jump_stone.
            MelsatroSoundManager.Instance.PlaySound(stoneDownaudio);
            GameObject cur_stone = Instantiate(stonePrefab);
            cur_stone.GetComponent<ASC_StoneMove>().enabled = true;
            cur_stone.transform.SetPositionXY(-0.26f, 5.0f);
            yield return new WaitForSeconds(0.6f);

            dog_z.SetActive(true);
            Dog_z_Armature.animation.Play("jump_stone");
            yield return 0;
            yield return new WaitForSeconds(Dog_z_Armature.animation.lastAnimationState.totalTime);
            dog_z.SetActive(false);
            // Destroys the slate in every occupied slot, including the wrong one just dropped
            // since it was parented to its slot, and sends "Close" to each door whose Animator was
            // ever enabled.
            for (int j = 0; j < DoorS.Length; j++)
            {
                if (DoorS[j].transform.GetChild(0).childCount != 0)
                    Destroy(DoorS[j].transform.GetChild(0).GetChild(0).gameObject);

                if (DoorS[j].GetComponent<Animator>().enabled)
                {
                    DoorS[j].GetComponent<Animator>().SetTrigger("Close");
                }
                
            }
            AdManager.Instance.LoadPopAd();


            // BookBag opens only on the first wrong answer, and never on Troubles.
            if ((b_BookBag) && (ASC_DifficultyChoice.cur_difficulty != Difficulty.Troubles))
            {
                b_BookBag = false;
                BookBag.SetActive(true); 
                MelsatroSoundManager.Instance.PlayVoice(aVoice58);
                yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice58"));
            }
            // The round restarts with new numbers, a zero count, a fresh slate and input back on.
            RandomDoorNum();
            _index=0;
            Transform tf = Instantiate(slatePrefab).transform;
            tf.SetParent(slatePos.transform);
            tf.SetLocalPositionXY();
            MelsatroGameManager.getInstance().ephemeralData.b_input = true;
        }
    }


    /// <summary>
    /// Moves Pirate's child 0, not its root, to (0, -0.1) while walk1 plays, then switches to
    /// 1stand.
    /// </summary>
    IEnumerator PirateMove()
    {
        Pirate_Armature.animation.Play("walk1");
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Pirate.transform.GetChild(0).gameObject, new Vector3(0.0f, -0.1f, 0.0f), speed, true));
        Pirate_Armature.animation.Play("1stand");
    }
    IEnumerator CaptainWalkBack()
    {
        // Moves the captain's child 0 back to (0, -0.17) at half speed, 1 unit per second with
        // speed 2, so from x -2.4 it takes 2.4 s. MoveTowards lands on the target exactly, which
        // ends the loop. The flip and "stand" at the end override whatever the dialogue has set at
        // that moment.
        while (Captain.transform.GetChild(0).localPosition != new Vector3(0.0f, -0.17f, 0.0f))
        {
            Captain.transform.GetChild(0).localPosition = Vector3.MoveTowards(Captain.transform.GetChild(0).localPosition, new Vector3(0.0f, -0.17f, 0.0f), speed / 2.0f * Time.deltaTime);
            yield return 0;
        }
        Captain.transform.SetLocalScaleX(-1.0f);
        Captain_Armature.animation.Play("stand");
    }

    IEnumerator CaptainMove()
    {
        // Walks the captain's child 0 to (-2.4, -0.17) with walk_r and waits for it, then starts
        // the walk back without waiting for it.
        Captain_Armature.animation.Play("walk_r");
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Captain.transform.GetChild(0).gameObject, new Vector3(-2.4f, -0.17f, 0.0f), speed, true));
        StartCoroutine(CaptainWalkBack());
    }

    /// <summary>
    /// 随机门上的数字
    /// </summary>
    void RandomDoorNum()
    {
        // Troubles picks door numbers from 6 to 11 and other levels from 1 to 5 (GetRandoms leaves
        // out its max). Every digit shown must have a sprite in Sprites.
        if(ASC_DifficultyChoice.cur_difficulty == Difficulty.Troubles)
            i_DoorNums = MelsatroGameManager.getInstance().GetRandoms(i_DoorNums.Length, 6, 12);
        else
           i_DoorNums= MelsatroGameManager.getInstance().GetRandoms(i_DoorNums.Length, 1, 6);
        for (int i = 0; i < i_DoorNums.Length; i++)
        {
            // A number above 9 is split into two digit sprites. Child 0 shows the ones digit on
            // the right and child 1 shows the tens digit on the left. For 10, the string is "10",
            // so child 0 shows sprite 0 at x 0.32 and child 1 shows sprite 1 at x -0.38.
            if (i_DoorNums[i] > 9)
            {
                string str = i_DoorNums[i].ToString();
                DoorNums[i].transform.GetChild(0).SetLocalPositionX(0.32f);
                DoorNums[i].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Sprites[str[1].GetInt()];
                DoorNums[i].transform.GetChild(1).SetLocalPositionX(-0.38f);
                DoorNums[i].transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = Sprites[str[0].GetInt()];
            }
            else
            {
                DoorNums[i].transform.GetChild(0).SetLocalPositionX();
                // For one digit, the sprite index is the number itself.
                DoorNums[i].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Sprites[i_DoorNums[i]];
                DoorNums[i].transform.GetChild(1).SetLocalPositionX();
                // The tens sprite is cleared so a two-digit number from an earlier round does not
                // stay visible.
                DoorNums[i].transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = null;
            }
        }
        // Indexes drawn by GetRandoms from 0 to 4 copy the door numbers into the public
        // Out_iDoorNums in that drawn order.
        int[] temp = MelsatroGameManager.getInstance().GetRandoms(i_DoorNums.Length, 0, i_DoorNums.Length);
        for (int i = 0; i < Out_iDoorNums.Length; i++)
        {
            Out_iDoorNums[i] = i_DoorNums[temp[i]];
        }
    }
}
