/*
 * Plays a short scripted scene: the dog and mermaid swim in, each speaks one line, then they swim
 * out at double speed and Sub_Scene133_2 is loaded. Only the dog's moves are awaited; the mermaid
 * moves alongside it at the same speed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DragonBones;
using UnityEngine.UI;

public class Sub_Scene133_1 : MonoBehaviour
{
	public GameObject Mermaid;
	public GameObject Dog;

	private UnityArmatureComponent MermaidArmature;
	private UnityArmatureComponent DogArmature;

	public AudioClip octopusVoice8;
	public AudioClip sVoice74;

	private Vector3 MermaidDestpos = new Vector3(-4.2f, -3.5f, 0f);
	private Vector3 MermaidDestpos1 = new Vector3(4.2f, -2.4f, 0f);
	private Vector3 DogDestpos = new Vector3(-5.6f, -2.7f, 0f);
	private Vector3 DogDestpos1 = new Vector3(2.8f, -2.8f, 0f);
	
	private float speed = 2f;

	void Start ()
	{
		MermaidArmature = Mermaid.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
		DogArmature = Dog.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
		StartCoroutine(Init());
	}
	IEnumerator Init()
	{
		DogArmature.animation.Play("swimming1",-1);
		MermaidArmature.animation.Play("swimming_qianshou2",-1);
		yield return 0;
		StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Mermaid,MermaidDestpos,speed,true));
		yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Dog,DogDestpos,speed,true));

		DogArmature.animation.Play("fall2",-1);
		MermaidArmature.animation.Play("swimming_ending",-1);
		yield return 0;
		// Waits one pass of the mermaid's swimming_ending, read after a frame from the state that
		// Play just created.
		yield return new WaitForSeconds(MermaidArmature.animation.lastAnimationState.totalTime);
		DogArmature.animation.Play("stand2",-1);
		MermaidArmature.animation.Play("talk",-1);
		MelsatroSoundManager.Instance.PlayVoice(octopusVoice8, 1f);
		yield return 0;
		yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("octopusVoice8"));

		MermaidArmature.animation.Play("stand",-1);
		DogArmature.animation.Play("talk",-1);
		MelsatroSoundManager.Instance.PlayVoice(sVoice74, 1f);
		yield return 0;
		yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("sVoice74"));
		// Bubble creation on the sibling Sub_BubbleCreat stops before the exit.
		GetComponent<Sub_BubbleCreat>().b_creat = false;
		DogArmature.animation.Play("swimming1",-1);
		MermaidArmature.animation.Play("swimming_qianshou2",-1);
		yield return 0;
		// The Animator on both characters is switched on only for the exit swim and runs alongside
		// the scripted move.
		Dog.GetComponent<Animator>().enabled = true;
		Mermaid.GetComponent<Animator>().enabled = true;
		StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Mermaid,MermaidDestpos1,speed*2f,true));
		yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Dog,DogDestpos1,speed*2f,true));
		// The ad is requested one second before the next scene load begins.
		AdManager.Instance.LoadPopAd();
		yield return new WaitForSeconds(1f);
		StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("Sub_Scene133_2", 0f));
	}
}
