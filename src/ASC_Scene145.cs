/*
 * Plays a scripted scene and then hands control to the player. Start launches Init, which steps
 * through DragonBones animations, voice clips and Animator states. Each wait is sized to the audio
 * length or the animation length. Init ends by showing a hint and setting the shared
 * ephemeralData.b_input flag. While that flag is set, Update raycasts on each press and gives
 * click feedback. Releasing after pressing an object named "light" starts Voice, which clears the
 * flag, fades the light out, plays the closing lines and loads the select scene.
 */
using UnityEngine;
using System.Collections;

public class ASC_Scene145 : MonoBehaviour
{
	public GameObject dog_b;
	public GameObject dog_z;
	public GameObject Num0;
	/// <summary>
	/// The three armature components are read in Awake from the first child of their objects, so
	/// each of those objects needs such a child.
	/// </summary>
	DragonBones.UnityArmatureComponent dog_b_Armature;
	DragonBones.UnityArmatureComponent Num0_Armature;
	/// <summary>
	/// Holds the object hit on mouse press until the next release, which always clears it.
	/// </summary>
	private GameObject Cur_obj;

	public GameObject bg1;
	public GameObject box;

	public GameObject bg;

	public GameObject isle2;
	public GameObject mountain;
	DragonBones.UnityArmatureComponent mountainArmature;

	public GameObject HintPoint;
	public GameObject clickparticle;
	public AudioSource clickaudio;

	public AudioClip asVoice43;
	public AudioClip asVoice44;
	public AudioClip asVoice45;
	public AudioClip asVoice46;
	public AudioClip asVoice47;

	public AudioClip MountainVoice1;
	public AudioClip MountainVoice3;

	public AudioClip isleshowing;



	void Awake()
	{

		// Awake runs before Start, so the armatures are ready when Init first plays them.
		dog_b_Armature = dog_b.transform.GetChild(0).GetComponent<DragonBones.UnityArmatureComponent>();
		Num0_Armature = Num0.transform.GetChild(0).GetComponent<DragonBones.UnityArmatureComponent>();
		mountainArmature = mountain.transform.GetChild(0).GetComponent<DragonBones.UnityArmatureComponent>();
	}
		
	void Start()
	{
		StartCoroutine(Init()); 
	}

	bool b_time;
	float f_time;
	public GameObject starparticle;
	void Update()
	{
		if (b_time)
		{
			// f_time only grows after Init sets b_time, and nothing here resets it.
			f_time += Time.deltaTime;
		}


		if (MelsatroGameManager.getInstance().ephemeralData.b_input)
		{
			if (Input.GetMouseButtonDown(0))
			{
				// Getfirst may return null, and click feedback plays only when something was hit.
				Cur_obj = Melsatro_RayCast._instance.Getfirst();

				if (Cur_obj != null)
				{

					MelsatroGameManager.getInstance().PlayParticle(clickparticle);
					MelsatroSoundManager.Instance.PlaySound(clickaudio, 1.0f);

				}
			}
			else if (Input.GetMouseButtonUp(0))
			{
				// The name is checked on the object stored at press time, not the one under the
				// cursor at release. Pressing the light and releasing anywhere still triggers
				// Voice.
				if (Cur_obj != null && Cur_obj.name == "light")
				{
					HintPoint.SetActive(false);


					// The UpDown motion is turned off so it does not fight the scripted move in
					// Voice.
					Cur_obj.GetComponent<ASC_GameObject_UpDown>().enabled = false;

					StartCoroutine(Voice(Cur_obj));
				}
				Cur_obj = null;

			}
		}
	}

	IEnumerator Init()
	{
		// A negative X scale mirrors the dog. Later lines change only X to -1 or 1, so Y stays at
		// 2.
		dog_b.transform.SetLocalScaleX(-2);
		dog_b.transform.SetLocalScaleY(2);
		dog_b_Armature.animation.Play("stand2");

		Num0.transform.SetLocalScaleXY(2);
		Num0_Armature.animation.Play("0see_1");

		yield return new WaitForSeconds(2);
		dog_b_Armature.animation.Play("talk2");
		MelsatroSoundManager.Instance.PlayVoice(asVoice43, 1.0f);

		yield return 0;
		yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice43"));

		dog_b_Armature.animation.Play("stand2");
		dog_b_Armature.animation.Play("walk");

		bg1.GetComponent<Animator>().enabled = true;
		dog_b.GetComponent<Animator>().enabled = true;
		Num0.GetComponent<Animator>().enabled = true;



		// A newly enabled Animator reports its new state only after a frame, so the length is read
		// one frame later.
		yield return 0;
		yield return new WaitForSeconds(bg1.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);

		dog_b_Armature.animation.Play("stand2");
		Num0_Armature.animation.Play("0see_2");
		mountainArmature.animation.Play("wake");

		yield return 0;
		// Waits out the full length of the wake animation before the mountain starts talking.
		yield return new WaitForSeconds(mountainArmature.animation.lastAnimationState.totalTime);
		mountainArmature.animation.Play("wake_talk");
		MelsatroSoundManager.Instance.PlayVoice(MountainVoice1, 1.0f);
		yield return 0;
		yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("MountainVoice1"));
		mountainArmature.animation.Play("wake_stand");


		dog_b.transform.SetLocalScaleX(-1);
		dog_b_Armature.animation.Play("talk02");
		MelsatroSoundManager.Instance.PlayVoice(asVoice44, 1.0f);
		yield return 0;
		yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice44"));


		dog_b_Armature.animation.Play("stand2");
		Num0_Armature.animation.Play("0see_1");


		yield return 0;
		yield return new WaitForSeconds(Num0_Armature.animation.lastAnimationState.totalTime);
		mountainArmature.animation.Play("wake_talk");

		bg.GetComponent<Animator>().enabled = true;
		box.SetActive(false);

		dog_b.SetActive(false);
		Num0.SetActive(false);

		dog_b.GetComponent<Animator>().enabled = false;
		Num0.GetComponent<Animator>().enabled = false;

		yield return 0;
		yield return new WaitForSeconds(bg.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);

		bg.GetComponent<Animator>().SetTrigger("witchShow");
		yield return 0;
		yield return new WaitForSeconds(bg.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);

		bg.GetComponent<Animator>().SetTrigger("Cur_Isle");

		yield return 0;
		b_time = true;
		// The wait is split into 1 second plus the state length minus 1. With a 5 s state, the box
		// and characters reappear at 1 s and the wait ends at 5 s.
		yield return new WaitForSeconds(1.0f);
		box.SetActive(true);

		dog_b.SetActive(true);
		Num0.SetActive(true);

		yield return new WaitForSeconds(bg.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length - 1.0f);

		mountainArmature.animation.Play("wake_stand");
		dog_b.transform.SetLocalScaleX(1);
		dog_b_Armature.animation.Play("talk02");
		MelsatroSoundManager.Instance.PlayVoice(asVoice45, 1.0f);
		yield return 0;
		yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice45"));


		dog_b.transform.SetLocalScaleX(-1);
		dog_b_Armature.animation.Play("talk01");
		MelsatroSoundManager.Instance.PlayVoice(asVoice46, 1.0f);
		yield return 0;
		yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice46"));

		dog_b_Armature.animation.Play("talk4");

		HintPoint.SetActive(true);
		MelsatroGameManager.getInstance().ephemeralData.b_input = true;
		// The second argument is allowDestroyingAssets.
		DestroyImmediate(bg.GetComponent<AudioSource>(), true);
	}
	IEnumerator Voice(GameObject cur_go)
	{
		// Clearing the flag first makes Update ignore clicks for the rest of the scene.
		MelsatroGameManager.getInstance().ephemeralData.b_input = false;



		// Voice waits for the light to finish moving before fading it.
		yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(cur_go, new Vector3(0, -2.7f, 0.0f), 1.0f));

		// The background child's fade is not awaited and runs alongside the light's fade.
		StartCoroutine(ColorAlphaTo(bg1.transform.GetChild(0).gameObject, 1, 0.0f));
		yield return StartCoroutine(ColorAlphaTo(cur_go, 1, 0.0f));


		dog_b.SetActive(false);
		Num0.SetActive(false);

		bg.GetComponent<Animator>().SetTrigger("befauleIsle");

		// The 3 s plus the state length minus 3 adds up to the full state length. The star
		// particle and the sound start at the 3 s mark.
		yield return new WaitForSeconds(3);

		starparticle.SetActive(true);

		MelsatroSoundManager.Instance.PlayOther(isleshowing, 1.0f);
		yield return new WaitForSeconds(bg.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length - 3);

		MelsatroSoundManager.Instance.PlayVoice(MountainVoice3, 1.0f);
		yield return 0;
		yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("MountainVoice3"));

		dog_z.SetActive(true);
		MelsatroSoundManager.Instance.PlayVoice(asVoice47, 1.0f);
		yield return 0;
		yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice47"));

		// The scene load starts without being awaited, so Voice ends here.
		StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("MelsatroSelect"));

	}
	IEnumerator ColorAlphaTo(GameObject cur_go, float cur_a = 1.0f, float formto = 0.0f, bool _active = false)
	{
		SpriteRenderer _spr = cur_go.GetComponent<SpriteRenderer>();
		// The Lerp factor starts at 0.01 and grows by frame time, so a fade lasts about one
		// second. At 60 fps the first alpha is about 0.973.
		float cur_f = 0.01f;
		// Mathf.Lerp clamps its factor at 1, so once cur_f reaches 1 the alpha equals formto
		// exactly and the loop ends.
		while (_spr.color.a != formto)
		{
			cur_f += Time.deltaTime;
			_spr.SetColorAlpha(Mathf.Lerp(cur_a, formto, cur_f));
			yield return 0;
		}

		// Deactivates the object after the fade unless _active is true, so faded objects end up
		// inactive by default.
		cur_go.SetActive(_active);
	}




}
