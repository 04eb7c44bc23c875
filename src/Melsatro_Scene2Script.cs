/*
 * Start sets the player walking, and Starts turns it idle after 1.5 s, then reveals MapButton. The
 * rest runs from UI events. MapButtonEvent starts Pass, which moves the player, plays the first
 * voice line with the map showing, and reveals NextButton once the audio stops. MapAnimation plays
 * the map's exit clip and starts Next, which flips the player, plays the second line, then reveals
 * WoodButton and hides the map.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DragonBones;



public class Melsatro_Scene2Script : MonoBehaviour
{
    public UnityArmatureComponent Player;           // 人
    public GameObject map;                          // 地图
    public GameObject Image;                        // 遮隔
    private AudioSource TalkAudios;                 // 说话声音
    public Button NextButton;                       // 下一个按钮npc
    public Button WoodButton;                       // 下一个按钮材料
    public Button MapButton;                        // 开始地图
    public AudioClip[] TalkClip;                    // 说话数组
    public float Times;                             // 时间
    public float AudioTime;                         // 音频时间
    public int index;                               // 序号
    public bool Loop;                               // 循环
    public bool isStart;                            // 判定开始
    public RectTransform Planel;                    // 画布面板
    public GameObject clickparticle;                // 点击粒子

    // Use this for initialization
    void Start()
    {
        TalkAudios = GetComponent<AudioSource>();
   
        Player.animation.Play("walk", -1);
        StartCoroutine(Starts());
    }
    
    public IEnumerator Starts()
    {
        
        yield return new WaitForSeconds(1.5f);

        Player.animation.Play("stand2", -1);
        yield return new WaitForSeconds(1f);
        // 显示地图
        MapButton.gameObject.SetActive(true);


    }
    // 向北方走2步
    public IEnumerator Pass()
    {
        Player.animation.Play("walk", -1);
        Player.gameObject.GetComponent<Animator>().Play("PlayerMoveAnimation2");
        // This wait is a fixed 1.3 s rather than the clip's length, so changing
        // PlayerMoveAnimation2's duration needs this value changed too.
        yield return new WaitForSeconds(1.3f);
        Player.animation.Play("stand2", -1);
        yield return new WaitForSeconds(1f);
        Player.animation.Play("talk2", -1);
        TalkAudios.clip = TalkClip[0];
        TalkAudios.Play();
        map.SetActive(true);
        // Polls once per frame until the clip stops; a clip that never starts ends the wait at
        // once.
        while (TalkAudios.isPlaying)
        {
            yield return null;
        }
        NextButton.gameObject.SetActive(true);
        Image.SetActive(false);
    }
    // 说话
    public IEnumerator Next()
    {
        yield return new WaitForSeconds(1.5f);
        // Disabling the Animator before the flip stops its move clips from driving the player's
        // transform.
        Player.GetComponent<Animator>().enabled = false;
        SetDir(Player.gameObject);
        Player.animation.Play("talk2", -1);
        TalkAudios.clip = TalkClip[1];
        TalkAudios.Play();
        map.SetActive(true);
        while (TalkAudios.isPlaying)
        {
            yield return null;
        }
        WoodButton.gameObject.SetActive(true);
        Player.animation.Play("talk1", -1);
        map.SetActive(false);
    }
    // 切换方向
    public void SetDir(GameObject Player)
    {
        Vector2 tempV = Player.transform.localScale;
        // Negating x mirrors the object: scale (1, 1) becomes (-1, 1), and a second call restores
        // the facing.
        tempV.x = -tempV.x;
        Player.transform.localScale = tempV;
    }
    // 打开地图动画
    public void MapAnimation()
    {
        map.GetComponent<Animator>().Play("MapAnimation2Out");
        Player.animation.Play("talk1", -1);
        // Next waits 1.5 s before speaking, giving the exit clip time to play.
        StartCoroutine(Next());
    }
    // 点击地图事件
    public void MapButtonEvent()
    {
        StartCoroutine(Pass());
        MelsatroGameManager.getInstance().PlayParticle(clickparticle);
    }
    // Update is called once per frame
    void Update()
    {
        
    }

}
