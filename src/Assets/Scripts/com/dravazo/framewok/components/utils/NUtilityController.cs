using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.components.utils {
    public class NUtilityController : MonoBehaviour {

        /// <summary>
        /// Holds one utility reference; this component does nothing with it in any callback.
        /// </summary>
        public NBaseUtility Util1;

        // Use this for initialization
        void Start () {
        }
    
        // Update is called once per frame
        void Update () {
        }

        void OnDestroy(){
        }
    }
}
