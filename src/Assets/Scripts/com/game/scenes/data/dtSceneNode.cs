using System;

namespace Assets.Scripts.com.game.scenes.data
{
	/// <summary>
	/// Clase interna utilizada para poder asociar datos de un nodo escena
	/// </summary>
	internal struct dtSceneNode
	{
		static private dtSceneNode M_DEFAULT = new dtSceneNode();
		internal static dtSceneNode Default{ get { return M_DEFAULT; } }

		internal bool WasInstanced;

		/// <summary>
		/// Identificador de escena
		/// </summary>
		internal NEnumScenes Scene;

		/// <summary>
		/// Nombre de escena
		/// </summary>
		internal string SceneName;

		/// <summary>
		/// El script que controla la escena
		/// </summary>
		internal Type SceneType;

		/// <summary>
		/// Crea un nuevo nodo a partir de los parametros basicos
		/// </summary>
		/// <returns>
		/// El nodo escena
		/// </returns>
		internal static dtSceneNode Create( NEnumScenes scene, string sceneName, Type sceneType )
		{
			dtSceneNode result = dtSceneNode.Default;
			result.Scene = scene;
			result.SceneName = sceneName;
			result.SceneType = sceneType;
			// Set only here, so WasInstanced separates nodes built by Create from the Default node
			// returned when a lookup fails.
			result.WasInstanced = true; 
			return result;
		}
	}

}
