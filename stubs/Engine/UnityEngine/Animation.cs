// Stand-in for the Unity engine (UnityEngine): an Animator whose played state becomes its current clip; nothing advances by itself.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        internal AnimationClip() { }
        public float length { get; internal set; } = 1;
        public float frameRate { get; internal set; } = 30;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
    }

    public class Animator : Behaviour
    {
        AnimationClip mClip;
        float mNormalizedTime;

        public float speed { get; set; } = 1;
        public float playbackTime { get; set; }

        public void Play(string stateName) => Play(stateName, -1, 0);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            // Any state name is accepted and becomes a clip of that name with length 1, where
            // Unity plays the clip the state holds and plays nothing for an unknown state.
            if (mClip == null || mClip.name != stateName)
                mClip = new AnimationClip { name = stateName };
            mNormalizedTime = normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { normalizedTime = mNormalizedTime };

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
            mClip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = mClip } };
    }
}
