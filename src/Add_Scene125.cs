/*
 * Plays this scene's intro, then waits for a tap on the hand marker before loading the next scene.
 * Start stops the background music, caches both dog armatures and runs Init, which chains
 * animations and voice clips, waiting for each to finish, before showing the hand and turning
 * b_input on. Update acts only while b_input is on, and only on a press whose first hit object is
 * named "Add_HandPoint".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Add_Scene125 : MonoBehaviour {

    public GameObject dog;
    public GameObject dogz;
    public GameObject Handpoint;
    public GameObject clickparticle;
    private DragonBones.UnityArmatureComponent dogArmature;
    private DragonBones.UnityArmatureComponent dogzArmature;

    public AudioSource click2_audio;
    public AudioClip aVoice47;
    public AudioClip aVoice48;

    void Start()
    {
        AdManager.Instance.LoadPopAd();
        if (MelsatroSoundManager.Instance.GetSaeMusicAudioSource() != null)
        {
            MelsatroSoundManager.Instance.GetSaeMusicAudioSource().Stop();
        }
        // Each armature is taken from the first child of its dog object.
        dogArmature = dog.transform.GetChild(0).GetComponent<DragonBones.UnityArmatureComponent>();
        dogzArmature = dogz.transform.GetChild(0).GetComponent<DragonBones.UnityArmatureComponent>();
        StartCoroutine(Init());
    }

    void Update ()
	{
        if (MelsatroGameManager.getInstance().ephemeralData.b_input)
        {
            if (Input.GetMouseButtonDown(0)
            && Melsatro_RayCast._instance.Getfirst() != null
            && Melsatro_RayCast._instance.Getfirst().name == "Add_HandPoint")
            {
                MelsatroSoundManager.Instance.PlaySound(click2_audio);
                MelsatroGameManager.getInstance().PlayParticle(clickparticle);
                Handpoint.SetActive(false);
                // The hand is hidden as the next scene starts loading.
                StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("Add_Scene126", 0));
            }
        }
    }

    private IEnumerator Init()
    {
        dogArmature.animation.Play("stand");
        yield return 0;
        // Each wait uses the just-started animation's totalTime, so the next step begins when that
        // animation ends.
        yield return new WaitForSeconds(dogArmature.animation.lastAnimationState.totalTime);
        dogArmature.animation.Play("look1");
        yield return 0;
        yield return new WaitForSeconds(dogArmature.animation.lastAnimationState.totalTime);
        // The dog object is swapped for dogz before the two talking parts.
        dog.SetActive(false);
        dogz.SetActive(true);
        dogzArmature.animation.Play("talk1");
        MelsatroSoundManager.Instance.PlayVoice(aVoice47);
        yield return 0;
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice47"));
        dogzArmature.animation.Play("stand");
        yield return 0;
        yield return new WaitForSeconds(dogzArmature.animation.lastAnimationState.totalTime);
        dogzArmature.animation.Play("talk1");
        MelsatroSoundManager.Instance.PlayVoice(aVoice48);
        yield return 0;
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice48"));
        dogzArmature.animation.Play("stand");
        Handpoint.SetActive(true);
        // Clicks are handled only from here on, once the hand is shown.
        MelsatroGameManager.getInstance().ephemeralData.b_input = true;
    }
}
