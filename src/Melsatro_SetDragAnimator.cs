/*
 * Plays a named animation on a DragonBones armature and starts a looping beat sound. When isMe is
 * set, the armature is taken from this object.
 */
using UnityEngine;
using DragonBones;
public class Melsatro_SetDragAnimator : MonoBehaviour {

    public UnityArmatureComponent Player;
    public bool isMe;
    public AudioSource BeatAudio;
	// Use this for initialization
	void Start () {
        if (isMe)
        {
            Player = GetComponent<UnityArmatureComponent>();
        }
	}

    public void setAnimation(string AnimationName)
    {
        if (Player != null)
        {
            Player.animation.Play(AnimationName, -1);
        }
    }

    public void setAudios()
    {
        // The sound only starts when an armature is present. Once started, it keeps looping.
        if (Player != null)
        {
            BeatAudio.Play();
            BeatAudio.loop = true;
        }
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
