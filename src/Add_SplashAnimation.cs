/*
 * Plays the splash animation once on the first child's DragonBones armature, waits one frame and
 * then its total time, and destroys this object.
 */
using UnityEngine;
using System.Collections;
using DragonBones;

public class Add_SplashAnimation : MonoBehaviour
{
    UnityArmatureComponent splashAumature;
    string animaName = "splash";

    void Start()
    {
        splashAumature = transform.GetChild(0).GetComponent<UnityArmatureComponent>();
        StartCoroutine(PlaySplashAnima());
    }

    IEnumerator PlaySplashAnima()
    {
        splashAumature.animation.Play(animaName, 1);
        yield return 0;
        yield return new WaitForSeconds(splashAumature.animation.lastAnimationState.totalTime);

        Destroy(gameObject);
    }
}
