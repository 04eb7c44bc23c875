/*
 * Loads the home scene in the background, holding back its activation, while the dog and title
 * DragonBones animations play with their sounds, and lets the scene activate only when the
 * animations have finished and the loading bar is full. On Android it also waits for a nonzero
 * privacy tag first. Load starts LoadingBar as a parallel coroutine, and LoadingBar tells Load it
 * is done by setting isSceneReady. onClickReadMe opens the privacy policy through a static Java
 * call on Android.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadHome : MonoBehaviour
{
    public DragonBones.UnityArmatureComponent dbDog;
    public DragonBones.UnityArmatureComponent dbTittle;
    public Image bar;
    public string home;
    /// <summary>
    /// Set only by LoadingBar once the bar reaches 1; Load polls it before releasing the scene.
    /// </summary>
    bool isSceneReady;

    public float joinTime = 0.8f;
    public float barGrowSpeed = 0.01f;  // 进度条增长速度

    IEnumerator Load()
    {
        AsyncOperation asyncOperation = SceneLoader.LoadSceneAsync(home, false);
        StartCoroutine(LoadingBar(asyncOperation));
        dbDog.gameObject.SetActive(true);
        AudioPlayer.GetInstance().PlayAudio(this, Resources.Load<AudioClip>("JYLY/Audios/Load/TakeOut"),-1,2.2f);
        AudioPlayer.GetInstance().PlayAudio(this, Resources.Load<AudioClip>("JYLY/Audios/Dog/Dog_Sound_heihei"),-1,3.5f);
        AudioPlayer.GetInstance().PlayAudio(this, Resources.Load<AudioClip>("JYLY/Audios/Load/ThrowOut"),-1,4.5f);
        AudioPlayer.GetInstance().PlayAudio(this, Resources.Load<AudioClip>("JYLY/Audios/Load/CrystalBreak"),-1,5f);
        AudioPlayer.GetInstance().PlayAudio(this, Resources.Load<AudioClip>("JYLY/Audios/Load/TittleAppear"),-1, 5.2f);
        AudioPlayer.GetInstance().PlayAudio(this, Resources.Load<AudioClip>("JYLY/Audios/Load/Tittle"),-1,5.2f);
        dbDog.animation.Play("dog", 1);
        yield return null;
        // Starts the title once the dog animation has passed the joinTime fraction of its length,
        // 80% with the default 0.8.
        while (dbDog.animation.lastAnimationState.currentTime / dbDog.animation.lastAnimationState.totalTime < joinTime)
        {
            yield return null;
        }
        dbTittle.gameObject.SetActive(true);
        dbTittle.animation.Play("text", 1);
        while (dbDog.animation.isPlaying)
        {
            yield return null;
        }
        dbDog.gameObject.SetActive(false);
        while (dbTittle.animation.isPlaying)
        {
            yield return null;
        }

        // Load can finish its animations before the bar fills, so it waits here.
        while (!isSceneReady)
        {
            yield return null;
        }
        if (Application.platform == RuntimePlatform.Android)
        {
            // 检测Android环境变量
            AndroidJavaClass agent = new AndroidJavaClass(Const.Instance.JAVA_CLASS);
            int iReadmeTag;
            // Polls the Java side once per frame, so activation waits for as long as the tag stays
            // 0.
            do
            {
                iReadmeTag = agent.CallStatic<int>("jni_GetReadmeTag");
                if (iReadmeTag == 0)
                    yield return null;
            } while (iReadmeTag == 0);//检测是否已设置隐私政策0:未设置， 1：关闭隐私政策，2：已同意弹窗
        }
        // Released last, so the scene switches only after every wait above has passed.
        asyncOperation.allowSceneActivation = true;
    }

    IEnumerator LoadingBar(AsyncOperation asyncOperation)
    {
        // Unity holds progress at 0.9 while activation is not allowed, so this loop ends there.
        // The bar only advances while real progress is ahead of it, by barGrowSpeed per second;
        // with 0.01 a full bar takes about 100 seconds.
        while (asyncOperation.progress < 0.9f)
        {
            bar.fillAmount = asyncOperation.progress > bar.fillAmount ? bar.fillAmount + barGrowSpeed * Time.deltaTime : bar.fillAmount;
            yield return null;
        }
        // Fills the rest at the same rate even though loading has already paused.
        while (bar.fillAmount < 1)
        {
            bar.fillAmount += barGrowSpeed * Time.deltaTime;
            yield return null;
        }
        isSceneReady = true;
    }

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(Load());    
    }

    public void onClickReadMe()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // 检测Android环境变量
            using (AndroidJavaClass agent = new AndroidJavaClass(Const.Instance.JAVA_CLASS))
                agent.CallStatic("jniOpenPrivaPolicy");
        }
    }
}
