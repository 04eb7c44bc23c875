/*
 * Turns a Button click or the Escape key into a scene change. Start hooks gotoScene to the Button.
 * Both gotoScene and Update clear b_esc before starting GotoSceneIe, so only the first trigger
 * runs. GotoSceneIe plays the sound to its end and then loads SceneName.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Melsatro_ScenesButtonEvent : MonoBehaviour
{
    public string SceneName;
    public AudioSource GotoAudio;
    Button Buttons;
    bool b_esc = true;
    // Use this for initialization
    void Start()
    {
        Buttons = GetComponent<Button>();
        Buttons.onClick.AddListener(gotoScene);
        // A sound set from another object is kept; only a missing one is taken from this object.
        if (GotoAudio == null)
            GotoAudio = GetComponent<AudioSource>();
    }

    public void gotoScene()
    {
        // b_esc is never set back to true, so later clicks or Escape presses on this object are
        // ignored.
        if (b_esc == true)
        {
            b_esc = false;
            Debug.Log("返回选关页");
            StartCoroutine(GotoSceneIe(SceneName));
        }
    }

    IEnumerator GotoSceneIe(string SceneNameIe)
    {
        // Without a sound source, no scene is loaded.
        if (GotoAudio != null)
        {
            GotoAudio.Play();

            while (GotoAudio.isPlaying == true)
            {

                yield return null;
            }



            // An empty SceneName only plays the sound.
            if (SceneNameIe.Equals(string.Empty))
            {
                yield break;
            }
            SceneManager.LoadScene(SceneNameIe);

        }

    }


    void Update()
    {
        if (b_esc == true && Input.GetKeyDown(KeyCode.Escape))
        {
            b_esc = false;
            Debug.Log("ESC");
            StartCoroutine(GotoSceneIe(SceneName));
        }
    }
    IEnumerator LoadSceneAsync(string scene_name, float waittime = 0)
    {
        AsyncOperation curoperation = SceneManager.LoadSceneAsync(scene_name);

        // With activation held back, progress stops at 0.9, which is why the loop waits for that
        // value before allowing activation.
        curoperation.allowSceneActivation = false;

        while (curoperation.progress < 0.9f)
        {
            yield return 0;

        }

        curoperation.allowSceneActivation = true;

    }
}
