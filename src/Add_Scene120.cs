/*
 * Runs the opening of a boat-driving scene: background and sae music start, the dog drives and
 * then talks, and a tap on the hand point moves on to Add_Scene121. Init plays the dog's intro and
 * then sets the shared ephemeralData.b_input flag. Update ignores clicks until that flag is set. A
 * click counts only when both press and release fall on the hand point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DragonBones;

public class Add_Scene120 : MonoBehaviour
{
    public GameObject dog;
    UnityArmatureComponent dogArmature;
    public GameObject HandPoint;
    GameObject cur_obj;
    public GameObject clickparticle;
    public AudioSource clickaudio;
    public AudioSource bgmaudio;
    public AudioSource saeaudio;
    public AudioClip aVoice34;
    void Start()
    {
        StartCoroutine(MelsatroSoundManager.Instance.PlayBackMusic(bgmaudio, 0.5f));
        StartCoroutine(MelsatroSoundManager.Instance.PlaySaeMusic(saeaudio, 0.3f));
        StartCoroutine(Init());
    }

    // Update is called once per frame
    void Update()
    {
        if (MelsatroGameManager.getInstance().ephemeralData.b_input)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // The object under the pointer at press time is kept until release, so a drag that
                // ends elsewhere still counts if the press hit the hand point.
                cur_obj = MelsatroGameManager.getInstance().RayCast_obj();
                MelsatroSoundManager.Instance.PlaySound(clickaudio);
                MelsatroGameManager.getInstance().PlayParticle(clickparticle);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // A release with nothing pressed, or on any other object, just clears cur_obj.
                if (cur_obj != null && cur_obj.name == "Add_HandPoint")
                {
                    HandPoint.SetActive(false);
                    // The hand point is hidden first so it cannot be tapped again while the next
                    // scene loads.
                    StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("Add_Scene121", 0));
                }
                cur_obj = null;
            }
        }



    }

    IEnumerator Init()
    {
        dogArmature = dog.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
        dogArmature.animation.Play("drive",-1);
        // Waits one frame after Play before reading lastAnimationState.
        yield return 0;
        // Holds the drive animation for five times its total time before the dog starts talking.
        yield return new WaitForSeconds(dogArmature.animation.lastAnimationState.totalTime* 5);
        dogArmature.animation.Play("talk", -1);
        MelsatroSoundManager.Instance.PlayVoice(aVoice34);
        // The wait lasts as long as the voice clip, so the hand point and input appear only after
        // the dog finishes speaking.
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice34"));
        dogArmature.animation.Play("drive", -1);
        HandPoint.SetActive(true);
        MelsatroGameManager.getInstance().ephemeralData.b_input = true;
    }
}
