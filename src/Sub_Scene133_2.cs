/*
 * Plays a scripted cutscene when the scene starts, choosing one of two sequences by the game
 * manager's ephemeral b_complete flag. Start caches the armature components on the first child of
 * Dog, Mermaid, octopus and CrabMon, then launches Init, which runs each step in order. Steps wait
 * on animation lengths, voice lengths and movement coroutines. When the flag is false, the dog,
 * mermaid, octopus and three sea creatures act out a sequence that ends by loading Sub_Scene133_3.
 * When it is true, the characters are placed directly and hold a mermaid and crab dialogue before
 * Sub_Scene134 loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DragonBones;


public class Sub_Scene133_2 : MonoBehaviour {
	public GameObject Door;
	public GameObject Dog;
	public GameObject Mermaid;
	public GameObject octopus;
	public GameObject CrabMon;
	public GameObject FishMon;
	public GameObject StarFishMon;
	/// <summary>
	/// Cached by Start from the first child of each object. FishMon and StarFishMon have no cached
	/// armature and are looked up each time they are used.
	/// </summary>
	DragonBones.UnityArmatureComponent DogArmature;
	DragonBones.UnityArmatureComponent MermaidArmature;
	DragonBones.UnityArmatureComponent octopusArmature;
	DragonBones.UnityArmatureComponent CrabMonArmature;
	public GameObject mg;
	public GameObject BlackMask;
	public GameObject dog4;
	public GameObject music4;
	public GameObject mermaid;
	public GameObject dog_ce;

	public AudioSource Sub_bgm1_audio;
	public AudioClip mermaidVoice1;
	public AudioClip mermaidVoice2;
	public AudioClip crab_monVoice4;
	public AudioClip crab_monVoice5;
	public AudioClip crab_monVoice6;
	public AudioClip crab_monVoice7;
	public AudioClip sVoice75;
	public AudioClip sVoice76;
	public AudioClip sVoice77;
	public AudioClip octopusVoice9;
	public AudioClip aVoice39;

	/// <summary>
	/// Targets passed to MoveToPositionOnLine in the full sequence. The other branch places objects
	/// with literal coordinates instead.
	/// </summary>
	Vector3 mgPos =  new Vector3(-1.1f, 0.6f, 0);
	Vector3 dogPos =  new Vector3(0.90f, -3.00f, 0);
	Vector3 MermaidPos = new Vector3(-1.12f, -2.15f, 0);
	Vector3 octopusPos =  new Vector3(9.00f, -2.50f, 0);
	Vector3 CrabMonPos = new Vector3(-0.40f, 0.00f, 0);
	Vector3 FishMonPos =  new Vector3(-2.30f, 0.18f, 0);
	Vector3 StarFishMonPos =  new Vector3(1.00f, -0.2f, 0);


	// Use this for initialization
	void Start () {
		// Each of these four objects needs an armature component on its first child, or the later
		// Play calls through these fields fail. Caching happens before Init starts because Init
		// uses these fields on its first step.
		DogArmature = Dog.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
		MermaidArmature = Mermaid.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
		octopusArmature = octopus.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
		CrabMonArmature = CrabMon.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
		StartCoroutine (Init());

	}

	/// <summary>
	/// Runs alongside the start of Init. It walks Dog to dogPos over 1.3, pauses half a second,
	/// then holds the talk pose for the length the sound manager reports for sVoice75 before
	/// returning to stand.
	/// </summary>
	IEnumerator DogMove()
	{
		yield return StartCoroutine (MelsatroGameManager.getInstance().MoveToPositionOnLine (Dog, dogPos, 1.3f));
		DogArmature.animation.Play("stand_inhouse");
		yield return new WaitForSeconds(0.5f);
		DogArmature.animation.Play("talk_inhouse");
		MelsatroSoundManager.Instance.PlayVoice (sVoice75);
		// A one-frame yield sits between starting the voice and reading its length for the wait.
		yield return 0;
		yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth("sVoice75"));
		DogArmature.animation.Play("stand_inhouse");

	}
	/// <summary>
	/// Plays the mermaid's heihua clip and returns half a second before the clip ends, so the next
	/// step overlaps its tail. For example, a 2.0 second clip returns after one frame plus 1.5
	/// seconds.
	/// </summary>
	IEnumerator MerMaidHeiHua1()
	{
		MermaidArmature.animation.Play ("heihua");
		yield return 0;
		yield return new WaitForSeconds (MermaidArmature.animation.lastAnimationState.totalTime - 0.5f);
	}
	IEnumerator MerMaidHeiHua2()
	{
		// Swaps the mermaid for the octopus, plays the octopus's own heihua clip with the same
		// half-second early return, then settles it on stand.
		Mermaid.SetActive (false);
		octopus.SetActive (true);
		octopusArmature.animation.Play ("heihua");
		yield return 0;
		yield return new WaitForSeconds (octopusArmature.animation.lastAnimationState.totalTime - 0.5f);
		octopusArmature.animation.Play ("stand");
	}


	IEnumerator Init(){
		// A false flag runs the full story sequence, and a true flag jumps to the resolved scene.
		if(!MelsatroGameManager.getInstance().ephemeralData.b_complete){
			// Not awaited, so DogMove runs in parallel with the mermaid's close animation.
			StartCoroutine (DogMove ());
			// A playTimes of 1 plays close once, so totalTime is the length of one pass and the
			// wait ends when that pass finishes.
			MermaidArmature.animation.Play ("close",1);
			yield return 0;
			yield return new WaitForSeconds (MermaidArmature.animation.lastAnimationState.totalTime);
			MermaidArmature.animation.Play ("stand");

			Door.GetComponent<Animator>().enabled = true;
			// The mermaid moves only after the door animator is enabled, and the heihua transition
			// waits for the move to finish.
			yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Mermaid, MermaidPos, 1f));
			yield return StartCoroutine (MerMaidHeiHua1 ());
			BlackMask.SetActive (false);
			Dog.transform.SetLocalScaleX (0.8f);
			DogArmature.animation.Play("scared",1);

			MelsatroSoundManager.Instance.PlayVoice(aVoice39);
			yield return new WaitForSeconds (0.2f);
			yield return StartCoroutine (MerMaidHeiHua2 ());
			Dog.SetActive (false);
			octopusArmature.animation.Play ("attack");
			MelsatroSoundManager.Instance.PlayVoice (sVoice76);
			yield return 0;
			yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth("sVoice76"));
			MelsatroSoundManager.Instance.PlayVoice (octopusVoice9);
			yield return 0;
			yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth("octopusVoice9"));
			// The mg move starts without waiting, so it runs under sVoice77.
			StartCoroutine (MelsatroGameManager.getInstance().MoveToPositionOnLine(mg, mgPos, 1.5f));
			MelsatroSoundManager.Instance.PlayVoice (sVoice77);
			yield return 0;
			yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth("sVoice77"));
			MelsatroSoundManager.Instance.PlayVoice (sVoice77);
			CrabMon.SetActive(true);
			FishMon.SetActive(true);
			StarFishMon.SetActive(true);
			Door.GetComponent<Animator>().SetTrigger("Open");
			yield return 0;
			// Waits for the length of the door animator's current layer 0 state, read one frame
			// after the Open trigger is set.
			yield return new WaitForSeconds (Door.GetComponent<Animator>().GetCurrentAnimatorStateInfo (0).length);
			// Raises the three creatures to sorting order 9 once the door has opened.
			CrabMonArmature.sortingOrder = 9;
			FishMon.transform.GetChild(0).GetComponent<UnityArmatureComponent>().sortingOrder = 9;
			StarFishMon.transform.GetChild(0).GetComponent<UnityArmatureComponent>().sortingOrder = 9;

			CrabMonArmature.animation.Play ("anger");
			MelsatroSoundManager.Instance.PlayVoice (crab_monVoice7);
			yield return 0;
			yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth("crab_monVoice7"));
			octopusArmature.animation.Play ("turned");
			MelsatroSoundManager.Instance.PlayVoice (crab_monVoice4);
			yield return 0;
			yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth("crab_monVoice4"));
			CrabMonArmature.animation.Play ("sad");
			octopusArmature.animation.Play ("walk");
			dog4.transform.SetPositionXY (-0.6f, -2.72f);
			dog4.SetActive(true);
			// The octopus leaves over 4 while the fish and starfish move over 2. Only the crab's
			// move is awaited, so the following dialogue starts when the crab arrives, possibly
			// while the octopus is still walking.
			StartCoroutine (MelsatroGameManager.getInstance().MoveToPositionOnLine(octopus, octopusPos, 4f));
			StartCoroutine (MelsatroGameManager.getInstance().MoveToPositionOnLine(FishMon, FishMonPos, 2));
			StartCoroutine (MelsatroGameManager.getInstance().MoveToPositionOnLine(StarFishMon, StarFishMonPos, 2));
			yield return StartCoroutine (MelsatroGameManager.getInstance().MoveToPositionOnLine(CrabMon, CrabMonPos, 2));
			FishMon.transform.GetChild(0).GetComponent<UnityArmatureComponent>().animation.Play("stand");
			CrabMonArmature.animation.Play ("talk");
			MelsatroSoundManager.Instance.PlayVoice (crab_monVoice5);
			yield return 0;
			yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth("crab_monVoice5"));
			CrabMonArmature.animation.Play ("sad");
			//广告
			AdManager.Instance.LoadPopAd ();
			// One second passes between the ad request and the scene load.
			yield return new WaitForSeconds (1f);
			StartCoroutine (MelsatroGameManager.getInstance ().LoadSceneAsync ("Sub_Scene133_3", 0f));

		}
		else
		{
			// Background music starts without waiting, and the rest of the setup below happens
			// within the same frame.
			StartCoroutine (MelsatroSoundManager.Instance.PlayBackMusic (Sub_bgm1_audio, 0.5f));
			BlackMask.SetActive (false);
			music4.SetActive (true);
			StarFishMon.SetActive (true);
			CrabMon.SetActive (true);
			FishMon.SetActive (true);
			FishMon.transform.GetChild (0).GetComponent<UnityArmatureComponent> ().animation.Play ("stand");
			Dog.SetActive (false);
			Mermaid.SetActive (false);
			dog_ce.SetActive (true);
			mermaid.SetActive (true);
			// This branch uses sorting order 12, against 9 in the full sequence.
			StarFishMon.transform.GetChild (0).GetComponent<UnityArmatureComponent> ().sortingOrder = 12;
			FishMon.transform.GetChild (0).GetComponent<UnityArmatureComponent> ().sortingOrder = 12;
			CrabMonArmature.sortingOrder = 12;
			dog_ce.transform.SetPositionXY (-2.8f, -3.2f);
			mermaid.transform.SetPositionXY (3.3f, -3f);
			StarFishMon.transform.SetPositionXY (1.9f, -1.2f);
			CrabMon.transform.SetPositionXY (-0.6f, -1.3f);
			FishMon.transform.SetPositionXY (0.9f, -1.8f);

			FishMon.transform.GetChild (0).GetComponent<UnityArmatureComponent> ().animation.Play ("stand");
			StarFishMon.transform.GetChild (0).GetComponent<UnityArmatureComponent> ().animation.Play ("sad");
			CrabMonArmature.animation.Play ("sad");
			mermaid.GetComponent<UnityArmatureComponent> ().animation.Play ("talk");
			// Mermaid and crab lines alternate, and each speaker returns to an idle pose after its
			// voice wait.
			MelsatroSoundManager.Instance.PlayVoice (mermaidVoice1);
			yield return 0;
			yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth("mermaidVoice1"));
			mermaid.GetComponent<UnityArmatureComponent> ().animation.Play ("stand");
			CrabMonArmature.animation.Play ("happy_talk");
			MelsatroSoundManager.Instance.PlayVoice (crab_monVoice6);
			yield return 0;
			yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth("crab_monVoice6"));
			CrabMonArmature.animation.Play ("sad");
			mermaid.GetComponent<UnityArmatureComponent> ().animation.Play ("talk");
			MelsatroSoundManager.Instance.PlayVoice (mermaidVoice2);
			yield return 0;
			yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth("mermaidVoice2"));
			mermaid.GetComponent<UnityArmatureComponent> ().animation.Play ("stand");
			// As in the full sequence, the ad request comes one second before the next scene
			// loads.
			AdManager.Instance.LoadPopAd ();
			yield return new WaitForSeconds (1f);
			StartCoroutine (MelsatroGameManager.getInstance ().LoadSceneAsync ("Sub_Scene134", 0f));

		}
	}

}
