/*
 * Email record: id, title, description, datetime held as text, and a read flag.
 */
namespace Scripts.com.game.rentevel.database.game_data
{
	public struct dtTV_DBEmail
	{

		public int IdEmail;


		public string Title;


		public string Description;


		public string Datetime;


		public bool IsReaded;
		
	}

}
