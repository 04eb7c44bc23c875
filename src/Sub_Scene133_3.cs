/*
 * Runs a two-phase subtraction minigame around an octopus whose tentacles hold starfish. In the
 * first phase VoiceHint and CreatStarFish attach a random number of starfish to the small octopus,
 * show 8 minus that number and raise three answer buttons; Update checks the clicked button, and a
 * wrong pick sends OctopusZhenZha to fling the starfish away and start a new round. In the second
 * phase the player toggles crab cards and then clicks the big octopus, which runs CrabAttack.
 * CrabAttack either finishes the scene when exactly four cards are selected or resets everything
 * back to the first phase. All clicks are gated by the shared b_input flag, which the coroutines
 * clear while they animate and VoiceHint sets again at its end.
 */
using UnityEngine;
using System.Collections;
using DragonBones;

public class Sub_Scene133_3 : MonoBehaviour
{
    public GameObject octopus1;
    public GameObject octopus2;
    /// <summary>
    /// Taken in Start from the first child of each octopus; octopus1 is the small octopus of the
    /// first phase and octopus2 the one whose tentacles are cut.
    /// </summary>
    UnityArmatureComponent octopusArmature1;
    UnityArmatureComponent octopusArmature2;

    /// <summary>
    /// panel and ButtonPanel are driven by the Animator triggers ToOne and ToZero; CardPanel's
    /// children are the crab cards, each with a MelsatroState and an armature on its first child.
    /// </summary>
    public GameObject panel;                                //场景的panel
    public GameObject ButtonPanel;                          //场景按钮的panel
    public GameObject CardPanel;                            //场景卡片的panel

    public GameObject startfishPrefab;                      //子弹(“海星(鱼)”预制体)

    GameObject cur_obj;                                     //射线选中的物体
    float BulletSpeed = 10;                                 //子弹的速度

    /// <summary>
    /// Parallel slot arrays: a starfish in slot i of one array is moved to slot i of the other, at
    /// scale 0.5 under octopusChushouS1 and 1.0 under octopusChushouS2. CrabAttack indexes
    /// octopusChushouS2 up to B - 1 = 7, so that array needs at least eight slots.
    /// </summary>
    public Transform[] octopusChushouS1;                     //章鱼的触手
    public Transform[] octopusChushouS2;                     //章鱼的触手

    public GameObject Minuendnum;                           //显卡被减数
    public GameObject Subtractounum;                        //显卡减数                  
    public GameObject chaMark;                              //操作的差符号

    /// <summary>
    /// Each button's first child shows a number sprite, and GetTagButtonNum reads the answer back
    /// from that sprite's name.
    /// </summary>
    public GameObject[] TagButtons;                         //海螃蟹上的判断交互按钮

    /// <summary>
    /// Indexed by value minus one, so SpriteNums[n - 1] shows the number n.
    /// </summary>
    public Sprite[] SpriteNums;                             //数字的图集

    /// <summary>
    /// Redrawn as 2 to 6 by CreatStarFish and counted down to 0 by OctopusZhenZha; it also picks
    /// the voice clip sVoice78to82[i_Subtractou - 2].
    /// </summary>
    int i_Subtractou = 2;                                   //减数 
    int i_Minuend = 8;                                      //被减数 

    /// <summary>
    /// False for the answer-button phase, true for the crab-card phase; Update and VoiceHint both
    /// branch on it.
    /// </summary>
    bool b_Second = false;                                  //是否开始第二关
    public GameObject CrabMon;                              //交互的怪物

    /// <summary>
    /// Number of crab cards currently selected (state 1); Update adds or removes one per toggle,
    /// and CrabAttack compares it with ChushouDeathNum.
    /// </summary>
    int Cur_ChushouNum;                                     //当前交互物体的个数
    int ChushouDeathNum = 4;                                //操作死亡的数量

    /// <summary>
    /// b_first keeps the click hand up only until the first crab click. b_time lets the hint arm
    /// once; after LateUpdate shows the hint, it stays false until CrabAttack resets it.
    /// </summary>
    bool b_first = true;
    bool b_time = true;
    bool b_showHintpoint = false;
    /// <summary>
    /// Seconds left before hintPoint appears; it is reset to timeMax on every crab press.
    /// </summary>
    float f_time=2.0f;
    readonly float timeMax=2.0f;

    public GameObject hintPoint;                            //延时异常的提示        
    public GameObject clickHand;                            //第一次点击的手    

    public GameObject clickparticle1;                       //点击的火花特效

    //背景音乐
    public AudioSource Sub_bgm3_audio;

    //操作音效
    public AudioSource watorclick_audio;                    //水滴点击音效

    public AudioSource select_audio;                        //选中的音效

    public AudioSource attackaudio2;                        //攻击音效

    //语音
    public AudioClip sVoice83;                              //语音小王子说-”么么哒+你真棒”
    public AudioClip sVoice84;                              //语音小王子说-”章鱼小你运气真好想一次被减这么多". 
    public AudioClip sVoice68;                              //语音小王子说－＂运气真不好又选了选项1.
    public AudioClip octopusVoice10;                        //章鱼说-”章鱼弟弟:本章鱼就是神!!!" 
    public AudioClip octopusVoice11;                        // 章鱼说-”这就是你要选择的答案噢”
    public AudioClip octopusVoice12;                        // 章鱼语音神一样的存在.MP3

    public AudioClip[] sVoice78to82;                        // 语音小王子说-＂回忆一下.

    // Use this for initialization
    void Start()
    {
        StartCoroutine(MelsatroSoundManager.Instance.PlayBackMusic(Sub_bgm3_audio, 0.5f));
        octopusArmature1 = octopus1.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
        octopusArmature2 = octopus2.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
        // b_Second is still false here, so this sets up the first phase.
        StartCoroutine(VoiceHint());
    }

    // Update is called once per frame
    void Update()
    {
        // All click handling is skipped while a coroutine holds b_input false.
        if (MelsatroGameManager.getInstance().ephemeralData.b_input == true)
        {
            // With two or more cards selected, this arms the LateUpdate countdown; b_time turns
            // false once the hint shows, so it arms only once per round.
            if (Cur_ChushouNum > 1&&b_time)
            {
                b_showHintpoint = true;
            }
            if (Input.GetMouseButtonDown(0))
            {
                // cur_obj is kept from press to release, so the release acts on the object
                // pressed, not on whatever is under the pointer at release.
                cur_obj = Melsatro_RayCast._instance.Getfirst();
                if (cur_obj != null)
                {
                    MelsatroGameManager.getInstance().PlayParticle(clickparticle1);
                    if (!b_Second)
                    {
                        // Press feedback in the first phase; the release restores scale 1.
                        cur_obj.transform.SetLocalScaleXY(0.8f);
                        MelsatroSoundManager.Instance.PlaySound(watorclick_audio);
                    }
                    else if (cur_obj.name.Contains("crab1"))
                    {
                        MelsatroSoundManager.Instance.PlaySound(select_audio);
                        // Each crab press restarts the two-second countdown, so the hint appears
                        // only after the player stops pressing crabs.
                        f_time = timeMax;
                    }
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (cur_obj != null)
                {
                    if (!b_Second)
                    {
                        cur_obj.transform.SetLocalScaleXY(1);

                        // The pick is right when the button's number equals the difference; with
                        // i_Subtractou 3, the button showing 5 is correct and moves the game to
                        // the crab phase.
                        if (GetTagButtonNum(cur_obj) == i_Minuend - i_Subtractou)
                        {
                            MelsatroSoundManager.Instance.PlayVoice(sVoice68);
                            panel.GetComponent<Animator>().SetTrigger("ToZero");
                            ButtonPanel.GetComponent<Animator>().SetTrigger("ToZero");
                            b_Second = true;
                            StartCoroutine(VoiceHint());
                        }
                        else
                        {
                            MelsatroSoundManager.Instance.PlayVoice(sVoice84);
                            // On a wrong answer the starfish are flung away, and the round
                            // restarts with a new subtrahend.
                            StartCoroutine(OctopusZhenZha());
                        }
                    }
                    else if (Cur_ChushouNum >= 0 && cur_obj.name.Contains("crab1"))
                    {
                        if (b_first)
                        {
                            b_first = false;
                            clickHand.SetActive(false);
                        }
                        // I_State toggles between 0 and 1 on each click and the counter follows,
                        // so clicking the same card twice leaves it unselected.
                        if (cur_obj.GetComponent<MelsatroState>().I_State == 0)
                        {
                            Cur_ChushouNum++;
                            cur_obj.GetComponent<MelsatroState>().I_State = 1;
                            cur_obj.transform.GetChild(0).GetComponent<UnityArmatureComponent>().animation.Play("attack");
                        }
                        else
                        {
                            Cur_ChushouNum--;
                            cur_obj.GetComponent<MelsatroState>().I_State = 0;
                            cur_obj.transform.GetChild(0).GetComponent<UnityArmatureComponent>().animation.Play("stand");
                        }
                    }
                    else if (cur_obj.name == "octopus2")
                    {
                        MelsatroSoundManager.Instance.PlaySound(watorclick_audio);
                        // With the collider off, the raycast cannot hit octopus2 again while
                        // CrabAttack runs; the failure path of CrabAttack turns it back on.
                        cur_obj.GetComponent<BoxCollider2D>().enabled = false;
                        StartCoroutine(CrabAttack());
                    }
                }
                // Cleared on every release, so a release that follows a press on nothing does
                // nothing.
                cur_obj = null;
            }
        }
    }
    void LateUpdate()
    {
        if (b_showHintpoint)
        {
            // Counts down only while armed. At zero both flags are cleared, so Update cannot arm
            // the countdown again this round.
            f_time -= Time.deltaTime;
            if (f_time <= 0)
            {
                b_time = false;
                b_showHintpoint = false;
                hintPoint.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Resolves the crab phase. With exactly ChushouDeathNum cards selected, the remaining
    /// tentacles are cut and the next scene loads; otherwise the small octopus shakes off its
    /// starfish and the first phase restarts.
    /// </summary>
    IEnumerator CrabAttack()
    {
        MelsatroGameManager.getInstance().ephemeralData.b_input = false;
        panel.GetComponent<Animator>().SetTrigger("ToZero");
        b_time = false;
        b_showHintpoint = false;
        hintPoint.SetActive(false);
        if (Cur_ChushouNum == ChushouDeathNum)
        {
            // B names both the cut animation and the slot. It starts at 5 and rises by one per
            // selected card, so four selected cards play cut5 to cut8 and clear
            // octopusChushouS2[4] to [7]; VoiceHint has already cut tentacles 1 to 4.
            for (int B = 5, i = 0; i < CardPanel.transform.childCount; i++)
            {
                GameObject curG = CardPanel.transform.GetChild(i).gameObject;
                if (curG.GetComponent<MelsatroState>().I_State == 1)
                {
                    // Cards at index 0 to 2 are thrown toward x 8, the rest toward x -8.
                    if (i < 3)
                    {
                        curG.GetComponent<Sub_IParabolicTo>().ParabolicTo(new Vector3(8.0f, 4.0f, 0), 1, -20.0f);
                    }
                    else
                    {
                        curG.GetComponent<Sub_IParabolicTo>().ParabolicTo(new Vector3(-8.0f, 4.0f, 0), 1, -20.0f);
                    }
                    MelsatroSoundManager.Instance.PlaySound(attackaudio2);
                    octopusArmature2.animation.Play("cut" + B, 1);
                    if (octopusChushouS2[B - 1].transform.childCount!=0)
                    {
                        Destroy(octopusChushouS2[B - 1].transform.GetChild(0).gameObject);
                    }
                    // One frame passes before lastAnimationState.totalTime is read for the wait,
                    // so each cut plays out before the next selected card is handled.
                    yield return 0;
                    MelsatroSoundManager.Instance.PlayVoice(octopusVoice12);
                    yield return new WaitForSeconds(octopusArmature2.animation.lastAnimationState.totalTime);
                    B++;
                }
            }
            octopusArmature1.animation.Play("death", 1);
            MelsatroSoundManager.Instance.PlayVoice(octopusVoice10);
            octopus1.SetActive(true);
            octopus2.SetActive(false);
            yield return 0;
            yield return new WaitForSeconds(octopusArmature1.animation.lastAnimationState.totalTime);
            // Sets the completion flag and requests an ad a second before the scene change starts.
            MelsatroGameManager.getInstance().ephemeralData.b_complete = true;
            AdManager.Instance.LoadPopAd();
            yield return new WaitForSeconds(1.0f);
            StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("Sub_Scene133_2", 0.0f));
        }
        else if (Cur_ChushouNum != ChushouDeathNum)
        {
            MelsatroSoundManager.Instance.PlayVoice(sVoice84);
            yield return 0;
            // Waits for the length the sound manager reports for sVoice84 before moving any
            // starfish.
            yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("sVoice84"));
            for (int i = 0; i < octopusChushouS2.Length; i++)
            {
                if (octopusChushouS2[i].transform.childCount!=0)
                {
                    // Moves each remaining starfish back to the matching small-octopus slot at
                    // half scale.
                    octopusChushouS2[i].transform.GetChild(0).SetParent(octopusChushouS1[i]);
                    octopusChushouS1[i].transform.GetChild(0).SetLocalScaleXY(0.5f);
                    octopusChushouS1[i].transform.GetChild(0).SetLocalPositionXY(0.0f);
                }
            }

            octopus2.transform.SetPositionXY(10.0f, octopus2.transform.position.y);
            octopusArmature2.animation.Play("cut1_stand");

            octopus1.SetActive(true);
            octopusArmature1.animation.Play("zhengzha");
            // len counts the occupied slots, so the loop below removes exactly that many starfish,
            // one per zhengzha cycle.
            int len = 0;
            for (int i = 0; i < octopusChushouS1.Length; i++)
            {
                if (octopusChushouS1[i].childCount != 0)
                {
                    len++;
                }
            }
            while (len != 0)
            {
                yield return new WaitForSeconds(octopusArmature1.animation.lastAnimationState.totalTime);
                for (int j = 0; j < octopusChushouS1.Length; j++)
                {
                    if (octopusChushouS1[j].childCount != 0)
                    {
                        StartCoroutine(destoryStarFish(octopusChushouS1[j].transform.GetChild(0).gameObject));
                        // Detaching right after destoryStarFish starts empties the slot, so the
                        // next pass of the scan with break finds the next occupied slot.
                        octopusChushouS1[j].transform.GetChild(0).SetParent(null);
                        break;
                    }
                }
                len--;
            }

            //crab
            CrabMon.transform.SetPositionXY(9, -4);
            CrabMon.SetActive(true);
            // CardPanel slides to x 13 while every card is shown again, unselected and standing.
            StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(CardPanel, new Vector3(13.0f, CardPanel.transform.position.y, 0), 8.0f, true));
            for (int i = 0; i < CardPanel.transform.childCount; i++)
            {
                CardPanel.transform.GetChild(i).gameObject.SetActive(true);
                CardPanel.transform.GetChild(i).GetComponent<MelsatroState>().I_State = 0;
                CardPanel.transform.GetChild(i).GetChild(0).GetComponent<UnityArmatureComponent>().animation.Play("stand");
            }
            // Resets all round state so the first phase starts fresh; VoiceHint then draws a new
            // subtrahend.
            Cur_ChushouNum = 0;
            b_time = true;
            b_showHintpoint = false;
            f_time=timeMax;
            octopusArmature1.animation.Play("stand2");
            octopus2.GetComponent<BoxCollider2D>().enabled = true;
            b_Second = false;
            StartCoroutine(VoiceHint());
        }
    }

    /// <summary>
    /// Plays the intro for whichever phase b_Second selects; input stays off throughout and is
    /// enabled only at the end.
    /// </summary>
    IEnumerator VoiceHint()
    {
        MelsatroGameManager.getInstance().ephemeralData.b_input = false;
        if (!b_Second)
        {
            // Waits until every starfish has landed and the number sprites are set before the
            // voice starts.
            yield return StartCoroutine(CreatStarFish());
            MelsatroSoundManager.Instance.PlayVoice(sVoice78to82[i_Subtractou - 2]);
            yield return 0;
            // The panels start to appear three seconds before the voice clip ends.
            yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth(sVoice78to82[i_Subtractou - 2].name) - 3.0f);
            // In the first round the Animator is still disabled and is simply enabled; later
            // rounds fire ToOne instead.
            if (!panel.GetComponent<Animator>().enabled)
            {
                panel.GetComponent<Animator>().enabled = true;
            }
            else
            {
                panel.GetComponent<Animator>().SetTrigger("ToOne");
            }
            if (!ButtonPanel.GetComponent<Animator>().enabled)
            {
                ButtonPanel.GetComponent<Animator>().enabled = true;
            }
            else
            {
                ButtonPanel.GetComponent<Animator>().SetTrigger("ToOne");
            }
            yield return 0;
            yield return new WaitForSeconds(ButtonPanel.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
        }
        else
        {

            // Refills every empty small-octopus slot, one flying starfish at a time, so every slot
            // holds one before the swap to octopus2.
            for (int i = 0; i < octopusChushouS1.Length; i++)
            {
                if (octopusChushouS1[i].transform.childCount == 0)
                {
                    GameObject gtmp = Instantiate(startfishPrefab);
                    yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(gtmp, Vector3.zero, BulletSpeed, true));
                    gtmp.transform.GetChild(0).GetComponent<UnityArmatureComponent>().animation.Play("attack2");
                    gtmp.transform.SetParent(octopusChushouS1[i]);
                    gtmp.transform.SetLocalScaleXY(0.5f);
                    gtmp.transform.SetLocalPositionXY(0.0f);
                }
            }
            yield return new WaitForSeconds(1.0f);
            CrabMon.GetComponent<Sub_IParabolicTo>().ParabolicTo(new Vector2(-3.0f, -2.0f), 1, -20.0f);
            yield return new WaitForSeconds(1.0f);
            MelsatroSoundManager.Instance.PlayVoice(octopusVoice12);
            CrabMon.transform.GetChild(0).GetComponent<UnityArmatureComponent>().animation.Play("anger");
            // Swaps to octopus2 and carries each starfish over at full scale into the matching
            // octopusChushouS2 slot.
            octopus1.SetActive(false);
            octopus2.transform.SetPositionX(0.0f);
            yield return 0;
            for (int i = 0; i < octopusChushouS1.Length; i++)
            {
                if (octopusChushouS1[i].transform.childCount != 0)
                {
                    octopusChushouS1[i].transform.GetChild(0).SetParent(octopusChushouS2[i]);
                    octopusChushouS2[i].transform.GetChild(0).SetLocalScaleXY(1.0f);
                    octopusChushouS2[i].transform.GetChild(0).SetLocalPositionXY(0.0f);
                }
            }
            // Slot 0's starfish is removed without a cut animation; the loop below plays cut2 to
            // cut4 and clears slots 1 to 3.
            if (octopusChushouS2[0].transform.childCount != 0)
            {
                Destroy(octopusChushouS2[0].transform.GetChild(0).gameObject);
            }
            
            yield return new WaitForSeconds(1.0f);
            for (int i = 1; i < ChushouDeathNum; i++)
            {
                CrabMon.transform.GetChild(0).GetComponent<UnityArmatureComponent>().animation.Play("attack");
                // The crab jumps right on the first and third pass and left on the second.
                if (i == 1 || i == 3)
                {
                    CrabMon.GetComponent<Sub_IParabolicTo>().ParabolicTo(new Vector2(3.0f, -2.0f), 1, -20.0f);
                }
                else if (i == 2)
                {
                    CrabMon.GetComponent<Sub_IParabolicTo>().ParabolicTo(new Vector2(-3.0f, -2.0f), 1, -20.0f);
                }
                yield return new WaitForSeconds(0.5f);
                MelsatroSoundManager.Instance.PlaySound(attackaudio2);
                yield return new WaitForSeconds(0.5f);
                
                CrabMon.transform.GetChild(0).GetComponent<UnityArmatureComponent>().animation.Play("anger");
                octopusArmature2.animation.Play("cut" + (i + 1), 1);
                yield return 0;
                MelsatroSoundManager.Instance.PlayVoice(octopusVoice12);
                yield return new WaitForSeconds(octopusArmature2.animation.lastAnimationState.totalTime);
                octopusArmature2.animation.Play("cut" + (i + 1) + "_stand");
                if (octopusChushouS2[i].transform.childCount != 0)
                {
                    Destroy(octopusChushouS2[i].transform.GetChild(0).gameObject);
                }
            }
            octopusArmature2.animation.Play("cut4_stand");

            CrabMon.SetActive(false);
            // Shows 4 as the subtrahend, since ChushouDeathNum - 1 = 3 selects the sprite for 4.
            Subtractounum.GetComponent<SpriteRenderer>().sprite = SpriteNums[ChushouDeathNum - 1];
            panel.GetComponent<Animator>().SetTrigger("ToOne");
            MelsatroSoundManager.Instance.PlayVoice(sVoice83);
            yield return 0;
            StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(CardPanel, new Vector3(0.0f, CardPanel.transform.position.y, 0), 6.0f, true));
            yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("sVoice83"));
            // The hand is placed 0.5 above the third card, and only until the first crab click
            // clears b_first.
            if (b_first)
            {
                clickHand.SetActive(true);
                Vector3 vtmp = CardPanel.transform.GetChild(2).position;
                clickHand.transform.SetPositionXY(vtmp.x, vtmp.y + 0.5f);
            }
        }

        MelsatroGameManager.getInstance().ephemeralData.b_input = true;
    }

    /// <summary>
    /// Draws the subtrahend, spawns that many starfish onto slots chosen by GetRandoms, and sets
    /// the number sprites and the three answer choices.
    /// </summary>
    IEnumerator CreatStarFish()
    {
        // The int overload excludes the upper bound, giving 2 to 6.
        i_Subtractou = Random.Range(2, 7);
        int[] i_index = MelsatroGameManager.getInstance().GetRandoms(i_Subtractou, 0, octopusChushouS1.Length);

        for (int i = 0; i < i_Subtractou; i++)
        {
            GameObject gtmp = Instantiate(startfishPrefab);
            yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(gtmp, Vector3.zero, BulletSpeed, true));
            gtmp.transform.GetChild(0).GetComponent<UnityArmatureComponent>().animation.Play("attack2");
            // Each starfish is parented to slot i_index[i] only after its flight to the origin
            // finishes.
            gtmp.transform.SetParent(octopusChushouS1[i_index[i]]);
            gtmp.transform.SetLocalScaleXY(0.5f);
            gtmp.transform.SetLocalPositionXY(0.0f);
        }
        octopusArmature1.animation.Play("stand2_look");
        Minuendnum.GetComponent<SpriteRenderer>().sprite = SpriteNums[i_Minuend - 1];
        Subtractounum.GetComponent<SpriteRenderer>().sprite = SpriteNums[i_Subtractou - 1];

        // Choices come from GetRandoms around the difference d = 8 - i_Subtractou; with
        // i_Subtractou 3, d is 5 and the call is GetRandoms(3, 4, 7). Each button reads one entry,
        // so TagButtons must not outnumber the values returned.
        int[] i_indexTag = MelsatroGameManager.getInstance().GetRandoms(3, i_Minuend - i_Subtractou - 1, i_Minuend - i_Subtractou + 2);
        for (int i = 0; i < TagButtons.Length; i++)
        {
            TagButtons[i].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = SpriteNums[i_indexTag[i] - 1];
        }
    }

    /// <summary>
    /// Wrong-answer sequence: one voice clip per pass, each followed by flinging the first
    /// remaining starfish off its slot, while i_Subtractou counts down to 0 before VoiceHint starts
    /// a new round.
    /// </summary>
    IEnumerator OctopusZhenZha()
    {
        MelsatroGameManager.getInstance().ephemeralData.b_input = false;
        panel.GetComponent<Animator>().SetTrigger("ToZero");
        ButtonPanel.GetComponent<Animator>().SetTrigger("ToZero");
        octopusArmature1.animation.Play("zhengzha");
        yield return 0;
        while (i_Subtractou != 0)
        {
            MelsatroSoundManager.Instance.PlayVoice(octopusVoice11);
            yield return 0;
            yield return new WaitForSeconds(octopusVoice11.length);
            for (int i = 0; i < octopusChushouS1.Length; i++)
            {
                if (octopusChushouS1[i].childCount != 0)
                {
                    StartCoroutine(destoryStarFish(octopusChushouS1[i].transform.GetChild(0).gameObject));
                    octopusChushouS1[i].transform.GetChild(0).SetParent(null);
                    break;
                }
            }
            i_Subtractou--;
        }
        octopusArmature1.animation.Play("stand2");
        StartCoroutine(VoiceHint());
    }

    IEnumerator destoryStarFish(GameObject go)
    {
        // Flies the starfish to a random point with x and y between -10 and 10, then destroys it.
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(go, new Vector3(Random.Range(-10f, 10f), Random.Range(-10f, 10f)), BulletSpeed, true));
        Destroy(go);
    }

    /// <summary>
    /// The number is read from the last character of the child sprite's name via GetInt, so only
    /// that one character counts.
    /// </summary>
    int GetTagButtonNum(GameObject cur_go)
    {
        int i=cur_go.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name.Length-1;
        return cur_go.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name[i].GetInt();
    }
}
