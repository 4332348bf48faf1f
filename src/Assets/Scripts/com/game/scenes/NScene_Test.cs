/*
 * Sets up a test scene that fills a dropdown menu with four Country entries and reacts to touches
 * on it. Initialize finds the scene object named "dropdownmenu" and initializes it. It then adds
 * one row per country in list order and computes the row positions. The first Update after that
 * registers the touch listener and moves the state to None, so touches are handled only from then
 * on.
 */
using System.Collections.Generic;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;
using UnityEngine;
namespace Assets.Scripts.com.game.scenes
{
	public class NScene_Test : NBaseScene
	{
		#region Local variables

		private EnumTV_TestState mCurrentState;

        private DropDownMenuClass dropdownmenu;

        private List<Country> Countries;
		
		#endregion Local variables

		#region Local methods

		public NScene_Test ()
		{
		
		}

		public override void Initialize()
		{
			base.Initialize ();

            Countries = new List<Country>();
            Countries.Add(new Country(1, "PERU"));
            Countries.Add(new Country(20, "BOLIVIA"));
            Countries.Add(new Country(3, "ARGENTINA"));
            Countries.Add(new Country(40, "COLOMBIA"));

            // The scene must contain an object with exactly this name: GameObject.Find returns
            // null otherwise, and GetComponent on null throws.
            dropdownmenu = GameObject.Find("dropdownmenu").GetComponent<DropDownMenuClass>();
            dropdownmenu.Init();
            
            for (int i = 0; i < Countries.Count; i++)
            {
                dropdownmenu.AddRow(Countries[i]);
            }
            dropdownmenu.ComputeRowsLocalPositions();

			mCurrentState = EnumTV_TestState.Init;
		}

		private void OnTouchObject_Pressed(EnumNSceneFunctionalities sceneEvent, dtNSceneArguments args)
		{
            if (args.Parameter.name == dropdownmenu.name)
            {
                dropdownmenu.ToogleDisplayHide();
            }

            // Every row is checked, even after a match. The text set is the touched object's name,
            // not a field of the Country.
            for (int i = 0; i < dropdownmenu.Rows.Count; i++)
            {
                if (args.Parameter.name == dropdownmenu.Rows[i].name)
                {
                    dropdownmenu.SetSelectedCountryText(args.Parameter.name);
                    
                }
            }
        }

		public override void Update(float dt)
		{
			base.Update (dt);

			switch(mCurrentState)
			{
			case EnumTV_TestState.Init:
                // Registering here instead of in Initialize still happens only once, because the
                // state leaves Init right away and no other case returns to it.
                AddEventListener(EnumNSceneFunctionalities.OnTouchCollider_Pressed, OnTouchObject_Pressed);
                mCurrentState = EnumTV_TestState.None;
				break;
                case EnumTV_TestState.InteractionDropdownMenu:
				break;
			}
		}

		internal override void DestroyScene()
		{
			// Destructor de la escena
			base.DestroyScene();
		}
		#endregion
	}
}
