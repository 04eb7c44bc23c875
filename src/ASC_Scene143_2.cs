/*
 * Runs a drag-and-drop round where stones carrying numbers must be dropped into empty slots, in
 * formula order, to match four formulas. Start caches the two dog armatures and starts Init. Init
 * deals the formulas through RandomFormula, plays the intro and only then opens input through the
 * shared ephemeralData.b_input flag. Update picks up and releases stones while LateUpdate moves
 * the held one. A drop into a slot hands control to FormulaLighting, which closes input, compares
 * GetCurStoneNum with the current formula's value and then either advances formulaNum or deals
 * everything again.
 */
using UnityEngine;
using System.Collections;
using DragonBones;

/// <summary>
/// Formula scene: four formulas are lit in order by dropping the stone whose number equals the
/// current formula's value. A wrong stone restarts all four with new numbers, and four right
/// answers open the door and load the next scene.
/// </summary>
public class ASC_Scene143_2 : MonoBehaviour {
	public GameObject dog_b,dog_z;
	private UnityArmatureComponent Dog_b_Armature,Dog_z_Armature;
	public GameObject[] formulapos;
	public GameObject stonePrefab;
	public GameObject[] stoneCardPos;
	public Sprite[] Sprites;
	public Sprite stoneSprite;
	public Sprite stone_shineSprite;

	/// <summary>
	/// Stone held between a press and a release; every release sets it back to null.
	/// </summary>
	private GameObject Cur_obj;
	/// <summary>
	/// Set on pickup and cleared on release; LateUpdate moves Cur_obj only while this is true.
	/// </summary>
	private bool ismove;

	public GameObject[] stoneDestPoss;

	public GameObject clock, doorl, doorr;
	public GameObject BookBag;

	public GameObject clickparticle;
	public AudioSource clickaudio, rightaudio, stoneDownaudio, Opendooraudio, ToontownAudio;
	public AudioClip asVoice28,asVoice29,asVoice48,aVoice58;

	/// <summary>
	/// Speed passed to MoveToPositionOnLine for both dog walks.
	/// </summary>
	private float speed = 2f;
	private Vector3 dogFirstpos   = new Vector3( -5.24f, -4f, 0),
    								dogSecondpos  = new Vector3( 0, -2.3f, 0);
	/// <summary>
	/// Index of the formula now expected, counted from 0; 4 means all are lit. It indexes
	/// formulapos up to 3, so the scene needs at least four formulas.
	/// </summary>
	int formulaNum;
	/// <summary>
	/// Numbers dealt by RandomFormula, one per stone card; entry i goes to formula i.
	/// </summary>
	public int[] RandomNum = new int[4];
	/// <summary>
	/// World position of the mouse on the last drag frame; Vector3.zero marks that this drag has no
	/// position yet.
	/// </summary>
	Vector3 lastMouseposition = Vector3.zero;
	/// <summary>
	/// Limits the book bag hint to the first wrong answer.
	/// </summary>
	bool b_BookBag = true;

	void Start () {
		Dog_b_Armature = dog_b.transform.GetChild (0).GetComponent<UnityArmatureComponent> ();
		Dog_z_Armature = dog_z.transform.GetChild (0).GetComponent<UnityArmatureComponent> ();
		StartCoroutine (Init ());
	}

	void Update ()
	{
		// All picking is ignored while b_input is false, which Init and FormulaLighting use to
		// lock input during voices and checks.
		if (MelsatroGameManager.getInstance ().ephemeralData.b_input) {
			if (Input.GetMouseButtonDown (0)) {
				Cur_obj = Melsatro_RayCast._instance.Getfirst ();
				if (Cur_obj != null && Cur_obj.name == "stone") {
					MelsatroGameManager.getInstance ().PlayParticle (clickparticle);
					MelsatroSoundManager.Instance.PlaySound (clickaudio);
					ismove = true;

					// Raises the stone and both digit children by 2 so the dragged stone draws
					// over the others; the release lowers them by the same amount.
					SpriteRenderer tSpr = Cur_obj.GetComponent<SpriteRenderer>();
					tSpr.sortingOrder += 2;
					SpriteRenderer tSpr0 = Cur_obj.transform.GetChild(0).GetComponent<SpriteRenderer>();
					tSpr0.sortingOrder += 2;
					SpriteRenderer tSpr1 = Cur_obj.transform.GetChild(1).GetComponent<SpriteRenderer>();
					tSpr1.sortingOrder += 2;
				}
			} else if (Input.GetMouseButtonUp (0)) {
				if (Cur_obj != null && Cur_obj.name == "stone")
				{	
					bool b_isFalse = true;
					// Takes the first slot that is empty and that GetTwoObjLenth accepts with the
					// 1.5f argument; slots already holding a stone are skipped.
					for (int i = 0; i < stoneDestPoss.Length; i++) {
						if (stoneDestPoss [i].transform.childCount == 0 && MelsatroGameManager.getInstance ().GetTwoObjLenth (Cur_obj, stoneDestPoss [i], 1.5f)) {
							Cur_obj.transform.SetParent (stoneDestPoss [i].transform);
							Cur_obj.transform.SetLocalPositionXY (0);
							Cur_obj.transform.SetLocalScaleXY (1);
							// With its collider off, a dropped stone can't be picked again while
							// FormulaLighting judges it.
							Cur_obj.GetComponent<BoxCollider2D> ().enabled = false;

							StartCoroutine(FormulaLighting (Cur_obj));
							b_isFalse = false;
							break;
						}
					}
					// Sent back to its card only once no slot has taken it.
					if (b_isFalse) {
						// Its parent is still its stone card, so a zero local position snaps it
						// back onto that card.
						Cur_obj.transform.SetLocalPositionXY(0);
					}

					// Runs on both outcomes, undoing the +2 from the pickup.
					SpriteRenderer tSpr = Cur_obj.GetComponent<SpriteRenderer>();
					tSpr.sortingOrder -= 2;
					SpriteRenderer tSpr0 = Cur_obj.transform.GetChild(0).GetComponent<SpriteRenderer>();
					tSpr0.sortingOrder -= 2;
					SpriteRenderer tSpr1 = Cur_obj.transform.GetChild(1).GetComponent<SpriteRenderer>();
					tSpr1.sortingOrder -= 2;
				}
				ismove = false;
				lastMouseposition = Vector3.zero;
				Cur_obj = null;
			}
		}
	}

	void LateUpdate()
	{
		if (ismove) {
			// The first frame of a drag only records the position, so the stone follows
			// frame-to-frame deltas instead of jumping to the cursor.
			if (lastMouseposition != Vector3.zero) {
				Vector3 delta = Camera.main.ScreenToWorldPoint (Input.mousePosition) - lastMouseposition;
				if (Cur_obj != null)
				{
					Cur_obj.transform.position += delta;
				} 
			}
			lastMouseposition = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		}
	}

	IEnumerator Init ()
	{
		// Stones and formulas are dealt before the intro so they are in place while the dog talks.
		RandomFormula ();

		Dog_b_Armature.animation.Play ("walk");
		yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(dog_b, dogFirstpos, speed, true));

		Dog_b_Armature.animation.Play ("talk2");
		MelsatroSoundManager.Instance.PlayVoice (asVoice28);
		yield return 0;
		yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth ("asVoice28"));
		Dog_b_Armature.animation.Play ("stand2");
		yield return new WaitForSeconds (1);

		Dog_b_Armature.animation.Play ("talk2");
		MelsatroSoundManager.Instance.PlayVoice (asVoice29);
		yield return 0;
		yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth ("asVoice29"));
		Dog_b_Armature.animation.Play ("stand1");
		dog_b.SetActive (false);

		// formulaNum is 0 here, so this Animator is the blinking cue on the first formula.
		formulapos[formulaNum].transform.GetChild(0).GetComponent<Animator>().enabled = true;
		MelsatroSoundManager.Instance.PlayVoice (asVoice48);
		yield return 0;
		yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth ("asVoice48"));
		// Input opens only here, after the last intro voice.
		MelsatroGameManager.getInstance ().ephemeralData.b_input = true;
	}

	IEnumerator FormulaLighting(GameObject cur_go)
	{
		// Input stays closed for the whole check; only the branch that continues play opens it
		// again.
		MelsatroGameManager.getInstance ().ephemeralData.b_input = false;
		// Example: a formula whose value is 12 accepts only a stone whose digits read 12 through
		// GetCurStoneNum.
		if (formulapos [formulaNum].GetComponent<ASC_formula143_2> ().Geti_vaule () == GetCurStoneNum(cur_go)) {
				cur_go.GetComponent<SpriteRenderer>().sprite = stone_shineSprite;
				MelsatroSoundManager.Instance.PlaySound (rightaudio);
				yield return new WaitForSeconds (1);
				// Stops the blinking cue, hides the formula's first two children and shows the
				// formula's own sprite, which marks it as lit.
				formulapos [formulaNum].transform.GetChild(0).GetComponent<Animator>().enabled = false;
				formulapos [formulaNum].transform.GetChild(0).gameObject.SetActive (false);
				formulapos [formulaNum].transform.GetChild(1).gameObject.SetActive (false);
				formulapos [formulaNum].GetComponent<SpriteRenderer> ().enabled = true;
				cur_go.GetComponent<SpriteRenderer>().sprite = stoneSprite;
				formulaNum++;
		} else {
			MelsatroSoundManager.Instance.PlaySound (stoneDownaudio);

			// Penalty: a stone with ASC_StoneMove enabled is spawned at (-1.45, 5), above the
			// scene.
			GameObject cur_stone = Instantiate (stonePrefab);
			cur_stone.GetComponent<ASC_StoneMove> ().enabled = true;

			cur_stone.transform.SetPositionXY (-1.45f, 5f);

			yield return new WaitForSeconds (0.6f);
			dog_z.SetActive (true);
			Dog_z_Armature.animation.Play ("jump_stone");
			yield return 0;
			// Waits for the jump animation to end.
			yield return new WaitForSeconds (Dog_z_Armature.animation.lastAnimationState.totalTime);
			dog_z.SetActive (false);

			// The book bag shows at most once per scene, and never on Troubles difficulty.
			if (b_BookBag && ASC_DifficultyChoice.cur_difficulty != Difficulty.Troubles) {
				b_BookBag = false;
				BookBag.SetActive (true);
				MelsatroSoundManager.Instance.PlayVoice (aVoice58);
				yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth ("aVoice58"));
			}

			// The cue is stopped on the formula that was wrong before the index returns to formula
			// 0.
			formulapos [formulaNum].transform.GetChild(0).GetComponent<Animator>().enabled = false;
			formulaNum = 0;
			// RandomFormula destroys every stone sitting in a slot, this one included, so all four
			// formulas start over with new numbers.
			RandomFormula ();
		}

		// Both outcomes reach here: the next or restarted formula gets the blinking cue, and input
		// reopens one frame later.
		if (formulaNum < 4) {
			formulapos [formulaNum].transform.GetChild(0).GetComponent<Animator>().enabled = true;
			yield return 0;
			MelsatroGameManager.getInstance ().ephemeralData.b_input = true;
		} else if(formulaNum == 4) {
			clock.GetComponent<Animator> ().enabled = true;
			MelsatroSoundManager.Instance.PlaySound (ToontownAudio);
			yield return 0;
			// Waits for the length of the clock's current animator state before the fade starts.
			yield return new WaitForSeconds (clock.GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).length);

			// For each slot, the placed stone's children, the stone itself and the slot's parent
			// sprite all fade in parallel. Only after the last slot starts does it wait one
			// second, about the time ColorAlphaTo takes.
			for (int i = 0; i < stoneDestPoss.Length; i++)
			{
				for (int j = 0; j < stoneDestPoss [i].transform.GetChild (0).childCount; j++){
					SpriteRenderer _spr = stoneDestPoss [i].transform.GetChild (0).GetChild (j).GetComponent<SpriteRenderer>();
					StartCoroutine (ColorAlphaTo (_spr));
				}
				SpriteRenderer _spr1 = stoneDestPoss [i].transform.GetChild (0).GetComponent<SpriteRenderer>();
				StartCoroutine (ColorAlphaTo (_spr1));
				SpriteRenderer _spr0 = stoneDestPoss [i].transform.parent.GetComponent<SpriteRenderer>();
				StartCoroutine (ColorAlphaTo (_spr0));
				if(i == stoneDestPoss.Length-1)
					yield return new WaitForSeconds (1);
			}
			MelsatroSoundManager.Instance.PlaySound (Opendooraudio);
			// Both door halves move at once; the coroutine waits on the right half only.
			StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(doorl, new Vector3(-4.4f,0,0), 1, true));
			yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(doorr, new Vector3(4.4f,0,0), 1, true));
			
			dog_b.SetActive (true);
			Dog_b_Armature.animation.Play ("walk");
			yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(dog_b, dogSecondpos, speed, true));

			AdManager.Instance.LoadPopAd();
			yield return new WaitForSeconds (1);
			StartCoroutine (MelsatroGameManager.getInstance ().LoadSceneAsync ("ASC_Scene143_3", 0));
		}
	} 

	void RandomFormula()
	{
		// Clears every slot so stones left from a failed try are gone before new numbers are
		// dealt.
		for (int i = 0; i < stoneDestPoss.Length; i++) {
			if (stoneDestPoss [i].transform.childCount != 0) {
				Destroy (stoneDestPoss [i].transform.GetChild (0).gameObject);
			}
		}
		// The difficulty picks the range given to GetRandoms, with one number per stone card. If
		// none of the three difficulties matches, RandomNum keeps its previous contents.
		if(ASC_DifficultyChoice.cur_difficulty == Difficulty.Simple){
			RandomNum = MelsatroGameManager.getInstance().GetRandoms(stoneCardPos.Length,1,6);
		}else if(ASC_DifficultyChoice.cur_difficulty == Difficulty.Medium){
			RandomNum = MelsatroGameManager.getInstance().GetRandoms(stoneCardPos.Length,6,10);
		}else if(ASC_DifficultyChoice.cur_difficulty == Difficulty.Troubles){
			RandomNum = MelsatroGameManager.getInstance().GetRandoms(stoneCardPos.Length,10,15);
		}
		MelsatroGameManager.getInstance().OutoforderTransform (stoneCardPos, false);

		for (int i = 0; i < formulapos.Length; i++) {
			formulapos [i].transform.GetChild(0).gameObject.SetActive(true);
			formulapos [i].transform.GetChild(1).gameObject.SetActive(true);
			formulapos [i].GetComponent<SpriteRenderer> ().enabled = false;
			formulapos [i].GetComponent<ASC_formula143_2> ().RandomDivisor(RandomNum [i]);
			// A new stone is made only for a card whose stone has gone to a slot; stones still on
			// their cards are kept and only relabelled.
			if (stoneCardPos[i].transform.childCount == 0) {
				GameObject cur_stone = Instantiate (stonePrefab);
				cur_stone.name = "stone";
				cur_stone.transform.SetParent (stoneCardPos [i].transform);
				cur_stone.transform.SetLocalPositionXY (0);
			}

			int vaule = formulapos [i].GetComponent<ASC_formula143_2> ().Geti_vaule ();

			// A two-digit value puts its ones digit on child 0 at x 0.14 and its tens digit on
			// child 1 at x -0.26, so for 12 child 1 shows 1 and child 0 shows 2. A single digit
			// sits centred on child 0 with child 1 left empty, which GetCurStoneNum reads as one
			// digit.
			if (vaule > 9) {
				stoneCardPos[i].transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite = Sprites[MyExtension.GetInt(vaule.ToString()[1])]; 
				stoneCardPos[i].transform.GetChild(0).GetChild(1).GetComponent<SpriteRenderer>().sprite = Sprites[MyExtension.GetInt(vaule.ToString()[0])]; 
				stoneCardPos[i].transform.GetChild(0).GetChild(1).SetLocalPositionX(-0.26f);
				stoneCardPos[i].transform.GetChild(0).GetChild(0).SetLocalPositionX(0.14f);
			} else {
				stoneCardPos[i].transform.GetChild(0).GetChild(0).SetLocalPositionX(0);
				stoneCardPos[i].transform.GetChild(0).GetChild(1).SetLocalPositionX(0);
				stoneCardPos[i].transform.GetChild(0).GetChild(1).GetComponent<SpriteRenderer>().sprite = null; 
				stoneCardPos[i].transform.GetChild(0).GetChild (0).GetComponent<SpriteRenderer> ().sprite = Sprites [MyExtension.GetInt (vaule.ToString () [0])]; 
			}
		}
	}

	/// <summary>
	/// Reads the number back from the last character of each digit sprite's name, reversing
	/// RandomFormula's layout. A sprite on child 1 gives the tens and child 0 the ones, so names
	/// ending in 1 and 2 give 1*10+2 = 12.
	/// </summary>
	int GetCurStoneNum(GameObject cur_stone)
	{
		int cur_num = 0;
		string tname = string.Empty;
		if (cur_stone.transform.GetChild (1).GetComponent<SpriteRenderer> ().sprite != null) {
			tname = cur_stone.transform.GetChild (1).GetComponent<SpriteRenderer> ().sprite.name;
			cur_num = MyExtension.GetInt(tname [tname.Length - 1]) * 10;
			tname = cur_stone.transform.GetChild (0).GetComponent<SpriteRenderer> ().sprite.name;
			cur_num += MyExtension.GetInt(tname [tname.Length - 1]);
		} else {
			tname = cur_stone.transform.GetChild (0).GetComponent<SpriteRenderer> ().sprite.name;
			cur_num = MyExtension.GetInt(tname [tname.Length - 1]);
		}
		return cur_num;
	}

	/// <summary>
	/// Fades alpha from cur_a to formto. cur_f starts at 0.01 and grows by frame time, and
	/// Mathf.Lerp clamps it, so alpha lands exactly on formto once cur_f reaches 1. That takes
	/// about one second and ends the loop.
	/// </summary>
	IEnumerator ColorAlphaTo (SpriteRenderer _spr,float cur_a = 1f,float formto = 0)
	{
		float cur_f = 0.01f;
		while (_spr.color.a != formto) {
			
			cur_f += Time.deltaTime;
			_spr.SetColorAlpha (Mathf.Lerp (cur_a, formto, cur_f));
			yield return 0;
		}
	}
}
