/*
 * Holds inspector fields for a Spine animation: a frame to force, an animation name and list, and
 * read-only current and total frame counts. ExecuteInEditMode makes Unity run its callbacks in the
 * editor as well.
 */
using UnityEngine;
using Assets.Scripts.com.dravazo.framewok.utils.spine;
using Assets.Scripts.com.dravazo.framework.unity_attributes.att_readonly;

namespace Assets.Scripts.com.dravazo.framewok.components.spine
{
    [ExecuteInEditMode]
    public class NSpineComponent : MonoBehaviour
    {
        public int ForceCurrentFrame;
        public string Animation;
        public string[] AnimationNames;

        [ATT_ReadOnly()]
        public int CurrentFrame;

        [ATT_ReadOnly()]
        public int TotalFrames;

        private NSpineController mController;

        void Start()
        {
        }

        void Update()
        {
            
        }
    }
}
