/*
 * Runs a three-round counting game: each round places a random number of enemy boats, the player
 * drags a lens (MaskCamera) so the boats under it are numbered aloud, then picks which of three
 * panels shows the true total. Input is gated by the shared b_input flag, which VoiceHint turns
 * off while boats are placed and hints play. A correct pick switches cur_mode to Attack, and
 * SetState, run every physics step, then swaps the panels and lens for the aim, touch zone and
 * fire button. When allEnemyNum reaches zero in Attack mode, InObserveMode starts the next round,
 * and after the third round the next scene loads. A wrong pick shakes the screen, flashes an error
 * mask and opens the bag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Add_Scene124 : MonoBehaviour {

    /// <summary> 
    ///游戏正常运转 
    /// </summary> 
    public GameObject game;
    /// <summary> 
    ///背包 
    /// </summary> 
    public GameObject BookBag;

    /// <summary>
    /// Starts as observe, the enum's zero value, so the first round opens with the lens and panels
    /// shown.
    /// </summary>
    private OperatMode cur_mode;
    enum OperatMode
    {
        observe = 0,
        Attack = 1,
    }

    public GameObject MaskBack;
    public GameObject MaskError;
    public GameObject MaskCamera;
    /// <summary>
    /// Filled in Start as center, left, right; CreatEnemyBoat indexes it with a random 0 to 2 to
    /// choose the panel that shows the correct total.
    /// </summary>
    private GameObject[] panels = new GameObject[3];
    public GameObject panel_L;
    public GameObject panel_C;
    public GameObject panel_R;
    public GameObject ButtonBack;
    public GameObject ButtonFire;
    public GameObject TouchZone;
    public GameObject aim;
    /// <summary>
    /// Ten boat slots: CreatEnemyBoat places left boats in indices 0 to 4 and right boats in 5 to
    /// 9, and the code here treats each slot's first child as its boat.
    /// </summary>
    public GameObject[] enemyboatCreatPos = new GameObject[10];
    public GameObject enemyboatPrefab;
    public GameObject bombPrefab;
    public GameObject bombCreatPos;
    
    private int leftEnemyNum = 0;   //左边敌船数量                      
    private int rightEnemyNum = 0;  //右边敌船数量                  
    /// <summary>
    /// Set to the round's total in CreatEnemyBoat; nothing in this class lowers it, and Update
    /// waits for it to reach zero in Attack mode to end the round.
    /// </summary>
    public int allEnemyNum = 0;         //Frame里敞篷船总数量                            

    public GameObject EnemyNumShowPrefab;
    private GameObject cur_obj;
    /// <summary>
    /// Raised by one each time VoiceHint runs, so it is 1 in the first round and 3 in the last.
    /// </summary>
    private int cur_bout = 0;                //1-3 总共3轮

    public GameObject aimBoat;

    public GameObject clickparticle1;
    public GameObject clickparticle2;
    public GameObject ExplodeParticle;
    private float f_timer;
    /// <summary>
    /// Lets aVoice56 play only before the first round.
    /// </summary>
    private bool b_first = true;

    public AudioSource click1_audio;
    public AudioSource click2_audio;
    public AudioSource right_audio;
    public AudioSource enemyBoom_audio;
    public AudioSource bombmove_audio;
    public AudioSource sae_audio;
    public AudioSource boatHit_audio;

    public AudioClip aVoice46;
    public AudioClip aVoice56;
    public AudioClip aVoice57;
    public AudioClip aVoice58;
    public AudioClip[] NumVoiceS;
    /// <summary>
    /// Name of the panel showing the correct total; Update compares it with the released object's
    /// name, and InObserveMode empties it between rounds.
    /// </summary>
    private string RightName = string.Empty;

    /// <summary>
    /// Read at index total minus one for the correct panel; the wrong panels use neighbouring
    /// indices, all within 0 to 8.
    /// </summary>
    public Sprite[] Numsprites = new Sprite[9];                // 为了初始化小船数量做工具准备
    /// <summary>
    /// Read in order by ShowEnemyBoatNum: index 0 for the first boat it labels, 1 for the second,
    /// and so on.
    /// </summary>
    public Sprite[] NUmsprites1 = new Sprite[9];             // 为了显示框框里敌人船的数量做工具准备
    /// <summary>
    /// Number labels currently on screen; ClearCur_EnemyNumShowList destroys them and empties the
    /// list.
    /// </summary>
    List<GameObject> Cur_EnemyNumShowList = new List<GameObject>();

    /// <summary>
    /// Lerp rate for the lens drag: each frame the lens covers speed times deltaTime of the
    /// remaining distance, about 5 percent at 60 frames per second.
    /// </summary>
    private float speed = 3;
    /// <summary>
    /// b_ScreenShake, b_InAttackMode and b_InObserveMode each stop their coroutine from being
    /// started again while it runs; b_ButtonClick blocks further panel picks until the current
    /// answer has been handled.
    /// </summary>
    private bool b_ScreenShake = true;
    private bool b_InAttackMode = true;
    private bool b_InObserveMode = true;
    private bool b_ButtonClick = true;

    /// <summary>
    /// Seconds ShowEnemyBoatNum waits after the lens is released before it starts counting.
    /// </summary>
    readonly float timeMax = 1;

    // Use this for initialization 
    void Awake()
    {
        ///加载有问题，顺序保证 
        game.SetActive(true);
    }

    void Start()
    {
        StartCoroutine(MelsatroSoundManager.Instance.PlaySaeMusic(sae_audio, 0.3f));
        panels[0] = panel_C;
        panels[1] = panel_L;
        panels[2] = panel_R;
        // Starts the first round; later rounds start VoiceHint from InObserveMode.
        StartCoroutine(VoiceHint());
    }

    // Update is called once per frame 
    void Update()
    {
        if (MelsatroGameManager.getInstance().ephemeralData.b_input)
        {
            #region 判断是否进入了第二轮 第三轮 ……
            // b_InObserveMode is false during InObserveMode's one-second wait, so this per-frame
            // check starts it only once per round end.
            if (cur_mode == OperatMode.Attack && allEnemyNum == 0 && cur_bout < 3 && b_InObserveMode)
            {
                StartCoroutine(InObserveMode());
            }
            #endregion

            #region 挑战模式成功 跳转到结果页面
            // LoadSceneAsync turns b_input off before its first wait, so this fires only once.
            if (cur_mode == OperatMode.Attack && allEnemyNum == 0 && cur_bout == 3)
            {
                StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("Add_Scene125", 0));
            }
            #endregion

            #region 按下拖动抬起     特效 按钮缩放  事件  值

            if (Input.GetMouseButtonDown(0) && Melsatro_RayCast._instance.Getfirst() != null)
            {
                // The press remembers the first hit object so that the drag and release act on the
                // same object.
                cur_obj = Melsatro_RayCast._instance.Getfirst();
                MelsatroSoundManager.Instance.PlaySound(click1_audio);
                if (cur_obj != null && cur_obj.name != "maskCamera")
                {
                    MelsatroGameManager.getInstance().PlayParticle(clickparticle2);
                    // Pressed objects other than the lens grow to 1.2 and are set back to 1 on
                    // release.
                    cur_obj.transform.SetLocalScaleXY(1.2f);
                }

                else if (cur_obj != null && cur_obj.name == "maskCamera")
                {
                    MelsatroGameManager.getInstance().PlayParticle(clickparticle1);
                    // Pressing the lens cancels any count in progress and removes its labels,
                    // since the boats under it are about to change.
                    StopCoroutine("ShowEnemyBoatNum");
                    ClearCur_EnemyNumShowList();
                }
            }

            else if (Input.GetMouseButton(0))
            {
                if (cur_obj != null && cur_obj.name == "maskCamera")
                {
                    // The Vector2 result converts to a Vector3 with z zero, so the next line puts
                    // z back to -0.5.
                    MaskCamera.transform.position = Vector2.Lerp(MaskCamera.transform.position, MelsatroGameManager.getInstance().Getmouspos(), speed * Time.deltaTime);
                    MaskCamera.transform.SetPositionZ(-0.5f);
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (cur_obj != null)
                {
                    // The panel name must match RightName exactly; b_ButtonClick then stays false
                    // until InObserveMode resets it for the next round.
                    if (b_ButtonClick && cur_obj.name == RightName && cur_obj.name.Contains("panel"))
                    {
                        b_ButtonClick = false;
                        if (b_InAttackMode)
                        {
                            StartCoroutine(InAttackMode());
                        }
                    }

                    else if (b_ButtonClick && cur_obj.name != RightName && cur_obj.name.Contains("panel"))
                    {
                        b_ButtonClick = false;
                        if (b_ScreenShake)
                        {
                            StartCoroutine(underAttack());
                        }
                    }

                    if (cur_obj.name == "maskCamera")
                    {
                        StopCoroutine("ShowEnemyBoatNum");
                        ClearCur_EnemyNumShowList();
                        // Started by name so that the StopCoroutine calls by name can stop it.
                        StartCoroutine("ShowEnemyBoatNum");
                    }
                    cur_obj.transform.SetLocalScaleXY(1);
                }
                cur_obj = null;
            }
            #endregion
        }
    }

    private void FixedUpdate()
    {
        // Running every physics step keeps the scene's objects matched to cur_mode.
        SetState();
    }

    private void ClearCur_EnemyNumShowList()
    {
        for (int i = 0; i < Cur_EnemyNumShowList.Count; i++)
        {
            Destroy(Cur_EnemyNumShowList[i]);
        }
        Cur_EnemyNumShowList.Clear();
    }

    private IEnumerator ShowEnemyBoatNum()
    {
        // Counting starts only after timeMax seconds, so pressing the lens again before then
        // cancels it before any label appears.
        f_timer = timeMax;
        while (f_timer > 0)
        {
            yield return 0;
            f_timer -= Time.deltaTime;
        }
        
        int ShowNum = 0;
        for (int i = 0; i < enemyboatCreatPos.Length; i++)
        {
            // A boat counts when its slot has a child within 2.7 units of the lens center.
            if (enemyboatCreatPos[i].transform.childCount != 0 && MelsatroGameManager.getInstance().GetTwoObjLenth(enemyboatCreatPos[i].transform.GetChild(0).position, MaskCamera.transform.position) <= 2.7f)
            {
                GameObject cur_go = Instantiate(EnemyNumShowPrefab);
                Cur_EnemyNumShowList.Add(cur_go);
                // Example: boats in slots 2 and 7 within range get NUmsprites1[0] and then, one
                // second later, NUmsprites1[1], each with the matching entry of NumVoiceS.
                cur_go.GetComponent<SpriteRenderer>().sprite = NUmsprites1[ShowNum];
                MelsatroSoundManager.Instance.PlayOther(NumVoiceS[ShowNum]);
                // The label sits 0.5 above the boat and 0.5 toward the lens center: right of boats
                // left of center, left of the others.
                if (enemyboatCreatPos[i].transform.GetChild(0).position.x < MaskCamera.transform.position.x)
                {
                    cur_go.transform.SetPositionXY(enemyboatCreatPos[i].transform.GetChild(0).position.x + 0.5f, enemyboatCreatPos[i].transform.GetChild(0).position.y + 0.5f);
                }

                if (enemyboatCreatPos[i].transform.GetChild(0).position.x >= MaskCamera.transform.position.x)
                {
                    cur_go.transform.SetPositionXY(enemyboatCreatPos[i].transform.GetChild(0).position.x - 0.5f, enemyboatCreatPos[i].transform.GetChild(0).position.y + 0.5f);
                }
                ShowNum += 1;
                yield return new WaitForSeconds(1);
            }
        }
    }

    private IEnumerator VoiceHint()
    {
        // Input stays off while boats are placed and the hint voices play, and is turned back on
        // at the end.
        MelsatroGameManager.getInstance().ephemeralData.b_input = false;
        cur_bout += 1;
        CreatEnemyBoat();
        if (b_first)
        {
            b_first = false;
            MelsatroSoundManager.Instance.PlayVoice(aVoice56);
            // One frame passes before the clip length is read and waited on.
            yield return 0;
            yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice56"));
        }

        MelsatroSoundManager.Instance.PlayVoice(aVoice46);
        yield return 0;
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice46"));

        MelsatroGameManager.getInstance().ephemeralData.b_input = true;
    }

    /// <summary>
    /// 初始化敞篷战舰
    /// </summary>
    private void CreatEnemyBoat()
    {
        // Random.Range with ints excludes the upper bound, so each side gets 1 to 5 boats, with
        // right capped at 4 when left is 5; the total is 2 to 9, which fits both nine-sprite
        // arrays and the ten slots.
        leftEnemyNum = Random.Range(1, 6);
        if (leftEnemyNum == 5)
        {
            rightEnemyNum = Random.Range(1, 5);
        }
        else
        {
            rightEnemyNum = Random.Range(1, 6);
        }
        allEnemyNum = leftEnemyNum + rightEnemyNum;
        // The returned indices pick slots, left boats from the first five and right boats from the
        // last five.
        int[] l_num = MelsatroGameManager.getInstance().GetRandoms(leftEnemyNum, 0, 5);
        int[] r_num = MelsatroGameManager.getInstance().GetRandoms(rightEnemyNum, 5, 10);

        for (int i = 0; i < leftEnemyNum; i++)
        {
            GameObject go = Instantiate(enemyboatPrefab);
            go.name = "leftBoat" + i;
            go.transform.SetParent(enemyboatCreatPos[l_num[i]].transform);
            // Each boat sits at its slot's own position, where ShowEnemyBoatNum and underAttack
            // find it as the slot's child 0.
            go.transform.SetLocalPositionXY(0);
            go.transform.SetLocalScaleXY(1);
        }
       
        for (int i = 0; i < rightEnemyNum; i++)
        {
            GameObject go = Instantiate(enemyboatPrefab);
            go.name = "rightBoat" + i;
            go.transform.SetParent(enemyboatCreatPos[r_num[i]].transform);
            go.transform.SetLocalPositionXY(0);
            go.transform.SetLocalScaleXY(1);
        }

        int r_UI = Random.Range(0, 3);

        panels[r_UI].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Numsprites[leftEnemyNum + rightEnemyNum - 1];
        RightName = panels[r_UI].name;

            // The other two panels get wrong totals next to the correct one: for totals of 8 or
            // more they show one and two less, otherwise one and two more, so indices stay within
            // 0 to 8. Example: total 9 puts index 8 on the correct panel and 7 and 6 on the
            // others; total 3 puts index 2 there and 3 and 4 on the others.
            if (r_UI == 0)
            {
            if (leftEnemyNum + rightEnemyNum >= 8)
            {
                panels[r_UI + 1].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Numsprites[leftEnemyNum + rightEnemyNum - 2];
                panels[r_UI + 2].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Numsprites[leftEnemyNum + rightEnemyNum - 3];
            }

            else if (leftEnemyNum + rightEnemyNum < 8)
            {
                panels[r_UI + 1].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Numsprites[leftEnemyNum + rightEnemyNum];
                panels[r_UI + 2].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Numsprites[leftEnemyNum + rightEnemyNum + 1];
            }
        }

        else if (r_UI == 1)
        {
            if (leftEnemyNum + rightEnemyNum >= 8)
            {
                panels[r_UI - 1].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Numsprites[leftEnemyNum + rightEnemyNum - 2];
                panels[r_UI + 1].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Numsprites[leftEnemyNum + rightEnemyNum - 3];
            }

            else if (leftEnemyNum + rightEnemyNum < 8)
            {
                panels[r_UI - 1].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Numsprites[leftEnemyNum + rightEnemyNum];
                panels[r_UI + 1].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Numsprites[leftEnemyNum + rightEnemyNum + 1];
            }
               
        }

        else if (r_UI == 2)
        {
            if (leftEnemyNum + rightEnemyNum >= 8)
            {
                panels[r_UI - 1].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Numsprites[leftEnemyNum + rightEnemyNum - 2];
                panels[r_UI - 2].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Numsprites[leftEnemyNum + rightEnemyNum - 3];
            }
            else if (leftEnemyNum + rightEnemyNum < 8)
            {
                panels[r_UI - 1].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Numsprites[leftEnemyNum + rightEnemyNum];
                panels[r_UI - 2].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Numsprites[leftEnemyNum + rightEnemyNum + 1];
            }

        }

    }

    private void SetState()
    {
        // Each object is toggled only when its state differs, so the calls every step change
        // nothing once the scene matches the mode.
        if (cur_mode == OperatMode.observe)
        {
            if (!MaskBack.activeSelf)
            {
                MaskBack.SetActive(true);
            }
            if (!MaskCamera.activeSelf)
            {
                MaskCamera.SetActive(true);
            }
            if (ButtonBack.activeSelf)
            {
                ButtonBack.SetActive(false);
            }
            if (ButtonFire.activeSelf)
            {
                ButtonFire.SetActive(false);
            }
            if (TouchZone.activeSelf)
            {
                TouchZone.SetActive(false);
            }
            if (aim.activeSelf)
            {
                aim.SetActive(false);
            }
            if (!panel_L.activeSelf)
            {
                panel_L.SetActive(true);
            }
            if (!panel_C.activeSelf)
            {
                panel_C.SetActive(true);
            }
            if (!panel_R.activeSelf)
            {
                panel_R.SetActive(true);
            }
        }
        else if (cur_mode == OperatMode.Attack)
        {
            // Attack mode removes any number labels left over from observing.
            if (Cur_EnemyNumShowList.Count != 0)
            {
                ClearCur_EnemyNumShowList();
            }
            if (MaskBack.activeSelf)
            {
                MaskBack.SetActive(false);
            }
            if (MaskCamera.activeSelf)
            {
                MaskCamera.SetActive(false);
            }
            if (!ButtonBack.activeSelf)
            {
                ButtonBack.SetActive(true);
            }
            if (!ButtonFire.activeSelf)
            {
                ButtonFire.SetActive(true);
            }
            if (!TouchZone.activeSelf)
            {
                TouchZone.SetActive(true);
            }
            if (!aim.activeSelf)
            {
                aim.SetActive(true);
            }
            if (panel_L.activeSelf)
            {
                panel_L.SetActive(false);
            }
            if (panel_C.activeSelf)
            {
                panel_C.SetActive(false);
            }
            if (panel_R.activeSelf)
            {
                panel_R.SetActive(false);
            }
        }
    }

    private IEnumerator underAttack()
    {
        // Blocks a second underAttack until this one finishes at the bottom.
        b_ScreenShake = false;
        for(int i = 0; i < enemyboatCreatPos.Length; i++)
        {
            if (enemyboatCreatPos[i].transform.childCount != 0)
            {
                // Each boat's armature is the first child of the boat; every boat plays its attack
                // animation for one second and then returns to "boat".
                enemyboatCreatPos[i].transform.GetChild(0).GetChild(0).GetComponent<DragonBones.UnityArmatureComponent>().animation
                    .Play("boat_attack");
                MelsatroSoundManager.Instance.PlaySound(enemyBoom_audio);
            }
        }
        yield return new WaitForSeconds(1);
        for (int i = 0; i < enemyboatCreatPos.Length; i++)
        {
            if (enemyboatCreatPos[i].transform.childCount != 0)
            {
                enemyboatCreatPos[i].transform.GetChild(0).GetChild(0).GetComponent<DragonBones.UnityArmatureComponent>().animation
                    .Play("boat");
            }
        }

        ///游戏屏幕震动效果 
        if (!game.GetComponent<Animator>().enabled)
        {
            game.GetComponent<Animator>().enabled = true;
        }
        else
        {
            game.GetComponent<Animator>().SetTrigger("playing");
        }

        // Restarting by name lets each wrong pick reset the flash to full alpha.
        StopCoroutine("MaskErrorShow");
        StartCoroutine("MaskErrorShow");
        MelsatroSoundManager.Instance.PlayVoice(aVoice57);
        // Random.Range(0, 2) returns 0 or 1, so the pop-up ad loads on about half of wrong picks.
        if(Random.Range(0, 2) == 0)
        {
            AdManager.Instance.LoadPopAd();
        }
        yield return 0;
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice57"));
        // The bag is activated, with aVoice58, only when it is inactive.
        if (!BookBag.activeSelf)
        {
            BookBag.SetActive(true);
            MelsatroSoundManager.Instance.PlayVoice(aVoice58);
            yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice58"));
        }
        // Re-enables panel picks and allows the next underAttack.
        b_ButtonClick = true;
        b_ScreenShake = true;
    }

    private IEnumerator MaskErrorShow()
    {
        // Holds full alpha for one second, then fades: timer grows by 0.1 per second and each
        // frame moves alpha that fraction of the way to zero; once timer reaches 1, at most ten
        // seconds in, Lerp returns exactly 0 and the loop ends.
        float timer = 0;
        MaskError.GetComponent<SpriteRenderer>().SetColorAlpha(1);
        yield return new WaitForSeconds(1);
        while (MaskError.GetComponent<SpriteRenderer>().color.a > 0)
        {
            timer += Time.deltaTime * 0.1f;
            if (timer >= 1)
            {
                timer = 1;
            }
            MaskError.GetComponent<SpriteRenderer>().SetColorAlpha(Mathf.Lerp(MaskError.GetComponent<SpriteRenderer>().color.a, 0, timer));
            yield return 0;
        }
    }

    private IEnumerator InAttackMode()
    {
        // Prevents a second start from repeated releases during the two-second wait.
        b_InAttackMode = false;
        // The correct pick ends counting and clears the labels before the two-second success
        // sound.
        StopCoroutine("ShowEnemyBoatNum");
        ClearCur_EnemyNumShowList();
        MelsatroSoundManager.Instance.PlayOther(right_audio);
        yield return new WaitForSeconds(2);
        cur_mode = OperatMode.Attack;
        b_InAttackMode = true;
    }

    /// <summary>
    /// 回合制模式
    /// </summary>
    /// <returns></returns>
    private IEnumerator InObserveMode()
    {
        // After one second the round state is reset, and VoiceHint then raises cur_bout and places
        // new boats.
        b_InObserveMode = false;
        yield return new WaitForSeconds(1);
        cur_mode = OperatMode.observe;
        leftEnemyNum = 0;
        rightEnemyNum = 0;
        RightName = string.Empty;
        b_ButtonClick = true;
        StartCoroutine(VoiceHint());
        b_InObserveMode = true;
    }

    /// <summary>
    /// 发射按钮
    /// </summary>
    public void ButtonFireFunction()
    {
        // A bomb is fired only when none is under bombCreatPos and the bag reports Closing, so
        // only one bomb is in flight at a time.
        if (bombCreatPos.transform.childCount == 0 && BookBag.GetComponent<MelsatroBookBag>().GetBagCurState() == BagState.Closing)
        {
            MelsatroSoundManager.Instance.PlaySound(click2_audio);
            MelsatroGameManager.getInstance().PlayParticle(clickparticle1);
            // A zero-direction 2D raycast returns the collider at the aim point, if any; aimBoat
            // is set to null on a miss.
            RaycastHit2D hit = Physics2D.Raycast(aim.transform.position, Vector2.zero);
            if(hit.collider != null)
            {
                aimBoat = hit.collider.gameObject;
            }
            else
            {
                aimBoat = null;
            }
            GameObject go = Instantiate(bombPrefab);
            go.transform.SetParent(bombCreatPos.transform);
            go.transform.SetLocalPositionXY(0);
            // Sends the bomb to the aim position; 1 and -15 are passed through to ParabolicTo.
            go.GetComponent<Add_IParabolicTo>().ParabolicTo(aim.transform.position, 1, -15);
            MelsatroSoundManager.Instance.PlayOther(bombmove_audio);
        }
    }
}
