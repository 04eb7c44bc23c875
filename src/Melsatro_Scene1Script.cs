/*
 * Start launches RunPlane1, which waits out the player's entrance Animator clip, plays an NPC line
 * and a player line, then shows the hint and sets b_mouse. Update handles clicks only while
 * b_mouse is set, and a press that began on the object named Add_hintPoint starts OpenMap on
 * release. OpenMap ends by wiring MapNextButton, whose handler starts ChangePanel; ChangePanel
 * wires StartButton, whose handler starts ChangeToNextScene, and each handler removes its own
 * listener first. All speech goes through the single AudioSource on this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DragonBones;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// First scene: intro walk, dialogue, hint click, map, panel switch, then load of Melsatro_Scene2.
/// </summary>
public class Melsatro_Scene1Script : MonoBehaviour
{
    public UnityArmatureComponent Player;                   // player对象
    public UnityArmatureComponent Npc;                      // npc对象
    public UnityArmatureComponent[] Things;                 // 杂物
    public GameObject map;                                  // 地图
    public GameObject SceneChangeModel;                     // 场景切换
    private AudioSource TalkAudios;                         // 播放的声音
    public GameObject hintpoint;                            // 引导
    /// <summary>
    /// Set at the end of RunPlane1 and cleared in StartButtonClick; Update ignores the mouse at all
    /// other times.
    /// </summary>
    private bool b_mouse;                                   // 是否有鼠标事件
    /// <summary>
    /// Captured at mouse-down, and the release check uses it, so a press that starts on the hint
    /// counts wherever the button is let go.
    /// </summary>
    private GameObject cur_obj;                             // 点击到的对象
    public Button MapNextButton;                            // NPC按钮
    public Button StartButton;                              // 开始按钮
    /// <summary>
    /// The talk calls use indices 0 to 3, so at least four clips are required.
    /// </summary>
    public AudioClip[] TalkClip;                            // 音频
    public RectTransform Panel1;                            // 画布面板1
    public RectTransform Panel2;                            // 画布面板2
    public GameObject clickparticle;                        // 点击粒子
    public AudioSource bgAudio;                             // 背景音乐
    public AudioSource audio_click;                         // 点击音效
    public AudioSource audio_click1;

    /// <summary>
    /// The music coroutine is hosted by this component, so it stops if this object is disabled or
    /// destroyed.
    /// </summary>
    void Awake()
    {

        // 播放背景音乐
        StartCoroutine(MelsatroSoundManager.Instance.PlayBackMusic(bgAudio, 0.5f));
    }

    void Start()
    {
        Things[0].animation.Play("grass2_click", 1);
        Things[1].animation.Play("grass1_click", 1);

        TalkAudios = GetComponent<AudioSource>();

        StartCoroutine(RunPlane1());
    }
    // 第一个场景启动
    IEnumerator RunPlane1()
    {
        // player行走
        Player.animation.Play("walk", -1);
       
        Player.GetComponent<Animator>().enabled = true;
        // The one-frame yield lets the newly enabled Animator enter its state, so the length read
        // next is the entrance clip's rather than a stale state's.
        yield return 0;
        yield return new WaitForSeconds(Player.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
        Player.animation.Play("stand1", -1);
        // npc与player说话
        yield return NpcTalk("talk", 0, "stand2");
        // player与npc说话
        yield return playerTalk("talk1", 1, "stand2");
        //开启引导
        SethintPoint(1.23f, -3);
        // Hint clicks are accepted only after both lines have finished.
        b_mouse = true;

    }
    // 设置引导
    void SethintPoint(float x,float y)
    {
        // 引导位置
        hintpoint.transform.position = new Vector2(x, y);
        hintpoint.SetActive(true);

    }
    // player主角说话
    IEnumerator playerTalk(string _name1, int index, string _name2)
    {
        Player.animation.Play(_name1, -1);
        TalkAudios.clip = TalkClip[index];
        TalkAudios.Play();
        // Waits the clip's full length instead of polling isPlaying, then switches to the resting
        // animation named by _name2.
        yield return new WaitForSeconds(TalkClip[index].length);
        Player.animation.Play(_name2, -1);
    }
    // npc说话
    IEnumerator NpcTalk(string _name1, int index, string _name2)
    {
        Npc.animation.Play(_name1, -1);
        TalkAudios.clip = TalkClip[index];
        TalkAudios.Play();
        yield return new WaitForSeconds(TalkClip[index].length);
        Npc.animation.Play(_name2, -1);
    }
    // 打开地图
    IEnumerator OpenMap()
    {               
        MelsatroGameManager.getInstance().PlayParticle(clickparticle);
        audio_click.Play();
        
        Npc.animation.Play("click", 1);

        // 播放动画
        Player.animation.Play("talk1", -1);
        map.SetActive(true);
        map.GetComponent<Animator>().Play("MapAnimation1");

        yield return 0;
        yield return new WaitForSeconds(map.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
        // player与npc说话
        yield return playerTalk("talk1", 2, "stand2");

        // 等待显示按钮      
        MapNextButton.onClick.AddListener(MapNextButtonClick);
        // The listener is attached just before the button appears, so the button cannot act before
        // the map line ends.
        MapNextButton.gameObject.SetActive(true);

    }
    // 点击NPC红色按钮
    void MapNextButtonClick()
    {
        // Removing the listener first keeps repeat clicks from starting ChangePanel again.
        MapNextButton.onClick.RemoveListener(MapNextButtonClick);
        
        MelsatroGameManager.getInstance().PlayParticle(clickparticle);
        audio_click.Play();
        StartCoroutine(ChangePanel());
    }
    // 切换面板
    IEnumerator ChangePanel()
    {
        // 开启场景变换特效
        SceneChangeModel.SetActive(true);
        yield return 0;
        SceneChangeModel.GetComponent<Animator>().Play("ScheduleImageAnimationOut");    // 进行黑幕出现效果
        // A fixed 0.5 s of the cover clip plays before the switch to the reveal clip, and the
        // panels swap after that switch.
        yield return new WaitForSeconds(0.5f);
        SceneChangeModel.GetComponent<Animator>().Play("ScheduleImageAnimation");

        Panel1.gameObject.SetActive(false);
        // 更换父路径
        Player.transform.SetParent(Panel2.transform);
        Panel2.gameObject.SetActive(true);
        // 运行动画
        Player.animation.Play("walk", -1);
        Player.GetComponent<Animator>().Play("PlayerMoveAnimation");        
        yield return 0;
        yield return new WaitForSeconds(Player.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
        // player与npc说话
        yield return playerTalk("talk4", 3, "stand2");
        // With its collider off, the second hint cannot be hit by Update's raycast; it only marks
        // StartButton, which now carries the click.
        hintpoint.GetComponent<BoxCollider2D>().enabled = false;
        //开启引导
        SethintPoint(-0.1f, 2.36f);
        StartButton.onClick.AddListener(StartButtonClick);
    }
    // 点击NPC上红色按钮
    void StartButtonClick()
    {
        Debug.Log("下一个场景");
        StartButton.onClick.RemoveListener(StartButtonClick);
        hintpoint.SetActive(false);
        b_mouse = false;
        MelsatroGameManager.getInstance().PlayParticle(clickparticle);
        audio_click1.Play();
        StartCoroutine(ChangeToNextScene());
    }
    // 转换到下一个场景
    IEnumerator ChangeToNextScene()
    {
        Player.animation.Play("walk", -1);
        Player.GetComponent<Animator>().Play("PlayerMoveAnimation1");      // 角色移动动画
        yield return 0;
        // Subtracting 0.25 s starts the cover slightly early: a 2 s walk clip triggers it at 1.75
        // s.
        yield return new WaitForSeconds(Player.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length-0.25f);
        SceneChangeModel.GetComponent<Animator>().Play("ScheduleImageAnimationOut");
        yield return new WaitForSeconds(0.5f);
        // Yielding on the async operation holds this coroutine until Melsatro_Scene2 has loaded,
        // with the cover clip started 0.5 s before.
        yield return SceneManager.LoadSceneAsync("Melsatro_Scene2");
      
    }

    // 获取鼠标点击位置
    Vector2 Getmouspos()
    {
        Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        return new Vector2(mouseWorldPos.x, mouseWorldPos.y);
    }
    // 检测射线碰撞体
    GameObject RayCast_obj()
    {
        Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);//鼠标位置转化为世界坐标
        Vector2 mousePos2D = new Vector2(mouseWorldPos.x, mouseWorldPos.y);
        // A zero-direction ray works as a point test, returning the 2D collider under the cursor,
        // if any.
        RaycastHit2D hit = Physics2D.Raycast(mousePos2D, Vector2.zero);
        if (hit.collider != null)
        {
            return hit.collider.gameObject;
        }
        return null;
    }
    // 更新每一帧
    void Update()
    {
        if (b_mouse)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Press and release are handled on different frames; the release frame consumes
                // cur_obj and always clears it.
                cur_obj = RayCast_obj();
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (cur_obj != null && cur_obj.name.Equals("Add_hintPoint"))
                {
                    hintpoint.SetActive(false);
                    // 开始游戏
                    StartCoroutine(OpenMap());
                }
                cur_obj = null;
            }
        }
    }
}
