/*
 * Minigame flow states: none, in game, or finished.
 */
using UnityEngine;

namespace Scripts.com.game.trivia_engine.data
{
	public enum EnumTV_MinigameFlow
	{

		None, 


		InGame,


		Finished
		
	}

}
