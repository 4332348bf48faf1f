using System;
using Scripts.com.game.rentevel;
using Assets.Scripts.com.dravazo.framewok.utils;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;
using UnityEngine;
using Assets.Scripts.com.game.scenes.data;
using Scripts.com.game.trivia_engine.configuration;
using Scripts.com.game.trivia_engine.data;

using Assets.Scripts.com.dravazo.framewok.core;
using Scripts.com.game.rentevel.minigames;
using Assets.Scripts.com.dravazo.framewok.core.math;
using Scripts.com.game.trivia_engine.minigames.normal;
using Scripts.com.game.rentevel.data;

namespace Scripts.com.game.trivia_engine.components
{
	/// <summary>
	/// Attach this Component to some GameObject to use it as the GameObject of this GameEngine.
	/// 
	/// 0: Initialize properties.
	/// 1: Adjust the background for responsive.
	/// </summary>
	public class TV_TriviaComponent : MonoBehaviour
	{
		#region Local variables

		/// <summary>
		/// One time counter shared by both fades; each fade starts it at zero.
		/// </summary>
		private float mTransition_TimeAccum;
		private bool mTransitionFromLevelSelect;
        private bool mTransitionToLevelSelect;

		private TV_Engine mEngine;
		/// <summary>
		/// Contiene la referencia al juego.
		/// No se puede extender a la clase plantilla 'TV_Engine' debido a que la clase es esta debe ver atributos,  
		/// y esta implementación se utilizará para múltiples productos y no sólo para uno.
		/// </summary>
		private TV_RentevelGame mGamePointer;

        GameObject mGO_Bg;
        SpriteRenderer mSR_Bg;

		public Camera MainCamera;

		#endregion

		#region Properties
		public TV_Engine Engine { get { return mEngine; } }
		public TV_RentevelGame Game { get { return mGamePointer; } }
		#endregion

		/// <summary>
		/// Evento llamado al empezar la escena.
		/// </summary>
		private void Start()
		{
			// The engine is built in Start, so a call to StartTrivia or the listener methods
			// before then fails on a null engine.
			mEngine = new TV_Engine ( this );

			//Nota: Si quieres que sea Normal o YN lo manejamos en este punto.
			mEngine.Initialize ( typeof(BD_NormalMinigame) );

			// Propiedades a inicializar
			mTransition_TimeAccum = 0.0f;
			mTransitionFromLevelSelect = false;
            mTransitionToLevelSelect = false;

            // Needs an object named "spTV_Question_Container" with a SpriteRenderer; it is the
            // sprite both fades change.
            mGO_Bg = GameObject.Find("spTV_Question_Container");
            mSR_Bg = mGO_Bg.GetComponent<SpriteRenderer>();

            ComputeResponsiveBackground();
        }

		internal void SetGameReference( TV_RentevelGame reference )
		{
			mGamePointer = reference;
		}

		public void StartTrivia(ref dtTV_QuestionGroup group)
		{
			mEngine.Start( ref group );
		}

        public void Reset()
        {
            mEngine.Reset();
        }

		/// <summary>
		/// Pone en marcha la transición al iniciar el juego.
		/// </summary>
		public void TransitionFromLevelSelect()
		{
			mTransitionFromLevelSelect = true;
			mTransition_TimeAccum = 0.0f;

			// Starts fully clear so the fade in begins at alpha 0.
			Color aux = mSR_Bg.color;
			aux.a = 0.0f;
			mSR_Bg.color = aux;
        }

		/// <summary>
		/// Pone en marcha la transición al salir del juego.
		/// </summary>
		public void TransitionToLevelSelect()
		{			
			// Leaving ends an entry fade still running, so only this fade drives the counter.
			mTransitionFromLevelSelect = false;
			mTransitionToLevelSelect = true;
			mTransition_TimeAccum = 0.0f;

			Color aux = mSR_Bg.color;
			aux.a = 1.0f;
			mSR_Bg.color = aux;

            // Needs SetGameReference called first, or this throws on a null game.
            mGamePointer.HideScorecard();
        }

		/// <summary>
		/// Llamado cuando ya ha terminado la transición de cierre.
		/// </summary>
		private void FinishedInternalTransitionToLevelSelect()
		{
			// The "from_game" flag goes to the map scene in the scene change parameters.
			NDynamicObject parameter = new NDynamicObject();
			parameter.Write("from_game", true);

			WrapperReference.ChangeScene (NEnumScenes.TV_Metamap, parameter);
		}
		#region Interface

		#region Eventos
		internal void AddEventListener( EnumTV_EngineState eState, TV_Engine.CallbackFunction target ) { 
			mEngine.AddEventListener( eState, target ); 
		}
		internal void AddEventListener_EndTrivia( EnumTV_EngineState eState, TV_Engine.CallbackFunction_EndTrivia target ) {
			mEngine.AddEventListener_EndTrivia( eState, target );
		}
		
		
		internal void RemoveEventListener( EnumTV_EngineState eState, TV_Engine.CallbackFunction target ) {
			mEngine.RemoveEventListener( eState, target );
		}
		internal void RemoveEventListener_EndTrivia( EnumTV_EngineState eState, TV_Engine.CallbackFunction_EndTrivia target ) {
			mEngine.RemoveEventListener_EndTrivia( eState, target );
		}
		#endregion
		#endregion
		private void ComputeResponsiveBackground()
		{
			Vector3 min, max;
			// Works only after mEngine exists and MainCamera is set, so it runs at the end of
			// Start.
			NUnityUtils.ComputeResponsiveScreenPoints( mEngine.TriviaComponent.MainCamera, out min, out max );

            GameObject go = GameObject.Find("spTV_Question_Container");
            SpriteRenderer spriteBackground = go.GetComponent<SpriteRenderer>();
			Vector3 extents = spriteBackground.bounds.extents;

			// Scales the sprite so its half width reaches the right screen edge, plus 0.01 extra
			// scale, then aligns its top with the top edge.
			float scale_desc = max.x / extents.x;
			go.transform.localScale *= scale_desc + 0.01f;
			Vector3 position = go.transform.localPosition;
			position.y = max.y - ( extents.y * scale_desc ) + 0.01f;
			go.transform.localPosition = position;
		}
		#region Delegadas
		public void OnTouchCollider(EnumNSceneFunctionalities funcEvent, dtNSceneArguments arg)
		{
			mEngine.OnTouchCollider(funcEvent, arg);
		}
		#endregion

		/// <summary>
		/// Evento llamado cuando actualiza el sistema de render.
		/// </summary>
		private void Update()
		{
			if( mTransitionFromLevelSelect ) {
				mTransition_TimeAccum += Time.deltaTime;
				// Clamped at 1 so the lerp never goes past full alpha and the end check fires
				// once.
				mTransition_TimeAccum = mTransition_TimeAccum > 1.0f ? 1.0f : mTransition_TimeAccum;

                Color aux = mSR_Bg.color;
                aux.a = NMath.Lerp(0f, 1.0f, mTransition_TimeAccum);
                mSR_Bg.color = aux;

                if ( mTransition_TimeAccum >= 1.0f ) {
					mTransitionFromLevelSelect = false;
				}
			}

            if (mTransitionToLevelSelect)
            {
				mTransition_TimeAccum += Time.deltaTime;
            	mTransition_TimeAccum = mTransition_TimeAccum > 1.0f ? 1.0f : mTransition_TimeAccum;

                Color aux = mSR_Bg.color;
                aux.a = NMath.Lerp(1.0f, 0.0f, mTransition_TimeAccum);
                mSR_Bg.color = aux;

                if ( mTransition_TimeAccum >= 1.0f ) {
                    mTransitionToLevelSelect = false;

                    // The scene change happens only after alpha reaches 0.
                    FinishedInternalTransitionToLevelSelect();
                }
            }

			// Runs every frame, during fades too, so the trivia keeps going while it fades.
			mEngine.Update(Time.deltaTime);
        }
	}
}
