// Stand-in for the Spine runtime (spine-csharp): skeleton data, animations and an animation state whose tracks keep time.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        internal Animation(string name, float duration) { Name = name; Duration = duration; }
        public string Name { get; }
        internal float Duration { get; }
    }

    public class SkeletonData
    {
        public List<Animation> Animations { get; } = new List<Animation>();
    }

    public class Skeleton
    {
        internal Skeleton(SkeletonData data) { Data = data; }
        internal SkeletonData Data { get; }
    }

    public class TrackEntry
    {
        internal float mLastTime;
        public Animation Animation { get; internal set; }
        public float EndTime { get; set; }
        public bool Loop { get; set; }
        public float Time { get; set; }
        public float TimeScale { get; set; } = 1;
    }

    public class AnimationState
    {
        readonly SkeletonData mData;
        readonly List<TrackEntry> mTracks = new List<TrackEntry>();

        internal AnimationState(SkeletonData data) { mData = data; }

        // The data holds no exported animations here: a name it lacks becomes a one-second animation of that name.
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Animation animation = mData.Animations.Find(a => a.Name == animationName);
            if (animation == null)
                mData.Animations.Add(animation = new Animation(animationName, 1));
            return SetAnimation(trackIndex, animation, loop);
        }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            while (mTracks.Count <= trackIndex)
                mTracks.Add(null);
            return mTracks[trackIndex] = new TrackEntry { Animation = animation, EndTime = animation.Duration, Loop = loop };
        }

        public TrackEntry GetCurrent(int trackIndex) => trackIndex < mTracks.Count ? mTracks[trackIndex] : null;

        // As the runtime does, a non-looping track is cleared on the update after its time has reached the end.
        internal void Update(float delta)
        {
            for (int i = 0; i < mTracks.Count; i++)
            {
                TrackEntry entry = mTracks[i];
                if (entry == null)
                    continue;
                entry.Time += delta * entry.TimeScale;
                if (!entry.Loop && entry.mLastTime >= entry.EndTime)
                    mTracks[i] = null;
                else
                    entry.mLastTime = entry.Time;
            }
        }
    }
}
