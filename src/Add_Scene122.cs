/*
 * Plays a cutscene with no input. The dog stands and talks while enemy boats appear one by one.
 * The lead boat then fires, a splash and screen shake follow, and the dog gets scared and talks
 * again. Finally the dog is swapped for a running version that moves to destpos, and Add_Scene123
 * loads. ShowBoosBoat runs alongside the dog's speech, and ScreenShake runs alongside the rest of
 * BoosBoatFire. No coroutine here waits for those two.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DragonBones;

public class Add_Scene122 : MonoBehaviour
{
    public GameObject board;
    public GameObject dog;
    public GameObject dog_run;
    public GameObject[] Enemyboats;
    public GameObject SplashPrefab;
    UnityArmatureComponent dogArmature;
    public AudioSource enemyBoomaudio;
    public AudioSource runing;
    public AudioClip aVoice37;
    public AudioClip aVoice38;
    public AudioClip aVoice39;

    /// <summary>
    /// Target position for the running dog before the scene change.
    /// </summary>
    Vector3 destpos = new Vector3(-7.6f, -3.4f, 0);
    // Use this for initialization
    void Start()
    {
        dogArmature = dog.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
        StartCoroutine(Init());
    }

    IEnumerator Init()
    {
        dogArmature.animation.Play("stand",-1);
        // Waits one frame after Play before reading lastAnimationState.
        yield return 0;
        yield return new WaitForSeconds(dogArmature.animation.lastAnimationState.totalTime);
        dogArmature.animation.Play("talk1", -1);
        yield return 0;
        StartCoroutine(ShowBoosBoat());
        MelsatroSoundManager.Instance.PlayVoice(aVoice37);
        // The attack starts half a second before the voice ends.
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice37")-0.5f);
        dogArmature.animation.Play("stand", -1);
        StartCoroutine(BoosBoatFire());
    }

    IEnumerator ShowBoosBoat()
    {
        for (int i = 0; i < Enemyboats.Length; i++)
        {
            // Each enemy boat's Animator is enabled a frame plus two seconds after the previous
            // one.
            Enemyboats[i].GetComponent<Animator>().enabled = true;
            yield return 0;
            yield return new WaitForSeconds(2);
        }
    }

    IEnumerator BoosBoatFire()
    {
        Enemyboats[0].transform.GetChild(0).GetComponent<UnityArmatureComponent>().animation.Play("boat_attack", 1);
        yield return 0;
        MelsatroSoundManager.Instance.PlaySound(enemyBoomaudio);
        // The splash and shake wait until the attack animation's total time has passed.
        yield return new WaitForSeconds(Enemyboats[0].transform.GetChild(0).GetComponent<UnityArmatureComponent>().animation.lastAnimationState.totalTime);
        Instantiate(SplashPrefab);
        StartCoroutine(ScreenShake());
        Enemyboats[0].transform.GetChild(0).GetComponent<UnityArmatureComponent>().animation.Play("boat",-1);
        // The dog's X scale is set to -1 with SetLocalScaleX during scare1 and set back to 1
        // before talk2.
        dog.transform.SetLocalScaleX(-1);
        dogArmature.animation.Play("scare1", 1);
        yield return 0;
        yield return new WaitForSeconds(dogArmature.animation.lastAnimationState.totalTime);
        dog.transform.SetLocalScaleX(1);       
        dogArmature.animation.Play("talk2", -1);
        yield return 0;
        MelsatroSoundManager.Instance.PlayVoice(aVoice38);
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice38"));
        // The standing dog is hidden and the running dog shown in its place before the move.
        dog.SetActive(false);
        dog_run.SetActive(true);
        MelsatroSoundManager.Instance.PlaySound(runing);
        // Waits for the run to finish, then stops the sae music if its source exists and loads the
        // next scene.
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(dog_run,destpos,10,true));
        if(MelsatroSoundManager.Instance.GetSaeMusicAudioSource()!=null)
        MelsatroSoundManager.Instance.GetSaeMusicAudioSource().Stop();
        StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("Add_Scene123", 0));
    }
    IEnumerator ScreenShake()
    {
        // On the first call the board's Animator is only enabled; any later call fires the
        // "playing" trigger instead.
        if (!board.GetComponent<Animator>().enabled)
        {
            board.GetComponent<Animator>().enabled = true;
        }
        else
        {
            board.GetComponent<Animator>().SetTrigger("playing");
        }
        MelsatroSoundManager.Instance.PlayVoice(aVoice39);
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice39"));
        // These waits only delay ScreenShake's own end, since BoosBoatFire does not wait for it.
        yield return new WaitForSeconds(board.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
    }


}
