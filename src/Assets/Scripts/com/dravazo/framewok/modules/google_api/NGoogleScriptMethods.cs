/*
 * Names the remote script operations as string constants, each value spelled exactly like its
 * constant; every one also names a public method of the spreadsheet class in this module.
 */
namespace Assets.Scripts.com.dravazo.framewok.modules.google_api
{
	public class NGoogleScriptMethods
	{
		public const string GetWholeSpreadsheet = "GetWholeSpreadsheet";
		public const string AppendNewRow = "AppendNewRow";

		public const string SignIn = "SignIn";

		public const string ValidateCredentials = "ValidateCredentials";

		public const string GetSingleDataAt = "GetSingleDataAt";
		public const string SetSingleDataAt = "SetSingleDataAt";

		public const string GetMultipleDataAt = "GetMultipleDataAt";
		public const string SetMultipleDataAt = "SetMultipleDataAt";


	}
}
