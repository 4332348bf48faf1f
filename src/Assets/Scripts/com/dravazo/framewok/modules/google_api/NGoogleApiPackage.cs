/*
 * Wraps a remote script endpoint as an application module. It stores the service URL, creates its
 * request system in Initialize, and hands itself to each spreadsheet it creates so they can reach
 * both. Update and Free are forwarded to that request system, which is null until Initialize runs
 * and again after Free, so Initialize must come first. The focus, pause, quit and scene hooks do
 * nothing here.
 */
using System;
using Assets.Scripts.com.dravazo.framework.modules;
using Assets.Scripts.com.dravazo.framewok.core.events;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;

namespace Assets.Scripts.com.dravazo.framewok.modules.google_api
{
	public class NGoogleApiPackage : IModule
	{
		private string mWebServiceUrl;
		private NGoogle_WebRequestSystem mWebRequestSystem;

		public NGoogleApiPackage( string webServiceUrl ) : base()
		{
			mWebServiceUrl = webServiceUrl;
		}

		public string WebServiceUrl {
			get {
				return this.mWebServiceUrl;
			}
		}

		public NGoogle_WebRequestSystem WebRequestSystem {
			get {
				return this.mWebRequestSystem;
			}
		}

		public override void Initialize (EnumNModuleType moduleType)
		{
			base.Initialize(moduleType);
			mWebRequestSystem = new NGoogle_WebRequestSystem( this );
		}

		/// <summary>
		/// The spreadsheet is returned at once; whether it connected is known only when `result` is
		/// invoked later.
		/// </summary>
		public NGoogle_Spreadsheet ConnectWithSpreadsheet( string spreadsheetId, string currentSheetName, string password, Action<bool> result )
		{
			var spreadsheet = new NGoogle_Spreadsheet( this, spreadsheetId, currentSheetName );
			spreadsheet.Connect( password, result );
			return spreadsheet;
		}

		public override void OnApplicationFocus (NApplicationFocusEvent focusStatus)
		{
			
		}

		public override void OnApplicationPause (NApplicationPauseEvent pauseStatus)
		{
			
		}

		public override void OnApplicationQuit ()
		{
			
		}

		public override void OnChangeScene (EnumNSceneEvents sceneEvents, dtSceneManagerArguments arguments)
		{
			
		}

		public override void Update (float dt)
		{
			mWebRequestSystem.Update( dt );
		}

		public override void Free ()
		{
			mWebRequestSystem.Free();
			mWebRequestSystem = null;
		}

	}
}
