/*
 * Notification record: id, description, notification kind and whether it has been seen.
 */
using UnityEngine;
using Assets.Scripts.com.game.scenes;

namespace Scripts.com.game.rentevel.database.game_data
{
	public struct dtTV_DBNotification
	{

		public int IdNotification;


		public string Description;


		public NEnum_NotificationType Type;


		public bool IsSeen;

	}

}
