/*
 * Registers a "Color Randommer" utility whose panel has a title and three text fields, speed,
 * colorMin and colorMax, with comma-separated defaults. It adds no update logic of its own.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.components.utils.helpers {
    public class NColorRandommer : NBaseUtility {
        private float mSpeed;
        private float mWaitTime;

        public NColorRandommer (GameObject parent) : base("Color Randommer", parent) {
        }

        protected override void CreateGUI() {
            base.CreateGUI();
            GUI_AddTextfield("speed", "Speed", "0.3");
            GUI_AddTextfield("colorMin", "Color Min", "0,0,0");
            GUI_AddTextfield("colorMax", "Color Max", "255,0,0");
        }
    }
}
