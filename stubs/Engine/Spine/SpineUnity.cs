// Stand-in for the Spine runtime (spine-unity): the skeleton components, whose animation state advances with the frame.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : Object
    {
        SkeletonData mData;
        /// <summary>
        /// In this stub this gives an empty SkeletonData with no animations, whereas spine-unity
        /// loads it from the asset's exported skeleton file.
        /// </summary>
        public SkeletonData GetSkeletonData(bool quiet) => mData ??= new SkeletonData();
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public Skeleton skeleton;

        public virtual void Awake()
        {
            if (skeletonDataAsset == null)
                skeletonDataAsset = new SkeletonDataAsset { name = name };
            skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false));
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public AnimationState state;

        public override void Awake()
        {
            base.Awake();
            state = new AnimationState(skeleton.Data);
        }

        void Update() => state.Update(Time.deltaTime);
    }
}
