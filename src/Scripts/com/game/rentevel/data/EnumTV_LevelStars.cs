/*
 * Serializable byte-sized star rating for a level, from None at zero up to three stars.
 */
using UnityEngine;
using System;

namespace Scripts.com.game.rentevel.data
{
	[Serializable]
	public enum EnumTV_LevelStars : byte
	{

		None = 0, 
		
		OneStar,

		TwoStars,

		ThreeStars

	}

}
