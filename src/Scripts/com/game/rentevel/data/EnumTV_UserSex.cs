/*
 * Serializable user sex: male, female or undefined, with Male as the default value.
 */
using UnityEngine;
using System;

namespace Scripts.com.game.rentevel.data
{
	[Serializable]
	public enum EnumTV_UserSex
	{
	
		Male, 
		
		Female,

		Undefined

	}

}
