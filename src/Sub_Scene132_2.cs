/*
 * Runs a tapping game in which six crabs are sent along a shared path of waypoints. Init narrates
 * and opens input. ClickHandpoint then points the hand at the first crab still waiting whenever
 * two seconds pass without the timer being reset. Update starts CrabMove for each tapped crab, and
 * each finished path raises Cur_crabNum. At six, End sets b_SearchBaby and reloads Sub_Scene132_1,
 * which then plays its second branch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DragonBones;

public class Sub_Scene132_2 : MonoBehaviour
{
	public GameObject Dog;
	public GameObject House;
	public GameObject[] paths;
	public GameObject[] crabs;

	private UnityArmatureComponent DogArmature;
	private GameObject cur_obj;
	private int Cur_crabNum=0;
	private const int CrabNumMax=6;
	public GameObject clickparticle1;
	public GameObject Handpoint;
	public AudioSource watorclick_audio;

	public AudioClip sVoice71;
	public AudioClip sVoice72;
	public AudioClip[] NumVoices;
	/// <summary>
	/// Counts crabs sent so far and selects the next clip in NumVoices, so the array needs one
	/// entry per crab that can be sent.
	/// </summary>
	private int i_Num=0;

	/// <summary>
	/// Idle timer for the hand hint, counted down by ClickHandpoint and reset to timeMax when a
	/// crab is tapped while the hand is showing.
	/// </summary>
	private float f_time=0;
    private readonly float timeMax = 2f;



    void Start ()
	{
		DogArmature = Dog.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
		StartCoroutine(Init());
	}
	void Update ()
	{
		if(MelsatroGameManager.getInstance().ephemeralData.b_input)
		{
			// End sets b_input false before its first yield, so this check starts it only once.
			if(Cur_crabNum==CrabNumMax)
			{
				StartCoroutine(End());
			}
			if(Input.GetMouseButtonDown(0))
			{
				cur_obj = Melsatro_RayCast._instance.Getfirst();
				if(cur_obj!=null)
				{
					MelsatroGameManager.getInstance().PlayParticle(clickparticle1);
					MelsatroSoundManager.Instance.PlaySound(watorclick_audio, 1f);
				}
			}
			else if(Input.GetMouseButtonUp(0))
			{
				if(cur_obj!=null)
				{
					if(cur_obj.name.Contains("crab"))
					{
						if(Handpoint.activeSelf)
						{
							Handpoint.SetActive(false);
							f_time = timeMax;
						}
						StartCoroutine(CrabMove(cur_obj));
					}
				}
				cur_obj = null;
			}
		}
	}
	IEnumerator Init()
	{
		DogArmature.animation.Play("talk",-1);
		MelsatroSoundManager.Instance.PlayVoice(sVoice71, 1f);
		yield return 0;
		yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("sVoice71"));
		DogArmature.animation.Play("stand",-1);
		StartCoroutine(ClickHandpoint());
		MelsatroGameManager.getInstance().ephemeralData.b_input = true;
	}
	/// <summary>
	/// Disabling the collider marks the crab as sent, which ClickHandpoint uses to find waiting
	/// crabs. The name picks the first waypoint: crab1_6 and crab3_8 start at index 0, crab4_8 at
	/// 1, and all others at 3. Sorting order 9 holds for the first leg and drops to 2 after it.
	/// </summary>
	IEnumerator CrabMove(GameObject cur_go)
	{
		MelsatroSoundManager.Instance.PlayOther(NumVoices[i_Num], 1f);
		i_Num++;
		cur_go.transform.GetChild(0).GetComponent<UnityArmatureComponent>().sortingOrder = 9;
		cur_go.GetComponent<BoxCollider2D>().enabled=false;
		cur_go.transform.GetChild(0).GetComponent<UnityArmatureComponent>().animation.Play("swimming",-1);
		cur_go.transform.SetLocalScaleZ(-1);
		int s_index=0;
		if(cur_go.name=="crab1_6"||cur_go.name=="crab3_8")
		{
			s_index=0;
		}
		else if(cur_go.name=="crab4_8")
		{
			s_index=1;
		}
		else
		{
			s_index=3;
		}
		for(int i=s_index;i<paths.Length;i++)
		{
			yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(cur_go,paths[i].transform.position,2f,true));
			if(i==s_index)
			{
				cur_go.transform.GetChild(0).GetComponent<UnityArmatureComponent>().sortingOrder = 2;
			}
		}
		// Counted only after the last waypoint, so End waits until the final crab finishes its
		// path.
		Cur_crabNum++;
	}
	IEnumerator End()
	{
		MelsatroGameManager.getInstance().ephemeralData.b_input = false;
		MelsatroGameManager.getInstance().ephemeralData.b_SearchBaby = true;
		DogArmature.animation.Play("talk",-1);
		MelsatroSoundManager.Instance.PlayVoice(sVoice72, 1f);
		yield return 0;
		yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("sVoice72"));
		GetComponent<Sub_BubbleCreat>().b_creat = false;
		DogArmature.animation.Play("happy",-1);
		yield return 0;
		yield return new WaitForSeconds(DogArmature.animation.lastAnimationState.totalTime*2);
		DogArmature.animation.Play("stand",-1);
		AdManager.Instance.LoadPopAd();
		yield return new WaitForSeconds(1f);
		StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("Sub_Scene132_1", 0f));
	}
	/// <summary>
	/// Loops until no crab collider is enabled. Each pass waits timeMax seconds, then moves the
	/// hand onto the first waiting crab in array order.
	/// </summary>
	IEnumerator ClickHandpoint()
    {
		while(true)
		{
			f_time = timeMax;
			while(f_time>=0)
			{
				yield return 0;
				f_time -= Time.deltaTime;
			}
			bool bj = true;
			for(int i=0;i<crabs.Length;i++)
			{
				if(crabs[i].GetComponent<BoxCollider2D>().enabled)
				{
					Handpoint.transform.position = crabs[i].transform.position;
					Handpoint.SetActive(true);
					bj = false;
					break;
				}
			}
			if(bj)
			{
				break;
			}
			yield return 0;
		}        
    }
}
