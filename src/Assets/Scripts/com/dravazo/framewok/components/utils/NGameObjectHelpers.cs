using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.components.utils {
    /// <summary>
    /// This class has the responsability to manage a set of sub-components of NBaseUtility.
    /// </summary>
    public class NGameObjectHelpers : MonoBehaviour {

        #region INSTANCE MANAGEMENT
        private List <NBaseUtility> mUtilities;

        private List <Type> mUtilityTypes;

        public NGameObjectHelpers() {
            mUtilities = new List <NBaseUtility>();
            mUtilityTypes = new List <Type>();

            Type lUBaseClass = typeof (NBaseUtility);

            // Every type in the executing assembly is scanned once per instance, so the list is
            // fixed when the component is constructed; types added later through reflection emit
            // are not seen.
            foreach (Type lType in Assembly.GetExecutingAssembly().GetTypes()) {
                Type[] lArray = lType.GetNestedTypes();
                if (lArray.Length > 0) {
                    // Do the loop cause child classes can be declare as Namespaces in an optional wat
                    for (int i = 0; i < lArray.Length; i++) {
                        Type lNesteType = lArray[i];
                        if (lNesteType == lUBaseClass) {
                            // The outer type is registered, not the nested one, when one of its
                            // nested types is exactly NBaseUtility.
                            AddSubComponent(lType);
                        }
                    }
                }
                // Only direct subclasses match; a class deriving from a subclass of
                // NBaseUtility is not registered.
                if (lType.BaseType == lUBaseClass) {
                    AddSubComponent(lType);
                }
            }
        }

        /// <summary>
        /// Gets a list of the sub-components available on this class.
        /// </summary>
        /// <value>The utility types available.</value>
        public List <Type> UtilityTypesAvailable {
            get {
                return mUtilityTypes;
            }
        }

        void AddSubComponent(Type type) {
            // Duplicates are not filtered, so a type that matches twice appears twice in the list.
            mUtilityTypes.Add(type);
        }

        void AddSubComponent <T>()
            where T: NBaseUtility {
            mUtilityTypes.Add(typeof (T));
        }

        #endregion

        /// <summary>
        /// Toggles the sub Compoennet of the given type.
        /// </summary>
        /// <returns>The sub compoennt.</returns>
        /// <param name="utilityType">Type.</param>
        public NBaseUtility ToggleSubComponent(Type utilityType) {
            // At most one instance per exact type is kept, so a second toggle flips the existing
            // one instead of creating another.
            NBaseUtility lSubComponent = GetUtility(utilityType);
            return ProcessToggle(lSubComponent, utilityType);
        }

        NBaseUtility ProcessToggle(NBaseUtility utility, Type utilityType) {
            if (utility == null) {
                // The type must have a public constructor taking a single GameObject, or Activator
                // throws and nothing is added to the list.
                utility = (NBaseUtility)Activator.CreateInstance(utilityType, new object[] { gameObject });
                mUtilities.Add(utility);
            } else {
                // A newly created utility starts active (its base constructor sets IsActive), so
                // the first toggle shows it and later toggles flip it.
                utility.IsActive = !utility.IsActive;
            }

            return utility;
        }

        /// <summary>
        /// Gets the utility.
        /// </summary>
        /// <returns>The utility.</returns>
        /// <param name="utilityType">Sub component type.</param>
        public NBaseUtility GetUtility(Type utilityType) {
            NBaseUtility lUtility = null;
            Type lUtilityType = utilityType;

            for (int lIt = 0; lIt < mUtilities.Count; ++lIt)
            {
                NBaseUtility lUOfLoop = mUtilities[lIt];
                if (lUOfLoop != null)
                {
                    Type lUTypeOfLoop = lUOfLoop.GetType();

                    // Exact type comparison: asking for a base type does not return an instance of
                    // a subclass.
                    if (lUTypeOfLoop == lUtilityType)
                    {
                        lUtility = lUOfLoop;
                        break;
                    }
                }
            }

            return lUtility;
        }

        #region UNITY CALLBACKS
        void Update() {
            for (int lIt = 0; lIt < mUtilities.Count; ++lIt) {
                NBaseUtility lUOfLoop = mUtilities[lIt];
                // Inactive utilities stay in the list and keep their state; they are only skipped
                // here.
                if (lUOfLoop != null && lUOfLoop.IsActive) {
                    lUOfLoop.Update(Time.deltaTime);
                }
            }
        }

        #endregion
    }
}
