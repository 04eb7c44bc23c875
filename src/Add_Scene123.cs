/*
 * Runs a three-round counting and addition mini game in which a dog character has the player mark
 * bombs, check the count, then load and fire a cannon. Start records the dog's resting position
 * and starts Init, which walks the dog in and hands over to VoiceHint. VoiceHint shows the two
 * addends and sets b_bout, so Update lets the player toggle bomb marks and press the confirm
 * button. A correct count sets b_redy, which LateUpdate turns into one bombRidy run; that run
 * flies the marked bombs off, refills the grid and shows the hand pointer, and tapping the pointer
 * starts Fire, which advances cur_bout and loops back to VoiceHint. A wrong count runs
 * underAttack, which flashes the error mask and also returns to VoiceHint, and after the third
 * round Fire loads the next scene.
 */
using DragonBones;
using UnityEngine;
using System.Collections;

/// <summary>
/// Round state lives in cur_bout (1 to 4), b_bout (marking and confirming are open) and b_redy (a
/// correct answer waiting for LateUpdate); the coroutines hand control to each other through these
/// flags and the shared ephemeralData.b_input switch.
/// </summary>
public class Add_Scene123 : MonoBehaviour
{
    /// <summary>
    /// 游戏界面
    /// </summary>
    public GameObject game;
    /// <summary>
    /// 书包
    /// </summary>
    public GameObject ButtonBag;
    /// <summary>
    /// 尤尼克
    /// </summary>
    public GameObject dog, dog_Run;
    /// <summary>
    /// Z狗骨架动画
    /// </summary>
    private UnityArmatureComponent dogbeiArmature;
    /// <summary>
    /// 是否可以套框
    /// </summary>
    private bool b_bout = false;
    /// <summary>
    /// 运营板
    /// </summary>
    public GameObject panel;
    /// <summary>
    /// 错误提示遮罩
    /// </summary>
    public GameObject MaskError;
    /// <summary>
    /// 加法渲染
    /// </summary>
    public GameObject addnumL, addnumR;
    /// <summary>
    /// 炮弹预制件
    /// </summary>
    public GameObject bombprefab;
    /// <summary>
    /// 炮弹就绪
    /// </summary>
    bool b_redy = false;
    /// <summary>
    /// 横炮和竖炮
    /// </summary>
    public GameObject cannon;
    /// <summary>
    /// 手教程
    /// </summary>
    public GameObject HandPoint;
    /// <summary>
    /// 点击扇形
    /// </summary>
    public GameObject clickparticle;
    /// <summary>
    /// 爆炸扇形
    /// </summary>
    public GameObject ExplodeParticle;
    /// <summary>
    /// UI点击声音
    /// </summary>
    public AudioSource clickaudio1, clickaudio2;
    public AudioSource rightaudio;
    /// <summary>
    /// 点击bomb1出现音效
    /// </summary>
    public AudioSource bombRidyaudio;
    public AudioSource Openaudio;
    public AudioSource Explodeaudio;
    public AudioSource runing, Explodeaudio1;
    public AudioSource HC_fire;
    /// <summary>
    /// 计数音效
    /// </summary>
    public AudioClip aVoice40, aVoice41, aVoice42, aVoice43, aVoice45, aVoice57, aVoice58;
    /// <summary>
    /// 尤尼克目的位置
    /// </summary>
    private Vector3 dogDestPos = Vector3.zero; // dog的初始位置
    /// <summary>
    /// Point the dog walks to before firing; Fire then returns it to dogDestPos, which Start reads
    /// from the dog's scene position.
    /// </summary>
    private Vector3 dogFireDestPos = new Vector3(-3.5f, -2f, 0);
    /// <summary>
    /// 确认按钮动画
    /// </summary>
    public Animator yesButtonAnima;
    /// <summary>
    /// 加法
    /// </summary>
    private int cur_bout = 1;
    /// <summary>
    /// Target the panel slides to on the first VoiceHint only; later rounds just swap its number
    /// sprites.
    /// </summary>
    private Vector3 panelDestpos = new Vector3(3.6f, 0f, 0f);
    /// <summary>
    /// 数字
    /// </summary>
    public Sprite[] Numsprites = new Sprite[9];
    /// <summary>
    /// 是否第一次显示菜做
    /// </summary>
    bool b_ShowboomChoice = true;
    /// <summary>
    /// bomb目的位置
    /// </summary>
    public GameObject[] bombdestposs = new GameObject[9];
    /// <summary>
    /// Point that marked bombs fly to in bombRidy before they are destroyed.
    /// </summary>
    private Vector3 bombdestpos = new Vector3(-4.5f, 0, 0);
    /// <summary>
    /// 炮弹就绪普通速度
    /// </summary>
    private float sp = 8f;

    /// <summary>
    /// Activates the game view on load; underAttack later drives its Animator.
    /// </summary>
    void Awake()
    {
        game.SetActive(true);
    }
    void Start()
    {
        if (MelsatroSoundManager.Instance.GetSaeMusicAudioSource() != null)
        {
            MelsatroSoundManager.Instance.GetSaeMusicAudioSource().Stop();
        }
        // The armature sits on the dog's first child, and Fire swaps it with the second child
        // while the dog walks. dogDestPos must be read here, before anything moves the dog,
        // because both Init and Fire walk back to it.
        dogbeiArmature = dog.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
        dogDestPos = dog.transform.localPosition;
        StartCoroutine(Init());
    }
    void Update()
    {
        // Clicks count only while b_input is set and the ray hits an object; VoiceHint clears
        // b_input during its one-second pause and sets it again afterwards unless the book bag is
        // open.
        if (MelsatroGameManager.getInstance().ephemeralData.b_input && Input.GetMouseButtonDown(0) && Melsatro_RayCast._instance.Getfirst() != null)
        {
            string objname = Melsatro_RayCast._instance.Getfirst().name;
            MelsatroGameManager.getInstance().PlayParticle(clickparticle);
            // The confirm button counts only while b_bout is set; both outcomes clear b_bout, so
            // further clicks are ignored until VoiceHint reopens the round.
            if (b_bout == true && objname == "yesButton")
            {
                if (b_redy == false)
                {
                    MelsatroSoundManager.Instance.PlaySound(clickaudio2, 1f);
                    if (IsRight())
                    {
                        MelsatroSoundManager.Instance.PlaySound(rightaudio, 1f);
                        // LateUpdate picks up b_redy and starts bombRidy.
                        b_redy = true;
                        b_bout = false;
                        yesButtonAnima.enabled = false;
                    }
                    else
                    {
                        b_bout = false;
                        // Marks are left as they are, so after the hint the player can correct
                        // them and confirm again.
                        StartCoroutine(underAttack());
                    }
                }
            }
            else if (objname == "Add_HandPoint")
            {
                HandPoint.SetActive(false);
                MelsatroSoundManager.Instance.PlaySound(clickaudio2, 1f);
                StartCoroutine(Fire());
            }
            else if (objname != "yesButton" && objname != "dog_7" && b_bout == true)
            {
                MelsatroSoundManager.Instance.PlaySound(clickaudio1, 1f);
                if (Melsatro_RayCast._instance.Getfirst().transform.GetChild(0).gameObject.activeSelf)
                {
                    Melsatro_RayCast._instance.Getfirst().transform.GetChild(0).gameObject.SetActive(false);
                }
                else
                {
                    Melsatro_RayCast._instance.Getfirst().transform.GetChild(0).gameObject.SetActive(true);
                }
            }
        }
    }
    void LateUpdate()
    {
        // bombRidy clears b_redy before its first yield, so this starts one run per correct
        // answer; after round three Fire sets b_redy with cur_bout at 4, so no run starts.
        if (b_redy == true)
        {
            if (cur_bout < 4)
            {
                StartCoroutine(bombRidy());
            }
        }
    }
    /// <summary>
    /// 初始加载
    /// </summary>
    /// <returns></returns>
    IEnumerator Init()
    {
        MelsatroSoundManager.Instance.PlaySound(runing, 1f);
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(dog_Run, dogDestPos, 10, true));
        dog_Run.SetActive(false);
        dog.SetActive(true);
        dogbeiArmature.animation.Play("look1");

        // One frame passes after Play before lastAnimationState is read, and the wait then lasts
        // that animation's totalTime; Fire uses the same pattern.
        yield return 0;
        yield return new WaitForSeconds(dogbeiArmature.animation.lastAnimationState.totalTime);
        dogbeiArmature.animation.Play("talk2");
        yield return 0;

        MelsatroSoundManager.Instance.PlayVoice(aVoice40, 1f);
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice40"));
        dog.transform.SetLocalScaleX(1f);
        dogbeiArmature.animation.Play("look2");
        StartCoroutine(VoiceHint());
    }
    IEnumerator VoiceHint()
    {
        MelsatroGameManager.getInstance().ephemeralData.b_input = false;
        yield return new WaitForSeconds(1);
        if (b_ShowboomChoice)
        {
            b_ShowboomChoice = false;
            // The left addend follows the round (index cur_bout - 1, so 0, 1, 2) while the right
            // one is always index 1.
            addnumL.GetComponent<SpriteRenderer>().sprite = Numsprites[cur_bout - 1];
            addnumR.GetComponent<SpriteRenderer>().sprite = Numsprites[1];
            MelsatroSoundManager.Instance.PlaySound(Openaudio, 1f);
            yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(panel, panelDestpos, 8, true));
        }
        else
        {
            addnumL.GetComponent<SpriteRenderer>().sprite = Numsprites[cur_bout - 1];
            addnumR.GetComponent<SpriteRenderer>().sprite = Numsprites[1];
        }
        // Input is turned back on only if the bag is hidden or reports BagState.Closing; in any
        // other bag state b_input stays false here.
        if (!ButtonBag.activeSelf)
        {
            MelsatroGameManager.getInstance().ephemeralData.b_input = true;
        }
        if (ButtonBag.activeSelf && ButtonBag.GetComponent<MelsatroBookBag>().GetBagCurState() == BagState.Closing)
        {
            MelsatroGameManager.getInstance().ephemeralData.b_input = true;
        }
        if (cur_bout == 1)
        {
            MelsatroSoundManager.Instance.PlayVoice(aVoice41, 1f);
            yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice41"));
        }
        else if (cur_bout == 2)
        {
            MelsatroSoundManager.Instance.PlayVoice(aVoice42, 1f);
            yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice42"));
        }
        else if (cur_bout == 3)
        {
            MelsatroSoundManager.Instance.PlayVoice(aVoice43, 1f);
            yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice43"));
        }
        // Marking and confirming open only after the round's voice prompt ends; the confirm
        // animation, stopped after a correct answer, restarts here.
        b_bout = true;
        if (!yesButtonAnima.enabled)
        {
            yesButtonAnima.enabled = true;
        }
    }
    IEnumerator Fire()
    {
        // Child 0 is the armature and child 1 the walking form; they are swapped around each walk.
        dog.transform.GetChild(0).gameObject.SetActive(false);
        dog.transform.GetChild(1).gameObject.SetActive(true);
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(dog, dogFireDestPos, 1, true));
        dog.transform.GetChild(0).gameObject.SetActive(true);
        dog.transform.GetChild(1).gameObject.SetActive(false);
        dogbeiArmature.animation.Play("fire");

        yield return 0;
        yield return new WaitForSeconds(1);
        MelsatroSoundManager.Instance.PlaySound(HC_fire, 0.7f);

        // With the frame and the one second before it, this wait covers about 2.5 seconds of the
        // fire animation, which is why the next wait subtracts 2.5 from its totalTime.
        yield return new WaitForSeconds(1.5f);
        cannon.transform.GetChild(0).gameObject.SetActive(true);
        yield return new WaitForSeconds(dogbeiArmature.animation.lastAnimationState.totalTime - 2.5f);
        dog.transform.GetChild(1).SetLocalScaleX(1f);///反转朝向
        dog.transform.GetChild(0).gameObject.SetActive(false);
        dog.transform.GetChild(1).gameObject.SetActive(true);
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(dog, dogDestPos, 1, true));
        dog.transform.GetChild(0).gameObject.SetActive(true);
        dog.transform.GetChild(1).gameObject.SetActive(false);
        dog.transform.GetChild(1).SetLocalScaleX(-1f);///反转朝向
        dogbeiArmature.animation.Play("stand");
        // The shot count is the sum of the values GetInt gives for character index 3 of each
        // addend sprite's name.
        int Cur_BombNum = addnumL.GetComponent<SpriteRenderer>().sprite.name[3].GetInt() + addnumR.GetComponent<SpriteRenderer>().sprite.name[3].GetInt();
        // Each pass fires once: the first shot enables the cannon Animator and later ones set its
        // attack trigger. The 0.2-second wait plus the state length minus 0.2 makes each shot last
        // one state length. A count of zero skips firing.
        while (Cur_BombNum != 0)
        {
            if (cannon.GetComponent<Animator>().enabled == false)
            {
                cannon.GetComponent<Animator>().enabled = true;
            }
            else
            {
                cannon.GetComponent<Animator>().SetTrigger("attack");
            }
            yield return 0;
            MelsatroSoundManager.Instance.PlaySound(Explodeaudio, 1f);
            ExplodeParticle.GetComponent<ParticleSystem>().Play();
            yield return new WaitForSeconds(0.2f);
            cannon.transform.GetChild(0).gameObject.SetActive(false);
            yield return new WaitForSeconds(cannon.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length - 0.2f);
            Cur_BombNum--;
        }
        dogbeiArmature.animation.Play("look2");
        cur_bout++;
        if (cur_bout < 4)
        {
            // The next round runs while b_redy is still false; clearing it afterwards keeps
            // LateUpdate from starting bombRidy.
            yield return StartCoroutine(VoiceHint());
            b_redy = false;
        }
        else if (cur_bout == 4)//装弹完成
        {
            // With cur_bout at 4, LateUpdate's cur_bout < 4 check keeps bombRidy from starting
            // even though b_redy is set.
            b_redy = true;
            dogbeiArmature.animation.Play("talk2");
            yield return 0;
            MelsatroSoundManager.Instance.PlayVoice(aVoice45, 1f);
            yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice45"));
            dog.transform.SetLocalScaleX(1f);
            dogbeiArmature.animation.Play("stand");
            AdManager.Instance.LoadPopAd();
            yield return new WaitForSeconds(1);
            StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("Add_Scene124", 0f));
        }
    }
    /// <summary>
    /// 提示
    /// </summary>
    /// <returns></returns>
    IEnumerator underAttack()
    {
        MelsatroSoundManager.Instance.PlayOther(Explodeaudio1, 1f);
        // The first wrong answer enables the game Animator; later ones fire its playing trigger.
        if (game.GetComponent<Animator>().enabled == false)
        {
            game.GetComponent<Animator>().enabled = true;
        }
        else
        {
            game.GetComponent<Animator>().SetTrigger("playing");
        }
        StartCoroutine("MaskErrorShow");
        MelsatroSoundManager.Instance.PlayVoice(aVoice57, 1f);
        // Random.Range with int bounds excludes 2, so the pop-up ad loads on about half of the
        // wrong answers.
        if (Random.Range(0, 2) == 0)
        {
            AdManager.Instance.LoadPopAd();
        }
        yield return 0;
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice57"));
        // The bag and its voice appear on the first wrong answer only, as long as the bag stays
        // active afterwards.
        if (ButtonBag.activeSelf == false)
        {
            ButtonBag.SetActive(true);
            MelsatroSoundManager.Instance.PlayVoice(aVoice58, 1f);
            yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice58"));
        }
        StartCoroutine(VoiceHint());
    }
    /// <summary>
    /// 炮弹排序
    /// </summary>
    /// <returns></returns>
    IEnumerator bombRidy()
    {
        // Cleared before the first yield so LateUpdate does not start a second run on the next
        // frame.
        b_redy = false;
        // This pass expects every slot to hold a bomb as child 0, each with its mark as its own
        // child 0; marked bombs fly off one at a time.
        for (int i = 0; i < bombdestposs.Length; i++)
        {
            Transform t_bomb = bombdestposs[i].transform.GetChild(0);
            if (t_bomb.GetChild(0).gameObject.activeSelf)
            {
                // Reparenting takes the bomb out of its slot at once, so the refill pass sees the
                // slot as empty even though Destroy takes effect later.
                t_bomb.SetParent(transform);
                t_bomb.GetComponent<SpriteRenderer>().sortingOrder = 10;
                t_bomb.GetChild(0).GetComponent<SpriteRenderer>().sprite = null;
                yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(t_bomb.gameObject, bombdestpos, sp, true));
                MelsatroSoundManager.Instance.PlayOther(bombRidyaudio, 1f);
                Destroy(t_bomb.gameObject);
            }
        }
        // Refill runs right to left; slots 0, 3 and 6 start rows of three. An empty slot takes the
        // nearest bomb to its left in the same row, or a new prefab if none is left. Example, row
        // 3, 4, 5 with 4 and 5 emptied: slot 5 takes slot 3's bomb, slot 4 then finds slot 3 empty
        // and, since 3 starts a row, gets a new bomb, and slot 3 gets a new one too.
        for (int i = 8; i >= 0; i--)
        {
            if (bombdestposs[i].transform.childCount == 0)
            {
                if (i == 6 || i == 3 || i == 0)
                {
                    GameObject bombOne = Instantiate(bombprefab);
                    bombOne.transform.SetPositionX(bombdestposs[i].transform.position.x);
                    bombOne.transform.SetParent(bombdestposs[i].transform);
                    // These moves are not awaited, so the hand pointer appears while bombs are
                    // still moving.
                    StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(bombOne, Vector3.zero, 4f, true));
                }
                else
                {
                    if (bombdestposs[i - 1].transform.childCount == 1)
                    {
                        bombdestposs[i - 1].transform.GetChild(0).SetParent(bombdestposs[i].transform);
                        StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(bombdestposs[i].transform.GetChild(0).gameObject, Vector3.zero, 4f, true));
                    }
                    else if (bombdestposs[i - 1].transform.childCount == 0)
                    {
                        if ((i - 1) == 6 || (i - 1) == 3 || (i - 1) == 0)
                        {
                            GameObject bombOne = Instantiate(bombprefab);
                            bombOne.transform.SetPositionX(bombdestposs[i].transform.position.x);
                            bombOne.transform.SetParent(bombdestposs[i].transform);
                            StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(bombOne, Vector3.zero, 4f, true));
                        }
                        else
                        {
                            if (bombdestposs[i - 2].transform.childCount == 1)
                            {
                                bombdestposs[i - 2].transform.GetChild(0).SetParent(bombdestposs[i].transform);
                                StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(bombdestposs[i].transform.GetChild(0).gameObject, Vector3.zero, 4f, true));
                            }
                            else if (bombdestposs[i - 2].transform.childCount == 0)
                            {
                                GameObject bombOne = Instantiate(bombprefab);
                                bombOne.transform.SetPositionX(bombdestposs[i].transform.position.x);
                                bombOne.transform.SetParent(bombdestposs[i].transform);
                                StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(bombOne, Vector3.zero, 4f, true));
                            }
                        }
                    }
                }
            }
        }
        HandPoint.SetActive(true);
    }
    /// <summary>
    /// 错误遮罩显示
    /// </summary>
    /// <returns></returns>
    IEnumerator MaskErrorShow()
    {
        float timer = 0f;
        // The mask shows fully for one second before the fade starts.
        MaskError.GetComponent<SpriteRenderer>().SetColorAlpha(1f);
        yield return new WaitForSeconds(1);
        while (MaskError.GetComponent<SpriteRenderer>().color.a > 0)
        {
            // timer grows by a tenth of the frame time and is capped at 1. Each frame the alpha
            // moves that fraction of the way to 0, so the fade speeds up and reaches exactly 0
            // once timer hits 1, at most about ten seconds in. At 60 fps the first step removes
            // roughly 0.17% of the alpha.
            timer += Time.deltaTime * 0.1f;
            if (timer >= 1f)
            {
                timer = 1f;
            }
            MaskError.GetComponent<SpriteRenderer>().SetColorAlpha(Mathf.Lerp(MaskError.GetComponent<SpriteRenderer>().color.a, 0, timer));
            yield return 0;
        }
    }
    /// <summary>
    /// 验证是否正确
    /// </summary>
    /// <returns></returns>
    private bool IsRight()
    {
        // Expected marks are 3 in round 1, 4 in round 2 and 5 in round 3.
        int answerNum = cur_bout + 2;//获取答案
        int markedNum = 0;
        for (int i = 0; i < bombdestposs.Length; i++)
        {
            // A slot counts when it holds a bomb whose mark child is active; too many marks fail
            // just as too few do.
            if (bombdestposs[i].transform.childCount != 0 && bombdestposs[i].transform.GetChild(0).GetChild(0).gameObject.activeSelf)
            {
                markedNum++;
            }
        }
        if (answerNum == markedNum)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
