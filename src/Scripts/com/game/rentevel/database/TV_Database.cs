/*
 * Puts every game call to the spreadsheet web service behind one static instance. Initialize
 * builds it once, reading the url, spreadsheet id, password and mail host from an XML resource and
 * starting the framework's web module. Connect then opens the spreadsheet and reports to the
 * handler given to Initialize. Each call checks ConnectionStatus: in Persistence mode it answers
 * from NPersistence_Manager's saved data, or reports failure for what only the service keeps,
 * through the same callback. Otherwise it sends a request object built on the spreadsheet that
 * Connect set.
 */
using System;
using System.Xml;
using Assets.Scripts.com.dravazo.framework.modules;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using Assets.Scripts.com.dravazo.framewok.utils;
using Scripts.com.game.rentevel.data;
using Scripts.com.game.rentevel.database.game_data;
using Scripts.com.game.rentevel.database.request;
using Scripts.com.game.rentevel.persistence;
using Scripts.com.game.trivia_engine.configuration;

namespace Scripts.com.game.rentevel.database
{
    /// <summary>
    /// The game's one door to its web service, a spreadsheet reached through the framework's Google
    /// module. Each DB_ call sends its TV_WR_ request; when the loader found no service
    /// (ConnectionStatus Persistence) it answers from the saved data instead, through the same
    /// callback.
    /// </summary>
    public class TV_Database
    {
        #region PRIVATE_MEMBERS
        /// <summary>
        /// Holds the web service's url, spreadsheet id and password.
        /// </summary>
        private const string M_SETTINGS_PATH = "/settings/tv_database.xml";
        /// <summary>
        /// The sheet named when the spreadsheet is first connected.
        /// </summary>
        private const string M_DEFAULT_SHEET = "configuracion";

        /// <summary>
        /// Stays null until Initialize, so Instance returns null before the loader runs.
        /// </summary>
        private static TV_Database M_Instance = null;

        private string mWebServiceUrl;
        private string mSpreadsheetId;
        private string mPassword;

        private NGoogleApiPackage mGoogleApi;
        private NGoogle_Spreadsheet mSpreadsheet;
        private TV_DatabaseGameData mGameData;
        private Action<bool> mOnConnected;
        #endregion PRIVATE_MEMBERS

        #region CONSTRUCTORS
        private TV_Database()
        {
            // Each of url, ssid, pass and smtp must exist under tv_database; a missing node makes
            // SelectSingleNode return null and InnerText throw, so construction fails.
            XmlDocument settings = WrapperReference.ResourceManager.LoadXml(M_SETTINGS_PATH);
            mWebServiceUrl  = settings.SelectSingleNode("tv_database/url").InnerText;
            mSpreadsheetId  = settings.SelectSingleNode("tv_database/ssid").InnerText;
            mPassword       = settings.SelectSingleNode("tv_database/pass").InnerText;
            // A global mail host is set as a side effect of building the instance.
            NCommon.SMTP_HOST = settings.SelectSingleNode("tv_database/smtp").InnerText;

            // Created here with a back reference, and replaced on every DB_GetGameData call.
            mGameData = new TV_DatabaseGameData(this);
            mGoogleApi = WrapperReference.ModuleManager.InitializeModule<NGoogleApiPackage>(EnumNModuleType.GoogleApi, mWebServiceUrl);
        }
        #endregion CONSTRUCTORS

        #region PROPERTIES
        public static TV_Database Instance
        {
            get { return M_Instance; }
        }

        public TV_DatabaseGameData GameData
        {
            get { return mGameData; }
        }

        private static bool IsPersistence
        {
            // The setting is read on every call, so a change of status takes effect on the next
            // request.
            get { return TV_StaticSettings.ConnectionStatus == EnumTV_ConnectionStatus.Persistence; }
        }
        #endregion PROPERTIES

        #region CONNECTION
        /// <summary>
        /// Creates the shared instance on first call; every call replaces the connection handler.
        /// </summary>
        public static TV_Database Initialize(Action<bool> onConnected)
        {
            // For example, a second call with a new handler keeps the instance and its connection
            // and only swaps the handler.
            if (M_Instance == null)
            {
                M_Instance = new TV_Database();
            }

            M_Instance.mOnConnected = onConnected;
            return M_Instance;
        }

        /// <summary>
        /// Validates the credentials; the result reaches the connection handler. Once connected,
        /// a new call reports true at once.
        /// </summary>
        public void Connect()
        {
            // The first call creates the spreadsheet object on the default sheet; later calls only
            // re-check the password on the same object.
            if (mSpreadsheet == null)
            {
                mSpreadsheet = mGoogleApi.ConnectWithSpreadsheet(mSpreadsheetId, M_DEFAULT_SHEET, mPassword, OnConnectionHandler);
            }
            else
            {
                mSpreadsheet.Connect(mPassword, OnConnectionHandler);
            }
        }

        /// <summary>
        /// Swaps the handler without touching the instance or the connection.
        /// </summary>
        public void OverrideConnectionDelegate(Action<bool> onConnected)
        {
            mOnConnected = onConnected;
        }

        private void OnConnectionHandler(bool isConnected)
        {
            WrapperReference.Log("TV_Database::OnConnectionHandler> Connected: " + isConnected);
            // With no handler the result is only logged.
            if (mOnConnected != null)
            {
                mOnConnected(isConnected);
            }
        }

        private void Send(NGoogle_WR_SendGenericRequest request)
        {
            // Every online request goes through the module's web request system, and the request
            // object carries the caller's callback.
            mGoogleApi.WebRequestSystem.CustomRequestToBD(request);
        }
        #endregion CONNECTION

        #region LOGIN
        public void SignIn(string sheetName, string userName, string password, Action<string, bool> onSignedIn)
        {
            // Sign-in is checked against the saved general data instead of the service.
            if (IsPersistence)
                NPersistence_Manager.Instance.General.SignIn(userName, password, onSignedIn);
            else
                mSpreadsheet.SignIn(sheetName, userName, password, onSignedIn);
        }

        public void DB_SpectatorSignIn(string sheetName, string accessCode, Action<bool, NDynamicObject> response)
        {
            if (IsPersistence)
                NPersistence_Manager.Instance.General.DB_SpectatorSignIn(sheetName, accessCode, response);
            else
                Send(new TV_WR_SpectatorLogin(mSpreadsheet, sheetName, accessCode, response));
        }

        public void DB_GetInitConfiguration(string userName, string userTable, Action<bool, dtTV_InitialConfiguration, dtTV_UserData> response)
        {
            if (IsPersistence)
                NPersistence_Manager.Instance.General.DB_GetInitConfiguration(userName, userTable, response);
            else
                Send(new TV_WR_GetInitConfiguration(mSpreadsheet, userName, userTable, response));
        }

        /// <summary>
        /// Reads the game data of the user who signs in; the previous user's progress is dropped.
        /// </summary>
        public void DB_GetGameData(string sheetName, string userName, Action<bool, NDynamicObject> response)
        {
            // Replaced before the request, so a failed or empty reply still leaves a fresh, empty
            // game data object.
            mGameData = new TV_DatabaseGameData(this);
            if (IsPersistence)
                NPersistence_Manager.Instance.General.DB_GetGameData(sheetName, userName, response);
            else
                Send(new TV_WR_GetGameData(mSpreadsheet, sheetName, userName, response));
        }

        public void DB_Spectator_GetAllDoctors(string sheetName, Action<bool, NDynamicObject> response)
        {
            if (IsPersistence)
                NPersistence_Manager.Instance.General.DB_Spectator_GetAllDoctors(sheetName, response);
            else
                Send(new TV_WR_GetAllDoctors(mSpreadsheet, sheetName, response));
        }
        #endregion LOGIN

        #region GAME
        public void DB_GetQuestionsAndAnswers(EnumTV_Spectrum spectrum, string sheetName, int difficultyGroup, Action<dtTV_QuestionGroup> response)
        {
            // In Persistence mode the spectrum is not passed; questions come from the sheet and
            // difficulty group only.
            if (IsPersistence)
                NPersistence_Manager.Instance.General.DB_GetQuestionsAndAnswers(sheetName, difficultyGroup, response);
            else
                Send(new TV_WR_GetQuestionsAndAnswers(mSpreadsheet, spectrum, sheetName, difficultyGroup, response));
        }

        /// <summary>
        /// The service ranks by category only; countryId is not sent.
        /// </summary>
        public void DB_GetHighscore(string sheetDoctors, string sheetUsers, string userCategory, int countryId, Action<bool, dtTV_DBUserScore[]> response)
        {
            if (IsPersistence)
                NPersistence_Manager.Instance.General.DB_GetHighscore(sheetDoctors, sheetUsers, userCategory, response);
            else
                Send(new TV_WR_GetHighscore(mSpreadsheet, sheetDoctors, sheetUsers, userCategory, response));
        }

        public void DB_SaveGameData(string sheetName, string userName, string columnName, int totalScore, string gameData, Action<bool> response)
        {
            if (IsPersistence)
            {
                // General is a struct: the changed copy is stored back before the caller hears of
                // it, and before the Save that DB_SaveGameData runs after its callback.
                NPersistence_General general = NPersistence_Manager.Instance.General;
                // The callback writes back the local copy captured here, so changes made inside
                // DB_SaveGameData are kept.
                general.DB_SaveGameData(sheetName, userName, columnName, totalScore, gameData, (bool saved) =>
                {
                    NPersistence_Manager.Instance.General = general;
                    if (response != null)
                        response(saved);
                });
            }
            else
            {
                // The online path passes the caller's response straight to the request.
                Send(new TV_WR_SaveGameData(mSpreadsheet, sheetName, userName, columnName, totalScore, gameData, response));
            }
        }
        #endregion GAME

        #region OFFLINE_DOWNLOAD
        // These fill the save file; with no service there is nothing to download.
        public void DB_GetAllDoctors_Offline(string sheet, Action<bool, NDynamicObject> response)
        {
            // In Persistence mode the response runs at once, before the method returns, with false
            // and null data, so callers must accept null.
            if (IsPersistence)
                response(false, null);
            else
                Send(new TV_WR_GetAllDoctors_Offline(mSpreadsheet, sheet, response));
        }

        public void DB_GetSpectators_Offline(string sheet, Action<bool, NDynamicObject> response)
        {
            if (IsPersistence)
                response(false, null);
            else
                Send(new TV_WR_GetSpectator_Offline(mSpreadsheet, sheet, response));
        }

        public void DB_GetInitConfiguration_Offline(string sheet, Action<bool, NDynamicObject> response)
        {
            if (IsPersistence)
                response(false, null);
            else
                Send(new TV_WR_GetInitConfiguration_Offline(mSpreadsheet, sheet, response));
        }

        public void DB_GetUserData_Offline(string userName, Action<bool, NDynamicObject> response)
        {
            if (IsPersistence)
                response(false, null);
            else
                Send(new TV_WR_GetUserData_Offline(mSpreadsheet, userName, response));
        }
        #endregion OFFLINE_DOWNLOAD

        #region SESSIONS_AND_NOTIFICATIONS
        // Only the service keeps these; in Persistence mode each reports failure.
        public void DB_ActiveSessionLogin(int idDoctor, string accessCode, string userType, Action<bool> response)
        {
            // In Persistence mode false is reported at once, so session calls never wait on a
            // reply.
            if (IsPersistence)
                response(false);
            else
                Send(new TV_WR_ActiveSessionLogin(mSpreadsheet, idDoctor, accessCode, userType, response));
        }

        public void DB_ActiveSessionGame(int idDoctor, string accessCode, int spectrum, int level, Action<bool> response)
        {
            if (IsPersistence)
                response(false);
            else
                Send(new TV_WR_ActiveSessionGame(mSpreadsheet, idDoctor, accessCode, spectrum, level, response));
        }

        public void DB_RemoveSession(int idDoctor, Action<bool> response)
        {
            if (IsPersistence)
                response(false);
            else
                Send(new TV_WR_RemoveSession(mSpreadsheet, idDoctor, response));
        }

        public void DB_InsertToScoreHistory(int idDoctor, int spectrum, int gameLevelType, int score, int stars)
        {
            // No callback is taken: online the score is sent, and in Persistence mode nothing is
            // recorded.
            if (!IsPersistence)
                Send(new TV_WR_InsertToScoreHistory(mSpreadsheet, idDoctor, spectrum, gameLevelType, score, stars));
        }

        public void DB_GetNotificationsByDoctor(int idDoctor, int maxCount, Action<bool, dtTV_DBNotification[]> response)
        {
            // In Persistence mode the response gets a null array, not an empty one.
            if (IsPersistence)
                response(false, null);
            else
                Send(new TV_WR_GetNotificationsByDoctor(mSpreadsheet, idDoctor, maxCount, response));
        }

        public void DB_GetNotSeenNotificationsNumber(int idDoctor, Action<bool, dtTV_DBNotSeenNotif[]> response)
        {
            if (IsPersistence)
                response(false, null);
            else
                Send(new TV_WR_GetNotSeenNotificationsNumber(mSpreadsheet, idDoctor, response));
        }

        public void DB_SetSeenNotification(int idNotification)
        {
            // The seen mark is sent without a reply; in Persistence mode nothing happens.
            if (!IsPersistence)
                Send(new TV_WR_SetSeenNotification(mSpreadsheet, idNotification));
        }
        #endregion SESSIONS_AND_NOTIFICATIONS
    }
}
