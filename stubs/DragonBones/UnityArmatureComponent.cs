// Stand-in for the DragonBones runtime (not DragonBones' code): the armature component with the
// members src calls, and the types that src/DragonBones/DBInterface.cs names. The armature data
// (art) is missing, so each animation is a blank placeholder of one fixed length that plays in
// game time: playTimes 1 or more ends after that many loops, 0 or -1 loops on.
using UnityEngine;

namespace DragonBones
{
    public class UnityArmatureComponent : MonoBehaviour
    {
        /// <summary>The Inspector's default animation name.</summary>
        public string animationName;
        public int sortingOrder;
        public bool flipX;
        Animation animationValue;

        public Animation animation { get { return animationValue ?? (animationValue = new Animation(this)); } }
    }

    public class Animation
    {
        readonly UnityArmatureComponent owner;
        internal Animation(UnityArmatureComponent owner) { this.owner = owner; }

        public AnimationState lastAnimationState { get; private set; }
        public string lastAnimationName { get { return lastAnimationState?.name; } }
        public bool isPlaying { get { return lastAnimationState != null && lastAnimationState.isPlaying; } }

        public AnimationState Play(string animationName = null, int playTimes = -1)
        {
            lastAnimationState = new AnimationState(animationName ?? lastAnimationName, playTimes);
            Engine.Show("armature " + owner.name + ": " + lastAnimationState.name);
            return lastAnimationState;
        }

        public AnimationState GetState(string animationName)
        {
            return lastAnimationState != null && lastAnimationState.name == animationName ? lastAnimationState : null;
        }
    }

    public class AnimationState
    {
        public const float PlaceholderTime = 1f;
        readonly float started = Time.time;
        readonly int playTimes;
        public readonly string name;

        internal AnimationState(string name, int playTimes) { this.name = name; this.playTimes = playTimes; }

        public float totalTime { get { return PlaceholderTime; } }
        float elapsed { get { return Time.time - started; } }
        bool isCompleted { get { return playTimes > 0 && elapsed >= playTimes * totalTime; } }
        public bool isPlaying { get { return !isCompleted; } }
        /// <summary>The time within the current loop; the end, once the last loop is done.</summary>
        public float currentTime { get { return isCompleted ? totalTime : elapsed % totalTime; } }
    }

    public class Armature { }
    public class WorldClock { }
    public class EventObject { }
}
