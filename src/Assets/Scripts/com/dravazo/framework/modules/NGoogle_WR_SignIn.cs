/*
 * Checks a user name and password against a named sheet and reports the user name together with
 * whether sign-in succeeded. The credentials URL is built for the given sheet rather than taken
 * from the spreadsheet's stored one. The result is true only when the transport succeeded and the
 * reply parses as true.
 */
using System;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;

namespace Assets.Scripts.com.dravazo.framework.modules
{
    public class NGoogle_WR_SignIn : NGoogle_WR_SendGenericRequest
    {
        #region privateFields

        private Action<string, bool> mResponse;
        /// <summary>
        /// Kept so the callback can say which user the result belongs to.
        /// </summary>
        private string mUserName;

        #endregion // privateFields

        #region constructor

        public NGoogle_WR_SignIn(NGoogle_Spreadsheet spreadsheet, string sheetName, string userName, string password, Action<string, bool> response)
            : base(spreadsheet)
        {
            mResponse = response;
            mUserName = userName;

            // beware this credentials are not storageable, so its better not to expose it here

            string partialURL = mSpreadsheet.CreateCredentialUrl(sheetName);
            // A null name or password is sent as an empty value; the password travels in the query
            // string.
            string tempURL = partialURL +
                                    "&userName=" + Uri.EscapeDataString(userName ?? string.Empty) +
                                    "&userPassword=" + Uri.EscapeDataString(password ?? string.Empty) +
                                    "&action=SignIn";

            PreInitialize(tempURL, OnResponseCallback);
        }

        #endregion // constructor

        #region privateMethods

        private void OnResponseCallback(bool databaseResponseCorrectly, string wwwResponseText)
        {
            bool result = false;

            // Three failure paths all end in false: transport failure, which the base class has
            // already logged; a reply that is neither true nor false; and a reply of false.
            if (databaseResponseCorrectly)
            {
                bool parsedCorrectly = bool.TryParse(wwwResponseText, out result);

                if (parsedCorrectly)
                {
                    if (!result)
                    {
                        result = false;
                        WrapperReference.LogWarning("NGoogle_WR_SignIn::OnResponseCallback> Incorrect password",
                                ", try log in again.");
                    }
                    else
                    {
                        WrapperReference.Log("NGoogle_WR_SignIn::OnResponseCallback> SignIn succesfully!.");
                    }
                }
                else
                {
                    result = false;
                    WrapperReference.Log("NGoogle_WR_SignIn::OnResponseCallback> A error occured.");
                }
            }
            else
            {
                result = false;
            }

            if (mResponse != null)
                mResponse(mUserName, result);
        }

        #endregion privateMethods

    }
}
