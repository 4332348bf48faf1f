using System;
namespace Assets.Scripts.com.game.scenes.data
{
	/// <summary>
	/// Static table from scene id to scene name and controlling script type.
	/// </summary>
	public class NSceneList
	{
		#region SceneNodes
		/// <summary>
		/// Nodos que representan toda la informacion basica de la Lista de Escenas
		/// </summary>
		private static dtSceneNode[] M_SCENES_NODES = new dtSceneNode[]	{
			//Definicion de las escenas instanciables
			dtSceneNode.Create(NEnumScenes.TV_TriviaGame, "TV_TriviaGame", typeof(NScene_TriviaGame)),

			// Escenarios
			dtSceneNode.Create(NEnumScenes.TV_Loader, "TV_Loader", typeof(NScene_Loader)),
			dtSceneNode.Create(NEnumScenes.TV_Login, "TV_Login", typeof(NScene_Login)),
			dtSceneNode.Create(NEnumScenes.TV_Metamap, "TV_Metamap", typeof(NScene_Metamap)),
			dtSceneNode.Create(NEnumScenes.TV_LevelSelect, "TV_LevelSelect", typeof(NScene_LevelSelect)),

			// Plugin para transicion por corrutinas
			dtSceneNode.Create(NEnumScenes.Transition, "PW_Transition", typeof(NScene_Transition)),
			dtSceneNode.Create(NEnumScenes.Test, "TV_Test", typeof(NScene_Test)),

			dtSceneNode.Create(NEnumScenes.TV_Profile, "TV_Profile_Phase3", typeof(NScene_Profile))
		};
		#endregion
		
		public NSceneList(){}

		#region Get-Scene-Methods

		/// <summary>
		/// Obtiene un nodo escena a partir de su identificador interno
		/// </summary>
		/// <returns>
		/// El nodo.
		/// </returns>
		/// <param name='scene'>
		/// Identificador de Escena
		/// </param>
		internal static dtSceneNode GetScene(NEnumScenes scene)
		{
			// When nothing matches, the default node is returned, with WasInstanced false and a
			// null SceneType.
			dtSceneNode resultado = dtSceneNode.Default;
			for ( int i = 0; i < M_SCENES_NODES.Length; i++){
				dtSceneNode node = M_SCENES_NODES[i];
				if ( node.Scene == scene ){
					resultado = node;
					break;
				}
			}
			return resultado;
		}

		/// <summary>
		/// Obtiene el identificador de una escena a partir de su nombre
		/// </summary>
		/// <returns>
		/// Enum de escena
		/// </returns>
		/// <param name='name'>
		/// Nombre a buscar
		/// </param>
		internal static NEnumScenes GetSceneEnumaratorByName(string name)
		{
			// An unknown name yields the enum's default value, which a caller cannot tell apart
			// from a real match on that value.
			dtSceneNode resultado = dtSceneNode.Default;
			for ( int i = 0; i < M_SCENES_NODES.Length; i++){
				dtSceneNode node = M_SCENES_NODES[i];
				// Names are compared exactly and case-sensitively; the first match wins if a name
				// appears twice.
				if ( node.SceneName == name ){
					resultado = node;
					break;
				}
			}
			return resultado.Scene;
		}
		#endregion
	}

}
