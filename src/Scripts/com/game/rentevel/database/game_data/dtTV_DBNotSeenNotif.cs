/*
 * Holds a single count: the number of unwatched notifications.
 */
using UnityEngine;

namespace Scripts.com.game.rentevel.database.game_data
{
	public struct dtTV_DBNotSeenNotif
	{

		public int UnwatchedNotifications;

	}

}
