/*
 * Runs a scripted scene in which a dog character talks, the player taps a letter to open it, then
 * taps the opened paper to close it, after which the dog walks away and the next scene loads. Taps
 * count only while the shared ephemeralData.b_input flag is true, and Init sets that flag once the
 * intro finishes. Update remembers the object under the press and acts on release by that object's
 * name. Each tap hides the hand pointer and disables the tapped collider, and the next target is
 * re-enabled only after its coroutine's voice line ends. Dog_b and Dog_z are swapped by activation
 * rather than moved together.
 */
using System.Collections;
using System.Collections.Generic;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;

public class ASC_Scene142 : MonoBehaviour {
 	public GameObject Dog_b;
 	public GameObject Dog_z;
	public GameObject HandPoint;
 	private UnityArmatureComponent Dog_b_Armature;
	private UnityArmatureComponent Dog_z_Armature; 
	private Vector3 dogFirstPos = new Vector3(0.78f, -1.93f, 0);
	private float speed = 2;
 	private GameObject Cur_obj;
 	public GameObject clickparticle;
 	public AudioSource clickaudio;
	public GameObject letter;
	public GameObject letter1;
	public GameObject wood1;
	public Sprite wood2;
 	public AudioClip asVoice21;
	public AudioClip asVoice22;
	public AudioClip asVoice23;
	public AudioClip asVoice24;
	
	private void Awake() 
	{
		// Each dog's armature is read from its first child, so both objects need at least one
		// child with that component.
		Dog_b_Armature = Dog_b.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
		Dog_z_Armature = Dog_z.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
 	}
	
	private void Start () {
		StartCoroutine(Init());
	}

	private void Update () {
		if (MelsatroGameManager.getInstance().ephemeralData.b_input)
		{
			if (Input.GetMouseButtonDown(0))
			{
 				// Only the pressed object is recorded, so a release anywhere after pressing a
 				// letter still triggers it.
 				Cur_obj = Melsatro_RayCast._instance.Getfirst();
 				if(Cur_obj != null)
				{
 					MelsatroGameManager.getInstance().PlayParticle(clickparticle);
 					MelsatroSoundManager.Instance.PlaySound(clickaudio,1);
				}
			}
			else if (Input.GetMouseButtonUp(0))
			{
				if (Cur_obj != null)
				{
		
					if (Cur_obj.name == "letter")
					{
						HandPoint.SetActive(false);
 						letter.GetComponent<BoxCollider2D>().enabled = false;
						StartCoroutine(PaperShow());
					}
					else if (Cur_obj.name == "letter1")
					{
						letter1.GetComponent<BoxCollider2D>().enabled = false;
						HandPoint.SetActive(false);
						StartCoroutine(PaperExit());
					}
				}
				// Cleared so a release without a matching hit press does nothing.
				Cur_obj = null;
			}
		}
	}

	private IEnumerator Init()
	{
 		Dog_b_Armature.animation.Play("stand1", -1);
		// Waits one frame before the new animation's duration is read.
		yield return 0;
 		yield return new WaitForSeconds(Dog_b_Armature.animation.lastAnimationState.totalTime);
 		Dog_b_Armature.animation.Play("talk2", -1);
 		MelsatroSoundManager.Instance.PlayVoice(asVoice21,1);	
		yield return 0;
 		// The wait length is looked up by the clip's name string, not by the clip passed to
 		// PlayVoice.
 		yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice21"));
 		Dog_b_Armature.animation.Play("stand2", -1);
		HandPoint.SetActive(true);
		MelsatroGameManager.getInstance().ephemeralData.b_input = true;
	}

	private IEnumerator PaperShow()
	{
		Dog_b.SetActive(false);
		Dog_z.SetActive(true);
		Dog_z_Armature.animation.Play("paper_see",-1);
		letter.GetComponent<SpriteRenderer>().sprite = null;
		wood1.GetComponent<SpriteRenderer>().sprite = wood2;
		wood1.transform.SetlocalEulerAnglesZ(90);
		wood1.transform.SetLocalPositionY(-0.13f);
		// The first time, enabling the Animator starts its default state; on later calls the
		// "Show" trigger replays it.
		if (!letter1.GetComponent<Animator>().enabled)
		{
			letter1.GetComponent<Animator>().enabled = true;
		}
		else
		{
			letter1.GetComponent<Animator>().SetTrigger("Show");
		}
		yield return 0;
 		// Waits for the length of whatever state layer 0 is in one frame after the show starts.
 		yield return new WaitForSeconds(letter1.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
		
		MelsatroSoundManager.Instance.PlayVoice(asVoice22,1);	
		yield return 0;
 		yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice22"));
		
		// The paper becomes tappable only after the voice line ends, with the hand moved onto it.
		letter1.GetComponent<BoxCollider2D>().enabled = true;
		HandPoint.transform.SetPositionXY(3.21f, -2f);
		HandPoint.SetActive(true);
	}

	private IEnumerator PaperExit()
    {
	    letter1.GetComponent<Animator>().SetTrigger("Exit");
	    yield return 0;
	    yield return new WaitForSeconds(letter1.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
	    Dog_z_Armature.animation.Play("paper_talk",-1);
	    
	    MelsatroSoundManager.Instance.PlayVoice(asVoice23,1);	
	    yield return 0;
	    yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice23"));
	    
	    Dog_z_Armature.animation.Play("paper_see",-1);
	    yield return 0;
	    yield return new WaitForSeconds(Dog_z_Armature.animation.lastAnimationState.totalTime);
	    Dog_z_Armature.animation.Play("paper_talk",-1);
	    
	    MelsatroSoundManager.Instance.PlayVoice(asVoice24,1);	
	    yield return 0;
	    yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice24"));
	    
	    Dog_b.SetActive(true);
	    Dog_z.SetActive(false);
	    Dog_b_Armature.animation.Play("walk",-1);
	    // Yielding the nested coroutine blocks until the walk back to dogFirstPos completes.
	    yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Dog_b,dogFirstPos,speed, true));
	    Dog_b_Armature.animation.Play("stand1",-1);
	    AdManager.Instance.LoadPopAd();
	    yield return new WaitForSeconds(1.0f);
	    // Started without waiting, so this coroutine ends as the load begins.
	    StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("ASC_Scene143_1", 0f));
    }
}
