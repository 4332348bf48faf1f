using System;
using UnityEngine;

using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;
using Assets.Scripts.com.dravazo.framewok.core.kernel;

using Scripts.com.game.trivia_engine.configuration;

namespace Scripts.com.game.trivia_engine.minigames
{
	/// <summary>
	/// Base for one question minigame; subclasses override the virtual hooks, which do nothing
	/// here.
	/// </summary>
	public class TV_BaseTriviaMinigame
	{
		/// <summary>
		/// mEngine - referencia local al engine principal que controla el minijuego
		/// </summary>
		protected TV_Engine mEngine;
		
		/// <summary>
		/// mMinigameController - referencia local al objeto controlador del minijuego actual
		/// </summary>
		protected TV_MinigameController mMinigameController;
		
		/// <summary>
		/// mIsFinished - true marca que el minijuego ha finalizado
		/// </summary>
		protected bool mIsFinished;
		
		/// <summary>
		/// mGameObject - objeto raiz que controla el minijuego actual
		/// </summary>
		protected GameObject mGameObject;
		
		/// <summary>
		/// mDataQuestion - estructura de data de la pregunta del minijuego actual
		/// </summary>
		protected dtTV_Question mDataQuestion;
		
		/// <summary>
		/// TV_BaseTriviaMinigame
		/// </summary>
		public TV_BaseTriviaMinigame( TV_MinigameController controller )
		{
			mMinigameController = controller;
			
			mIsFinished = false;
		}
		
		/// <summary>
		/// La bandera para saber si el minijuego hasta el momento ha sido finalizado
		/// </summary>
		/// <value>
		/// true si el minijuego ha finalizado, false en caso contrario
		/// </value>
		public bool IsFinished { get {return mIsFinished;} }
			
		/// <summary>
		/// Se obtiene la referencia al objeto controlador del minijuego actual
		/// </summary>
		/// <value>
		/// TV_MinigameController
		/// </value>
		public TV_MinigameController MinigameController { get{return mMinigameController;} }
		
		/// <summary>
		/// Se obtiene la referencia al objeto del engine del minijuego actual
		/// </summary>
		/// <value>
		/// TV_Engine
		/// </value>
		public TV_Engine Engine { get{return mEngine;} }
		
		/// <summary>
		/// Se obtiene la referencia al objeto de juego del minijuego actual
		/// </summary>
		/// <value>
		/// GameObject
		/// </value>
		public GameObject GameObject { get{return mGameObject;} }
		
		/// <summary>
		/// Engine comes from the controller here, not in the constructor, so it is null until
		/// Initialize runs.
		/// </summary>
		public virtual void Initialize( ref dtTV_Question question )
		{
			// The struct is copied, so later changes to the caller's value do not reach this
			// field.
			mDataQuestion = question;
			mEngine = mMinigameController.Engine;
		}
	
		public virtual void TimeOut()
		{
		
		}
		
		public virtual void OnTouchCollider ( Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data.EnumNSceneFunctionalities funcEvent , Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data.dtNSceneArguments arg  )
        {
			
		}
		
		public virtual void Update( float dt )
		{
			
		}
		
		/// <summary>
		/// Destroys the root object and drops the references; the minigame must not be used after
		/// this.
		/// </summary>
		public virtual void Free ()
		{
			UnityEngine.Object.Destroy(mGameObject);
			mGameObject = null;
			mEngine = null;
			mMinigameController = null;
		}
	}
}
