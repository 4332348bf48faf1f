using Scripts.com.game.rentevel.data;
using Scripts.com.game.rentevel.database.game_data;
using Scripts.com.game.trivia_engine.data;

namespace Scripts.com.game.trivia_engine.configuration
{
    /// <summary>
    /// Constant names, timings and layout values for the trivia, plus static session state shared
    /// across scenes.
    /// </summary>
    public class TV_StaticSettings
    {
        #region Local variables
        public const string PATH_PFAB_QUESTION = "prefab/PFab_Question";
        public const string PATH_PFAB_ANSWER = "prefab/PFab_Answer";
        
        public const string AC_QUESTION_HIDE = "Anim_Question_Hide";
        public const string AC_QUESTION_APPEAR = "Anim_Question_Appear";
        public const string AC_QUESTION_DISAPPEAR = "Anim_Question_Disappear";
        public const string AC_QUESTION_SHOW = "Anim_Question_Show";
        
        public const string AC_ANSWER_HIDE = "Anim_Answer_Hide";
        public const string AC_ANSWER_APPEAR = "Anim_Answer_Appear";
        public const string AC_ANSWER_DISAPPEAR = "Anim_Answer_Disappear";
        public const string AC_ANSWER_SHOW = "Anim_Answer_Show";
        
        /// <summary>
        /// The timing values are in milliseconds, as their comments show.
        /// </summary>
        public const int QUESTION_APPEAR_TIME = 500;	// 0.5s
        public const int ANSWER_APPEAR_TIME = 750;		// 0.75s
        public const int NEXT_ANSWER_APPEAR_TIME = 100; // 0.1s
        
        public const float ANSWER_TWO_LINES_FONTSIZE = 0.033f;
        public const float ANSWER_THREE_LINES_FONTSIZE = 0.029f;
        /// <summary>
        /// Pairs of limits for answer text that needs two or three lines; how they are read is not
        /// fixed here.
        /// </summary>
        public static UnityEngine.Vector2 ANSWER_TWO_LINES_LIMIT = new UnityEngine.Vector2(0.30f, 0.70f);
        public static UnityEngine.Vector2 ANSWER_THREE_LINES_LIMIT = new UnityEngine.Vector2(0.89f, 0.95f);
        
        public const int AFTER_QUESTION_WAIT_TIME = 500;// 0.5s
        public const int AFTER_ANSWER_INCORRECT_WAIT_TIME = 800;// 0.8s
        public const int AFTER_ANSWER_CORRECT_WAIT_TIME = 800;// 0.8s
        public const int AFTER_ANSWER_NEUTRAL_WAIT_TIME = 800;// 0.8s
        public const int AFTER_ANSWER_NEXT_WAIT_TIME = 100;// 0.1s
        public static UnityEngine.Color AFTER_ANSWER_INCORRECT_TEXT_COLOR = UnityEngine.Color.white;
        public static UnityEngine.Color AFTER_ANSWER_CORRECT_TEXT_COLOR = UnityEngine.Color.white;
        /// <summary>
        /// Colour channels are 0 to 255 divided by 255, since Unity colours take 0 to 1; alpha 191
        /// is about 75%.
        /// </summary>
        public static UnityEngine.Color AFTER_ANSWER_NEUTRAL_TEXT_COLOR = new UnityEngine.Color(89.0f / 255.0f, 118.0f / 255.0f, 143.0f / 255.0f, 191.0f / 255.0f);
        #endregion
        
        public TV_StaticSettings(){}

		#region WS-APP_MANAGER
        /// <summary>
        /// Static fields live for the whole app run and keep their values across scene changes
        /// until set again.
        /// </summary>
        public static bool CampaignIsActive = false;
        /// <summary>
        /// Starts at 1 so it does not change a value it multiplies until a campaign sets it.
        /// </summary>
        public static int MultiplierCampaign = 1;
        /// <summary>
        /// Información inicial (configuración de la App Spectator)
        /// obtenido via Registro por el Servicio WS-APP_MANAGER.
        /// </summary>
        public static dtTV_InitialConfiguration InitialConfiguration;
		#endregion

		/// <summary>
		/// Contiene el usuario.
		/// </summary>
		public static string UserName_SignedIn;
		/// <summary>
		/// Es el personaje elegido por el usuario al menú.
		/// </summary>
		public static EnumTV_LoginCharacter LoginCharacter;

		/// <summary>
		/// Contiene el estado de la conexión actual.
		/// En Offline o Online.
		/// </summary>
		public static EnumTV_ConnectionStatus ConnectionStatus;

		/// <summary>
		/// Indica si se está jugando sin conexión.
		/// </summary>
		public static bool IsPlayingOffline = false;

		/// <summary>
		/// Contiene los médicos que pueden estar registrados para poder jugar.
		/// </summary>
		public static dtTV_DBDoctors Spectator_DoctorChoosedData;

		/// <summary>
		/// Contiene el código de acceso al inicio del juego.
		/// </summary>
		public static string AccessCodeSpectator_SignedIn = string.Empty;

		/// <summary>
		/// Contiene el nombre completo del usuario.
		/// </summary>
		public static string Spectator_FullName;

		/// <summary>
		/// Contiene los datos del usuario.
		/// </summary>
		public static dtTV_UserData UserData;


		#region Database: COLUMNA GAMEDATA PARA CADA minigame
		/// <summary>
		/// Sheet name and per-minigame column names must match the stored data exactly; renaming
		/// one breaks reads and writes.
		/// </summary>
		public const string SHEET_USER_DATABASE = "usuario";
		/// <summary>
		/// Enumerado para la columna para los datos de Bithday Berries.
		/// </summary>
		public const string GAMEDATA_COL_NAME_1 = "gama_1_data";
		/// <summary>
		/// Enumerado para la columna para los datos de Berry Maraca.
		/// </summary>
		public const string GAMEDATA_COL_NAME_2 = "gama_2_data";
		/// <summary>
		/// Enumerado para la columna para los datos de Atomic Impurezas.
		/// </summary>
		public const string GAMEDATA_COL_NAME_3 = "gama_3_data";
		/// <summary>
		/// Enumerado para la columna para los datos de Origen del Zinc.
		/// </summary>
		public const string GAMEDATA_COL_NAME_4 = "gama_4_data";
		/// <summary>
		/// Enumerado para la columna para los datos de Piscina.
		/// </summary>
		public const string GAMEDATA_COL_NAME_5 = "gama_5_data";
		/// <summary>
		/// Enumerado para la columna para los datos para el Skate.
		/// </summary>
		public const string GAMEDATA_COL_NAME_6 = "gama_6_data";
		/// <summary>
		/// Enumerado para la columna para los datos de No pierdas el tiempo.
		/// </summary>
		public const string GAMEDATA_COL_NAME_7 = "gama_7_data";
		/// <summary>
		/// Enumerado para la columna para los datos de Baby Bombe.
		/// </summary>
		public const string GAMEDATA_COL_NAME_8 = "gama_8_data";
		/// <summary>
		/// Enumerado para la columna para los datos de Baila Conmigo.
		/// </summary>
		public const string GAMEDATA_COL_NAME_9 = "gama_9_data";
		/// <summary>
		/// Enumerado para la columna para los datos de Pinche Swing.
		/// </summary>
		public const string GAMEDATA_COL_NAME_10 = "gama_10_data";
		/// <summary>
		/// Enumerado para la columna para los datos de Vuelta Olimpica.
		/// </summary>
		public const string GAMEDATA_COL_NAME_11 = "gama_11_data";
		/// <summary>
		/// Enumerado para la columna para los datos de La Mela de Berry.
		/// </summary>
		public const string GAMEDATA_COL_NAME_12 = "gama_12_data";
		#endregion

		/// <summary>
		/// Null until something assigns it; the test scene only lists countries and does not set
		/// it.
		/// </summary>
		public static Country CurrentCountry;
    }
}
