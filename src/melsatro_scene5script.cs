/*
 * Runs a listen-and-choose wood scene over six rounds. In each round a voice clip chosen through
 * WoodID plays, three choice objects are spawned at Points, and the player drags one onto the
 * current wood. WaitTimeIe plays the clip and sets isStart, which Update turns into a SetWood
 * call. A correct drop runs the beat sequence in BeatWaitTime and walks the character back, after
 * which WaitTimeIe starts the next round. A wrong or distant drop sends the choices back through
 * BrakWaitTimeIe, and round 6 plays the closing clip and marks the scene done.
 */
using System.Collections;
using System.Collections.Generic;
using DragonBones;
using UnityEngine;

public class Melsatro_Scene5Script : MonoBehaviour
{
    //摆放指定坐标的点
    public Transform[] Points;
    [Header("播放器")]
    public AudioSource PlayerAudios;
    [Header("拍击音效")]
    public AudioSource BeatAudio;
    [Header("点击正确音效")]
    public AudioSource trueAudio;

    [Header("音效播放片段")]
    public AudioClip[] AudioClip;
    [Header("点击错误音效")]
    public AudioClip errorAudioClip;



    [Header("错误或者点击之后原位置升起木头")]
    public GameObject[] Woods;
    [Header("三个音符")]
    public GameObject[] Choices;
    [Header("小狗返回节点")]
    public GameObject Dog_Back;
    [Header("木头返回速度")]
    public float BackSpeed;
    [Header("人物返回速度")]
    public float PlayerBackSpeed;

    [Header("鼠标点击粒子效果")]
    public ParticleSystem clickParticle;

    /// <summary>
    /// Round counter from 0 to 6. It also indexes Woods, which therefore needs entries 0 to 6.
    /// </summary>
    [Header("木头放置ID")]
    public int WoodIdIndex;

    //判断广播是否说完
    private bool isStart;
    //判断人物是否移动
    private bool PlayerBack;


    //预制体数组
    public GameObject[] NewChoices;
   
    /// <summary>
    /// Round order: WoodID[round] selects both the round's clip in AudioClip and the first choice
    /// passed to SetWood. For example, round 0 uses clip 3 and choices 3, 4 and 5.
    /// </summary>
    int[] WoodID = { 3, 0, 4, 1, 5, 2 };
    /// <summary>
    /// The character's start position, captured in Start; BeatWaitTime moves the character away,
    /// and Update lerps it back here.
    /// </summary>
    private Vector2 PlayerPosition;
    public float WaitTime;
    //距离判断
    public float Distances;
    //声明变量随机
    private int WoodNum1;


    public UnityArmatureComponent Player;

    /// <summary>
    /// Makes WaitTimeIe play PlayerAudios' initial clip once before the first round's clip.
    /// </summary>
    private bool b_first = true;

    void Start()
    {
        //广播等待
        StartCoroutine(WaitTimeIe(WaitTime));

        //赋值下人物移动区域
        PlayerPosition = Player.transform.position;
    }

    IEnumerator WaitTimeIe(float WaitTimes)
    {
        if (b_first)
        {
            b_first = false;

            Player.animation.Play("talk", -1);
            PlayerAudios.Play();
            // Waits one frame, then the full length of the intro clip.
            yield return 0;
            yield return new WaitForSeconds(PlayerAudios.clip.length);
        }
        // Rounds 0 to 5 use the clip WoodID picks, and round 6 uses AudioClip[6].
        if (WoodIdIndex <= 5)
        {
            PlayerAudios.clip = AudioClip[WoodID[WoodIdIndex]];
        }
        else
        {
           PlayerAudios.clip = AudioClip[6];
        }

        PlayerAudios.Play();
        Player.animation.Play("talk", -1);
        while (PlayerAudios.isPlaying)
        {
            yield return null;
        }

        //广播播完之后
        isStart = true;

        // Setting isStart hands control to Update, which spawns the choices or, at round 6, marks
        // the scene done.
        Woods[WoodIdIndex].GetComponent<Animator>().enabled = true;
    }

    /// <summary>
    /// Starts WoodBrak and assigns the given clip; Play and talk_no start only if nothing is
    /// playing. stand resumes once the audio stops.
    /// </summary>
    IEnumerator BrakWaitTimeIe(float WaitTimes, AudioClip _clip = null)
    {
        //调用木头返回
        StartCoroutine(WoodBrak());


        PlayerAudios.clip = _clip;
        if (!PlayerAudios.isPlaying)
        {
            PlayerAudios.Play();

            Player.animation.Play("talk_no", -1);
        }
        while (PlayerAudios.isPlaying)
        {
            yield return null;
        }

        Player.animation.Play("stand", -1);
    }


    IEnumerator BeatWaitTime(float WaitTimes)
    {
        //停止目前播放的音效
        PlayerAudios.Stop();
       
        Player.gameObject.SetActive(false);
        Dog_Back.SetActive(true);
        Woods[6].GetComponent<Animator>().enabled = true;
        // Update has already increased WoodIdIndex, so the first correct answer plays
        // PlayerBeatAnimation1 and the sixth plays PlayerBeatAnimation6.
        Woods[6].GetComponent<Animator>().Play("PlayerBeatAnimation" + WoodIdIndex);
        yield return new WaitForSeconds(WaitTimes);

        // After WaitTimes, the character reappears 0.7 units below Dog_Back, flipped and walking,
        // and PlayerBack lets Update bring it home.
        Player.gameObject.transform.position = Dog_Back.transform.position + new Vector3(0, -0.7f, 0);
        BeatAudio.Stop();
        PlayerBack = true;
        Dog_Back.SetActive(false);
        Player.gameObject.SetActive(true);
        Player.animation.Play("walk", -1);
        Player.flipX = true;
    }

    /// <summary>
    /// Returns the three choices one after another: each moves at BackSpeed until it sits exactly
    /// on its point before the next one starts. Destroyed entries compare equal to null and are
    /// skipped.
    /// </summary>
    IEnumerator WoodBrak()
    {
        for (int t = 0; t < 3; t++)
        {
            while (NewChoices[t] != null && NewChoices[t].transform.position != Points[t].position)
            {
                NewChoices[t].transform.position = Vector2.MoveTowards(NewChoices[t].transform.position, Points[t].position, BackSpeed * Time.deltaTime);             
                yield return null;
            }
        }
    }

    /// <summary>
    /// Stops the beat animator and mirrors the x scale of the object passed in; the parameter hides
    /// the Player field.
    /// </summary>
    public void SetDir(GameObject Player)
    {
        Woods[6].GetComponent<Animator>().enabled = false;

        Vector2 scale = Player.transform.localScale;
        scale.x = -scale.x;

        Player.transform.localScale = scale;
    }

    public void SetWood(int WoodNum)
    {
        WoodNum1 = WoodNum;
        for (int i = 0; i < 3; i++)
        {
            if (WoodNum < 3)
            {
                // Random.Range with int arguments excludes the upper bound, so it returns WoodNum1
                // itself and the loop only adds i cumulatively. WoodNum 0 gives choices 0, 1 and
                // 3, and WoodNum 2 gives 2, 3 and 5, while WoodNum 3 or more always gives 3, 4 and
                // 5.
                WoodNum1 = UnityEngine.Random.Range(WoodNum1, WoodNum1 + 1) + i;
            }
            else
            {
                WoodNum1 = i + 3;
            }

            NewChoices[i] = Instantiate(Choices[WoodNum1], Points[i]);

        }
    }

    public void DesPointsWood()
    {
        for (int i = 0; i < 3; i++)
        {
            // This removes the choices SetWood made; Destroy takes effect at the end of the frame.
            Destroy(Points[i].transform.GetChild(0).gameObject);
        }
    }

    public void SetBarkMove(bool IsBrak)
    {
        for (int i = 0; i < 3; i++)
        {
            NewChoices[i].GetComponent<BoxCollider2D>().enabled = !IsBrak;
        }
    }

    void Update()
    {
        //等待播报和场景显示完毕之后,才可以开始捡
        if (isStart && WoodIdIndex <= 5)
        {          
            //放置木头
            SetWood(WoodID[WoodIdIndex]);
            // Cleared at once so the choices are spawned only once per round.
            isStart = false;

            Player.animation.Play("stand", -1);

            

        }
        else if (isStart)
        {
            Player.animation.Play("stand", -1);
            Melsatro_ScenesManage.isDone = true;

            isStart = false;
        }

        // A drop is handled only on the mouse-up frame while Melsatro_Touch.DrodGameObject holds
        // the dragged object.
        if (Melsatro_Touch.DrodGameObject != null && Input.GetMouseButtonUp(0) && !isStart && WoodIdIndex < 6)
        {
            //点击的物体有一定的范围，出现物体
        if (Vector2.Distance(Woods[WoodIdIndex].transform.position, Melsatro_Touch.DrodGameObject.transform.position) <= Distances)
          {
                // The drop is correct when the dragged object's tag equals the current wood's tag.
                if (Woods[WoodIdIndex].gameObject.CompareTag(Melsatro_Touch.DrodGameObject.tag))
                {
                    trueAudio.Play();
                    DesPointsWood();
                    Woods[WoodIdIndex].GetComponent<Animator>().Play("WoodStopAnimation");


                    if (WoodIdIndex < 6)
                    {
                        // Advanced before BeatWaitTime starts, because that coroutine reads the
                        // new value for its animation name.
                        WoodIdIndex++;
                    }

                    //拍击升起
                    StartCoroutine(BeatWaitTime(5f));
                    if (clickParticle != null)
                    {
                        clickParticle.Stop();
                        clickParticle.transform.position = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        clickParticle.Play();
                    }
                }
                else
                {
                    //返回
                    StartCoroutine(BrakWaitTimeIe(2f, errorAudioClip));
                }
            }
            else
            {
                // The drop landed too far from the wood, so the choices return with no clip.
                StartCoroutine(BrakWaitTimeIe(2f));
            }
        }

        if (PlayerBack)
        {
            // Lerping by PlayerBackSpeed × deltaTime covers a fixed fraction of the remaining gap
            // each frame, so the walk slows near the end. It stops within 0.2 units and starts the
            // next round's clip.
            Player.gameObject.transform.position = Vector2.Lerp(Player.gameObject.transform.position, PlayerPosition, PlayerBackSpeed * Time.deltaTime);

            if (Vector2.Distance(Player.gameObject.transform.position, PlayerPosition) < 0.2f)
            {
                PlayerBack = false;
                Player.flipX = false;
                StartCoroutine(WaitTimeIe(WaitTime));
            }
        }
    }
}
