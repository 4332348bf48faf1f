/*
 * Names of the server actions for the trivia spreadsheet service, kept as string constants. Each
 * value is the constant's name with a TV_ prefix; GetHighscore maps to TV_GetHighScore, with a
 * capital S. The same strings appear as the action= parameter that the request classes build.
 */
namespace Scripts.com.game.rentevel.database.data
{
    public class EnumTV_DatabaseMethods
    {
        public const string GetQuestionsAndAnswers          = "TV_GetQuestionsAndAnswers";
        public const string GetInitConfiguration            = "TV_GetInitConfiguration";
        public const string SaveGameData                    = "TV_SaveGameData";
        public const string SaveBatchGameData               = "TV_SaveBatchGameData";
        public const string GetGameData                     = "TV_GetGameData";
        public const string GetHighscore                    = "TV_GetHighScore";
        public const string LoginSpectator                  = "TV_LoginSpectator";
        public const string GetAllDoctors                   = "TV_GetAllDoctors";
        public const string GetAllDoctors_Offline           = "TV_GetAllDoctors_Offline";
        public const string GetSpectators_Offline           = "TV_GetSpectators_Offline";
        public const string GetInitConfiguration_Offline    = "TV_GetInitConfiguration_Offline";
        public const string GetUserData_Offline             = "TV_GetUserData_Offline";
        public const string GetWholeDatabase                = "TV_GetWholeDatabase";
    }
}
