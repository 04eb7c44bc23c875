/*
 * Plays a chosen DragonBones animation on a click and then returns to whichever animation was
 * running before, keeping the click collider disabled for the length of the played animation so it
 * cannot be restarted midway.
 */
using UnityEngine;
using System.Collections;

public class ASC_GrassClick : MonoBehaviour {

    //当前骨骼动画
    private DragonBones.UnityArmatureComponent cur_Armature;

    //存储之前的动画名称
    private string last_name;

    //要播放的动画名称
    public string anima_name;

    void Start ()
    {
        // The armature must sit on the first child of this object.
        cur_Armature = transform.GetChild(0).GetComponent<DragonBones.UnityArmatureComponent>();
    }

    void OnMouseDown()
    {
        if (GetComponent<BoxCollider2D>().enabled)
        {          
            StartCoroutine(PlayAnimation());
        }
    }

    //播放动画并且在动画完成之后执行动画之前的状态
    public IEnumerator PlayAnimation()
    {
        //获得之前的动画状态
        last_name = cur_Armature.animationName;

        //关闭碰撞器，防止在播放动画期间还可以点击
        GetComponent<BoxCollider2D>().enabled = false;

        //播放动画
        cur_Armature.animation.Play(anima_name, -1);

        // Waiting a frame before reading lastAnimationState makes the wait below use the state
        // that the Play call just started.
        yield return 0;

        //协程暂停 直到动画播放完成
        yield return new WaitForSeconds(cur_Armature.animation.lastAnimationState.totalTime);

        //动画播放完成后重新打开碰撞器
        GetComponent<BoxCollider2D>().enabled = true;

        //播放之前的动画
        cur_Armature.animation.Play(last_name, -1);
    }
}
