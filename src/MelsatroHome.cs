/*
 * Runs the home screen: it plays background music, loads the saved unlock flags once per run and
 * reacts to taps on the scene's objects. A press takes the first collider found by
 * Melsatro_RayCast, so that script's Update must have refreshed its hit list earlier in the same
 * frame. The release then acts on the pressed object's name. Tapping the dog starts a coroutine
 * that walks it out, plays three hammer animations and walks it back, switching between the dog's
 * two child rigs through SetDogActive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class MelsatroHome : MonoBehaviour {
    /// <summary>
    /// Static, so it stays false after the first Start, and later visits to this scene skip reading
    /// the file.
    /// </summary>
    private static bool b_LoadData = true;
    public GameObject dog;
    private GameObject dog_z;
    private GameObject dog_b;
    private DragonBones.UnityArmatureComponent dog_zArmature;
    private DragonBones.UnityArmatureComponent dog_bArmature;

    private GameObject cur_obj;
    public AudioSource selectbgmAudio;
    public AudioSource clickaudio;
    public AudioSource runaudio;
    public AudioSource brckaudio;

    public GameObject clickparticle;

    private bool b_dog = true;
    private enum DogState {
        st_z,
        st_b,
    }

    void Start()
    {
       
        StartCoroutine(MelsatroSoundManager.Instance.PlayBackMusic(selectbgmAudio, 0.5f));
        if (b_LoadData)
        {
           MelsatroPerManentDATA data = new MelsatroPerManentDATA();
            // Defaults are set first because LoadData replaces data only on success. With no save
            // file, every unlock flag stays true.
            data.Init();
            //加载文件
            MelsatroGameManager.getInstance().LoadData(Application.persistentDataPath, ref data);
            MelsatroGameManager.getInstance().ephemeralData.permanentData.Set(data);
            b_LoadData = false;
        }
        // The dog object needs two children: index 0 is shown standing, and index 1 is used for
        // walking and hammering.
        dog_z = dog.transform.GetChild(0).gameObject;
        dog_b = dog.transform.GetChild(1).gameObject;
        dog_zArmature = dog_z.GetComponent<DragonBones.UnityArmatureComponent>();
        dog_bArmature = dog_b.GetComponent<DragonBones.UnityArmatureComponent>();

        SetDogActive(DogState.st_z, "stand");
        // Input is enabled only after setup, since the scene-loading methods leave b_input false.
        MelsatroGameManager.getInstance().ephemeralData.b_input = true;
    }
    private void Update()
    {
        if (MelsatroGameManager.getInstance().ephemeralData.b_input)
        {
            if (Input.GetMouseButtonDown(0))
            {
                cur_obj = Melsatro_RayCast._instance.Getfirst();
                if (cur_obj != null)
                {
                    // The pressed object is held at 0.95 scale until release, when it is set back
                    // to 1 whatever its name.
                    cur_obj.transform.SetLocalScaleXY(0.95f);
                    MelsatroSoundManager.Instance.PlaySound(clickaudio, 1);
                   MelsatroGameManager.getInstance().PlayParticle(clickparticle);
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (cur_obj != null)
                {
                    if (cur_obj.name == "anchor")
                    {
                        MelsatroGameManager.getInstance().LoadScene("MelsatroSelect");
                    }
                    else if (cur_obj.name == "Dog")
                    {
                        // b_dog stays false while the walk runs, so taps on the dog during it do
                        // nothing.
                        if(b_dog)StartCoroutine(DogAnimation());
                       
                    }
                    cur_obj.transform.SetLocalScaleXY(1f);
                }
                cur_obj = null;
            }
        }
    }
    IEnumerator DogAnimation()
    {
        b_dog = false;
        SetDogActive(DogState.st_b,"walk_hammer");
        //播放音乐
        runaudio.Play();
        // Yielding the coroutine waits until MoveToPositionOnLine reaches the target, moving the
        // local position at 4 units per second.
        yield return MelsatroGameManager.getInstance().MoveToPositionOnLine(dog, new Vector3(0, -4.14f), 4f);
        SetDogActive(DogState.st_b, "beat1");
        runaudio.Stop();
        brckaudio.Play();
        yield return 0;
        // Each beat waits one frame after Play and then for the full time of the animation just
        // started, so the three beats play back to back.
        yield return new WaitForSeconds(dog_bArmature.animation.lastAnimationState.totalTime);
        SetDogActive(DogState.st_b, "beat3");
        yield return 0;
        yield return new WaitForSeconds(dog_bArmature.animation.lastAnimationState.totalTime);
        SetDogActive(DogState.st_b, "beat2");
        yield return 0;
        yield return new WaitForSeconds(dog_bArmature.animation.lastAnimationState.totalTime);
        brckaudio.Stop();
        SetDogActive(DogState.st_b, "walk_hammer");
        runaudio.Play();
        yield return MelsatroGameManager.getInstance().MoveToPositionOnLine(dog, new Vector3(-3.86f, -4.14f, 0), 4f);
        SetDogActive(DogState.st_z, "stand");
        runaudio.Stop();
        b_dog = true;
    }
    /// <summary>
    /// Only one of the two rigs is active at a time, and the named animation plays on the one
    /// shown.
    /// </summary>
    private void SetDogActive(DogState _st,  string _name)
    {
        if (_st == DogState.st_z)
        {
            dog_z.SetActive(true);
            dog_b.SetActive(false);
            dog_zArmature.animation.Play(_name);
         }
        else if (_st == DogState.st_b)
        {
            dog_z.SetActive(false);
            dog_b.SetActive(true);
            dog_bArmature.animation.Play(_name);
        }
    }
}
