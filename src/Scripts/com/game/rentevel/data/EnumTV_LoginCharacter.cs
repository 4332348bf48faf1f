/*
 * Login character kind: a doctor, with value zero, or a spectator.
 */
namespace Scripts.com.game.rentevel.data
{

	public enum EnumTV_LoginCharacter
	{
		Doctor = 0,
		Spectator
	}

}
