using System;

namespace Scripts.com.game.rentevel.data
{
	/// <summary>
	/// Byte-sized level from 1 to 5, matching the level number (difficulty group).
	/// </summary>
	[Serializable]
	public enum EnumTV_GameLevel : byte
	{

		One = 1,

		Two,

		Three,

		Four,

		Five

	}

}
