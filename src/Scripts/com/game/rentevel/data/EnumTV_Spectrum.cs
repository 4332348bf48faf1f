/*
 * Serializable spectrum identifiers numbered from 1 upward in declaration order, plus a separate
 * Offline value fixed at 100.
 */
using UnityEngine;
using System;

namespace Scripts.com.game.rentevel.data
{
	[Serializable]
	public enum EnumTV_Spectrum
	{
	
		Sensibio = 1, 
		
		AtoDerm, 

		PhotoDerm, 

		Cicabio, 

		Sebium, 

		Node, 

		WhiteObjective, 

		Hydrabio, 

		Nine, 

		Ten,

		Eleven, 

		Twelve, 

		Offline = 100

	}

}
