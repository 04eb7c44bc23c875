/*
 * Stops the sound manager's music source if one exists, then starts loading Sub_Scene131_1 through
 * LoadSceneAsync with 5.0 as its argument.
 */
using UnityEngine;

public class Sub_Transition : MonoBehaviour {

    void Start()
    {
        if (MelsatroSoundManager.Instance.GetSaeMusicAudioSource() != null)
        {
            MelsatroSoundManager.Instance.GetSaeMusicAudioSource().Stop();
        }
        StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("Sub_Scene131_1", 5.0f));
    }
}
