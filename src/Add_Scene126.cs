/*
 * Runs a five-round puzzle scene: dragging tapestry pieces clear of a frame, dragging two boards
 * into slots, then picking nail holders and driving their nails with a hammer, before loading
 * Add_Scene127. The round counter cur_bout is advanced only by VoiceHint, which turns input off,
 * plays that round's voice, lays the round out and then turns input back on. Update checks each
 * round's end condition and handles press and release, LateUpdate drags whatever the press marked
 * as moving, and PlayHammer finishes each nail and may start the next round. When the nail count
 * reaches zero, End puts the last holder away and switches scene.
 */
using UnityEngine;
using System.Collections;

public class Add_Scene126 : MonoBehaviour
{
    public GameObject game;

    public GameObject Hammer;
    public GameObject BookBag;

    /// <summary>
    /// Last pointer point in world space; Vector3.zero means no sample has been taken since the
    /// press, so the first frame of a drag only records a point.
    /// </summary>
    private Vector3 lastMousePosition = Vector3.zero;
    /// <summary>
    /// Object hit on press; the release acts on it wherever the pointer ends up, and every release
    /// clears it.
    /// </summary>
    private GameObject cur_obj;
    /// <summary>
    /// Half-width of the frame region in world units around board's x; the release test below gives
    /// the frame's vertical span.
    /// </summary>
    private float offWight = 2.0f;
    /// <summary>
    /// Set on press for tapestry pieces, boards and nails but not for tools, so tools can be tapped
    /// but not dragged.
    /// </summary>
    private bool b_move = false;

    /// <summary>
    /// Round number, 0 before Start; VoiceHint raises it through 1 to 5, and Update, LateUpdate and
    /// VoiceHint all branch on it.
    /// </summary>
    private int cur_bout = 0;

    public GameObject board;  //挂毯框
    public GameObject wood1;
    public GameObject wood2;
    public Sprite woodSprite1;
    public Sprite woodSprite2;
    public GameObject woodpos1;   //横木要放得位置
    public GameObject woodpos2;

    public GameObject[] tool_pos;   //工具可以摆放的位置
    public GameObject tool2;
    public GameObject tool3;
    public GameObject tool4;
    public GameObject tool6;
    public GameObject tool8;

    public GameObject[] nailposs;
    public Sprite nailintoS;  //钉子打进去的图片
    private GameObject cur_tool;
    /// <summary>
    /// Stays true until both board slots are filled, so the board check in Update fires once.
    /// </summary>
    private bool b_right = true;
    /// <summary>
    /// True while a tool may be picked; VoiceHint sets it after laying tools out and an accepted
    /// pick clears it.
    /// </summary>
    private bool b_chioceTool = false;
    /// <summary>
    /// Nails still to drive, counting down from 8 as each nail is placed; reaching 0 starts End.
    /// </summary>
    private int cur_nailNum = 8;
    /// <summary>
    /// True while nails may be dragged onto nailposs; set when a holder is picked, cleared when
    /// that holder runs dry.
    /// </summary>
    private bool b_nail = false;
    /// <summary>
    /// Keeps End from being started again on every later frame once cur_nailNum is zero.
    /// </summary>
    private bool b_win = false;

    public GameObject clickparticle;  //选中粒子
    public GameObject ClearParticle;  //到位粒子

    //提示
    public GameObject Handpath1;
    public GameObject Handpath2;
    //音效
    public AudioSource click1_audio;
    public AudioSource click2_audio;
    public AudioSource right2_audio;
    public AudioSource error_audio;
    public AudioSource select_audio;
    public AudioClip aVoice49;
    public AudioClip aVoice50;
    public AudioClip aVoice51;
    public AudioClip aVoice52;
    public AudioClip aVoice53;
    public AudioClip aVoice54;

    public AudioClip aVoice58;

    public AudioSource HammerHitNail_audio;
    public AudioSource sae_audio;

    void Awake()
    {
        // Turned on in Awake so it is active before this object's Start runs.
        game.SetActive(true);
    }

    void Start()
    {
        // VoiceHint runs up to its first yield inside this call, so input is already off and
        // cur_bout is 1 when Start returns.
        StartCoroutine(MelsatroSoundManager.Instance.PlaySaeMusic(sae_audio, 0.3f));
        StartCoroutine(VoiceHint());
    }

    void Update()
    {
        // Every round check and all input wait on this shared flag; VoiceHint clears it at once
        // and sets it again only at its end, so a round's end check cannot fire twice while the
        // next round is being set up.
        if (MelsatroGameManager.getInstance().ephemeralData.b_input)
        {
            // Round 1 ends when the board is left with one child; that child is destroyed and
            // round 2 begins.
            if (board.transform.childCount == 1)   //有一个放对了
            {
                Destroy(board.transform.GetChild(0).gameObject);
                StartCoroutine(VoiceHint());
            }
            //加两块木头
            else if (b_right && woodpos1.transform.childCount == 1 && woodpos2.transform.childCount == 1)
            {
                wood1.GetComponent<BoxCollider2D>().enabled = false;
                wood2.GetComponent<BoxCollider2D>().enabled = false;
                b_right = false;
                StartCoroutine(VoiceHint());
            }
            //钉木头
            else if (cur_nailNum == 0 && !b_win)
            {
                b_win = true;
                StartCoroutine(End());
            }

            if (Input.GetMouseButtonDown(0))
            {
                if (Melsatro_RayCast._instance.Getfirst() != null)
                {
                    cur_obj = Melsatro_RayCast._instance.Getfirst();

                    //挂毯
                    if (cur_obj.transform.parent.name == "board" && cur_obj.tag == "Removable")
                    {
                        // The round-1 hand hint goes away at the first pickup.
                        if (Handpath1.activeSelf)
                        {
                            Handpath1.SetActive(false);
                        }
                        MelsatroSoundManager.Instance.PlaySound(click1_audio);
                        MelsatroGameManager.getInstance().PlayParticle(clickparticle);
                        b_move = true;
                        // Lifted forward on z and shrunk to 0.8 while held; every release sets the
                        // scale back to 1.
                        cur_obj.transform.SetPositionZ(-0.8f);
                        cur_obj.transform.SetLocalScaleXY(0.8f);
                    }
                    //加木头
                    else if (cur_obj.name == "wood_choice1" || cur_obj.name == "wood_choice2")
                    {
                        MelsatroSoundManager.Instance.PlaySound(select_audio);
                        MelsatroGameManager.getInstance().PlayParticle(clickparticle);
                        b_move = true;
                        cur_obj.transform.SetLocalScaleXY(0.8f);
                        // Drawn above everything else in the scene's board layer while held;
                        // release sets it to 8 or 9 when placed and 9 or 10 when sent back.
                        cur_obj.GetComponent<SpriteRenderer>().sortingOrder = 11;
                    }

                    //拿工具
                    else if (cur_obj.name.Contains("tool"))
                    {

                        // Tools only get feedback on press; the choice itself is made on release.
                        MelsatroSoundManager.Instance.PlaySound(click2_audio);
                        MelsatroGameManager.getInstance().PlayParticle(clickparticle);
                        cur_obj.transform.SetLocalScaleXY(0.8f);
                    }

                    //钉钉子
                    else if (b_nail)
                    {
                        if (Handpath2.activeSelf)
                        {
                            Handpath2.SetActive(false);
                        }
                        MelsatroSoundManager.Instance.PlaySound(click1_audio);
                        MelsatroGameManager.getInstance().PlayParticle(clickparticle);
                        b_move = true;
                        // Nails grow to 1.2 while held instead of shrinking.
                        cur_obj.transform.SetLocalScaleXY(1.2f);
                    }
                }
            }

            else if (Input.GetMouseButtonUp(0))
            {
                if (cur_obj != null)
                {
                    // Read before any reparenting below, so each branch sees the parent the object
                    // had when released.
                    string parent_name = cur_obj.transform.parent.name;

                    //挂画
                    if (parent_name == "board")
                    {
                        float spriteWight = cur_obj.GetComponent<SpriteRenderer>().size.x;
                        float spriteHight = cur_obj.GetComponent<SpriteRenderer>().size.y;

                        //不在框内
                        if (cur_obj.transform.position.x - spriteWight / 2 >= board.transform.position.x + offWight
                            || cur_obj.transform.position.x + spriteWight / 2 <= board.transform.position.x - offWight
                            || cur_obj.transform.position.y - spriteHight / 2 >= board.transform.position.y
                            || cur_obj.transform.position.y + spriteHight / 2 <= board.transform.position.y - 2f)
                        {

                            // A dropped piece loses its collider so it cannot be picked again, and
                            // its Animator starts; a piece released inside the frame stays where
                            // it was let go.
                            MelsatroSoundManager.Instance.PlayOther(right2_audio);

                            //drop
                            cur_obj.GetComponent<BoxCollider2D>().enabled = false;
                            cur_obj.GetComponent<Animator>().enabled = true;
                        }
                    }
                    //加wood 
                    else if (cur_obj.name == "wood_choice1")
                    {
                        //放对
                        if (MelsatroGameManager.getInstance().GetTwoObjLenth(cur_obj, woodpos1, 0.5f))
                        {
                            // When GetTwoObjLenth accepts the board against woodpos1 with 0.5f, it
                            // snaps in: sprite swapped, parented and centred, collider off, and
                            // Update then counts the slot's child.
                            MelsatroSoundManager.Instance.PlayOther(right2_audio);
                            MelsatroGameManager.getInstance().PlayParticle(ClearParticle, cur_obj);
                            cur_obj.GetComponent<SpriteRenderer>().sprite = woodSprite1;
                            cur_obj.transform.SetParent(woodpos1.transform);
                            cur_obj.transform.SetLocalPositionXY(0f);
                            cur_obj.GetComponent<BoxCollider2D>().enabled = false;
                            cur_obj.GetComponent<SpriteRenderer>().sortingOrder = 8;
                        }
                        else
                        {
                            // A miss plays the error sound only if the board has moved 1 or more
                            // from its local origin, so a short nudge goes back silently; either
                            // way it glides back to local zero.
                            if (MelsatroGameManager.getInstance().GetTwoObjLenth(cur_obj.transform.localPosition, Vector3.zero) >= 1f)
                            {
                                MelsatroSoundManager.Instance.PlayOther(error_audio);
                            }

                            StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(cur_obj, Vector3.zero, 8.0f));
                            cur_obj.GetComponent<SpriteRenderer>().sortingOrder = 9;
                        }
                    }
                    else if (cur_obj.name == "wood_choice2")
                    {
                        //放对
                        if (MelsatroGameManager.getInstance().GetTwoObjLenth(cur_obj, woodpos2, 0.5f))
                        {
                            MelsatroSoundManager.Instance.PlayOther(right2_audio);
                            MelsatroGameManager.getInstance().PlayParticle(ClearParticle, cur_obj);
                            // Same steps as wood_choice1 with woodpos2 and woodSprite2, each
                            // sorting order one higher so this board draws above the first.
                            cur_obj.GetComponent<SpriteRenderer>().sprite = woodSprite2;
                            cur_obj.transform.SetParent(woodpos2.transform);
                            cur_obj.transform.SetLocalPositionXY(0f);
                            cur_obj.GetComponent<BoxCollider2D>().enabled = false;
                            cur_obj.GetComponent<SpriteRenderer>().sortingOrder = 9;
                        }
                        else
                        {
                            if (MelsatroGameManager.getInstance().GetTwoObjLenth(cur_obj.transform.localPosition, Vector3.zero) >= 1f)
                            {
                                MelsatroSoundManager.Instance.PlayOther(error_audio);
                            }

                            StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(cur_obj, Vector3.zero, 8.0f));
                            cur_obj.GetComponent<SpriteRenderer>().sortingOrder = 10;
                        }
                    }

                    //钉木头
                    else if (b_nail)
                    {
                        // Takes the first empty nail position that GetTwoObjLenth accepts with 1f;
                        // a nail matching none stays where it was released, collider still on.
                        for (int i = 0; i < nailposs.Length; i++)
                        {
                            if (nailposs[i].transform.childCount == 0 && MelsatroGameManager.getInstance().GetTwoObjLenth(nailposs[i], cur_obj, 1f))
                            {
                                cur_obj.transform.SetParent(nailposs[i].transform);
                                cur_obj.transform.SetLocalPositionXY(0f);
                                cur_obj.GetComponent<BoxCollider2D>().enabled = false;
                                // Counted down here, before the hammer finishes, so Update's win
                                // check and PlayHammer's holder check both see the new count.
                                cur_nailNum--;
                                StartCoroutine(PlayHammer(nailposs[i]));
                                break;
                            }
                        }
                    }

                    //选择工具
                    else if (b_chioceTool)
                    {
                        // Round 5 accepts only tool2; tool3 plays a hint voice and leaves choosing
                        // open.
                        if (cur_bout == 5 && cur_obj.name == "tool3")
                        {
                            MelsatroSoundManager.Instance.PlayVoice(aVoice53);
                        }
                        else if (cur_bout == 5 && cur_obj.name == "tool2")
                        {
                            b_chioceTool = false;
                            b_nail = true;
                            cur_tool = cur_obj;
                            cur_obj.GetComponent<Add_tool>().OpenTool();
                            for (int i = 0; i < tool_pos.Length; i++)
                            {
                                // Every other laid-out tool is destroyed; the picked one stays in
                                // its slot.
                                if (tool_pos[i].transform.childCount != 0 && cur_obj.name != tool_pos[i].transform.GetChild(0).name)
                                {
                                    Destroy(tool_pos[i].transform.GetChild(0).gameObject);
                                }
                            }

                        }

                        // In rounds 3 and 4 any offered tool is accepted.
                        if (cur_bout < 5)
                        {
                            b_chioceTool = false;
                            cur_tool = cur_obj;
                            cur_obj.GetComponent<Add_tool>().OpenTool();
                            for (int i = 0; i < tool_pos.Length; i++)
                            {
                                if (tool_pos[i].transform.childCount != 0 && cur_obj.name != tool_pos[i].transform.GetChild(0).name)
                                {
                                    Destroy(tool_pos[i].transform.GetChild(0).gameObject);
                                }
                            }
                            // The hammer and the nail hint first appear in round 3; the hint is
                            // flipped and placed up and right of tool2, or up and left of any
                            // other tool.
                            if (cur_bout == 3)
                            {
                                Hammer.SetActive(true);
                                Handpath2.SetActive(true);
                                if (cur_tool.name == "tool2")
                                {
                                    Handpath2.transform.SetLocalScaleY(-1f);
                                    Handpath2.transform.SetPositionXY(cur_tool.transform.position.x + 1, cur_tool.transform.position.y + 1f);
                                }
                                else
                                {
                                    Handpath2.transform.SetPositionXY(cur_tool.transform.position.x - 1, cur_tool.transform.position.y + 1f);
                                }
                            }
                            b_nail = true;
                        }

                    }




                    // Undoes the 0.8 or 1.2 scale set on press.
                    cur_obj.transform.SetLocalScaleXY(1f);

                }
                // Clearing the sample, the flag and the object ends any drag.
                lastMousePosition = Vector3.zero;
                b_move = false;
                cur_obj = null;
            }
        }
    }

    void LateUpdate()
    {
        if (b_move)
        {
            // Later frames move the object by the change in the pointer's world position, so it
            // keeps the offset at which it was grabbed.
            if (lastMousePosition != Vector3.zero)
            {
                Vector3 moveVector = Camera.main.ScreenToWorldPoint(Input.mousePosition) - lastMousePosition;
                if (cur_obj != null)
                {
                    cur_obj.transform.position += moveVector;

                    // Only in round 1 is a dragged piece kept by its edges between y -5.7 and 2.3.
                    // Example: a piece of height 2 keeps its centre y between -4.7 and 1.3.
                    if (cur_bout == 1)
                    {

                        float spriteHight = cur_obj.GetComponent<SpriteRenderer>().size.y;
                        //高度限制
                        if (cur_obj.transform.position.y - spriteHight / 2 <= -5.7f)
                        {
                            cur_obj.transform.SetPositionXY(cur_obj.transform.position.x, -5.7f + spriteHight / 2);
                        }
                        else if (cur_obj.transform.position.y + spriteHight / 2 >= 2.3f)
                        {
                            cur_obj.transform.SetPositionXY(cur_obj.transform.position.x, 2.3f - spriteHight / 2);
                        }
                    }
                }
            }
            lastMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }
    }

    //钉子钉入木板
    IEnumerator PlayHammer(GameObject cur_nail)
    {
        // The hammer moves onto the nail; its child's Animator is enabled on the first nail and
        // retriggered on later ones.
        Hammer.transform.SetPositionXY(cur_nail.transform.position.x, cur_nail.transform.position.y);
        if (!Hammer.transform.GetChild(0).GetComponent<Animator>().enabled)
        {
            Hammer.transform.GetChild(0).GetComponent<Animator>().enabled = true;
        }
        else
        {
            Hammer.transform.GetChild(0).GetComponent<Animator>().SetTrigger("playing");
        }
        // One frame passes so the state length below is read after the animator has updated.
        yield return 0;

        yield return new WaitForSeconds(Hammer.transform.GetChild(0).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);

        // After the swing, the nail's first child shows the driven sprite and the hammer is parked
        // at x 20.
        cur_nail.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = nailintoS;
        Hammer.transform.SetPositionXY(20, 0);

        // When the holder runs out of nails before the total is used up, it is destroyed and the
        // next round begins; the last nail leaves it for End to put away.
        // A second hammer ending after the first has put the holder away finds it null.
        if (cur_nailNum != 0 && cur_tool != null && cur_tool.GetComponent<Add_tool>().GetNailNum() == 0)
        {
            b_nail = false;
            Destroy(cur_tool);
            cur_tool = null;
            StartCoroutine(VoiceHint());
        }
    }

    IEnumerator VoiceHint()
    {
        // Input goes off and the round advances before the first yield, so the caller sees both at
        // once.
        MelsatroGameManager.getInstance().ephemeralData.b_input = false;
        cur_bout += 1;
        if (cur_bout == 1)
        {
            MelsatroSoundManager.Instance.PlayVoice(aVoice49);
            yield return 0;
            yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice49"));
            Handpath1.SetActive(true);
        }
        else if (cur_bout == 2)
        {
            // Both boards start moving together; the round waits only on wood2's move before its
            // voice.
            StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(wood1, Vector3.zero, 5.0f));
            yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(wood2, Vector3.zero, 5.0f));
            MelsatroSoundManager.Instance.PlayVoice(aVoice50);
            yield return 0;
            yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice50"));
        }
        else if (cur_bout == 3)
        {
            GameObject cur_tool1 = Instantiate(tool2);
            // Clones are renamed because Unity appends "(Clone)" to instantiated names, and
            // release matches tools by these exact names.
            cur_tool1.name = "tool2";
            cur_tool1.transform.SetParent(tool_pos[0].transform);
            cur_tool1.transform.SetLocalPositionXY(0f);

            GameObject cur_tool2 = Instantiate(tool4);
            cur_tool2.transform.SetParent(tool_pos[1].transform);
            cur_tool2.transform.SetLocalPositionXY(0f);
            cur_tool2.name = "tool4";

            GameObject cur_tool3 = Instantiate(tool8);
            cur_tool3.transform.SetParent(tool_pos[2].transform);
            cur_tool3.transform.SetLocalPositionXY(0f);
            cur_tool3.name = "tool8";
            // All three rise to local (0, 2, 0); choosing opens only after the last move and the
            // voice.
            StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(cur_tool1, new Vector3(0f, 2f, 0f), 5.0f));
            StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(cur_tool2, new Vector3(0f, 2f, 0f), 5.0f));
            yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(cur_tool3, new Vector3(0f, 2f, 0f), 5.0f));

            MelsatroSoundManager.Instance.PlayVoice(aVoice51);

            yield return 0;
            yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice51"));

            b_chioceTool = true;

        }
        else if (cur_bout == 4)
        {
            MelsatroSoundManager.Instance.PlayVoice(aVoice52);
            yield return 0;
            yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice52"));

            // The book bag and its voice come only if the bag is not already active.
            if (!BookBag.activeSelf)
            {
                BookBag.SetActive(true);
                MelsatroSoundManager.Instance.PlayVoice(aVoice58);
                yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice58"));
            }

            GameObject cur_tool1 = null;
            GameObject cur_tool2 = null;

            // The nails left decide the pair: with 4 left, tool2 and tool4; with 6 left, tool6 and
            // tool4. Example: after 4 of the 8 nails are driven, 4 remain, so tool2 and tool4 are
            // laid out.
            if (cur_nailNum == 4)
            {
                cur_tool1 = Instantiate(tool2);
                cur_tool1.name = "tool2";
                cur_tool1.transform.SetParent(tool_pos[0].transform);
                cur_tool1.transform.SetLocalPositionXY(0f);

                cur_tool2 = Instantiate(tool4);
                cur_tool2.name = "tool4";
                cur_tool2.transform.SetParent(tool_pos[1].transform);
                cur_tool2.transform.SetLocalPositionXY(0f);
            }
            else if (cur_nailNum == 6)
            {
                cur_tool1 = Instantiate(tool6);
                cur_tool1.name = "tool6";
                cur_tool1.transform.SetParent(tool_pos[0].transform);
                cur_tool1.transform.SetLocalPositionXY(0f);

                cur_tool2 = Instantiate(tool4);
                cur_tool2.name = "tool4";
                cur_tool2.transform.SetParent(tool_pos[1].transform);
                cur_tool2.transform.SetLocalPositionXY(0f);

            }
            StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(cur_tool1, new Vector3(0f, 2f, 0f), 5.0f));
            yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(cur_tool2, new Vector3(0f, 2f, 0f), 5.0f));

            b_chioceTool = true;
        }
        else if (cur_bout == 5)
        {
            MelsatroSoundManager.Instance.PlayVoice(aVoice52);
            yield return 0;
            yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice52"));
            GameObject cur_tool1 = null;
            GameObject cur_tool2 = null;

            cur_tool1 = Instantiate(tool2);
            cur_tool1.name = "tool2";
            cur_tool1.transform.SetParent(tool_pos[0].transform);
            cur_tool1.transform.SetLocalPositionXY(0f);

            // Round 5 offers tool2 and tool3; release accepts only tool2.
            cur_tool2 = Instantiate(tool3);
            cur_tool2.name = "tool3";
            cur_tool2.transform.SetParent(tool_pos[1].transform);
            cur_tool2.transform.SetLocalPositionXY(0f);

            StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(cur_tool1, new Vector3(0f, 2f, 0f), 5.0f));
            yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(cur_tool2, new Vector3(0f, 2f, 0f), 5.0f));

            b_chioceTool = true;

        }

        // Input returns when the bag is hidden, or shown and in BagState.Closing; in any other bag
        // state it stays off here.
        if (!BookBag.activeSelf)
        {
            MelsatroGameManager.getInstance().ephemeralData.b_input = true;
        }
        if (BookBag.activeSelf && BookBag.GetComponent<MelsatroBookBag>().GetBagCurState() == BagState.Closing)
        {
            MelsatroGameManager.getInstance().ephemeralData.b_input = true;
        }

    }

    IEnumerator End()
    {
        // Only the first slot still holding a tool has it closed and moved back to local zero.
        for (int i = 0; i < tool_pos.Length; i++)
        {
            if (tool_pos[i].transform.childCount == 1)
            {
                tool_pos[i].transform.GetChild(0).GetComponent<Add_tool>().CloseTool();
                yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(tool_pos[i].transform.GetChild(0).gameObject, Vector3.zero, 5.0f));
                break;
            }

        }

        MelsatroSoundManager.Instance.PlayVoice(aVoice54);
        yield return 0;
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice54"));
        // After the closing voice, a pop-up ad is loaded through AdManager and one second passes
        // before Add_Scene127 loads.
        AdManager.Instance.LoadPopAd();
        yield return new WaitForSeconds(1f);
        StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("Add_Scene127"));
    }
}
