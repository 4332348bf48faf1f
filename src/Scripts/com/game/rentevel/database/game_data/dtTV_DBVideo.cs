/*
 * Video record: numeric id, title and the video URL as text.
 */
using UnityEngine;

namespace Scripts.com.game.rentevel.database.game_data
{
	public struct dtTV_DBVideo
	{
		public int IdVideo;


		public string Title;


		public string URL;

	}

}
