/*
 * Runs one arithmetic battle scene: a scripted intro, then rounds in which the player taps one of
 * three numbered soldiers whose digit answers a random addition or subtraction shown on a panel.
 * Start caches the DragonBones armatures and starts Init, which plays the intro, lines up the
 * first soldiers through CreatSoldierNum and then sets the shared b_input flag that Update checks.
 * A correct tap runs SoldierAttack and a wrong one EnemyAttack. Each of these clears b_input
 * first, so only one runs at a time, and each goes on to Fighting, which brings in the next enemy
 * and soldiers before input is turned back on. EnemyNum counts pirates 1 to 3 and then the captain
 * at 4, and once the captain's three hit points are gone the scene plays an ending and loads the
 * next scene instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ASC_Scene144:MonoBehaviour
{
	public GameObject dog_c;
	/// <summary>
	/// Used only in the ending: it moves to the dog's final spot while dog_c is hidden, then dog_c
	/// is placed at its position and shown again.
	/// </summary>
	public GameObject dog_ce;
	/// <summary>
	/// Filled in Start from child 0 of the matching object, as are the other two armature fields.
	/// </summary>
	private DragonBones.UnityArmatureComponent dog_c_Armature;
	public GameObject Captain;
	public GameObject Pirate;
	private DragonBones.UnityArmatureComponent Captain_Armature;
	private DragonBones.UnityArmatureComponent Pirate_Armature;
	public GameObject blood;
	/// <summary>
	/// Set on mouse press and read on release, so the release acts on the object hit at press time
	/// even if the pointer has moved.
	/// </summary>
	private GameObject Cur_obj;
	/// <summary>
	/// Indexed by digit 0 to 9 (SoldierAttack_Num9 uses index 9). Each soldier's animations are
	/// named with its index as prefix, such as "3walk" or "3stand".
	/// </summary>
	public GameObject[] SoldierNum;
	/// <summary>
	/// Shared by EnemyAttack/PirateSetPosInit (for the pirate) and SoldierAttack (for a soldier).
	/// This is safe only because input is off while either attack runs, so the two never overlap.
	/// </summary>
	private int cur_sortingOrder;
	public GameObject PanelMask;
	public GameObject Panel;
	public GameObject Minuendnum;
	public GameObject Subtractounum;
	public GameObject symbol;

	/// <summary>
	/// Left and right operands shown on the panel, used for both addition and subtraction.
	/// </summary>
	private int i_Minuend = 0;
	private int i_Subtractou = 0;

	/// <summary>
	/// Indexed by operand value, so it needs sprites for 0 to 9.
	/// </summary>
	public Sprite[] SpriteNums;
	public Sprite addSprite;
	public Sprite subSprite;

	/// <summary>
	/// Correct digit for the current formula, from 2 to 9.
	/// </summary>
	private int i_Answer = 0;
	public GameObject chest;
	public GameObject clickparticle;
	public GameObject SwordAttackParticle;
	/// <summary>
	/// 1 to 3 select the pirate's animation set, and 4 means the captain is the enemy.
	/// </summary>
	private int EnemyNum = 1;
	/// <summary>
	/// Starts at 3 and drops by Soldier_AP (1) per correct answer against the captain, so three
	/// hits beat him.
	/// </summary>
	private float Captain_HP = 3.0f;
	/// <summary>
	/// Soldier indexes in the three on-screen slots. Slot 1 always holds the answer, so the correct
	/// soldier is always in the middle.
	/// </summary>
	private int[] SoldierShowIndex = new int[3];
	/// <summary>
	/// World positions for the three slots, filled in Start.
	/// </summary>
	private Vector3[] SoldierShowPos = new Vector3[3];
	private int Soldier_AP = 1;
	/// <summary>
	/// True until the first CreatSoldierNum finishes, so the guide soldier's two instruction voices
	/// play once.
	/// </summary>
	private bool b_first = true;
	/// <summary>
	/// Makes CreatEnemy create the captain's health bar only the first time he walks in.
	/// </summary>
	private bool b_showBlood = true;
	public AudioSource clickaudio;
	public AudioSource jumpdownaudio;
	public AudioSource attackaudio1;
	public AudioSource attackaudio2;
	public AudioSource attackaudio3;
	public AudioSource attackaudio4;
	public AudioSource attackaudio5;
	public AudioSource Num8attackaudio;
	public AudioSource PirateDeath;
	public AudioSource captainShoushang;
	public AudioSource backaudio1;
	public AudioSource backaudio2;
	public AudioClip BigCaptainVoice5;
	public AudioClip BigCaptainVoice6;
	public AudioClip BigCaptainVoice7;
	public AudioClip BigCaptainVoice8;
	public AudioClip asVoice39;
	public AudioClip asVoice41;
	public AudioClip asVoice42;
	public AudioClip NumsoldiderVoice1;
	public AudioClip NumsoldiderVoice2;
	public AudioClip NumsoldiderVoice3;
	public AudioClip NumsoldiderVoice4;
	public AudioClip Runing;
	void Start ()
	{
		StartCoroutine (MelsatroSoundManager.Instance.PlayBackMusic (backaudio1, 0.5f));
		dog_c_Armature = dog_c.transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ();
		Captain_Armature = Captain.transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ();
		Pirate_Armature = Pirate.transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ();
		SoldierShowPos [0] = new Vector3 (2.37f, -0.8f, 0.0f);
		SoldierShowPos [1] = new Vector3 (4.82f, -0.9f, 0.0f);
		SoldierShowPos [2] = new Vector3 (6.68f, -2.0f, 0.0f);
		StartCoroutine (Init ());
	}

	void Update ()
	{
		// All tap handling is gated by b_input. The coroutines clear it while animations run and
		// set it again when a new round is ready.
		if (MelsatroGameManager.getInstance ().ephemeralData.b_input) {
			if (Input.GetMouseButtonDown (0)) {
				Cur_obj = Melsatro_RayCast._instance.Getfirst ();
				if (Cur_obj != null) {
					MelsatroGameManager.getInstance ().PlayParticle (clickparticle);
					MelsatroSoundManager.Instance.PlaySound (clickaudio, 1);
				}
			} else if (Input.GetMouseButtonUp (0)) {
				// The digit is the last character of the tapped object's name. It must equal the
				// soldier's index in SoldierNum, because it selects the attacker and is compared
				// with i_Answer.
				if (Cur_obj != null && (Cur_obj.name.Contains ("Num"))) {
					Panel.SetActive (false);
					int digit = Cur_obj.name [Cur_obj.name.Length - 1].GetInt ();
					if (digit == i_Answer) {
						StartCoroutine (SoldierAttack (digit));
					} else {
						// Wrong answer: the tapped soldier is the victim of the enemy's attack.
						StartCoroutine (EnemyAttack (Cur_obj.name [Cur_obj.name.Length - 1].GetInt ()));
					}
				}
				// Cleared on every release, so a later release without a new press does nothing.
				Cur_obj = null;
			}
		}
	}

	/// <summary>
	/// Intro sequence. Voice lines are timed by asking the sound manager for the clip length by
	/// name, and moves that are not awaited run alongside the following steps.
	/// </summary>
	IEnumerator Init ()
	{
		Captain_Armature.animation.Play ("stand");
		Pirate_Armature.animation.Play ("1stand");
		dog_c_Armature.animation.Play ("cry");
		yield return 0;
		Captain_Armature.animation.Play ("talk_happy");
		MelsatroSoundManager.Instance.PlayVoice (BigCaptainVoice5, 1);
		yield return 0;
		yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth ("BigCaptainVoice5"));
		Captain_Armature.animation.Play ("stand");
		Pirate.transform.GetChild (0).SetLocalScaleX (1);
		Pirate_Armature.animation.Play ("push1");
		// Not awaited, so the pirate slides left while the dog's voice line starts.
		StartCoroutine (MelsatroGameManager.getInstance ().MoveToPositionOnLine (Pirate, new Vector3 (Pirate.transform.localPosition.x - 5.0f, Pirate.transform.localPosition.y, 0), 1.0f, true));
		dog_c_Armature.animation.Play ("cry_talk");
		MelsatroSoundManager.Instance.PlayVoice (asVoice39, 1);
		yield return 0;
		yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth ("asVoice39"));
		dog_c_Armature.animation.Play ("cry");
		SoldierNum [0].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play ("0walk");

		// Awaited, so the captain only starts walking after soldier 0 has arrived.
		yield return StartCoroutine (MelsatroGameManager.getInstance ().MoveToPositionOnLine (SoldierNum [0], new Vector3 (5f, -1.56f, 0.0f), 2.0f, true));
		Captain_Armature.animation.Play ("walk_l");
		StartCoroutine (MelsatroGameManager.getInstance ().MoveToPositionOnLine (Captain, new Vector3 (-4.25f, -2.32f, 0.0f), 1.0f, true));
		SoldierNum [0].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play ("0jieshengzi");

		dog_c_Armature.animation.Play ("happy");
		yield return 0;
		yield return new WaitForSeconds (dog_c_Armature.animation.lastAnimationState.totalTime);
		dog_c_Armature.animation.Play ("jieshengzi");
		yield return 0;
		yield return new WaitForSeconds (dog_c_Armature.animation.lastAnimationState.totalTime);
		dog_c_Armature.animation.Play ("stand1");
		Captain_Armature.animation.Play ("talk_angry");
		MelsatroSoundManager.Instance.PlayVoice (BigCaptainVoice6, 1);
		yield return 0;
		yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth ("BigCaptainVoice6"));
		Captain_Armature.animation.Play ("serious");
		// Detaches the chest before the pirate runs off. SetParent(null) keeps its world position
		// by default.
		chest.transform.SetParent (null);
		Pirate_Armature.animation.Play ("run1");
		Pirate.transform.SetLocalScaleX (-1);
		yield return StartCoroutine (MelsatroGameManager.getInstance ().MoveToPositionOnLine (Pirate, new Vector3 (-2.4f, -2.8f, 0.0f), 2.0f, true));
		Pirate_Armature.animation.Play ("1stand");
		SoldierNum [0].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play ("0walk");
		yield return StartCoroutine (MelsatroGameManager.getInstance ().MoveToPositionOnLine (SoldierNum [0], new Vector3 (3.36f, -1.7f, 0.0f), 1.0f, true));
		SoldierNum [0].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play ("0talk_1");
		// Raises soldier 0's sorting order by 2 before it speaks.
		SoldierNum [0].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().sortingOrder += 2;
		MelsatroSoundManager.Instance.PlayVoice (NumsoldiderVoice1, 1);
		yield return 0;
		yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth ("NumsoldiderVoice1"));
		SoldierNum [0].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play ("0stand");


		SoldierNum [3].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play ("3walk");
		SoldierNum [4].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play ("4walk");
		SoldierNum [7].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play ("7run");
        MelsatroSoundManager.Instance.PlayOther(Runing, 1f);

        StartCoroutine (MelsatroGameManager.getInstance ().MoveToPositionOnLine (SoldierNum [3], new Vector3 (5.5f, -1.3f, 0.0f), 2.0f, true));
		StartCoroutine (MelsatroGameManager.getInstance ().MoveToPositionOnLine (SoldierNum [7], new Vector3 (2.3f, -1.23f, 0.0f), 4.0f, true));
		// Soldiers 3 and 7 move at the same time. Only soldier 4's move is awaited, and soldier
		// 7's move may still be running when the stand animations start.
		yield return StartCoroutine (MelsatroGameManager.getInstance ().MoveToPositionOnLine (SoldierNum [4], new Vector3 (6.5f, -2.2f, 0.0f), 2.0f, true));
		SoldierNum [3].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play ("3stand");
		SoldierNum [4].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play ("4stand");
		SoldierNum [7].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play ("7stand");

		dog_c_Armature.animation.Play ("happy_talk");
		MelsatroSoundManager.Instance.PlayVoice (asVoice41, 1);
		yield return 0;
		yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth ("asVoice41"));
		dog_c_Armature.animation.Play ("stand1");

		SoldierNum [0].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play ("0talk_2");
		MelsatroSoundManager.Instance.PlayVoice (NumsoldiderVoice2, 1);
		yield return 0;
		yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth ("NumsoldiderVoice2"));
		SoldierNum [0].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play ("0stand");
		// ToOne covers the screen. During the 2-second wait the scene is changed out of view, then
		// ToZero uncovers it.
		PanelMask.GetComponent<Animator> ().SetTrigger ("ToOne");
		yield return 0;
		yield return new WaitForSeconds (2.0f);
		StartCoroutine (MelsatroSoundManager.Instance.PlayBackMusic (backaudio2, 0.4f));
		// x = 11 is where the code parks soldiers that are not in play, and the point they walk
		// off to in CreatSoldierNum.
		SoldierNum [3].transform.SetPositionX (11);
		SoldierNum [4].transform.SetPositionX (11);
		SoldierNum [7].transform.SetPositionX (11);
		dog_c.SetActive (false);
		PanelMask.GetComponent<Animator> ().SetTrigger ("ToZero");
		yield return 0;
		// Waits for the length of whatever state the mask Animator is in after the ToZero trigger.
		yield return new WaitForSeconds (PanelMask.GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).length);
		yield return StartCoroutine (CreatSoldierNum ());
		MelsatroGameManager.getInstance ().ephemeralData.b_input = true;
	}

	private IEnumerator EnemyAttack (int i_soldier)
	{
		// Wrong-answer branch. Against a pirate, the pirate kills the tapped soldier. Against the
		// captain, all three shown soldiers fall.
		MelsatroGameManager.getInstance ().ephemeralData.b_input = false;
		if (EnemyNum < 4) {
			DragonBones.UnityArmatureComponent cur_soldierArmature = SoldierNum [i_soldier].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ();
			// The pirate stops 1.8 units left of and 0.5 below the victim.
			Vector3 _destpos = new Vector3 (SoldierNum [i_soldier].transform.position.x - 1.8f, SoldierNum [i_soldier].transform.position.y - 0.5f, 0);
			cur_sortingOrder = Pirate_Armature.sortingOrder;
			// Lifts the pirate above the soldiers for the attack. PirateSetPosInit restores the
			// saved order later.
			Pirate_Armature.sortingOrder = 30;
			Captain.transform.SetLocalScaleX (1);
			Captain_Armature.animation.Play ("command", 1);
			yield return 0;
			yield return new WaitForSeconds (Captain_Armature.animation.lastAnimationState.totalTime);
			Captain.transform.SetLocalScaleX (-1);
			Captain_Armature.animation.Play ("stand");
			// Animation names are built from EnemyNum, for example "run2" and "attack2" for the
			// second pirate.
			Pirate_Armature.animation.Play ("run" + EnemyNum);
			Pirate.transform.SetLocalScaleX (-1);
			yield return StartCoroutine (MelsatroGameManager.getInstance ().MoveToPositionOnLine (Pirate, _destpos, 4.0f, true));
			Pirate_Armature.animation.Play ("attack" + EnemyNum);
			// Splits the attack animation at 0.53 s for the hit sound. The second wait is the
			// remainder, so the total equals the animation length.
			yield return new WaitForSeconds (0.53f);
			MelsatroSoundManager.Instance.PlaySound (attackaudio2, 1);
			yield return new WaitForSeconds (Pirate_Armature.animation.lastAnimationState.totalTime - 0.53f);
			// Not awaited: the pirate runs back while the soldier's death animation plays.
			StartCoroutine (PirateSetPosInit ());
			// Soldiers 7 and 8 use an unprefixed "death" animation, the others "<index>death".
			if (i_soldier == 7 || i_soldier == 8) {
				cur_soldierArmature.animation.Play ("death", 1);
			} else {
				cur_soldierArmature.animation.Play (i_soldier + "death", 1);
			}
			yield return 0;
			MelsatroSoundManager.Instance.PlaySound (PirateDeath, 1);
			yield return new WaitForSeconds (cur_soldierArmature.animation.lastAnimationState.totalTime + 1.0f);
			SoldierNum [i_soldier].transform.SetPositionX (11);
		} else if (EnemyNum == 4) {
			Captain.transform.SetLocalScaleX (1);
			Captain_Armature.animation.Play ("attack", 1);
			yield return new WaitForSeconds (0.53f);
			// The sword effect is played on the middle slot's soldier.
			MelsatroGameManager.getInstance ().PlayParticle (SwordAttackParticle, SoldierNum [SoldierShowIndex [1]]);
			MelsatroSoundManager.Instance.PlaySound (attackaudio5, 1);
			yield return new WaitForSeconds (Captain_Armature.animation.lastAnimationState.totalTime - 0.53f);
			Captain.transform.SetLocalScaleX (-1);
			Captain_Armature.animation.Play ("stand");

			// Each soldier starts dying one frame after the previous one. Only after the last do
			// they all wait for its animation plus 1 s.
			for (int a = 0; a < SoldierShowIndex.Length; a++) {
				DragonBones.UnityArmatureComponent cur_Armature = SoldierNum [SoldierShowIndex [a]].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ();
				if (SoldierShowIndex [a] == 7 || SoldierShowIndex [a] == 8) {
					cur_Armature.animation.Play ("death", 1);
				} else {
					cur_Armature.animation.Play (SoldierShowIndex [a] + "death", 1);
				}
				yield return 0;
				MelsatroSoundManager.Instance.PlaySound (PirateDeath, 1);
				if (a == SoldierShowIndex.Length - 1) {
					yield return new WaitForSeconds (cur_Armature.animation.lastAnimationState.totalTime + 1.0f);
					SoldierNum [SoldierShowIndex [a]].transform.SetPositionX (11);
					// With three slots, a is 2 here, so a-1 and a-2 are slots 1 and 0.
					SoldierNum [SoldierShowIndex [a - 1]].transform.SetPositionX (11);
					SoldierNum [SoldierShowIndex [a - 2]].transform.SetPositionX (11);
				}
			}
		}
		// Brings in the next enemy and a new set of soldiers for a fresh formula. EnemyNum is
		// unchanged, so the same enemy returns.
		yield return StartCoroutine (Fighting ());
		MelsatroGameManager.getInstance ().ephemeralData.b_input = true;
	}

	/// <summary>
	/// Correct-answer branch. The soldier jumps toward the enemy, plays its own attack, and the
	/// enemy dies or is hit. Then the soldier jumps back to where it started.
	/// </summary>
	private IEnumerator SoldierAttack (int _index)
	{
		MelsatroGameManager.getInstance ().ephemeralData.b_input = false;
		DragonBones.UnityArmatureComponent cur_armature = SoldierNum [_index].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ();
		// Saved so the return jump lands exactly where the soldier stood.
		Vector3 _starpos = SoldierNum [_index].transform.position;
		cur_sortingOrder = cur_armature.sortingOrder;
		cur_armature.sortingOrder = 30;
		// Lands at y = -2.5 in front of a pirate and at y = -2 in front of the captain.
		SoldierNum [_index].GetComponent<ASC_IParabolicTo> ().ParabolicTo (new Vector2 (0f, EnemyNum < 4 ? -2.5f : -2f), 1f, -20f);
		cur_armature.animation.Play ((_index) + "jump_fall");
		yield return new WaitForSeconds (1f);
		MelsatroSoundManager.Instance.PlayOther (jumpdownaudio, 1);
		// Runs SoldierAttack_Num<index> by name. These return once the hit sound plays, while
		// SoldierToStand finishes their animation in parallel.
		yield return StartCoroutine (SoldierAttack ("SoldierAttack_Num" + _index));
		if (EnemyNum < 4) {
			Pirate_Armature.animation.Play ("death" + EnemyNum, 1);
			MelsatroSoundManager.Instance.PlaySound (PirateDeath, 1);
			yield return 0;
			yield return new WaitForSeconds (Pirate_Armature.animation.lastAnimationState.totalTime + 1.0f);
			// Parks the dead pirate off to the left and advances EnemyNum, so after the third
			// pirate the captain becomes the enemy.
			Pirate.transform.SetLocalPositionX (-6.5f);
			EnemyNum += 1;
		} else if (EnemyNum == 4) {
			Captain.transform.SetLocalScaleX (1);
			Captain_Armature.animation.Play ("hit", 1);
			yield return 0;
			MelsatroSoundManager.Instance.PlaySound (captainShoushang, 1);
			MelsatroSoundManager.Instance.PlayVoice (BigCaptainVoice7, 1);
			yield return new WaitForSeconds (Captain_Armature.animation.lastAnimationState.totalTime);
			// The HP trace is 3 → 2 → 1 → 0, setting the bar to 2/3, 1/3 and then 0. Subtracting
			// whole numbers keeps the float exact, so the equality test against 0 matches.
			if (Captain_HP > 0) {
				Captain_HP -= Soldier_AP;
				blood.GetComponent<Melsatro_Blood> ().SetBlood (Captain_HP / 3);
				if (Captain_HP > 0) {
					Captain.transform.SetLocalScaleX (-1);
					Captain_Armature.animation.Play ("stand");
				} else if (Captain_HP == 0) {
					MelsatroSoundManager.Instance.PlaySound (PirateDeath, 1);
					blood.GetComponent<Melsatro_Blood> ().DeleteBlood ();
				}
			}
		}
		// Jumps back with the sprite mirrored, then restores facing and the stand animation after
		// the 1-second jump.
		SoldierNum [_index].GetComponent<ASC_IParabolicTo> ().ParabolicTo (_starpos, 1, -20);
		SoldierNum [_index].transform.SetLocalScaleX (-1);
		cur_armature.animation.Play (_index + "jump_fall");
		yield return new WaitForSeconds (1f);
		SoldierNum [_index].transform.SetLocalScaleX (1);
		cur_armature.animation.Play (_index + "stand");
		// Restores the order saved before the attack lifted the soldier to 30.
		cur_armature.sortingOrder = cur_sortingOrder;
		// Only one of these branches runs: the next round while the captain has HP left, otherwise
		// the ending. The ending never sets b_input again.
		if (Captain_HP > 0) {
			yield return StartCoroutine (Fighting ());
			MelsatroGameManager.getInstance ().ephemeralData.b_input = true;
		} else if (Captain_HP == 0) {
			PanelMask.GetComponent<Animator> ().SetTrigger ("ToOne");
			yield return 0;
			yield return new WaitForSeconds (2.0f);
			StartCoroutine (MelsatroSoundManager.Instance.PlayBackMusic (backaudio1, 0.5f));
			Panel.SetActive (false);
			// The chest and the three shown soldiers are repositioned while the mask covers the
			// screen.
			chest.transform.SetPositionXY (0, -1);
			for (int i = 0; i < SoldierShowIndex.Length; i++) {
				SoldierNum [SoldierShowIndex [i]].transform.SetPositionXY (11, -2);
			}
			PanelMask.GetComponent<Animator> ().SetTrigger ("ToZero");
			yield return 0;
			yield return new WaitForSeconds (PanelMask.GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).length);
			dog_c.SetActive (true);
			yield return new WaitForSeconds (0.5f);
			dog_c.SetActive (false);
			dog_ce.SetActive (true);
			// dog_ce walks to the final spot, then dog_c is moved there and swapped back in to
			// deliver the last line.
			yield return StartCoroutine (MelsatroGameManager.getInstance ().MoveToPositionOnLine (dog_ce, new Vector3 (1.78f, -2.25f, 0f), 2.0f, true));
			dog_c.transform.position = dog_ce.transform.position;
			dog_c.SetActive (true);
			dog_ce.SetActive (false);
			dog_c_Armature.animation.Play ("happy_talk");
			MelsatroSoundManager.Instance.PlayVoice (asVoice42, 1);
			yield return 0;
			yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth ("asVoice42"));
			dog_c_Armature.animation.Play ("stand");
            AdManager.Instance.LoadPopAd();

            yield return new WaitForSeconds (1.0f);
			// Loads ASC_Scene145 one second after the pop-up ad request.
			StartCoroutine (MelsatroGameManager.getInstance ().LoadSceneAsync ("ASC_Scene145", 0.0f));
		}
	}

	/// <summary>
	/// Returns the pirate to its post after EnemyAttack. It is started without being awaited, so it
	/// overlaps the soldier's death animation.
	/// </summary>
	private IEnumerator PirateSetPosInit ()
	{
		Pirate_Armature.animation.Play ("run" + EnemyNum);
		Pirate.transform.SetLocalScaleX (1);
		yield return StartCoroutine (MelsatroGameManager.getInstance ().MoveToPositionOnLine (Pirate, new Vector3 (-2.4f, -2.8f, 0.0f), 8.0f, true));
		Pirate_Armature.animation.Play (EnemyNum + "stand");
		Pirate.transform.SetLocalScaleX (-1);
		// Puts back the pirate sorting order that EnemyAttack saved.
		Pirate_Armature.sortingOrder = cur_sortingOrder;
	}

	/// <summary>
	/// The enemy's entrance is not awaited. Fighting finishes when the soldiers are in place, which
	/// can be before or after the enemy arrives.
	/// </summary>
	IEnumerator Fighting ()
	{
		StartCoroutine (CreatEnemy ());
		yield return StartCoroutine (CreatSoldierNum ());
	}

	/// <summary>
	/// Walks in pirate number EnemyNum, or the captain once EnemyNum reaches 4, to the spot in
	/// front of the soldiers.
	/// </summary>
	IEnumerator CreatEnemy ()
	{
		if (EnemyNum < 4) {
			Pirate_Armature.animation.Play ("run" + EnemyNum);
			Pirate.transform.SetLocalScaleX (-1);
			yield return StartCoroutine (MelsatroGameManager.getInstance ().MoveToPositionOnLine (Pirate, new Vector3 (-2.4f, -2.8f, 0.0f), 2.0f, true));
			Pirate_Armature.animation.Play (EnemyNum + "stand");
		} else if (EnemyNum == 4) {
			Captain.transform.SetLocalScaleX (1);
			Captain_Armature.animation.Play ("walk_r");
			if (b_showBlood) {
				b_showBlood = false;
				blood.GetComponent<Melsatro_Blood> ().CreatBlood ();
			}
			yield return StartCoroutine (MelsatroGameManager.getInstance ().MoveToPositionOnLine (Captain, new Vector3 (-2.4f, -2.45f, 0.0f), 2.0f, true));
			Captain.transform.SetLocalScaleX (-1);
			Captain_Armature.animation.Play ("stand");
		}
	}

	/// <summary>
	/// Picks a new formula, sends the three current soldiers off to x = 11, then brings in the
	/// three soldiers around the new answer one after another.
	/// </summary>
	IEnumerator CreatSoldierNum ()
	{
		// The new formula's sprites are set before the panel is shown again.
		RandomFormula ();
		if (b_first) {
			SoldierNum [0].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play ("0talk_2");
			MelsatroSoundManager.Instance.PlayVoice (NumsoldiderVoice3, 1);
			yield return 0;
			yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth ("NumsoldiderVoice3"));
			SoldierNum [0].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play ("0stand");
		}
		Panel.SetActive (true);
		// Soldiers leave from slot 2 down to slot 0. On the first call SoldierShowIndex still
		// holds zeros, so all three iterations move SoldierNum[0], the guide soldier.
		for (int i = SoldierShowIndex.Length - 1; i >= 0; i--) {
			SoldierNum [SoldierShowIndex [i]].transform.SetLocalScaleX (-1);
			int _index = SoldierNum [SoldierShowIndex [i]].name [SoldierNum [SoldierShowIndex [i]].name.Length - 1].GetInt ();
			if (_index == 7 || _index == 9) {
				SoldierNum [SoldierShowIndex [i]].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play (_index + "run");
			} else {
				SoldierNum [SoldierShowIndex [i]].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play (_index + "walk");
			}
            MelsatroSoundManager.Instance.PlayOther(Runing, 1f);

            // Only slot 0's exit is awaited. The other two exits run alongside it.
            if (i == 0) {
				yield return StartCoroutine (MelsatroGameManager.getInstance ().MoveToPositionOnLine (SoldierNum [SoldierShowIndex [i]], new Vector3 (11, -2), 4.0f, true));
			} else {
				StartCoroutine (MelsatroGameManager.getInstance ().MoveToPositionOnLine (SoldierNum [SoldierShowIndex [i]], new Vector3 (11, -2), 4.0f, true));
			}
		}
		yield return new WaitForSeconds (2.0f);
		// Chooses neighbours of the answer. For answer 5 the slots get {4, 5, 6}. For answer 9,
		// which has no 10, they get {8, 9, 7}. The smallest answer, 2, gives {1, 2, 3}, so indexes
		// stay within 1 to 9.
		if (i_Answer == 9) {
			SoldierShowIndex [1] = i_Answer;
			SoldierShowIndex [0] = i_Answer - 1;
			SoldierShowIndex [2] = i_Answer - 2;
		} else {
			SoldierShowIndex [1] = i_Answer;
			SoldierShowIndex [2] = i_Answer + 1;
			SoldierShowIndex [0] = i_Answer - 1;
		}
		// Slot sizes grow left to right: 0.8, 0.9 and about 1.0.
		float cur_scale = 0.8f;
		for (int i = 0; i < SoldierShowIndex.Length; i++) {
			// Makes sure child 1 of each incoming soldier is active.
			if (!SoldierNum [SoldierShowIndex [i]].transform.GetChild (1).gameObject.activeSelf) {
				SoldierNum [SoldierShowIndex [i]].transform.GetChild (1).gameObject.SetActive (true);
			}
			SoldierNum [SoldierShowIndex [i]].transform.SetLocalScaleX (1);
			SoldierNum [SoldierShowIndex [i]].transform.GetChild (0).SetLocalScaleXY (cur_scale);
			cur_scale += 0.1f;
			// Walk or run is chosen from the name's last digit. Soldiers 7 and 9 run, the rest
			// walk. The stand animation below uses the SoldierShowIndex value instead.
			int _index = SoldierNum [SoldierShowIndex [i]].name [SoldierNum [SoldierShowIndex [i]].name.Length - 1].GetInt ();
			if (_index == 7 || _index == 9) {
				SoldierNum [SoldierShowIndex [i]].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play (_index + "run");
			} else {
				SoldierNum [SoldierShowIndex [i]].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play (_index + "walk");
			}
            MelsatroSoundManager.Instance.PlayOther(Runing, 1f);

            // Each entrance is awaited, so the soldiers arrive in turn. z = -i then layers the
            // later slots in front.
            yield return StartCoroutine (MelsatroGameManager.getInstance ().MoveToPositionOnLine (SoldierNum [SoldierShowIndex [i]], SoldierShowPos [i], 6.0f, true));
			SoldierNum [SoldierShowIndex [i]].transform.SetLocalPositionZ (-i);
			SoldierNum [SoldierShowIndex [i]].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play (SoldierShowIndex [i] + "stand");
		}
		if (b_first) {
			b_first = false;
			MelsatroSoundManager.Instance.PlayVoice (NumsoldiderVoice4, 1);
			yield return 0;
			yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth ("NumsoldiderVoice4"));
		}
	}

	/// <summary>
	/// Picks addition or subtraction with equal odds and sets i_Answer and the operand sprites.
	/// Random.Range with ints excludes its upper bound.
	/// </summary>
	private void RandomFormula ()
	{
		int index = 0;
		if (UnityEngine.Random.Range (0, 2) == 0) {
			symbol.GetComponent<SpriteRenderer> ().sprite = addSprite;
			// Addition: answer 2 to 9 and left operand 0 to answer-1. Answer 6 with index 2 shows
			// 2 + 4, and the right operand can be as large as 9.
			i_Answer = UnityEngine.Random.Range (2, 10);
			index = UnityEngine.Random.Range (0, i_Answer);
			i_Minuend = index;
			i_Subtractou = i_Answer - index;
		} else {
			symbol.GetComponent<SpriteRenderer> ().sprite = subSprite;
			// Subtraction: answer 2 to 4 and subtrahend 0 to answer-1. Answer 3 with index 2 shows
			// 5 − 2, so the minuend is at most 7.
			i_Answer = UnityEngine.Random.Range (2, 5);
			index = UnityEngine.Random.Range (0, i_Answer);
			i_Subtractou = index;
			i_Minuend = i_Answer + index;
		}
		Minuendnum.GetComponent<SpriteRenderer> ().sprite = SpriteNums [i_Minuend];
		Subtractounum.GetComponent<SpriteRenderer> ().sprite = SpriteNums [i_Subtractou];
	}

	/// <summary>
	/// Starts a coroutine of this component by its method name, so the string must exactly match
	/// one of the SoldierAttack_Num methods.
	/// </summary>
	IEnumerator SoldierAttack (string cur_name)
	{
		yield return StartCoroutine (cur_name);
	}

	/// <summary>
	/// waittime is how long the caller has already waited after starting the attack. Subtracting it
	/// from the animation length makes the stand animation begin when the attack animation ends.
	/// </summary>
	IEnumerator SoldierToStand (float waittime, int index)
	{
		yield return new WaitForSeconds (SoldierNum [index].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.lastAnimationState.totalTime - waittime);
		SoldierNum [index].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play (index + "stand");
	}

	/// <summary>
	/// Each SoldierAttack_Num method plays that soldier's attack, waits until its hit moment to
	/// play a sound, and hands the rest of the animation to SoldierToStand. Only the delay and
	/// sound differ between soldiers.
	/// </summary>
	IEnumerator SoldierAttack_Num0 ()
	{
		SoldierNum [0].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play ("0attack");
		yield return 0;
		yield return new WaitForSeconds (1.0f);
		MelsatroSoundManager.Instance.PlayOther (attackaudio3, 1);
		StartCoroutine (SoldierToStand (1.0f, 0));
	}

	IEnumerator SoldierAttack_Num1 ()
	{
		SoldierNum [1].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play ("1attack");
		yield return 0;
		yield return new WaitForSeconds (0.4f);
		MelsatroSoundManager.Instance.PlayOther (attackaudio1, 1);
		StartCoroutine (SoldierToStand (0.4f, 1));
	}

	IEnumerator SoldierAttack_Num2 ()
	{
		SoldierNum [2].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play ("2attack");
		yield return 0;
		yield return new WaitForSeconds (1.0f);
		MelsatroSoundManager.Instance.PlayOther (attackaudio4, 1);
		StartCoroutine (SoldierToStand (1.0f, 2));
	}

	IEnumerator SoldierAttack_Num3 ()
	{
		SoldierNum [3].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play ("3attack");
		yield return 0;
		yield return new WaitForSeconds (0.4f);
		MelsatroSoundManager.Instance.PlayOther (attackaudio2, 1);
		StartCoroutine (SoldierToStand (0.4f, 3));
	}

	IEnumerator SoldierAttack_Num4 ()
	{
		SoldierNum [4].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play ("4attack");
		yield return 0;
		yield return new WaitForSeconds (0.6f);
		MelsatroSoundManager.Instance.PlayOther (attackaudio4, 1);
		StartCoroutine (SoldierToStand (0.6f, 4));
	}

	IEnumerator SoldierAttack_Num5 ()
	{
		SoldierNum [5].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play ("5attack");
		yield return 0;
		yield return new WaitForSeconds (0.4f);
		MelsatroSoundManager.Instance.PlayOther (attackaudio1, 1);
		StartCoroutine (SoldierToStand (0.4f, 5));
	}

	IEnumerator SoldierAttack_Num6 ()
	{
		SoldierNum [6].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play ("6attack");
		yield return 0;
		yield return new WaitForSeconds (0.6f);
		MelsatroSoundManager.Instance.PlayOther (attackaudio2, 1);
		StartCoroutine (SoldierToStand (0.6f, 6));
	}

	IEnumerator SoldierAttack_Num7 ()
	{
		SoldierNum [7].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play ("7attack");
		yield return 0;
		yield return new WaitForSeconds (0.4f);
		MelsatroSoundManager.Instance.PlayOther (attackaudio3, 1);
		// Soldier 7 also keeps SoldierAttack waiting for twice the clip length, and the elapsed
		// total is passed on so its stand animation still starts when the attack ends.
		yield return new WaitForSeconds (attackaudio3.clip.length * 2);
		StartCoroutine (SoldierToStand (attackaudio3.clip.length * 2 + 0.4f, 7));
	}

	IEnumerator SoldierAttack_Num8 ()
	{
		SoldierNum [8].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play ("8attack");
		yield return 0;
		yield return new WaitForSeconds (0.5f);
		MelsatroSoundManager.Instance.PlayOther (Num8attackaudio, 1);
		StartCoroutine (SoldierToStand (0.5f, 8));
	}

	IEnumerator SoldierAttack_Num9 ()
	{
		SoldierNum [9].transform.GetChild (0).GetComponent<DragonBones.UnityArmatureComponent> ().animation.Play ("9attack");
		yield return 0;
		yield return new WaitForSeconds (0.8f);
		MelsatroSoundManager.Instance.PlayOther (attackaudio5, 1);
		StartCoroutine (SoldierToStand (0.8f, 9));
	}
}
