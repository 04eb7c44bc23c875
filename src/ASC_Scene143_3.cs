/*
 * Runs three rounds of subtraction with draggable bars, one round for each door in doorS. Init
 * sets the first formula, plays the intro and opens input through ephemeralData.b_input. Update
 * and LateUpdate let the player drag bars sideways off the door, which lowers Cur_BarNum, and a
 * release on the switch starts IsRight. IsRight compares Cur_BarNum with i_Minuend minus
 * i_Subtractou, then either opens door i_bout and moves on to the next, or drops a stone and
 * slides that door's bars back. Every check ends with a new formula, and once i_bout reaches 3 the
 * scene loads ASC_Scene143_4.
 */
using UnityEngine;
using System.Collections;
using DragonBones;

public class ASC_Scene143_3 : MonoBehaviour {
	public GameObject dog_b,dog_z;
	private UnityArmatureComponent Dog_b_Armature,Dog_z_Armature;
	public GameObject Minuendnum,Subtractounum;
	private int i_Minuend,i_Subtractou;
	public Sprite[] SpriteNums;
	/// <summary>
	/// Bars still counted on the current door; SetFormula resets it to the minuend, and each bar
	/// dragged off lowers it by one.
	/// </summary>
	private int Cur_BarNum;

	private GameObject Cur_obj;
	private bool ismove;

	public GameObject[] doorS;

	public GameObject SwitchBox;

	/// <summary>
	/// Index of the current door and round, from 0; 3 means all doors are open.
	/// </summary>
	int i_bout;

	public GameObject HandPath,Handpoint;
	public GameObject BookBag;
	public GameObject stonePrefab; 
	public GameObject clickparticle;
	public AudioSource clickaudio, selectaudio, rightaudio,  stoneDownaudio,  Opendooraudio;
	public AudioClip asVoice30,asVoice31,asVoice32,aVoice58;

	private float speed = 2f;
	private Vector3 dogFirstpos   = new Vector3( -4, -4f, 0),
    dogSecondpos  = new Vector3( 0, -3, 0),
	dogThreepos = new Vector3( -3.5f, -3f, 0);

	Vector3 lastMouseposition = Vector3.zero;
	/// <summary>
	/// Limits the Handpoint hint to the first time the count reaches the answer.
	/// </summary>
	bool b_Handpoint = true;
	bool b_BookBag = true;

	void Start () {
		Dog_b_Armature = dog_b.transform.GetChild (0).GetComponent<UnityArmatureComponent> ();
		Dog_z_Armature = dog_z.transform.GetChild (0).GetComponent<UnityArmatureComponent> ();
		StartCoroutine (Init ());
	}

	void Update ()
	{
		if (MelsatroGameManager.getInstance ().ephemeralData.b_input) {
			// The switch can't be pressed until at least one bar has been removed.
			if(Cur_BarNum == i_Minuend)
				SwitchBox.GetComponent<BoxCollider2D>().enabled = false;
			else
				SwitchBox.GetComponent<BoxCollider2D>().enabled = true;

			if (Input.GetMouseButtonDown (0)) {
				Cur_obj = Melsatro_RayCast._instance.Getfirst ();
				if (Cur_obj != null) {
					// The particle plays on any hit, but only a bar starts a drag.
					MelsatroGameManager.getInstance().PlayParticle(clickparticle);
					if (Cur_obj.name.Contains("bar")) {
						MelsatroSoundManager.Instance.PlaySound (clickaudio);
						HandPath.SetActive (false);
						ismove = true;
					}
				}
			} else if (Input.GetMouseButtonUp (0)) {
				if (Cur_obj != null) {
					if(Cur_obj.name.Contains("bar")){
						// A bar counts as removed only once it is dragged past x = ±3.3. Its
						// collider is then turned off while it fades, so it cannot be counted again.
						if (Cur_obj.transform.position.x < -3.3f || Cur_obj.transform.position.x > 3.3f) {
							MelsatroSoundManager.Instance.PlaySound (rightaudio);
							Cur_obj.GetComponent<BoxCollider2D>().enabled = false;
							StartCoroutine (ColorAlphaTo (Cur_obj));

							Cur_BarNum -= 1;
							if (b_Handpoint && Cur_BarNum == i_Minuend - i_Subtractou) {
								b_Handpoint = false;
								Handpoint.SetActive (true);
							}
						}
					}else if(Cur_obj.name == "switch0"){
						MelsatroSoundManager.Instance.PlaySound (selectaudio);
						Handpoint.SetActive (false);
						StartCoroutine (IsRight ());
					}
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
			if (lastMouseposition != Vector3.zero) {
				Vector3 delta = Camera.main.ScreenToWorldPoint (Input.mousePosition) - lastMouseposition;
				// Dropping the vertical part of the delta keeps bars sliding along x only.
				delta.Set (delta.x, 0, delta.z);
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
		// Integer Random.Range leaves out its upper bound, so the first subtrahend is 2 to 5.
		SetFormula (5, Random.Range (2,6));
		Dog_b_Armature.animation.Play ("walk");
		yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(dog_b, dogFirstpos, speed, true));

		Dog_b_Armature.animation.Play ("talk1");
		MelsatroSoundManager.Instance.PlayVoice (asVoice30);
		yield return 0;
		yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth ("asVoice30"));

		Dog_b_Armature.animation.Play ("walk");
		yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(dog_b, dogSecondpos, speed, true));

		Dog_b_Armature.animation.Play ("talk3");
		MelsatroSoundManager.Instance.PlayVoice (asVoice31);
		yield return 0;
		yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth ("asVoice31"));

		Dog_b_Armature.animation.Play ("walk");
		// The negative x scale faces the dog left for the walk back, and the scale is restored on
		// arrival.
		dog_b.transform.SetLocalScaleX(-1);
		yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(dog_b, dogThreepos, speed, true));
		
		dog_b.transform.SetLocalScaleX(1);
		Dog_b_Armature.animation.Play ("stand2");

		HandPath.SetActive (true);
		MelsatroGameManager.getInstance().ephemeralData.b_input = true;
	}

	void SetFormula(int _minuend,int _subtractou)
	{
		i_Minuend = _minuend;
		Cur_BarNum = i_Minuend;
		i_Subtractou = _subtractou;
		// SpriteNums is indexed by the number itself, so it needs entries up to the largest
		// minuend, 5.
		Minuendnum.GetComponent<SpriteRenderer> ().sprite = SpriteNums [i_Minuend];
		Subtractounum.GetComponent<SpriteRenderer> ().sprite = SpriteNums [i_Subtractou];
	}

	IEnumerator IsRight()
	{
		MelsatroGameManager.getInstance().ephemeralData.b_input = false;
		// The switch is drawn flipped while the answer is checked and flipped back when a new
		// round opens.
		SwitchBox.transform.SetLocalScaleY(-1);

		// Example: with 5 and 3, the answer is right only when exactly 2 bars remain.
		if (Cur_BarNum == i_Minuend - i_Subtractou) {
			// Door children from index 2 on are the bars; 0 and 1 are the halves moved apart
			// below. The bars still active fade out one after another.
			for(int i = 2;i < doorS[i_bout].transform.childCount;i++)
			{
				if(doorS[i_bout].transform.GetChild(i).gameObject.activeSelf)
					yield return StartCoroutine (ColorAlphaTo (doorS[i_bout].transform.GetChild(i).gameObject));
			}
			MelsatroSoundManager.Instance.PlaySound (Opendooraudio);
			StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(doorS[i_bout].transform.GetChild(0).gameObject, new Vector3(-3.7f,0.1f,0), speed, true));
			yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(doorS[i_bout].transform.GetChild(1).gameObject, new Vector3(3.3f,0.1f,0), speed, true));
			i_bout++;
			// Enables the bar colliders on the next door, if a door is left.
			if(i_bout < 3){
				for(int i = 2;i < doorS[i_bout].transform.childCount;i++)
				{
					doorS[i_bout].transform.GetChild(i).GetComponent<BoxCollider2D>().enabled = true;
				}
			}
		} else {
			MelsatroSoundManager.Instance.PlaySound (stoneDownaudio);

			GameObject cur_stone = Instantiate (stonePrefab);
			cur_stone.GetComponent<ASC_StoneMove> ().enabled = true;
			cur_stone.transform.SetPositionXY(-1.7f, 5f);

			yield return new WaitForSeconds (0.6f);
			dog_b.SetActive (false);
			dog_z.SetActive (true);
		
			Dog_z_Armature.animation.Play ("jump_tlak");
			MelsatroSoundManager.Instance.PlayVoice (asVoice32);
			yield return 0;
			yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth ("asVoice32"));
			dog_b.SetActive (true);
			dog_z.SetActive (false);

			if (b_BookBag) {
				b_BookBag = false;
				BookBag.SetActive (true);
				MelsatroSoundManager.Instance.PlayVoice (aVoice58);
				yield return new WaitForSeconds (MelsatroSoundManager.Instance.GetAudioLenth ("aVoice58"));
			}
		
			// A wrong answer brings every bar of the current door back. Each bar is reactivated,
			// faded in from 0 to 1 and slid to x -0.1 at three times speed, one bar after another.
			for(int i = 2;i < doorS[i_bout].transform.childCount;i++)
			{
				doorS[i_bout].transform.GetChild(i).gameObject.SetActive(true);
				doorS[i_bout].transform.GetChild(i).GetComponent<BoxCollider2D>().enabled = true;
				StartCoroutine (ColorAlphaTo (doorS[i_bout].transform.GetChild(i).gameObject,0,1,true));
				yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(doorS[i_bout].transform.GetChild(i).gameObject, new Vector3(-0.1f,doorS[i_bout].transform.GetChild(i).position.y,doorS[i_bout].transform.GetChild(i).position.z), speed * 3, true));
			}
		}
		// A new formula follows both outcomes, with bounds set by the round: 5 minus 2 to 4, then
		// 4 minus 2 to 3, then 3 minus 1 to 2. After a wrong answer, the same round repeats with
		// fresh numbers.
		if (i_bout == 0) {
			SetFormula (5, Random.Range (2,5));
		}  else if (i_bout == 1) {
			SetFormula (4, Random.Range (2,4));
		}  else if (i_bout == 2) {
			SetFormula (3, Random.Range (1,3));
		} 

		if (i_bout < 3) {
			SwitchBox.transform.SetLocalScaleY(1);
			MelsatroGameManager.getInstance().ephemeralData.b_input = true;
		} else if (i_bout == 3) {
			Dog_b_Armature.animation.Play ("walk");
			yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(dog_b, dogSecondpos, speed, true));
			
			AdManager.Instance.LoadPopAd();		
			yield return new WaitForSeconds (1);
			StartCoroutine (MelsatroGameManager.getInstance ().LoadSceneAsync ("ASC_Scene143_4", 0));
		}
	} 

	IEnumerator ColorAlphaTo (GameObject cur_go,float cur_a = 1f,float formto = 0,bool _active = false)
	{
		SpriteRenderer _spr = cur_go.GetComponent<SpriteRenderer>();
		// Starting just above 0 and adding frame time, the Lerp reaches its clamped end after
		// about one second.
		float cur_f = 0.01f;
		// This ends when the alpha reaches the target. The object is then set active only if
		// _active is true, so fade-outs deactivate it.
		while (_spr.color.a != formto) {

			cur_f += Time.deltaTime;
			_spr.SetColorAlpha (Mathf.Lerp (cur_a, formto, cur_f));
			yield return 0;
		}
		cur_go.SetActive (_active);
	}
}
