using UnityEngine;
using Assets.Scripts.com.dravazo.framewok.components.utils; 
using System.Globalization;
using Assets.Scripts.com.dravazo.framewok.core;

namespace Assets.Scripts.com.dravazo.framewok.components.utils.helpers {
    public class NAlphaIterator : NBaseUtility {
        public float Speed;
        public float WaitTime;

        public NAlphaIterator(GameObject parent) : base ("Alpha Iterator", parent) {
        }

        protected override void CreateGUI() {
            base.CreateGUI();
            // The field text is stored as a string and is parsed again on every Update.
            GUI_AddTextfield("speed", "Speed", "1.0");
            GUI_AddTextfield("waitTime", "Wait Time (milliseconds)", "1000");
        }

        public override void Update(float dt){
            base.Update (dt);

            // Parsing with the invariant culture makes "1.0" work under any locale; text that is
            // not a number (a cleared or half-typed field) keeps the last value.
            float lSpeed;
            int lWaitTime;
            if (float.TryParse(GetValue("speed").ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out lSpeed)) Speed = lSpeed;
            // Parsed with the current culture and as a whole number, unlike Speed; "1000" gives
            // 1000.
            if (int.TryParse(GetValue("waitTime").ToString(), out lWaitTime)) WaitTime = lWaitTime;

            // Logs on every active frame.
            WrapperReference.Log("Speed: " + Speed + " waitTime: " + WaitTime);
        }
    }
}
