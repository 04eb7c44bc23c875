/*
 * Plays a two-part underwater scene, and the shared ephemeralData.b_SearchBaby flag picks which
 * part. With the flag false, Init plays the arrival dialogue and then three subtraction rounds. In
 * each round, BoutBegin shows the mask and the numbers and opens input, Update handles taps on the
 * answer tags, and BoutEnd reveals the children, clears the round and then either starts the next
 * BoutBegin or, after round three, loads Sub_Scene132_2. With the flag true, Init plays the
 * closing dialogue, swims the dog and mermaid off and loads Sub_Scene133_1. The shared b_input
 * flag gates Update, and each coroutine closes it while it narrates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DragonBones;
using UnityEngine.UI;

public class Sub_Scene132_1 : MonoBehaviour
{
	public GameObject Mermaid;
	public GameObject Dog;
	public GameObject CrabMon;
	public GameObject StarFishMon;
	public GameObject FishMon;

	/// <summary>
	/// Cached in Start from each character's first child; every armature animation call in this
	/// class goes through these.
	/// </summary>
	private UnityArmatureComponent MermaidArmature;
	private UnityArmatureComponent DogArmature;
	private UnityArmatureComponent CrabMonArmature;
	private UnityArmatureComponent StarFishMonArmature;
	private UnityArmatureComponent FishMonArmature;

	private GameObject cur_obj;

	public GameObject MaskBack;
	public GameObject MaskError;

	public GameObject CurMon;
	public GameObject CurChilds;
	/// <summary>
	/// Round counter: 0 before the first round and raised at the start of each BoutBegin, so it
	/// runs 1 to 3 during play. It is also the lower bound of the random child picked on a
	/// non-ending tap.
	/// </summary>
	private int i_bout=0;
	public GameObject AnswerNum;
	public GameObject MinuendNum;
	public GameObject SubtractorNum;
	public Sprite[] OtherNumsprites;
	public Sprite answerSprite;

	public GameObject ButtonBag;

	public GameObject house1Mask;
	public GameObject[] otherGameObjects;    

	public GameObject clickparticle2;
	public AudioSource watorclick_audio;

	public AudioClip octopusVoice5;
	public AudioClip octopusVoice6;
	public AudioClip octopusVoice7;
	public AudioClip fishVoice1;
	public AudioClip fishVoice2;
	public AudioClip fishVoice3;
	public AudioClip crab_monVoice1;
	public AudioClip crab_monVoice2;
	public AudioClip crab_monVoice3;
	public AudioClip starfish_monVoice1;
	
	public AudioClip sVoice64;
	public AudioClip sVoice65;
	public AudioClip sVoice66;
	public AudioClip sVoice67;
	public AudioClip sVoice68;
	public AudioClip sVoice69;
	public AudioClip sVoice70;

	public AudioClip sVoice73;

	public AudioClip aVoice58;

	public AudioClip BabyShowing;

	/// <summary>
	/// Units per second passed to MoveToPositionOnLine; the later walks and exits use twice this.
	/// </summary>
	private float speed = 2f;
	/// <summary>
	/// Targets for the scripted moves: Destpos is where each character arrives from the entrance,
	/// Destpos1 a later standing spot, and Destpos2 the exit used only when b_SearchBaby is set.
	/// </summary>
	private Vector3 MermaidDestpos = new Vector3(-3.8f, -3.4f, 0f);
	private Vector3 MermaidDestpos1 = new Vector3(-0.97f, -2.7f, 0f);
	private Vector3 MermaidDestpos2 = new Vector3(7.5f, -3.5f, 0f);
	private Vector3 DogDestpos = new Vector3(-5.5f, -3.5f, 0f);
	private Vector3 DogDestpos1 = new Vector3(-1.8f, -2.4f, 0f);
	private Vector3 DogDestpos2 = new Vector3(7.5f, -3.5f, 0f);

	/// <summary>
	/// True until the first tap on tagBack5 or tagBack7, so ButtonBag and aVoice58 appear only once
	/// per scene load.
	/// </summary>
	private bool b_ButtonBag = true;

	void Start ()
	{
		// Each character's armature lives on its first child; the prefab must keep that layout or
		// these lookups return null.
		MermaidArmature = Mermaid.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
		DogArmature = Dog.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
        CrabMonArmature = CrabMon.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
        StarFishMonArmature = StarFishMon.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
        FishMonArmature = FishMon.transform.GetChild(0).GetComponent<UnityArmatureComponent>();

        StartCoroutine(Init());
	}
	void Update()
	{
		// Taps are ignored while b_input is false, and every narration coroutine here sets it
		// false during its voice lines.
		if(MelsatroGameManager.getInstance().ephemeralData.b_input)
		{
			if(Input.GetMouseButtonDown(0))
			{
				// A press picks the first object under the pointer, shrinks it to 0.9 as feedback,
				// and plays the particle and the click sound; the release branch restores scale 1.
				cur_obj = Melsatro_RayCast._instance.Getfirst();
				if(cur_obj!=null)
				{
					cur_obj = Melsatro_RayCast._instance.Getfirst();
					cur_obj.transform.SetLocalScaleXY(0.9f);
					MelsatroGameManager.getInstance().PlayParticle(clickparticle2);
					MelsatroSoundManager.Instance.PlaySound(watorclick_audio, 1f);
				}
			}
			else if(Input.GetMouseButtonUp(0))
			{
				if(cur_obj!=null)
				{
					// tagBack5 and tagBack7 do not end the round: they replay sVoice69 and trigger
					// "playing" on one child of the current group. Random.Range with ints excludes
					// its upper bound, so with i_bout 2 and 6 children the index is 2 to 5.
					if(cur_obj.name=="tagBack5"||cur_obj.name=="tagBack7")
					{
						if(b_ButtonBag)
						{
							b_ButtonBag = false;
							ButtonBag.SetActive(true);
							MelsatroSoundManager.Instance.PlayOther(aVoice58, 1f);
						}                        
						MelsatroSoundManager.Instance.PlayVoice(sVoice69, 1f);
						int childCount = CurChilds.transform.GetChild(0).childCount;
						CurChilds.transform.GetChild(0).GetChild(UnityEngine.Random.Range(i_bout,childCount)).gameObject.GetComponent<Animator>().SetTrigger("playing");
					}
					else if(cur_obj.name=="tagBack6")
					{
						// tagBack6 ends the round: it shows index 5 of OtherNumsprites in the
						// answer slot and starts BoutEnd, which closes input before its first
						// yield so later taps are ignored.
						AnswerNum.GetComponent<SpriteRenderer>().sprite = OtherNumsprites[5];
						StartCoroutine(BoutEnd());
					}
					cur_obj.transform.SetLocalScaleXY(1f);
				}
				// Cleared on every release, so a release without a hit press does nothing.
				cur_obj = null;
			}
		}
	}
	/// <summary>
	/// Runs once from Start. Sub_Scene132_2 sets b_SearchBaby before it reloads this scene, which
	/// selects the second branch on that visit.
	/// </summary>
	IEnumerator Init()
	{
		if(!MelsatroGameManager.getInstance().ephemeralData.b_SearchBaby)
		{
			DogArmature.animation.Play("swimming1",-1);
			MermaidArmature.animation.Play("swimming_qianshou2",-1);
			// A frame passes after each Play before the next step. The mermaid's move is started
			// without waiting and only the dog's move is awaited, so both travel together and the
			// dialogue resumes when the dog arrives.
			yield return 0;
			StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Mermaid,MermaidDestpos,speed,true));
			yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Dog,DogDestpos,speed,true));

			DogArmature.animation.Play("fall2",-1);
			MermaidArmature.animation.Play("swimming_ending",-1);
			yield return 0;
			// Waits one full pass of the mermaid's swimming_ending, read from the DragonBones
			// state that Play just created.
			yield return new WaitForSeconds(MermaidArmature.animation.lastAnimationState.totalTime);
			DogArmature.animation.Play("stand2",-1);
			MermaidArmature.animation.Play("talk",-1);
			MelsatroSoundManager.Instance.PlayVoice(octopusVoice5, 1f);
			yield return 0;
			// Each voice line waits for its clip length looked up by name, so the string must
			// match the name the sound manager knows the clip by.
			yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("octopusVoice5"));

			DogArmature.animation.Play("stand1",-1);
			MermaidArmature.animation.Play("stand",-1);
			FishMonArmature.animation.Play("sad_talk",-1);
			MelsatroSoundManager.Instance.PlayVoice(fishVoice1, 1f);
			yield return 0;
			yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("fishVoice1"));

			FishMonArmature.animation.Play("sad_stand",-1);
			CrabMonArmature.animation.Play("sad_talk",-1);
			MelsatroSoundManager.Instance.PlayVoice(crab_monVoice1, 1f);
			yield return 0;
			yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("crab_monVoice1"));

			CrabMonArmature.animation.Play("sad",-1);
			MermaidArmature.animation.Play("talk",-1);
			MelsatroSoundManager.Instance.PlayVoice(octopusVoice6, 1f);
			yield return 0;
			yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("octopusVoice6"));

			MermaidArmature.animation.Play("stand",-1);
			CrabMonArmature.animation.Play("sad_talk",-1);
			MelsatroSoundManager.Instance.PlayVoice(crab_monVoice2, 1f);
			yield return 0;
			yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("crab_monVoice2"));

			CrabMonArmature.animation.Play("sad",-1);
			FishMonArmature.animation.Play("sad_talk",-1);
			MelsatroSoundManager.Instance.PlayVoice(fishVoice2, 1f);
			yield return 0;
			yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("fishVoice2"));

			FishMonArmature.animation.Play("sad_stand",-1);
			StarFishMonArmature.animation.Play("sad_talk",-1);
			MelsatroSoundManager.Instance.PlayVoice(starfish_monVoice1, 1f);
			yield return 0;
			yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("starfish_monVoice1"));

			StarFishMonArmature.animation.Play("sad_stand",-1);
			DogArmature.animation.Play("walk1",-1);
			// The dog walks to DogDestpos1 at double speed; the second branch places it there
			// directly, so both visits put the dog on the same spot.
			yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Dog,DogDestpos1,speed*2f,true));

			// Stops bubble creation on the sibling Sub_BubbleCreat before the rounds begin.
			GetComponent<Sub_BubbleCreat>().b_creat = false;
			DogArmature.animation.Play("talk",-1);
			MelsatroSoundManager.Instance.PlayVoice(sVoice64, 1f);
			yield return 0;
			yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("sVoice64"));
			DogArmature.animation.Play("stand2",-1);
			// BoutBegin is started, not awaited, so Init ends here and the rounds then run through
			// Update and BoutEnd.
			StartCoroutine(BoutBegin());
		}
		if(MelsatroGameManager.getInstance().ephemeralData.b_SearchBaby)
		{
			// On the second visit, otherGameObjects are hidden, house1Mask is shown, and the
			// characters are set straight into place instead of replaying the entrance.
			for(int i=0;i<otherGameObjects.Length;i++)
			{
				otherGameObjects[i].SetActive(false);
			}
			house1Mask.SetActive(true);
			FishMonArmature.animation.Play("stand",-1);
			// Local X scale -1 turns FishMon around; it is set to 1 while it talks and back to -1
			// afterwards.
			FishMon.transform.SetLocalScaleX(-1);
			// Places the fish 1.5 units right of the starfish, at the same height.
			FishMon.transform.SetPositionXY(StarFishMon.transform.position.x+1.5f, StarFishMon.transform.position.y);
			DogArmature.animation.Play("stand2",-1);
			MermaidArmature.animation.Play("stand",-1);
			Dog.transform.position = DogDestpos1;
			Mermaid.transform.position = MermaidDestpos;
			FishMonArmature.animation.Play("happy_talk",-1);
			FishMon.transform.SetLocalScaleX(1);
			MelsatroSoundManager.Instance.PlayVoice(fishVoice3, 1f);
			yield return 0;
			yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("fishVoice3"));
			FishMonArmature.animation.Play("stand",-1);
			FishMon.transform.SetLocalScaleX(-1);
			DogArmature.animation.Play("talk",-1);
			MelsatroSoundManager.Instance.PlayVoice(sVoice73, 1f);
			yield return 0;
			yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("sVoice73"));
			DogArmature.animation.Play("stand2",-1);
			MermaidArmature.animation.Play("talk",-1);
			GetComponent<Sub_BubbleCreat>().b_creat = false;
			MelsatroSoundManager.Instance.PlayVoice(octopusVoice7, 1f);
			yield return 0;
			yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("octopusVoice7"));
			MermaidArmature.animation.Play("swimming_qianshou2",-1);
			yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Mermaid,MermaidDestpos1,speed*2f,true));
			// Dog and mermaid swap sorting orders, which reverses their front-to-back drawing
			// before they swim off together.
			int cur_i = DogArmature.sortingOrder;
			DogArmature.sortingOrder = MermaidArmature.sortingOrder;
			MermaidArmature.sortingOrder = cur_i;
			DogArmature.animation.Play("swimming2",-1);
			StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Mermaid,MermaidDestpos2,speed*2f,true));
			yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Dog,DogDestpos2,speed*2f,true));

			CrabMonArmature.animation.Play("bye_talk",-1);
			MelsatroSoundManager.Instance.PlayVoice(crab_monVoice3, 1f);
			yield return 0;
			yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("crab_monVoice3"));
			CrabMonArmature.animation.Play("sad",-1);
			// The pop ad is requested one second before the next scene load starts.
			AdManager.Instance.LoadPopAd();
			yield return new WaitForSeconds(1f);
			StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("Sub_Scene133_1", 0f));
		}
	}
	/// <summary>
	/// Opens one round. i_bout rises first, so the checks below see 1, 2 or 3. The mask is
	/// activated on round one and re-shown by its Show1 trigger after that. Its length is read
	/// after one frame, so the Animator state has already changed when the wait is measured.
	/// </summary>
	private IEnumerator BoutBegin()
    {
		MelsatroGameManager.getInstance().ephemeralData.b_input = false;
		i_bout++;
		if(!MaskBack.activeSelf)
		{
			MaskBack.SetActive(true);
		}
		else
		{
			MaskBack.GetComponent<Animator>().SetTrigger("Show1");			
		}
		yield return 0;
		yield return new WaitForSeconds(MaskBack.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
		// The first children of CurMon and CurChilds belong to the current round. BoutEnd destroys
		// both, and Destroy takes effect at frame end, so the next round's objects are child 0 by
		// the time this line runs again.
		CurMon.transform.GetChild(0).gameObject.SetActive(true);
		CurChilds.transform.GetChild(0).gameObject.SetActive(true);
		// Round 1 keeps the number sprites already in the scene; rounds 2 and 3 set the minuend
		// and subtractor from OtherNumsprites before their voice prompt.
		if(i_bout==1)
		{
			MelsatroSoundManager.Instance.PlayVoice(sVoice65, 1f);
			yield return 0;
			yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("sVoice65"));
		}
		if(i_bout==2)
		{
			MinuendNum.GetComponent<SpriteRenderer>().sprite = OtherNumsprites[7];
			SubtractorNum.GetComponent<SpriteRenderer>().sprite = OtherNumsprites[1];
			MelsatroSoundManager.Instance.PlayVoice(sVoice66, 1f);
			yield return 0;
			yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("sVoice66"));			
		}
		if(i_bout==3)
		{
			MinuendNum.GetComponent<SpriteRenderer>().sprite = OtherNumsprites[8];
			SubtractorNum.GetComponent<SpriteRenderer>().sprite = OtherNumsprites[2];
			MelsatroSoundManager.Instance.PlayVoice(sVoice67, 1f);
			yield return 0;
			yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("sVoice67"));
		}
		// A fixed two seconds after the prompt before taps are accepted.
		yield return new WaitForSeconds(2f);
		MelsatroGameManager.getInstance().ephemeralData.b_input = true;
	}
	/// <summary>
	/// Closes a round after a tagBack6 tap. Each child of the round group that has a SpriteRenderer
	/// is revealed in turn, taking about one second each. Children without one slide 10 units left
	/// at the normal speed, and the loop does not wait for them.
	/// </summary>
	private IEnumerator BoutEnd()
	{
		MelsatroGameManager.getInstance().ephemeralData.b_input = false;
		GameObject cur_child = CurChilds.transform.GetChild(0).gameObject;
		for(int i=0;i<cur_child.transform.childCount;i++)
		{
			GameObject gtmp = cur_child.transform.GetChild(i).gameObject;
			if(gtmp.GetComponent<SpriteRenderer>()!=null)
			{
				gtmp.GetComponent<Animator>().SetTrigger("playing");
				yield return 0;
				yield return new WaitForSeconds(0.5f);
				// Removes the renderer at once so the object stops drawing its sprite, then shows
				// its first child, whose armature sits one level deeper.
				GameObject.DestroyImmediate(gtmp.GetComponent<SpriteRenderer>(),true);
				gtmp.transform.GetChild(0).gameObject.SetActive(true);
				MelsatroSoundManager.Instance.PlayOther(BabyShowing, 1f);
				string animaName = string.Empty;
				// The animation is chosen from the revealed child's name, tested in this order:
				// crab plays attack, fish2 plays sad, starfish1 plays attack1. After half a second
				// it returns to stand.
				if(gtmp.transform.GetChild(0).name.Contains("crab"))
				{
					animaName = "attack";
				}
				else if(gtmp.transform.GetChild(0).name.Contains("fish2"))
				{
					animaName = "sad";
				}
				else if(gtmp.transform.GetChild(0).name.Contains("starfish1"))
				{
					animaName = "attack1";
				}
				gtmp.transform.GetChild(0).GetChild(0).GetComponent<UnityArmatureComponent>().animation.Play(animaName,-1);
				yield return new WaitForSeconds(0.5f);
				gtmp.transform.GetChild(0).GetChild(0).GetComponent<UnityArmatureComponent>().animation.Play("stand",-1);
			}
			else
			{
				StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(gtmp,new Vector3(gtmp.transform.position.x-10f, gtmp.transform.position.y,0f),speed,true));
			}
		}
		MelsatroSoundManager.Instance.PlayVoice(sVoice68, 1f);
		yield return 0;
		yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("sVoice68"));
		// Both round objects are destroyed here; BoutBegin relies on the next round's objects
		// taking child index 0.
		Destroy(cur_child);
		Destroy(CurMon.transform.GetChild(0).gameObject);
		MaskBack.GetComponent<Animator>().SetTrigger("Hide");
		yield return 0;
		yield return new WaitForSeconds(MaskBack.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
		// The answer slot goes back to answerSprite for the next round.
		AnswerNum.GetComponent<SpriteRenderer>().sprite = answerSprite;
		// Rounds 1 and 2 chain straight into the next BoutBegin. After round 3 the mask plays
		// Exit, the dog says the closing line, and Sub_Scene132_2 is loaded.
		if(i_bout<3)
		{
			StartCoroutine(BoutBegin());
		}
		else if(i_bout==3)
		{
			MaskBack.GetComponent<Animator>().SetTrigger("Exit");
			yield return 0;
			yield return new WaitForSeconds(MaskBack.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
			DogArmature.animation.Play("talk",-1);
			yield return new WaitForSeconds(2f);
			MelsatroSoundManager.Instance.PlayVoice(sVoice70, 1f);
			yield return 0;
			yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("sVoice70"));
			DogArmature.animation.Play("stand2",-1);
			AdManager.Instance.LoadPopAd();
			yield return new WaitForSeconds(1f);
			StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("Sub_Scene132_2", 0f));
		}
	}
}
