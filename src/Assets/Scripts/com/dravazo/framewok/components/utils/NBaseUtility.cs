/*
 * Builds the base of a debug utility: a name, an active flag, a parent GameObject and a list of
 * GUI descriptors that is filled during construction. Subclasses override CreateGUI to append
 * titles, labels and text fields. They read text back by id through GetValue and override Update
 * for per-frame work. The constructor calls the virtual CreateGUI, so a subclass override runs
 * before that subclass's own constructor body.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.components.utils {
    /// <summary>
    /// One entry of a utility panel. Layout selects label or text field, and Value holds the shown
    /// text. Id is set only by GUI_AddTextfield, so titles and labels keep a null Id.
    /// </summary>
    public class dtBaseUtilityGUI {
        public EnumNGUILayoutUtility Layout;
        public object Value;
        public string Id;
    }

    public class NBaseUtility {
        #region VARIABLES
        protected string mName;
        protected bool mIsActive; 

        protected GameObject mParent;

        private List<dtBaseUtilityGUI> mGUIs;
        #endregion

        #region INSTANCE MANAGEMENT
        /// <summary>
        /// mGUIs must exist before CreateGUI runs, because every GUI_Add helper appends to it.
        /// </summary>
        public NBaseUtility (string name, GameObject parent) {
            mName = name;
            mParent = parent;
            mGUIs =  new List<dtBaseUtilityGUI>();

            IsActive = true;

            CreateGUI();
        }
        #endregion

        #region GETTERS & SETTERS
        public List<dtBaseUtilityGUI> GUIs{
            get{
                return mGUIs;
            }
        }

        public virtual bool IsActive {
            get {
                return mIsActive;
            }

            set {
                mIsActive = value;
            }
        }

        public string Name{
            get{
                return mName;
            }
        }
        #endregion

        #region SETTING UP
        protected virtual void CreateGUI() {
            GUI_AddTitle(mName);
        }

        protected void GUI_AddTitle(string text){
            dtBaseUtilityGUI lGUI = new dtBaseUtilityGUI();
            lGUI.Layout = EnumNGUILayoutUtility.Label;
            // For example, "Alpha Iterator" becomes "------------- Alpha Iterator -------------".
            lGUI.Value = "------------- " + text + " -------------";
            mGUIs.Add(lGUI);
        }

        protected void GUI_AddLabel(string text){
            dtBaseUtilityGUI lGUI = new dtBaseUtilityGUI();
            lGUI.Layout = EnumNGUILayoutUtility.Label;
            lGUI.Value = text;
            mGUIs.Add(lGUI);
        }

        /// <summary>
        /// Adds two entries: an id-less label carrying name, then the text field with the id.
        /// GetValue therefore finds only the second.
        /// </summary>
        protected void GUI_AddTextfield(string id, string name, string initText){
            GUI_AddLabel(name);

            dtBaseUtilityGUI lGUI = new dtBaseUtilityGUI();
            lGUI.Layout = EnumNGUILayoutUtility.Textfield;
            lGUI.Value = initText;
            lGUI.Id = id;
            mGUIs.Add(lGUI);
        }

        /// <summary>
        /// Scans the whole list without stopping, so on a duplicate id the last match wins. An
        /// unknown id returns null. A null id matches the last title or label.
        /// </summary>
        protected object GetValue(string id){
            object lValue = null;

            for(int lIt = 0; lIt < mGUIs.Count; ++lIt){
                dtBaseUtilityGUI lUof = mGUIs[lIt];
                if(lUof != null){
                    if(lUof.Id == id){
                        lValue = lUof.Value;
                    }
                }
            }

            return lValue;
        }

        #endregion

        #region UPDATE
        public virtual void Update(float dt) {
        }
        #endregion
    }
}
