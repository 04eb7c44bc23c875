/*
 * Runs a counting-subtraction scene: a scripted intro with three DragonBones characters, then four
 * rounds in which the player drags bars out of Scene2Bars to take a minuend down to the shown
 * subtractor, then an outro that loads the next scene. Init, BoutUpdate and End are coroutines
 * that switch the shared ephemeralData.b_input flag off while they run and back on when the player
 * may act, and Update reads that flag before it handles any click. Update and LateUpdate work
 * together on a drag. cur_obj and b_move carry the dragged bar from mouse-down to mouse-up, and
 * lastMousePosition holds the pointer between frames. ClickButton checks the remaining bar count,
 * then either starts the next round through BoutUpdate or ends the scene through End.
 */
using UnityEngine;
using System.Collections;
public class Sub_Scene131_2 : MonoBehaviour {
	/// <summary>
	/// 按钮提示包
	/// </summary>
    public GameObject ButtonBag;
    /// <summary>
    /// Its Animator is switched on by the first power_plant click, and End later fires its ToScene2
    /// trigger; BoutUpdate waits for the length of its current state.
    /// </summary>
    public GameObject Scene1;
	/// <summary>
	/// 确定按钮
	/// </summary>
    public GameObject RightButton;
	/// <summary>
	/// 场景2 的bar
	/// </summary>
    public GameObject Scene2Bars;
	/// <summary>
	/// 提示数 封装方式
	/// </summary>
    public GameObject NumL_Bars;
	/// <summary>
	/// 提示数 封装方式
	/// </summary>
    public GameObject NumC_Bars;
	/// <summary>
	/// 提示数 封装方式
	/// </summary>
    public GameObject NumR_Bars;
    /// <summary>
    /// Copies are made in UpdateNumSprite to bring Scene2Bars up to the minuend; each copy is given
    /// a BoxCollider2D, presumably so Melsatro_RayCast can pick it.
    /// </summary>
    public GameObject BarPrefab;
	/// <summary>
	/// 人鱼
	/// </summary>
    public GameObject Mermaid;
    /// <summary>
    /// 海洋狗
    /// </summary>
    public GameObject Dog;
    /// <summary>
    /// 海马
    /// </summary>
    public GameObject HaiMa;
	/// <summary>
	/// 人鱼 动画
	/// </summary>
    private DragonBones.UnityArmatureComponent MermaidArmature;
    /// <summary>
    /// 海洋狗 动画
    /// </summary>
    private DragonBones.UnityArmatureComponent DogArmature;
    /// <summary>
    ///海马  动画
    /// </summary>
    private DragonBones.UnityArmatureComponent HaiMaArmature;
	/// <summary>
	/// 当前对象
	/// </summary>
	private GameObject cur_obj;
	/// <summary>
	/// 上边 显示减数
	/// </summary>
    public GameObject PanelShowNum;
	/// <summary>
	/// 被减数
	/// </summary>
    public GameObject MinuendNum;
	/// <summary>
	/// 减数
	/// </summary>
    public GameObject SubtractorNum;
	/// <summary>
	/// 答案数字
	/// </summary>
    public GameObject AnswerNum;
	/// <summary>
	/// 上边白数字数组
	/// </summary>
    public Sprite[] WhiteNumsprites;
	/// <summary>
	/// 其他数字数组
	/// </summary>
    public Sprite[] OtherNumsprites;
    /// <summary>
    /// bar 白色
    /// </summary>
    public Sprite barLightsprite;
    /// <summary>
    /// bar 橙色
    /// </summary>
    public Sprite barsprite;
    /// <summary>
    /// Placeholder answer digit that UpdateNumSprite restores at the start of every round, until
    /// SetAnswerNumSprite shows the real difference.
    /// </summary>
    public Sprite AnswerNumSprite;
	/// <summary>
	/// 减法 第几回合
	/// </summary>
    private int i_bout;
	/// <summary>
	/// 鼠标 拖动bar
	/// </summary>
    private bool b_move;
    /// <summary>
    /// 放置答案的 位置
    /// </summary>
    public GameObject AnswerBarPos;

    /// <summary>
    /// World positions the intro and outro walk the characters to, at the base speed or at speed *
    /// 2.
    /// </summary>
    private Vector3 MermaidDestpos = new Vector3(-3.8f, -3, 0);
    private Vector3 DogDestpos = new Vector3(-5.4f, -2.2f, 0);
    private Vector3 MermaidDestpos1 = new Vector3(0.39f, -3.5f, 0);
    private Vector3 DogDestpos1 = new Vector3(-1.2f, -2.82f, 0);
    private Vector3 DogDestpos2 = new Vector3(2f, -2.7f, 0);
    private float speed = 2f;
    /// <summary>
    /// 当前被减数
    /// </summary>
    private int Cur_minuend = 7;
    /// <summary>
    /// 当前 减数
    /// </summary>
    private int Cur_subtractor = 4;
    /// <summary>
    /// 四回合 被减数数组
    /// </summary>
    private int[] i_minuends = new int[4];
    /// <summary>
    /// 鼠标上一帧 的 位置
    /// </summary>
    private Vector3 lastMousePosition = Vector3.zero;
	/// <summary>
	/// 第一次  确定按钮  闪烁
	/// </summary>
    private bool b_first=true;
    /// <summary>
    /// 可以 点击确定按钮
    /// </summary>
    private bool b_clickButton;
    /// <summary>
    /// 回合 结束
    /// </summary>
    private bool b_boutEnd;
    /// <summary>
    /// 红鼻子渐变
    /// </summary>
    public GameObject Hintpoint;
    /// <summary>
    /// 手指提示路径
    /// </summary>
    public GameObject HandPath;
    /// <summary>
    /// Click feedback: clickparticle1 and watorclick_audio go with the power plant, clickparticle2
    /// with bars and the confirm button, and error_audio plays on a wrong answer.
    /// </summary>
    public GameObject clickparticle1;
    public GameObject clickparticle2;
    public AudioSource watorclick_audio;
    public AudioSource error_audio;
    public AudioSource click2_audio;
    //海马  你们设计的非常出色！
    public AudioClip octopusVoice2;
    //谢谢海马
    public AudioClip octopusVoice3;
    //穿过珊瑚后就是海草包
    public AudioClip octopusVoice4;
    //人们以为我们总是游泳玩耍
    public AudioClip haimaVoice1;
    //你好厉害呀
    public AudioClip haimaVoice2;

    /// <summary>
    /// Further voice lines: sVoice62 ends the intro, sVoice63 plays only in the first round,
    /// sVoice68 plays on each correct answer, and aVoice58 plays on the first wrong one.
    /// </summary>
    public AudioClip sVoice62;
    public AudioClip sVoice63;
    public AudioClip aVoice58;
    public AudioClip sVoice68;
    /// <summary>
    /// These two one-shot flags make the ButtonBag hint and sVoice63 appear only the first time.
    /// </summary>
    private bool b_ButtonBag = true;
    private bool b_sVoice63=true;
    /// <summary>
    /// The minuends for the four rounds, in order; UpdateNumSprite reads entry i_bout - 1. Every
    /// value is above the largest possible subtractor (5), so the answer is at least 1.
    /// </summary>
    void Awake () {
        i_minuends[0] = 7;
        i_minuends[1] = 6;
        i_minuends[2] = 9;
        i_minuends[3] = 8;
	}
    void Start()
    {
		// Each character's armature is taken from its first child, so that child must carry the
		// UnityArmatureComponent.
		MermaidArmature = (Mermaid.transform.GetChild(0)).GetComponent<DragonBones.UnityArmatureComponent>();
		DogArmature = (Dog.transform.GetChild(0)).GetComponent<DragonBones.UnityArmatureComponent>();
		HaiMaArmature = (HaiMa.transform.GetChild(0)).GetComponent<DragonBones.UnityArmatureComponent>();
        StartCoroutine(Init());
    }
    void Update()
    {
        if (MelsatroGameManager.getInstance().ephemeralData.b_input == true)
        {
			// A press chooses what to act on, and the release does the work; cur_obj carries the
			// picked object from the press to the release.
			if (Input.GetMouseButtonDown(0))
			{
				cur_obj=Melsatro_RayCast._instance.Getfirst();
				if(cur_obj!=null)
				{
					if(cur_obj.name=="power_plant")
					{
						MelsatroGameManager.getInstance().PlayParticle(clickparticle1);
                        MelsatroSoundManager.Instance.PlaySound(watorclick_audio);

                        if (b_first)
                        {
                            Hintpoint.SetActive(false);
                        }
                    }
					else if(cur_obj.name.Contains("bar1"))
					{
						MelsatroGameManager.getInstance().PlayParticle(clickparticle2);
                        MelsatroSoundManager.Instance.PlaySound(watorclick_audio);
                        // The bar is raised above the others while it is dragged; the release sets
                        // it back to 2.
                        cur_obj.GetComponent<SpriteRenderer>().sortingOrder=550;
                        // Only a bar is dragged; the start object stays where it is.
                        b_move = true;
					}
                }
			}
			else if (Input.GetMouseButtonUp(0))
			{
				if(cur_obj!=null)
				{

					if(cur_obj.name=="power_plant")
					{
						// The collider is turned off so the power plant starts the first round
						// only once; every later round is started from ClickButton.
						cur_obj.GetComponent<BoxCollider2D>().enabled=false;
						Scene1.GetComponent<Animator>().enabled=true;
						StartCoroutine(BoutUpdate());
					}
					else if(cur_obj.name.Contains("bar1"))
					{
						string Name=cur_obj.transform.parent.name;
						float x=cur_obj.transform.localPosition.x;
						float y=cur_obj.transform.localPosition.y;
						if(Name=="panel1")
						{
                            //放回 panel1
                            if (x > -3.2f && x < 3.2f && y > -2.3f && y < 2.3f)
                            {
								MyExtension.SetLocalPositionY(cur_obj.transform,0);
								ShortChilds(Scene2Bars);
							}
							//放节 panelAnswer
							else 
							{
                                if (b_first)
                                {
                                    HandPath.SetActive(false);
                                }
                                // The slot is worked out before reparenting, from the bars already
                                // there, so each new bar goes 0.7 further left; with two bars
                                // placed, the third goes to x = -1.4.
                                Vector3 DestPos = new Vector3(-0.7f * AnswerBarPos.transform.childCount, 0);
								cur_obj.transform.SetParent(AnswerBarPos.transform);
								ShortChilds(Scene2Bars);
								StartCoroutine(MoveToPos(cur_obj,DestPos.x,DestPos.y));
							}
						}
						else if(Name=="AnswerBar")
						{
                            //靠近 Scene2Bars 时 放回
                            if (MelsatroGameManager.getInstance().GetTwoObjLenth(cur_obj, Scene2Bars,3f))
                            {
								cur_obj.transform.SetParent(Scene2Bars.transform);
								MyExtension.SetLocalPositionY(cur_obj.transform,0);
								for(int i=0;i<AnswerBarPos.transform.childCount;i++)
								{
									MyExtension.SetLocalPositionY(AnswerBarPos.transform.GetChild(i),0);
									MyExtension.SetLocalPositionX(AnswerBarPos.transform.GetChild(i),i*-0.7f);
								}
								ShortChilds(Scene2Bars);
							}
							//否则回到原来位置
							else
							{
								// The bar's position is set to zero first, then the loop puts
								// every answer bar, this one too, back at its index slot.
								MyExtension.SetLocalPositionXY(cur_obj.transform,0);
								for(int i=0;i<AnswerBarPos.transform.childCount;i++)
								{
									MyExtension.SetLocalPositionY(AnswerBarPos.transform.GetChild(i),0);
									MyExtension.SetLocalPositionX(AnswerBarPos.transform.GetChild(i),i*-0.7f);
								}
							}
						}
						cur_obj.GetComponent<SpriteRenderer> ().sortingOrder = 2;
                    }
                    if (b_first)
                    {
                        // Before the first correct answer, the hint moves to the confirm button
                        // once the number of bars left equals the subtractor.
                        if (Scene2Bars.transform.childCount == Cur_subtractor)
                        {
                            Hintpoint.SetActive(true);
                            Hintpoint.transform.position = RightButton.transform.position;
                        }
                    }
                }
				// Drag state is cleared on every release, even when nothing was picked, so the
				// next drag starts fresh.
				b_move=false;
				lastMousePosition=Vector3.zero;
				cur_obj=null;
			}
        }
    }

    void LateUpdate()
    {
        if (b_move)
        {
            // Vector3.zero marks that no previous frame exists yet, so the first dragged frame
            // only records the pointer and the bar does not jump.
            if (lastMousePosition != Vector3.zero)
            {
				//一直加本来位置
				 Vector3 deltaPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition) - lastMousePosition;
                if (cur_obj != null)
                {
                    cur_obj.transform.position += deltaPosition;
                }
            }
			//获取当前位置
			lastMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }
    }
    /// <summary>
    /// 初始化动画
    /// </summary>
    IEnumerator Init()
    {
        // Both moves start at the same time; only the dog's is awaited, and both use the same
        // speed, so the scene goes on when the dog arrives.
        DogArmature.animation.Play("swimming1", -1);
        MermaidArmature.animation.Play("swimming_qianshou2", -1);
        // Most steps yield one frame before waiting on lastAnimationState.totalTime or a voice
        // length, so the state just started is the one that is measured.
        yield return 0;
        StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Mermaid, MermaidDestpos, speed, true));
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Dog, DogDestpos, speed, true));
        DogArmature.animation.Play("fall2", -1);
        MermaidArmature.animation.Play("swimming_ending", -1);
        yield return 0;
        yield return new WaitForSeconds(MermaidArmature.animation.lastAnimationState.totalTime);
        DogArmature.animation.Play("stand2", -1);
        MermaidArmature.animation.Play("talk", -1);
        MelsatroSoundManager.Instance.PlayVoice(octopusVoice2); 
        yield return 0;
		// Voice lengths are looked up by a name string, not from the AudioClip fields, so each
		// string must match its clip.
		yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("octopusVoice2"));
        DogArmature.animation.Play("stand1", -1);
        MermaidArmature.animation.Play("stand", -1);
        HaiMaArmature.animation.Play("talk", -1);
        MelsatroSoundManager.Instance.PlayVoice(haimaVoice1);
        yield return 0;
		yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("haimaVoice1"));
        HaiMaArmature.animation.Play("stand", -1);
        MermaidArmature.animation.Play("swimming", -1);
        yield return 0;
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Mermaid, MermaidDestpos1, speed*2, true));
        MermaidArmature.animation.Play("talk", -1);
        MelsatroSoundManager.Instance.PlayVoice(octopusVoice3);
		yield return 0;
		yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("octopusVoice3"));
        MermaidArmature.animation.Play("stand", -1);
        DogArmature.animation.Play("swimming1", -1);
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Dog, DogDestpos1, speed * 2, true));
        DogArmature.animation.Play("fall2", -1);
		yield return 0;
        yield return new WaitForSeconds(DogArmature.animation.lastAnimationState.totalTime);
        DogArmature.animation.Play("talk", -1);
        MelsatroSoundManager.Instance.PlayVoice(sVoice62);
		yield return 0;
		yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("sVoice62"));
        // Clears b_creat on the Sub_BubbleCreat component on this same GameObject, after the last
        // intro voice.
        GetComponent<Sub_BubbleCreat>().b_creat = false;
        DogArmature.animation.Play("stand1", -1);
        // Played once, so the totalTime wait below covers a single run before the seahorse goes
        // back to standing.
        HaiMaArmature.animation.Play("happy", 1);
        yield return 0;
        yield return new WaitForSeconds(HaiMaArmature.animation.lastAnimationState.totalTime);
        HaiMaArmature.animation.Play("stand", -1);
        DogArmature.animation.Play("walk1", -1);
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Dog, DogDestpos2, speed * 2, true));
        DogArmature.animation.Play("stand1", -1);
        if (b_first)
        {
            Hintpoint.SetActive(true);
        }
        // Input opens only at the end of the intro, so the power plant can't be clicked while the
        // cutscene plays.
        MelsatroGameManager.getInstance().ephemeralData.b_input = true;
    }
    /// <summary>
    /// 结束
    /// </summary>
    IEnumerator End()
    {
        MelsatroGameManager.getInstance().ephemeralData.b_input = false;
        for (int i = 0; i < Scene2Bars.transform.childCount; i++)
        {
            Scene2Bars.transform.GetChild(i).GetComponent<SpriteRenderer>().sprite=barLightsprite;
        }
        yield return new WaitForSeconds(1);
        // Destroy takes effect at the end of the frame, so indices 1, 3 and 5 all point to the
        // original children, and the loop below still visits them.
        Destroy(NumL_Bars.transform.GetChild(1).gameObject);
        Destroy(NumL_Bars.transform.GetChild(3).gameObject);
        Destroy(NumL_Bars.transform.GetChild(5).gameObject);
        for (int i = 0; i < NumL_Bars.transform.childCount; i++)
        {
            NumL_Bars.transform.GetChild(i).GetComponent<SpriteRenderer>().sprite = barLightsprite;
        }
        for (int i = 0; i < NumC_Bars.transform.childCount; i++)
        {
            NumC_Bars.transform.GetChild(i).gameObject.SetActive(true);
        }
        for (int i = 0; i < NumR_Bars.transform.childCount; i++)
        {
            NumR_Bars.transform.GetChild(i).gameObject.SetActive(true);
        }
        Scene1.GetComponent<Animator>().SetTrigger("ToScene2");
        yield return 0 ;
        yield return new WaitForSeconds(Scene1.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
        HaiMaArmature.animation.Play("happy_talk", -1);
        yield return 0;
        MelsatroSoundManager.Instance.PlayVoice(haimaVoice2);
        yield return 0;
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("haimaVoice2"));
        HaiMaArmature.animation.Play("happy_stand", -1);
        MermaidArmature.animation.Play("talk", -1);
        MelsatroSoundManager.Instance.PlayVoice(octopusVoice4);
        yield return 0;
		yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("octopusVoice4"));
        MermaidArmature.animation.Play("swimming", -1);
        DogArmature.animation.Play("swimming1", -1);
        // Both characters swim to x = 7.5 and keep their own heights; as in the intro, only the
        // dog's move is awaited.
        StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Mermaid, new Vector3(7.5f,Mermaid.transform.position.y,0), speed * 2, true));
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Dog, new Vector3(7.5f, Dog.transform.position.y, 0), speed * 2, true));
        AdManager.Instance.LoadPopAd();
        yield return new WaitForSeconds(1);
        StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("Sub_Scene132_1",0));
    }
    /// <summary>
    /// 身体其他节点的 回合 加载
    /// </summary>
    IEnumerator BoutUpdate()
    {
        // i_bout counts rounds from 1; the first call comes from the power plant, and later calls
        // come from ClickButton while i_bout is below 4.
        i_bout++;
        MelsatroGameManager.getInstance().ephemeralData.b_input = false;
        // b_boutEnd is false only for the first call, so the two-second highlight of the remaining
        // bars shows after a correct answer and never before round 1.
        if (b_boutEnd)
        {
            for (int i = 0; i < Scene2Bars.transform.childCount; i++)
            {
                Scene2Bars.transform.GetChild(i).GetComponent<SpriteRenderer>().sprite = barLightsprite;
            }
            yield return new WaitForSeconds(2);
        }
        UpdateNumSprite();
        yield return new WaitForSeconds(Scene1.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
        if (b_sVoice63)
        {
            b_sVoice63 = false;
            MelsatroSoundManager.Instance.PlayVoice(sVoice63);
            yield return 0;
            yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("sVoice63"));
        }
        if (b_first)
        {
            HandPath.SetActive(true);
        }
        MelsatroGameManager.getInstance().ephemeralData.b_input = true;
    }
    /// <summary>
    /// 移动到 AnswerBarPos 特定位置
    /// </summary>
    /// <param name="gtmp">Gtmp</param>
    IEnumerator MoveToPos(GameObject gtmp,float _x,float _y)
    {
        // While a bar slides into the answer area, b_clickButton is false, so ClickButton ignores
        // clicks. It starts false, so nothing can be confirmed before the first bar is placed.
        b_clickButton = false;
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(gtmp, new Vector3(_x,_y,0), 5, true));
        b_clickButton = true;
    }
    /// <summary>
    /// 更新数字 数值
    /// </summary>
    void UpdateNumSprite()
    {
        //设置场景
        for (int i = 0; i < AnswerBarPos.transform.childCount; i++)
        {
            // Destroy is deferred, so this loop sees every answer bar and removes them all by the
            // end of the frame.
            Destroy(AnswerBarPos.transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < Scene2Bars.transform.childCount; i++)
        {
            Scene2Bars.transform.GetChild(i).GetComponent<SpriteRenderer>().sprite = barsprite;
        }
        AnswerNum.GetComponent<SpriteRenderer>().sprite = AnswerNumSprite;
        //设置数字
        Cur_minuend = i_minuends[i_bout - 1];
        // The int overload of Random.Range excludes its upper bound, so the subtractor is 3, 4 or
        // 5.
        Cur_subtractor = Random.Range(3, 6);
        // Both sprite arrays hold the digit n at index n - 1.
        PanelShowNum.GetComponent<SpriteRenderer>().sprite = WhiteNumsprites[Cur_subtractor - 1];
        MinuendNum.GetComponent<SpriteRenderer>().sprite = OtherNumsprites[Cur_minuend - 1];
        SubtractorNum.GetComponent<SpriteRenderer>().sprite = OtherNumsprites[Cur_subtractor - 1];
        //补齐 Cur_minuend
        while (Scene2Bars.transform.childCount != Cur_minuend)
        {
            GameObject tmp=Instantiate(BarPrefab);
            tmp.GetComponent<SpriteRenderer>().sortingOrder = 2;
			MyExtension.SetLocalScaleXY(tmp.transform,1);
			tmp.AddComponent<BoxCollider2D>();
			tmp.transform.SetParent(Scene2Bars.transform);
			MyExtension.SetLocalPositionY(tmp.transform,0);
		}
        ShortChilds(Scene2Bars);
    }
    /// <summary>
    /// 设置答案数字 数值
    /// </summary>
    void SetAnswerNumSprite()
    {
        // The answer is shown only once it is confirmed: with 7 and 4, the index is 2, which is
        // the sprite for 3.
        AnswerNum.GetComponent<SpriteRenderer>().sprite = OtherNumsprites[Cur_minuend - Cur_subtractor - 1];
    }
    /// <summary>
    /// Spreads the children evenly along local X, between edges chosen by their count. For five
    /// children, the step is (1.8 - -1.7) / 4 = 0.875, giving -1.7, -0.825, 0.05, 0.925 and 1.8.
    /// With no children, the loop does nothing; with more than nine, both edges stay 0 and every
    /// child ends up at x = 0.
    /// </summary>
    private void ShortChilds(GameObject parentObj)
    {
    	float _topx = 0;
    	float _bottomx = 0;
    	if(parentObj.transform.childCount==1)
    	{
    		MyExtension.SetLocalPositionXY(parentObj.transform.GetChild(0),0);
    		return;
    	}
    	else if(parentObj.transform.childCount==2)
    	{
    		_topx=-1;
    		_bottomx=1;
    	}
    	else if(parentObj.transform.childCount==3 ||parentObj.transform.childCount==4 )
    	{
    		_topx=-1.5f;
    		_bottomx=1.6f;
    	}
    	else if(parentObj.transform.childCount==5)
    	{
    		_topx=-1.7f;
    		_bottomx=1.8f;
    	}
    	else if(parentObj.transform.childCount==6)
    	{
    		_topx=-1.8f;
    		_bottomx=1.9f;
    	}
    	else if(parentObj.transform.childCount==7)
    	{
    		_topx=-1.9f;
    		_bottomx=2f;
    	}
    	else if(parentObj.transform.childCount==8 || parentObj.transform.childCount==9 )
    	{
    		_topx=-2f;
    		_bottomx=2.1f;
    	}
    	// A single child returns early above, so the divisor here is never 0.
    	float DurationX=(_bottomx-_topx)/(parentObj.transform.childCount-1);
    	for(int i=0;i<parentObj.transform.childCount;i++)
    	{
    		MyExtension.SetLocalPositionX(parentObj.transform.GetChild(i),_topx+i*DurationX);
    	}
    }
    public void ClickButton()
	{
		if(MelsatroGameManager.getInstance().ephemeralData.b_input&&b_clickButton)
		{
            MelsatroSoundManager.Instance.PlaySound(click2_audio);
			MelsatroGameManager.getInstance().PlayParticle(clickparticle2);
			// The answer is correct when the bars left in Scene2Bars equal the subtractor, which
			// means exactly minuend minus subtractor bars were moved out.
			if(Scene2Bars.transform.childCount==Cur_subtractor)
			{
                //确定按钮闪烁
                if (b_first) {
                    Hintpoint.SetActive(false);
                    b_first = false;
                }
                //剩下的数量 与 减数一致时  正确
                SetAnswerNumSprite();
                MelsatroSoundManager.Instance.PlayVoice(sVoice68);
				// In rounds 1 to 3, the next round starts; in round 4, End runs. b_clickButton is
				// then cleared, so the button stays inactive until a bar is placed again.
				if(i_bout<4)
				{
					b_boutEnd=true;	
					StartCoroutine(BoutUpdate());
				}
				else if(i_bout==4)
				{
					StartCoroutine(End());
				}
                b_clickButton = false;

            }
            else if(Scene2Bars.transform.childCount != Cur_subtractor)
            {
				MelsatroSoundManager.Instance.PlaySound(error_audio);
                // Only the first wrong answer opens ButtonBag and plays aVoice58; later ones only
                // play the error sound.
                if (b_ButtonBag)
                {
                    b_ButtonBag = false;
                    ButtonBag.SetActive(true);
                    MelsatroSoundManager.Instance.PlayVoice(aVoice58);
                }
            }
		}
	}
}
