/*
 * Runs a scene whose dog intro and next destination depend on the scene that came before it. Start
 * plays background music, caches the dog's armature and starts Init, which picks one of two states
 * from the stored LastSceneName, plays that state's animation and voice, places the hand pointer
 * and only then enables input. Update reacts to taps while input is on: a press on a raycast
 * object plays click feedback, and on release that same object, if it matches the current state,
 * loads the next scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DragonBones;


public class ASC_Scene140 : MonoBehaviour
{
    public GameObject Dog_z;
    public GameObject Dog_stand;
    public GameObject HandPoint;
    private UnityArmatureComponent DogArmature;
    private GameObject Cur_obj;
    public GameObject clickparticle;
    public AudioSource BackMusic;
    public AudioSource clickAudio;
    int i_state = 0;
    public AudioClip asVoice1;
    public AudioClip asVoice20_1;


    // Use this for initialization
    void Start()
    {
        StartCoroutine(MelsatroSoundManager.Instance.PlayBackMusic(BackMusic, 0.5f));
        // The armature is on Dog_z's first child, and Init plays every dog animation through it,
        // so it is cached before Init starts.
        DogArmature = Dog_z.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
        StartCoroutine(Init());
    }

    // Update is called once per frame
    void Update()
    {
        if (MelsatroGameManager.getInstance().ephemeralData.b_input)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // The object is captured on press and the release branch tests that same object,
                // so a tap counts by where it started.
                Cur_obj = Melsatro_RayCast._instance.Getfirst();
                if (Cur_obj != null)
                {
                    MelsatroGameManager.getInstance().PlayParticle(clickparticle);
                    MelsatroSoundManager.Instance.PlaySound(clickAudio, 1);
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if(Cur_obj != null)
                {
                    // State 0 accepts only "mg" and state 1 only "mountain_4". Disabling the
                    // collider stops the object from being picked again while the scene loads.
                    if(i_state == 0 && Cur_obj.name == "mg")
                    {
                        HandPoint.SetActive(false);
                        Cur_obj.GetComponent<BoxCollider2D>().enabled = false;
                        AdManager.Instance.LoadPopAd();
                        StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("ASC_Scene141", 1));
                    }
                    else if (i_state == 1 && Cur_obj.name == "mountain_4")
                    {
                        HandPoint.SetActive(false);
                        Cur_obj.GetComponent<BoxCollider2D>().enabled = false;
                        AdManager.Instance.LoadPopAd();
                        StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("ASC_Scene142", 1));
                    }
                }
                // Cleared on every release so that a release without a matching press does
                // nothing.
                Cur_obj = null;
            }
        }
    }

    IEnumerator Init()
    {
        // ASC_Scene141's End stores its active scene name here before loading this scene, so
        // returning from it takes the second branch, which leads on to ASC_Scene142.
        if (MelsatroGameManager.getInstance().ephemeralData.LastSceneName != "ASC_Scene141")
        {
            i_state = 0;
            DogArmature.animation.Play("sit", -1);
            yield return new WaitForSeconds(1f);
            DogArmature.animation.Play("sit_talk", -1);
            MelsatroSoundManager.Instance.PlayVoice(asVoice1, 1);
            // Waits one frame after starting the voice before its length is looked up.
            yield return 0;
            yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice1"));
            DogArmature.animation.Play("sit", -1);
            HandPoint.transform.SetPositionXY( -2.06f, 1.65f);
        }
        else
        {
            i_state = 1;
            Camera.main.transform.SetPositionXY(0,0);
            DogArmature.animation.Play("map", -1);
            yield return 0;
            // Waits until 5.5 s before "map" ends. With a total time of 8 s, that is 2.5 s. The
            // state is read one frame after Play.
            yield return new WaitForSeconds(DogArmature.animation.lastAnimationState.totalTime - 5.5f);
            MelsatroSoundManager.Instance.PlayVoice(asVoice20_1, 1);
            yield return 0;
            yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice20_1"));
            Dog_z.SetActive(false);
            Dog_stand.SetActive(true);
            HandPoint.transform.SetPositionXY(5.45f, 0.46f);
        }
            // Both branches end here, so input opens only after the intro and the pointer
            // placement.
            HandPoint.SetActive(true);
            MelsatroGameManager.getInstance().ephemeralData.b_input = true;
    }
}
