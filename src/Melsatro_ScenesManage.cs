/*
 * Moves to the next scene when a scene script sets the static isDone flag. Update polls the flag
 * once per frame. It clears the flag and calls GotoScene, which plays the fade-out animation and
 * starts GotoSceneIe. GotoSceneIe plays the transition sound, may show a pop-up ad, and then loads
 * SceneName. NoLoop and b_change each let this happen only once per instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class Melsatro_ScenesManage : MonoBehaviour {

    public Animator Image;
    /// <summary>
    /// The flag is static, so it survives scene loads. It is cleared in Update so the next scene
    /// does not leave at once.
    /// </summary>
    public static bool isDone = false;
    private bool NoLoop = false;
    public string SceneName;
    public AudioSource GotoAudio;
    bool b_change = true;
	// Use this for initialization
	void Start () {

        Image = GetComponent<Animator>();
        // A sound set from another object is kept; only a missing one is taken from this object.
        if (GotoAudio == null)
            GotoAudio = GetComponent<AudioSource>();
        
	}

    public void GotoScene(string SceneName)
    {
        ImageAnimation();
        StartCoroutine(GotoSceneIe(SceneName));
    }

    public void ImageAnimation()
    {
        if (Image != null)
        {
            Image.Play("ScheduleImageAnimationOut");
        }
    }

    IEnumerator GotoSceneIe(string SceneNameIe)
    {
        if (b_change == true && GotoAudio != null && !SceneNameIe.Equals(string.Empty))
        {
            b_change = false;
            GotoAudio.Play();
            // Waits for the clip's full length rather than polling isPlaying.
            yield return new WaitForSeconds(GotoAudio.clip.length);
            // The int overload excludes its upper bound, so rad is 0 or 1, giving a one-in-two
            // chance of the ad.
            int rad = Random.Range(0, 2);
            if (rad == 0)
            {
                AdManager.Instance.LoadPopAd();
            }
            SceneManager.LoadScene(SceneNameIe);

        }
       
    }
    
    
	// Update is called once per frame
	void Update () {
	
        if(isDone == true && NoLoop == false)
        {
            isDone = false;
            this.GotoScene(SceneName);
            NoLoop = true;
        }
	}

    IEnumerator LoadSceneAsync(string scene_name, float waittime = 0)
    {
        AsyncOperation curoperation = SceneManager.LoadSceneAsync(scene_name);

        curoperation.allowSceneActivation = false;

        while (curoperation.progress < 0.9f)
        {
            yield return 0;

        }

        curoperation.allowSceneActivation = true;

    }
}
