using UnityEngine;
using DragonBones;

/// <summary>
/// Plays a click animation once, then returns to a looping idle animation.
/// </summary>
public class Melsatro_Click_Animation : MonoBehaviour
{
    public string IdleAnimationName;
    public string ClickAnimationName;
    UnityArmatureComponent ClickObject;
    public bool isClick;
    // Use this for initialization
    void Start()
    {
        ClickObject = gameObject.GetComponent<UnityArmatureComponent>();
    }
    public void DifAnimation()
    {
        // A play count of -1 loops the idle animation.
        ClickObject.animation.Play(IdleAnimationName, -1);
        isClick = false;
    }
    public void ClickEvent()
    {
        // A play count of 1 plays the click animation once, so Update can see it end.
        ClickObject.animation.Play(ClickAnimationName, 1);
        isClick = true;
    }
    void Update()
    {
        // if playing the clickanimation origin , then the animation is end . use Idle.
        if(isClick && !ClickObject.animation.GetState(ClickAnimationName).isPlaying)
        {
            DifAnimation();
        }

    }
}
