/*
 * Drives a Spine SkeletonAnimation on track 0 and turns its time into frame numbers at a fixed 30
 * frames per second. Playback starts through one of the GotoAnimation overloads, which store the
 * TrackEntry that every frame-related member then reads. Until such an entry exists, CurrentFrame,
 * TotalFrames and SetFrameInAnimation do nothing or return zero. Update must be called each tick:
 * it recomputes the current frame and the pass counter from the entry's Time, then reapplies the
 * stored X/Y scale and flip to the transform. Seeking writes TrackEntry.Time directly and sets the
 * animation again when track 0 has been cleared.
 */
using System;
using System.Collections.Generic;
using Spine.Unity;
using Spine;
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.utils.spine
{
    public class NSpineController
    {
        /// <summary>
        /// Frame counts are this rate times the animation's EndTime in seconds, so an animation of
        /// 2 s counts 60 frames.
        /// </summary>
        private const float DefaultFrameRate = 30;

        private GameObject mGO_Spine;
        private SkeletonAnimation mSkeletonAnimation;
        private Skeleton mSkeleton;

        /// <summary>
        /// Last entry returned by SetAnimation on track 0; it stays null until a GotoAnimation
        /// call.
        /// </summary>
        private TrackEntry mCurrentAnimation;

        private int mCurrentFrame;

        /// <summary>
        /// One-based number of the pass that ProcessAnimation is waiting to finish; it is raised
        /// once Time/EndTime reaches it.
        /// </summary>
        private int mLoopCount_Main;

        private bool mIsFlippedX;
        /// <summary>
        /// Unsigned X/Y scale that Update writes back every tick; the flip sign is applied on top
        /// of X only.
        /// </summary>
        private Vector3 mLocalScale;

        public NSpineController(String go_spine_name)
        {
            mGO_Spine = GameObject.Find(go_spine_name);
            mSkeletonAnimation = mGO_Spine.GetComponent<SkeletonAnimation>();
            mSkeleton = mSkeletonAnimation.skeleton;

            mLoopCount_Main = 1;

            // This starts from one rather than from the transform's scale, so until ScaleX or
            // ScaleY is set, Update forces X to ±1 and Y to 1.
            mLocalScale = Vector3.one;
        }
        public NSpineController(GameObject go)
        {
            mGO_Spine = go;
            mSkeletonAnimation = mGO_Spine.GetComponent<SkeletonAnimation>();
            mSkeleton = mSkeletonAnimation.skeleton;

            mLoopCount_Main = 1;

            // The transform's existing scale is kept, so the first Update leaves it unchanged
            // while IsFlippedX is false.
            mLocalScale = mGO_Spine.transform.localScale;
        }

        public TrackEntry CurrentAnimation
        {
            get { return mCurrentAnimation; }
        }

        public Skeleton Skeleton
        {
            get { return mSkeleton; }
        }

        public SkeletonAnimation SkeletonAnimation
        {
            get { return mSkeletonAnimation; }
        }

        public GameObject GO_Spine
        {
            get { return mGO_Spine; }
        }
        
        public int CurrentFrame
        {
            // Returns the frame last computed by Update or last assigned here.
            get { return mCurrentFrame; }
            set
            {
                if (mCurrentAnimation != null)
                {
                    mCurrentFrame = value;

                    // With the counter at 0, the next Update's check Time/EndTime >= 0 passes for
                    // any non-negative Time, so it counts a pass end and raises the counter to 1.
                    mLoopCount_Main = 0;
                    float totalFrames = DefaultFrameRate * mCurrentAnimation.EndTime;

                    // A cleared track means the stored entry no longer plays, so the same
                    // animation is set again with its loop flag, unless the target is the last
                    // frame.
                    if (mSkeletonAnimation.state.GetCurrent(0) == null && mCurrentFrame != totalFrames)
                    {
                        mCurrentAnimation = mSkeletonAnimation.state.SetAnimation(0, mCurrentAnimation.Animation, mCurrentAnimation.Loop);
                    }
                    // Maps a frame to seconds: EndTime 2 gives 60 frames, so frame 15 sets Time to
                    // 2 * 15 / 60 = 0.5.
                    mCurrentAnimation.Time = (mCurrentAnimation.EndTime * mCurrentFrame) / totalFrames;
                }
            }
        }
        public int TotalFrames
        {
            get
            {
                int result = 0;
                if (mCurrentAnimation != null)
                {
                    // The result is truncated: an EndTime of 1.25 s gives 37.5, reported as 37.
                    result = (int)(DefaultFrameRate * mCurrentAnimation.EndTime);
                }

                return result;
            }
        }
        public bool IsFlippedX
        {
            get { return mIsFlippedX; }
            // Only stored here; the sign takes effect on the next ScaleX assignment or the next
            // Update.
            set { mIsFlippedX = value; }
        }
         
        public float ScaleX
        {
            // Read from the transform, so it returns the signed value: setting 2 while flipped
            // reads back -2.
            get { return mGO_Spine.transform.localScale.x; }
            set
            {
                // The unsigned value is kept for Update, which reapplies the flip itself.
                mLocalScale.x = value;

                Vector3 scale = mGO_Spine.transform.localScale;
                scale.x = mLocalScale.x;
                scale.x = (mIsFlippedX ? -1 : 1) * scale.x;
                mGO_Spine.transform.localScale = scale;
            }
        }
        public float ScaleY
        {
            get { return mGO_Spine.transform.localScale.y; }
            set
            {
                mLocalScale.y = value;

                Vector3 scale = mGO_Spine.transform.localScale;
                scale.y = mLocalScale.y;
                mGO_Spine.transform.localScale = scale;
            }
        }

        public string[] GetAnimationNames()
        {
            // Names come back in the order of the skeleton data's animation list.
            List<Spine.Animation> animations = mSkeletonAnimation.skeletonDataAsset.GetSkeletonData(true).Animations;

            string[] result = new string[animations.Count];

            for (int i = 0; i < animations.Count; i++)
            {
                result[i] = animations[i].Name;
            }

            return result;
        }

        public void GotoAnimation(String animationName, bool loop)
        {
            mCurrentAnimation = mSkeletonAnimation.state.SetAnimation(0, animationName, loop);
            // TimeScale 1 plays at normal speed, and the pass counter restarts at 1.
            mCurrentAnimation.TimeScale = 1;
            mLoopCount_Main = 1;
        }
        public void GotoAnimation(String animationName, bool loop, int currentFrame)
        {
            mCurrentAnimation = mSkeletonAnimation.state.SetAnimation(0, animationName, loop);
            // TimeScale 0 holds the animation on the requested frame instead of playing on from
            // it.
            mCurrentAnimation.TimeScale = 0;
            mLoopCount_Main = 1;

            float totalFrames = DefaultFrameRate * mCurrentAnimation.EndTime;
            // Uses the same frame-to-seconds mapping as CurrentFrame: frame 30 of a 2 s animation
            // sets Time to 1.0.
            mCurrentAnimation.Time = (mCurrentAnimation.EndTime * currentFrame) / totalFrames;
        }
        /// <summary>
        /// Seeks without touching the pass counter; if the track was cleared, the animation is set
        /// again, kept paused and counted from its first pass.
        /// </summary>
        public void SetFrameInAnimation(int currentFrame)
        {
            if (mCurrentAnimation != null)
            {
                float totalFrames = DefaultFrameRate * mCurrentAnimation.EndTime;

                if (mSkeletonAnimation.state.GetCurrent(0) == null && currentFrame != totalFrames)
                {
                    mCurrentAnimation = mSkeletonAnimation.state.SetAnimation(0, mCurrentAnimation.Animation, mCurrentAnimation.Loop);
                    mCurrentAnimation.TimeScale = 0;
                    mLoopCount_Main = 1;
                }
                mCurrentAnimation.Time = (mCurrentAnimation.EndTime * currentFrame) / totalFrames;
            }
        }
        /// <summary>
        /// Detects pass ends and computes the frame for one entry; after the counter update the
        /// frame is ceil((Time - (loopCount - 1) * EndTime) * 30). With EndTime 2, Time 2.5 and
        /// loopCount 1, 1.25 &gt;= 1 raises the counter to 2, and the frame is ceil(60 - (4 - 2.5)
        /// * 30) = 15.
        /// </summary>
        private void ProcessAnimation(TrackEntry te, ref int loopCount, out int currentFrame, out bool hasEndAnimation)
        {
            hasEndAnimation = false;
            // Only one pass is counted per call, so a Time that is several passes ahead is caught
            // up over several Updates.
            if (te.Time / te.EndTime >= loopCount)
            {
                loopCount++;
                hasEndAnimation = true;
            }

            float frameRate = DefaultFrameRate;
            currentFrame = (int)Mathf.Ceil(te.EndTime * frameRate - (loopCount * te.EndTime - te.Time) * frameRate);
        }

        public void Update(float dt)
        {
            if (mCurrentAnimation != null)
            {
                bool hasEndAnimation = false;
                // Updates mCurrentFrame and mLoopCount_Main in place through the ref and out
                // arguments.
                ProcessAnimation(mCurrentAnimation, ref mLoopCount_Main, out mCurrentFrame, out hasEndAnimation);

                // X and Y are rewritten every tick, so scale set on the transform by other code is
                // replaced by the stored values; Z is kept.
                Vector3 scale = mGO_Spine.transform.localScale;
                scale.x = mLocalScale.x * (mIsFlippedX ? -1 : 1);
                scale.y = mLocalScale.y;
                mGO_Spine.transform.localScale = scale;
            }
        }
        
    }
}
