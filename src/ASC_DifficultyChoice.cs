/*
 * Drives the difficulty picker panel: it keeps the chosen level in a static field that the formula
 * scripts read, marks the chosen button with star sprites, and opens or closes the panel through
 * its Animator. PanelShow and PanelExit both start AnimaSetTrigger, which clears b_Click until the
 * clip has played, so clicks during a show or exit animation are ignored. SetCur_difficulty is the
 * button handler that changes the level and redraws the stars on all three buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;


//难度选择
public class ASC_DifficultyChoice : MonoBehaviour {

    public GameObject Button_Troubles;//困难
    public GameObject Button_Medium;//中等
    public GameObject Button_Simple;//简单
    public GameObject Button_close;//关闭

    //当前是否在事件中
    public bool b_Playing;
    //存储选择难度的位置
    public static Difficulty cur_difficulty = Difficulty.Simple;

    public GameObject clickparticle;
    public AudioSource Openaudio;
    public AudioSource selectaudio;
    public AudioSource clickaudio;

    /// <summary>
    /// SetStar indexes this array with its state argument: index 1 marks the selected button and
    /// index 0 the others, so only 0 and 1 are valid.
    /// </summary>
    public Sprite[] StarSprites = new Sprite[2];

    private bool b_Click = true;

    void Start () {
        // Only the current level's button gets the selected sprite here; the other two keep
        // whatever sprites they already show.
        switch (cur_difficulty)
        {
            case Difficulty.Simple:
                SetStar(Button_Simple, 1);//初始化星星显示
                break;
            case Difficulty.Medium:
                SetStar(Button_Medium, 1);
                break;
            case Difficulty.Troubles:
                SetStar(Button_Troubles, 1);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 按钮操作，难度选择界面进入显示
    /// </summary>
    public void PanelShow()
    {
        // PanelShow plays only the open sound, while PanelExit also plays the click particle
        // before its sound.
        if (b_Click)
        {
            MelsatroSoundManager.Instance.PlaySound(Openaudio, 1);
            StartCoroutine(AnimaSetTrigger("Show"));
        }
    }

    /// <summary>
    /// 将关闭按钮添加listener
    /// </summary>
	public void addButton_CloseListener() {
        // Each call adds another listener, so calling this twice makes one click run PanelExit
        // twice.
        this.Button_close.GetComponent<Button>().onClick.AddListener(PanelExit);
    }

    /// <summary>
    /// 按钮操作，难度选择界面退出
    /// </summary>
	public void PanelExit()
    {
        if (b_Click)
        {
            MelsatroGameManager.getInstance().PlayParticle(clickparticle);
            MelsatroSoundManager.Instance.PlaySound(clickaudio, 1);
            StartCoroutine(AnimaSetTrigger("Exit"));
        }
    }

    /// <summary>
    /// 设置关卡难度
    /// </summary>
    /// <param name="i_state"></param>
    public void SetCur_difficulty(int i_state)
    {
        MelsatroGameManager.getInstance().PlayParticle(clickparticle);
        MelsatroSoundManager.Instance.PlaySound(selectaudio, 1);

        // Values other than 0, 1 and 2 still play the particle and sound but change neither the
        // level nor the stars.
        if (i_state == 0)
        {
            cur_difficulty = Difficulty.Simple;
            SetStar(Button_Simple, 1);
            SetStar(Button_Medium, 0);
            SetStar(Button_Troubles, 0);
        }
        else if (i_state == 1)
        {
            cur_difficulty = Difficulty.Medium;
            SetStar(Button_Simple, 0);
            SetStar(Button_Medium, 1);
            SetStar(Button_Troubles, 0);
        }
        else if (i_state == 2)
        {
            cur_difficulty = Difficulty.Troubles;
            SetStar(Button_Simple, 0);
            SetStar(Button_Medium, 0);
            SetStar(Button_Troubles, 1);
        }
    }

    /// <summary>
    /// 设置级别星星
    /// </summary>
    /// <param name="cur_Button"></param>
    /// <param name="i_state"></param>
    private void SetStar(GameObject cur_Button,int i_state)
    {
        // Every child of the button is treated as a star Image, so each child must carry an Image
        // component.
        for (int j = 0; j < cur_Button.transform.childCount; j++)
        {
            cur_Button.transform.GetChild(j).GetComponent<Image>().sprite = StarSprites[i_state];
        }
    }

    /// <summary>
    /// 动作播放结束后启动按钮可点
    /// </summary>
    /// <param name="trigger_name"></param>
    /// <returns></returns>
    IEnumerator AnimaSetTrigger(string trigger_name)
    {
        b_Click = false;
        // The first call only enables the Animator, which then starts from its default state
        // instead of receiving the trigger; later calls fire the named trigger.
        if (!this.GetComponent<Animator>().enabled)
        {
            this.GetComponent<Animator>().enabled = true;
        }
        else
        {           
            this.GetComponent<Animator>().SetTrigger(trigger_name);         
        }

        // Waiting one frame lets the Animator enter the new state, so the length read below
        // belongs to the show or exit clip rather than the previous one.
        yield return 0;

        yield return new WaitForSeconds(this.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
       
        if (trigger_name == "Exit")
        {
            // b_Playing is only ever set to true here, once the exit clip has finished.
            b_Playing = true;
        }
        b_Click = true;
    }
}
