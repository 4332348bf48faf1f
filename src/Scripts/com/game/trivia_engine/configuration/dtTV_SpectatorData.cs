/*
 * Serializable spectator identity: first name, last name and access code.
 */
using UnityEngine;
using System;

namespace Scripts.com.game.trivia_engine.configuration
{
	[Serializable]
	public struct dtTV_SpectatorData
	{

		public string Name;


		public string LastName;


		public string AccessCode;
		
	}

}
