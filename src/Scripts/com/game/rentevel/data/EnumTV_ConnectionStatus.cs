/*
 * Connection mode: online, with value zero, or persistence as the only alternative.
 */
using UnityEngine;

namespace Scripts.com.game.rentevel.data
{
	public enum EnumTV_ConnectionStatus
	{

		Online = 0, 

		Persistence
		
	}

}
