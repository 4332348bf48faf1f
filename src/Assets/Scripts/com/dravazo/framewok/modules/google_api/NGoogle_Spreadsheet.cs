/*
 * Gives one handle on a remote spreadsheet: it remembers the spreadsheet id, current sheet and
 * password, and sends every operation through the owning package's request system, passing itself
 * along. Connect validates the password against the service and tracks the outcome in two flags,
 * so a handle is idle, validating or connected, and callbacks gather while a validation is
 * pending.
 */
using System;
using UnityEngine;
using Assets.Scripts.com.dravazo.framework.core.kernel;
using Assets.Scripts.com.dravazo.framewok.core;


namespace Assets.Scripts.com.dravazo.framewok.modules.google_api
{
	public class NGoogle_Spreadsheet
	{
		private const Single MaxWaitTime = 10F;
		private NGoogleApiPackage mPackage;
		private string mCredentialsUrl;
		private string mSpreadsheetId;
		private string mDefaultSheetName;
		private string mPasswordBD;
		/// <summary>
		/// Set only from a validation reply; once true, Connect no longer contacts the service.
		/// </summary>
		private bool mConnectedSuccesfully;
		/// <summary>
		/// True from sending a Connect validation until its reply; while set, further Connect calls
		/// add their callbacks instead of sending another request.
		/// </summary>
		private bool mValidatingCredentials;
		private Action<bool> mOnConnectedCallback;

		public NGoogle_Spreadsheet( NGoogleApiPackage package, string spreadsheetId, string defaultSheetName )
		{
			mPackage = package;

			mSpreadsheetId = spreadsheetId;
			mCredentialsUrl = string.Empty;
			mPasswordBD = string.Empty;
			mConnectedSuccesfully = false;
			mValidatingCredentials = false;
			// Runs after the password is set to empty, so the first credentials URL carries an
			// empty pass value.
			ChangeDefaultSheet( defaultSheetName );
		}

		public string DefaultSheetName {
			get {
				return mDefaultSheetName;
			}
		}

		internal string CredentialsUrl {
			get {
				return mCredentialsUrl;
			}
		}

		internal NGoogleApiPackage Package 
		{
			get {
				return mPackage;
			}
		}

		/// <summary>
		/// Values are concatenated without escaping; for example a service URL U, id abc, sheet S1
		/// and password p give U?ssid=abc&amp;sheet=S1&amp;pass=p.
		/// </summary>
		internal string CreateCredentialUrl()
		{
			string url = mPackage.WebServiceUrl + "?ssid=" + mSpreadsheetId + "&sheet=" + mDefaultSheetName + "&pass=" + mPasswordBD;
			return url;
		}

		internal string CreateCredentialUrl( string sheetName )
		{
			string url = mPackage.WebServiceUrl + "?ssid=" + mSpreadsheetId + "&sheet=" + sheetName + "&pass=" + mPasswordBD;
			return url;
		}

		/// <summary>
		/// Only one validation runs at a time; a call while still validating gets that validation's
		/// result, and a call while connected reports true without contacting the service.
		/// </summary>
		internal void Connect( string password, Action<bool> onConnectedCallback )
		{
			if ( !mConnectedSuccesfully && !mValidatingCredentials )
			{
				mValidatingCredentials = true;
				mPasswordBD = password;
				mOnConnectedCallback = onConnectedCallback;
				mPackage.WebRequestSystem.ValidateCredentials( this, mSpreadsheetId, mDefaultSheetName, mPasswordBD, ( bool connectedSuccessfully )=> {
					mValidatingCredentials = false;
					mConnectedSuccesfully = connectedSuccessfully;
					if ( connectedSuccessfully )
					{
						// Rebuilt here because the password only became known in this Connect
						// call.
						mCredentialsUrl = CreateCredentialUrl();
						if ( mOnConnectedCallback != null )
							mOnConnectedCallback( true );
						// Cleared after invoking, so callbacks gathered for this validation fire
						// once.
						mOnConnectedCallback = null;
					}
					else
					{
						// The rejected password is dropped and both flags end false, so the next
						// Connect sends a new validation.
						mPasswordBD = string.Empty;
						if ( mOnConnectedCallback != null )
							mOnConnectedCallback( false );
						mOnConnectedCallback = null;
					}
				});
			}
			else if ( mValidatingCredentials )
			{
				// Delegate combination: every waiter gets the same result when the reply arrives;
				// if the first caller passed null, this simply becomes the stored callback.
				mOnConnectedCallback += onConnectedCallback;
			}
			else
			{
				WrapperReference.Log("NGoogle_Spreadsheet::Connect> Already connected.");
				if ( onConnectedCallback != null )
					onConnectedCallback( true );
			}
		}

		/// <summary>
		/// Sends the stored password, which is empty before a successful Connect, and leaves both
		/// connection flags untouched.
		/// </summary>
		public void ValidateCredentials( Action<bool> onValidateCredentials )
		{
			mPackage.WebRequestSystem.ValidateCredentials( this, mSpreadsheetId, mDefaultSheetName, mPasswordBD, onValidateCredentials );
		}

		public void SignIn( string sheetName, string userName, string password, Action<string, bool> onSignedIn )
		{
			mPackage.WebRequestSystem.SignIn( this, sheetName, userName, password, onSignedIn );
		}

		/// <summary>
		/// Uses the current password and does not reset the flags, so a connected handle stays
		/// marked connected for the new sheet.
		/// </summary>
		public void ChangeDefaultSheet( string defaultSheetName )
		{
			mDefaultSheetName = defaultSheetName;
			mCredentialsUrl = CreateCredentialUrl( mDefaultSheetName );
		}

		public void GetWholeSpreadsheet( Action<bool, string[,]> onGetWholeSpreadsheetCallback )
		{
			mPackage.WebRequestSystem.GetWholeSpreadsheet( this, onGetWholeSpreadsheetCallback );
		}

		public void AppendNewRow( Action<bool> onAppendNewRowCallback, params string[] parameters )
		{
			mPackage.WebRequestSystem.AppendNewRow( this, onAppendNewRowCallback, parameters );
		}

		/// <summary>
		/// Takes the callback first, but hands column and row first and the callback last to the
		/// request system.
		/// </summary>
		public void GetSingleDataAt( Action<bool,string> onAppendNewRowCallback,int column,int row)
		{
			mPackage.WebRequestSystem.GetSingleDataAt( this, column, row, onAppendNewRowCallback );
		}
		public void GetMultipleDataAt( Action<bool, string[,]> callback, int column, int row,int columnCount,int rowCount )
		{
			mPackage.WebRequestSystem.GetMultipleDataAt( this, column, row, columnCount,rowCount, callback );
		}

		public void SetSingleDataAt( Action<bool> callback, int column, int row,string value)
		{
			mPackage.WebRequestSystem.SetSingleDataAt( this, column, row, value, callback );
		}

		public void SetMultipleDataAt( Action<bool> callback, int column, int row, int columnCount,int rowCount,string[,] data )
		{
			mPackage.WebRequestSystem.SetMultipleDataAt( this, column, row, columnCount, rowCount,data, callback );
		}
	}
}
