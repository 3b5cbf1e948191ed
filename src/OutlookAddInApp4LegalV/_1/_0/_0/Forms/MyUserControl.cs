/*
 * Hosts the add-in's web task pane inside Outlook and bridges that page to .NET code. When
 * HelperModule.isWebView2Supported returns true the page runs in a WebView2 control; otherwise it
 * runs in a WinForms WebBrowser (Internet Explorer) control. The constructor picks one engine,
 * sets the engine flags and the static browser fields, and navigates to the configured server
 * address joined to the pane path. WebView2 pages reach a DomManipulationDotnetInterop registered
 * as the host object "dotnet", while WebBrowser pages reach the nested ScriptManager, which
 * forwards to that same interop class. Navigation handlers copy theme, language, credential and
 * option values from the XML files into the page's localStorage, and static trigger methods let
 * other add-in code call page JavaScript functions in whichever browser exists.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Script.Serialization;
using System.Security.Permissions;
using System.Dynamic;
using Outlook = Microsoft.Office.Interop.Outlook;
using OutlookAddInApp4LegalV._1._0._0.Model.SetupClasses;
using System.Threading;
using Microsoft.Web.WebView2.WinForms;
using System.IO;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Microsoft.Office.Tools.Ribbon;
using OutlookAddInApp4LegalV._1._0._0.Forms;

namespace OutlookAddInApp4LegalV._1._0._0.Forms
{
	/// <summary>
	/// Demands full trust and is COM-visible. The browser fields and engine flags below are static
	/// and shared by every instance, so constructing a second control replaces the browser that the
	/// static trigger methods talk to.
	/// </summary>
	[PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
	[ComVisible(true)]
	public class MyUserControl : UserControl
	{
		

		/// <summary>
		/// Object given to the WebBrowser as ObjectForScripting, so the page calls these methods
		/// through window.external, which COM visibility makes possible. Script calls them by name,
		/// so renaming any of them, odd spellings included, breaks the page. Nearly every method
		/// creates a fresh DomManipulationDotnetInterop and returns its result unchanged, so
		/// nothing kept on an interop instance survives from one call to the next.
		/// </summary>
		[ComVisible(true)]
		public class ScriptManager
		{
			/// <summary>
			/// Owning control; only MethodScriptGetLoginData uses it.
			/// </summary>
			private MyUserControl userControl;

			/// <summary>
			/// Starts true, and nothing in this class changes it.
			/// </summary>
			public bool isBackEndObjHosted = true;

			public ScriptManager(MyUserControl form)
			{
				this.userControl = form;
			}

			public string MethodScriptGetEmailContent()
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.getEmailContent();
			}
			
			public string MethodScriptGetOpenEmailContent()
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.getOpenEmailContent();
			}
			
			public string MethodScriptGetEmailAttachments()
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.getEmailAttachmentsFromDirectory();
			}
			
			public bool MethodScriptIsReplyOrComposeEmail()
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.isReplyOrComposeEmail();
			}
			
			public string MethodScriptGetCurrentUserInfo()
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.GetCurrentUserInfo();
			}
			
			public void MethodScriptSetOutlookTheme(string newTheme)
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				dotnetInterop.setOutlookTheme(newTheme);
			}

			public void MethodScriptSetThemeVersion(string themeVersion)
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				dotnetInterop.setThemeVersion(themeVersion);
			}

			public void MethodScriptSetThemeObject(string themeObj)
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				dotnetInterop.setThemeObject(themeObj);
			}

			public void MethodScriptSetSavedTimer(string timerValue)
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				dotnetInterop.setSavedTimer(timerValue);
			}
			
			public string MethodScriptGetActivitiesComposeEmail()
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.getActivitiesComposeEmail();
			}
			
			public void MethodScriptCloseTaskPane()
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				dotnetInterop.closeTaskPane();
			}

			public void MethodScriptAccessContacts()
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				dotnetInterop.AccessContacts();
			}

			/// <summary>
			/// Reads the interop's static step counter directly, so the page can poll contact-sync
			/// progress without creating an interop instance.
			/// </summary>
			public int MethodScriptSyncContactsStepNumber()
			{
				return DomManipulationDotnetInterop.stepSyncNumber;
			}
			
			/// <summary>
			/// Lets the page ask for the current step to be pushed back into it. The outer trigger
			/// only acts when the WebBrowser exists.
			/// </summary>
			public void MethodScriptSyncContactsStepNumberTry()
			{
				handleSyncContactStepOverBackEndTrigger();
			}
			
			public string MethodScriptSyncContactsRunningState()
			{
				return DomManipulationDotnetInterop.syncContactsRunningStateMsg;
			}
			
			public string MethodScriptSyncContactsUpdateMessage()
			{
				return DomManipulationDotnetInterop.syncContactsUpdateResponse;
			}
			
			public string MethodScriptGetAppVersion()
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.getAppVersion();
			}
			
			/// <summary>
			/// emailType is passed through unchanged, null included. The other emailType parameters
			/// below work the same way.
			/// </summary>
			public string MethodScriptDeleteAllActivities(string emailType = null)
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.deleteAllActivities(emailType);
			}
			
			/// <summary>
			/// The file name and base64 text go to the interop untouched, and this method adds no
			/// checks of its own.
			/// </summary>
			public string MethodScriptAddAttachmentFromFile(string fileName, string fileBase64)
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.AddAttachmentFromFile(fileName, fileBase64);
			}

			public string MethodScriptGetAppNewVersion()
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.getAppNewVersion();
			}

			public string MethodScriptUploadEmailAttachments(string data)
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.uploadEmailAttachments(data);
			}

			public string MethodScriptGetZipLoggersFile(string clientLogs)
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.zipLoggersFile(clientLogs);
			}

			public string MethodScriptGetZipLoggersFileToBlob(string clientLogs)
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.zipLoggersFileToBlob(clientLogs);
			}

			public string MethodScriptGetSelectedTextFromEmail()
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.getSelectedTextFromEmail();
			}
			
			public void MethodScriptTagEmail(string data, string emailType = null)
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				dotnetInterop.TagEmail(data, emailType);
			}

			public void MethodScriptTagOpenEmailInThread(string data)
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				dotnetInterop.TagOpenEmailInThread(data);
			}

			/// <summary>
			/// Returns the sign-in JSON built by getLoginData, or null when signed out.
			/// </summary>
			public string MethodScriptGetLoginData()
			{
				return userControl.getLoginData();
			}

			public void MethodScriptRemoveRulesData(string ruleGuid)
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				dotnetInterop.removeRulesData(ruleGuid);
			}

			
			public string MethodScriptgGettAppPreferences()
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.getAppPreferences();
			}

			/// <summary>
			/// Makes the same interop call as MethodScriptGetEmailContent, under a second name.
			/// </summary>
			public string MethodScriptGetEmailContentA()
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.getEmailContent();
			}

			public void MethodScriptGetParamsFromReactJs(string page)
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				dotnetInterop.getParamsFromReactJs(page);
			}

			public void MethodScriptOpenSSoLoginScreen(string url)
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				dotnetInterop.openSSoLoginScreen(url);
			}
			
			public string MethodScriptCheckForUpdates()
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.checkForUpdate();
			}

			public bool MethodScriptAddSettingsEmailRules(string newRule)
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.setRulesData(newRule);
			}

			public string MethodScriptGetSettingsEmailRules()
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.getRulesData();
			}

			public bool MethodScriptIsUpdatesAvailable()
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.isSystemUpdateAvailable();
			}

			public void MethodScriptStartDownloadingNewVersion()
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				dotnetInterop.startDownloadingNewVersion();
			}

			public void MethodScriptgSetUploadEmailAttachmentInAutoMatedRulesData(string data)
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				dotnetInterop.setUploadEmailAttachmentInAutoMatedRulesData(data);
			}
                             
			public string MethodScriptGetActivities(string emailType = null)
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.getActivities(emailType);
			}

			public string MethodScriptGetLatestActivity(string emailType = null)
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.getLatestActivity(emailType);
			}

			public string MethodScriptDetActivitiesFromOpenEmail()
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.getActivitiesFromOpenEmail();
			}

			public void MethodScriptgSetAppPreferences(string data)
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				dotnetInterop.setAppPreferences(data);
			}

			public void MethodScriptgSetLanguageSelected(string lang)
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				dotnetInterop.setLanguageSelected(lang);
			}
			
			/// <summary>
			/// WebBrowser counterpart of the refresh-token web message. The JSON is parsed into a
			/// dynamic object and handed to the static setNewUserApiKey without checking its
			/// fields, and invalid JSON makes JsonConvert throw back to the calling script.
			/// </summary>
			public void MethodScriptRefreshToken(string jsonString)
			{
				dynamic responseMessageObj = JsonConvert.DeserializeObject(jsonString);
				DomManipulationDotnetInterop.setNewUserApiKey(responseMessageObj);
			}
			
			/// <summary>
			/// WebBrowser counterpart of the loggedIn-Successfully branch in
			/// webView21_WebMessageReceived. Blank input is ignored, and so is any other
			/// backEndResponse value, including a message with no backEndResponse field at all.
			/// </summary>
			public void MethodScriptgLogin(string webMessageAsJson)
			{
				if (!string.IsNullOrEmpty(webMessageAsJson) && !string.IsNullOrWhiteSpace(webMessageAsJson))
				{
					dynamic responseMessageObj = JsonConvert.DeserializeObject(webMessageAsJson);

					if (responseMessageObj.backEndResponse == "loggedIn-Successfully")
					{
						DomManipulationDotnetInterop.setLoginDataForBackEnd(responseMessageObj);
					}
				}
			}
		   
			/// <summary>
			/// Clears the session through HelperModule.logOut and then, if the WebBrowser exists,
			/// runs goToLoginPage in it. The outer class's static field is used because this nested
			/// class keeps no browser reference of its own.
			/// </summary>
			public void MethodScriptLogOut()
			{
				HelperModule.logOut();
				if (webBrowser1 != null)
				{
					webBrowser1.Document.InvokeScript("execScript", new Object[] { "goToLoginPage();", "JavaScript" });
				}
			}

			public string MethodScriptGetEmailAsAttachmentFromDirectory(string emailType = null)
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.getEmailAsAttachmentFromDirectory(emailType);
			}

			public string MethodScriptGetSelectedEmailsFromDirectory(string emailType = null)
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.getSelectedEmailsFromDirectory(emailType);
			}

			
			public string MethodScriptDeleteActivity(string activityId, string emailType = null)
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.deleteActivity(activityId, emailType);
			}

			
			/// <summary>
			/// Returns whatever the interop reports for the open attempt. The navigation filters
			/// below use the same helper for the links they block.
			/// </summary>
			public bool MethodScriptOpenURL(string url)
			{
				DomManipulationDotnetInterop dotnetInterop = new DomManipulationDotnetInterop();
				return dotnetInterop.openUrlInDefaultBrowser(url);
			}
		}


		/////////////////////////////////////////////////////
		///// Global declarations //////////////////////////
		private string hostUrl = string.Empty;
		/// <summary>
		/// Static, like webView21, so the static trigger methods can reach the live browser. A
		/// given constructor run creates only one of the two.
		/// </summary>
		private static MyBrowser webBrowser1;
		/// <summary>
		/// Assigned only when the WebView2 branch is taken. The null checks in the triggers use it
		/// to tell which engine is running.
		/// </summary>
		public static WebView2 webView21;

		/// <summary>
		/// One shared WinForms timer. Its Tick runs on the UI thread and, once doc_Click has
		/// started it, sets the click counter back to zero every 5000 ms.
		/// </summary>
		static System.Windows.Forms.Timer clickResetTimer = new System.Windows.Forms.Timer();
		private string navigateTaskPaneUrl = string.Empty;


		static private bool isLocalStorageFilled = false;
		/// <summary>
		/// Base64 of the profile image, filled by MyUserControl_Load or fillProfileImage. While it
		/// is null, the WebView2 navigation handler skips the userImagebase64 key.
		/// </summary>
		private string base64String = null;
		static string loginDataString = string.Empty;

		/// <summary>
		/// Engine flags set by the constructor. ssoLoginSucces and the multi-selection trigger
		/// branch on these rather than on null checks of the browser fields.
		/// </summary>
		static private bool isWebView2Loaded = false;
		static private bool isWebbrowserIeLoaded = false;

		private System.ComponentModel.IContainer components = null;
		
		
		
		/// <summary>
		/// url is the pane path, joined to the server address with one slash between them. The
		/// server address is read first because both branches navigate to it and IsHostPage
		/// compares against it later. In the WebView2 branch navigation is left to InitWebView, and
		/// any exception while the control is being built is logged after the config is changed.
		/// InitializeComponent runs last, so the Load handler is wired once the browser is already
		/// in Controls.
		/// </summary>
		[PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
		public MyUserControl(string url)
		{
			hostUrl = ConnectionStringProvider.GetConnectionString();
			navigateTaskPaneUrl = url;
			

			if(HelperModule.isWebView2Supported())
            {

                try
                {
					// The flags are set before the control exists, so from here on the triggers
					// treat WebView2 as the engine.
					isWebView2Loaded = true;
					isWebbrowserIeLoaded = false;
					webView21 = new Microsoft.Web.WebView2.WinForms.WebView2();
					webView21.CreationProperties = null;
					webView21.DefaultBackgroundColor = System.Drawing.Color.White;
					// Docking to fill makes the browser take the whole pane, so the fixed size
					// below only holds until layout runs.
					webView21.Dock = DockStyle.Fill;
					webView21.Location = new System.Drawing.Point(0, 0);
					webView21.Name = "webView21";
					webView21.Size = new System.Drawing.Size(150, 150);
					webView21.TabIndex = 0;
					webView21.ZoomFactor = 1D;
					// The handlers are attached before initialization, so NavigationStarting and
					// WebMessageReceived already apply to the first page that InitWebView loads.
					webView21.CoreWebView2InitializationCompleted += webView21_CoreWebView2InitializationCompleted;
					webView21.NavigationStarting += webView21_NavigationStarting;
					webView21.NavigationCompleted += webView21_NavigationCompleted;
					webView21.WebMessageReceived += webView21_WebMessageReceived;
					webView21.ContentLoading += new EventHandler<CoreWebView2ContentLoadingEventArgs>(webView21_ContentLoading);					
					this.Controls.Add(webView21);
					// InitWebView is async void and not awaited. The constructor returns before
					// the core is ready, and failures inside InitWebView are caught and logged
					// there, not by the catch below.
					InitWebView();																												


				}
                catch (Exception e)
                {
					// Writes ie to the webView2Rendering node of the config file before the error
					// is logged.
					XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "webView2Rendering", "ie", false);
					CLogger.WriteLog(ELogLevel.ERROR, "MyUserControl -  Constructor - Exception: " + e.Message.ToString());
					CLogger.WriteLog(ELogLevel.ERROR, "MyUserControl  -  MyUserControl - Exception: " + e.StackTrace.ToString());
				}
				
			}
            else
            {
				isWebbrowserIeLoaded = true;
				isWebView2Loaded = false;

				webBrowser1 = new MyBrowser();
				webBrowser1.Dock = DockStyle.Fill;
				webBrowser1.Location = new System.Drawing.Point(0, 0);
				webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
				webBrowser1.Name = "webBrowser1";
				webBrowser1.Size = new System.Drawing.Size(200, 185);
				webBrowser1.TabIndex = 0;
				webBrowser1.DocumentCompleted += webBrowser1_DocumentCompleted;
				webBrowser1.Navigating += webBrowser1_Navigating;
				webBrowser1.Navigated += webBrowser1_Navigated;
				// Script errors raised by the page are hidden instead of showing Internet Explorer
				// error dialogs.
				webBrowser1.ScriptErrorsSuppressed = true;
				webBrowser1.ObjectForScripting = this;
				this.Controls.Add(webBrowser1);
				
					// This ScriptManager is the object in place when navigation starts, so the
					// page reaches it as window.external.
					webBrowser1.ObjectForScripting = new ScriptManager(this);
				// This path needs no host-object registration, so navigation starts at once.
				webBrowser1.Navigate(hostUrl + "/" + navigateTaskPaneUrl);
				
				
				
			}

			InitializeComponent();
		}

		/// <summary>
		/// Builds a WebView2 environment whose user data, such as cookies, cache and localStorage,
		/// lives in a folder under the local application data directory. It then waits for the
		/// core, registers the interop and only afterwards navigates. Any failure along the way is
		/// logged and leaves the pane without a page.
		/// </summary>
		async void InitWebView()
		{

            try
            {

				string userDataFolder = Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "App4LegalSoftware");
				var webView2Environment = await CoreWebView2Environment.CreateAsync(null, userDataFolder);

				var options = new CoreWebView2EnvironmentOptions("--disk-cache-size=1 ", null, null, false);
				var environment = CoreWebView2Environment.CreateAsync(null, userDataFolder);

				await webView21.EnsureCoreWebView2Async(webView2Environment);

				DomManipulationDotnetInterop DotnetInterop = new DomManipulationDotnetInterop();
				// CoreWebView2 is null until EnsureCoreWebView2Async completes, so this line must
				// follow the await. Registering before Navigate lets the first page call the
				// object as chrome.webview.hostObjects.dotnet.
				webView21.CoreWebView2.AddHostObjectToScript("dotnet", DotnetInterop);

				webView21.CoreWebView2.Navigate(hostUrl + "/" + navigateTaskPaneUrl);
			}
			catch(Exception exc)
            {
				CLogger.WriteLog(ELogLevel.ERROR, "MyUserControl -  InitWebView - Error: " + exc.Message.ToString());
				CLogger.WriteLog(ELogLevel.ERROR, "MyUserControl  -  InitWebView - Error: " + exc.StackTrace.ToString());
			}
			

			
			

		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		

		}

		/// <summary>
		/// Runs when the control is first loaded. It resolves the profile image path and stores the
		/// image as base64 for the navigation handler. The using block releases the file lock that
		/// Image.FromFile holds. A missing or unreadable file is logged and leaves base64String as
		/// it was.
		/// </summary>
		private void MyUserControl_Load(object sender, EventArgs e)
		{
			

			try
			{
				//profile image
				var localPath = SetProfileImage();
				if (!string.IsNullOrEmpty(localPath))
				{
					using (var image = Image.FromFile(localPath))
					{
						var converter = new ImageConverter();
						var binImage = (byte[])converter.ConvertTo(image, typeof(byte[]));
						base64String = Convert.ToBase64String(binImage);
					}
				}
				
			}
			catch (Exception exc)
			{
				CLogger.WriteLog(ELogLevel.ERROR, "MyUserControl_Load() (updateProfileImage) - Exception:" + exc.Message);
			}
			

		}

		/// <summary>
		/// Fetches the user record from the server and passes the parsed result to
		/// Helpers.SaveProfileImage. With a stored password it posts a form login; without one it
		/// sends a GET to the user-info endpoint. Only a response whose error field is an empty
		/// string is parsed further, and network or parse failures are logged with nothing saved.
		/// </summary>
		public void updateProfileImage()
        {
			
			try
			{
		      	string response = string.Empty;
				string password = XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "Password", true);

				if (!string.IsNullOrEmpty(password))
				{
					string email = XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "Email", true);

					// Each value is URL-encoded so that characters such as & or + in an email or
					// password stay inside their own form field. The email is sent twice, as email
					// and as userLogin.
					var postData = "email=" + System.Web.HttpUtility.UrlEncode(email);
					postData += "&password=" + System.Web.HttpUtility.UrlEncode(password);
					postData += "&lang=english";
					postData += "&userLogin=" + System.Web.HttpUtility.UrlEncode(email);

					response = Web.sendRequestToPostData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/users/login/", postData);
				}
				else
				{
					response = Web.sendRequestToGETtData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + App4Legal_API_Reference.userInfoApi);
				}


				JavaScriptSerializer js = new JavaScriptSerializer();
				string error = string.Empty;
				dynamic dictonaryResult = JsonConvert.DeserializeObject(response);
				// A response with no error field makes this line throw, so the catch logs it and
				// nothing is saved.
				error = dictonaryResult["error"].ToString();

				if (error.Equals(""))
				{
					// The raw response goes through Web.serializeJson before JavaScriptSerializer
					// maps it onto Success, and a null result is skipped.
					string json = Web.serializeJson(response);
					Success ParseResults= js.Deserialize<Success>(json);

					if (ParseResults != null)
						Helpers.SaveProfileImage(ParseResults);
				}
			}
			catch (Exception exc)
			{
				CLogger.WriteLog(ELogLevel.ERROR, "updateProfileImage() (SetUp Web Form) - Exception:" + exc.Message);
			}

		}

		/// <summary>
		/// Sets window.emailContent in the WebView2 page to an object with fixed Subject, Body and
		/// To text. The JSON is wrapped in parentheses so the script reads it as an object
		/// expression. webView21 must already be initialized.
		/// </summary>
		private async void addSelectedEmail()
		{
			dynamic data = new ExpandoObject();
			data.Subject = "Test subject";
			data.Body = "Test subject";
			data.To = "Test subject";
			string newMessage = JsonConvert.SerializeObject(data);




			await webView21.ExecuteScriptAsync("window.emailContent = (" + newMessage + ")");
			
		}
		
		private void webView21_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
		{

		}

		/// <summary>
		/// Returns the customized profile image path when that file exists, and otherwise the
		/// default image path, without checking that the default exists. The extension comes from
		/// the ImageFormat config node and falls back to png when the node is empty; a node value
		/// of jpg, for example, looks for ProfileImage.jpg under aui/images in the web resource
		/// folder. Backslashes become forward slashes. On an exception it logs and returns an empty
		/// string, which callers treat as no image.
		/// </summary>
		public string SetProfileImage()
		{
			string localPath = string.Empty;
			try
			{
				var defaultImgFormat = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "ImageFormat", false);
				if (string.IsNullOrEmpty(defaultImgFormat))
					defaultImgFormat = "png";

				var profilePathSvg = ThisAddIn.WebResourcePath.Replace("\\", "/") + @"/aui/images/ProfileImage." + defaultImgFormat;
				var defaultPathSvg = ThisAddIn.WebResourcePath.Replace("\\", "/") + @"/aui/images/defaultProfile.png";

				if (File.Exists(profilePathSvg))
					localPath = profilePathSvg;
				else
					localPath = defaultPathSvg;
			}
			catch(Exception exc)
			{
				CLogger.WriteLog(ELogLevel.ERROR, "MyUserControl -  SetProfileImage - Error: " + exc.Message.ToString());
				CLogger.WriteLog(ELogLevel.ERROR, "MyUserControl  -  SetProfileImage - Error: " + exc.StackTrace.ToString());
			}
			
			return localPath;

		}


		///handle email item selection change
		///
		public static void handleEmailItemSelectionChangeBackEndTrigger()
		{
			// Calls the page's handleEmailItemSelectionChangeBackEndTrigger in whichever browser
			// exists. The WebView2 call returns a task that is not awaited, so this method returns
			// before the script has run.
			try {
				
                if (webView21 != null)
                {
				   webView21.ExecuteScriptAsync("handleEmailItemSelectionChangeBackEndTrigger()");
                }

                if (webBrowser1 != null)
                {
					webBrowser1.Document.InvokeScript("execScript", new Object[] { "handleEmailItemSelectionChangeBackEndTrigger()", "JavaScript" });
				}
			}
			catch (Exception exc)
			{
				CLogger.WriteLog(ELogLevel.ERROR, "MyUserControl -  handleEmailItemSelectionChangeBackEndTrigger - Error: " + exc.Message.ToString());
				CLogger.WriteLog(ELogLevel.ERROR, "MyUserControl  -  handleEmailItemSelectionChangeBackEndTrigger - Error: " + exc.StackTrace.ToString());
			}


		}
		///////////////////////////////////


		///handle contacts step over
		///
		public static void handleSyncContactStepOverBackEndTrigger()
		{
			try
			{
				// The step number is passed as an integer argument: step 3, for example, becomes
				// handleSyncContactStepOverBackEndTrigger(3). Only the WebBrowser receives it.
				int currentState = DomManipulationDotnetInterop.stepSyncNumber;
				



				if (webBrowser1 != null)
				{
					webBrowser1.Document.InvokeScript("execScript", new Object[] { "handleSyncContactStepOverBackEndTrigger("+ currentState.ToString() + ")", "JavaScript" });
				}
			}
			catch (Exception exc)
			{
				CLogger.WriteLog(ELogLevel.ERROR, "MyUserControl -  handleSyncContactStepOverBackEndTrigger - Error: " + exc.Message.ToString());
				CLogger.WriteLog(ELogLevel.ERROR, "MyUserControl  -  handleSyncContactStepOverBackEndTrigger - Error: " + exc.StackTrace.ToString());
			}


		}
		///////////////////////////////////



		///start the page loader
		///
		public static void startLoaderBackEnd()
		{
			// Starts the page's loader in whichever browser exists; as in the other triggers, the
			// WebView2 call is not awaited.
			try
			{
				if (webView21 != null)
				{
					webView21.ExecuteScriptAsync("startLoaderBackEnd()");
				}

				if (webBrowser1 != null)
				{
					webBrowser1.Document.InvokeScript("execScript", new Object[] { "startLoaderBackEnd()", "JavaScript" });
				}
			}
			catch (Exception exc)
			{
				CLogger.WriteLog(ELogLevel.ERROR, "MyUserControl -  startLoaderBackEnd - Error: " + exc.Message.ToString());
				CLogger.WriteLog(ELogLevel.ERROR, "MyUserControl  -  startLoaderBackEnd - Error: " + exc.StackTrace.ToString());
			}


		}
		///////////////////////////////////


		public async void ssoLoginSucces(string data)
		{
			// Delivers SSO sign-in data to the page's ssoCallbackReponse. SerializeObject turns
			// the text into one quoted, escaped JavaScript string, so quotes or line breaks inside
			// data cannot end the call early. The engine flags, not null checks, choose the
			// browser. On error only the length of data is logged, so its contents never reach the
			// log.
			CLogger.WriteLog(ELogLevel.INFO, "MyUserControl -  ssoCallbackReponse - START: ");
			try
			{

                if (isWebView2Loaded)
                {
					CLogger.WriteLog(ELogLevel.INFO, "MyUserControl -  webView2 ");
					await webView21.ExecuteScriptAsync("ssoCallbackReponse(" + JsonConvert.SerializeObject(data) + ")");
				}

				if (isWebbrowserIeLoaded)
				{
					CLogger.WriteLog(ELogLevel.INFO, "MyUserControl -  webVwebBrowser1iew2 ");
					webBrowser1.Document.InvokeScript("execScript", new Object[] { "ssoCallbackReponse(" + JsonConvert.SerializeObject(data) + ")", "JavaScript" });
				}
			   

			}
			catch (Exception ex)
			{
				CLogger.WriteLog(ELogLevel.ERROR, "MyUserControl -  ssoCallbackReponse - Error: " + ex.Message.ToString());
				CLogger.WriteLog(ELogLevel.ERROR, "MyUserControl  -  ssoCallbackReponse - Error- Data length: " + (data == null ? 0 : data.Length).ToString());
			}
		}


		///handle Multi Email Item Selection Change
		///

		public static void handleMultiEmailItemSelectionChangeBackEndTrigger()
		{
			// Same dispatch as the single-selection trigger, but chosen by the engine flags; the
			// WebView2 call is not awaited.
			try {
				if (isWebView2Loaded)
				{
					webView21.ExecuteScriptAsync("handleMultiEmailItemSelectionChangeBackEndTrigger()");
				}

				if (isWebbrowserIeLoaded)
				{
					webBrowser1.Document.InvokeScript("execScript", new Object[] { "handleMultiEmailItemSelectionChangeBackEndTrigger()", "JavaScript" });
				}
			}
			catch (Exception e)
			{
				CLogger.WriteLog(ELogLevel.ERROR, "User control - (handleMultiEmailItemSelectionChangeBackEndTrigger) - Exception:" + e.Message.ToString());
			}

		}

		/// <summary>
		/// Handles JSON messages posted by the WebView2 page. backEndResponse selects the action:
		/// loggedIn-Successfully stores login data, logout-action clears the session and shows the
		/// login page, and refresh-token stores a new API key. Any other value, or none, does
		/// nothing, and parse errors are logged.
		/// </summary>
		private void webView21_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
		{

			try
			{

				// Source is the URI of the page that posted. Dropping messages from other origins
				// keeps them from driving login, logout or key changes.
				if (!IsHostPage(e.Source))
				{
					return;
				}

				string messageAsJson = e.WebMessageAsJson;
				if (!string.IsNullOrEmpty(messageAsJson) && !string.IsNullOrWhiteSpace(messageAsJson))
				{
					dynamic responseMessageObj = JsonConvert.DeserializeObject(messageAsJson);

					if (responseMessageObj.backEndResponse == "loggedIn-Successfully")
					{

						DomManipulationDotnetInterop.setLoginDataForBackEnd(responseMessageObj);

					}
					else if (responseMessageObj.backEndResponse == "logout-action")
					{
                        HelperModule.logOut();
                        // Runs after logOut, so the login page appears with the session already
                        // cleared.
                        webView21.ExecuteScriptAsync("goToLoginPage()");
					}
					else if (responseMessageObj.backEndResponse == "refresh-token")
					{

						DomManipulationDotnetInterop.setNewUserApiKey(responseMessageObj);

					}
				}
			}
			catch (Exception exc)
			{
				CLogger.WriteLog(ELogLevel.ERROR, "User control - (webView21_WebMessageReceived) - Exception:" + exc.Message.ToString());
			}
		}

		/// <summary>
		/// Returns true only when both strings parse as absolute URIs and share scheme, host and
		/// port, compared case-insensitively; path and query are ignored. An https page on the
		/// configured host therefore matches whatever its path, while the same host over http, or
		/// on another port, does not. An address that does not parse gives false.
		/// </summary>
		private bool IsHostPage(string uri)
		{
			Uri target;
			Uri host;
			if (!Uri.TryCreate(uri, UriKind.Absolute, out target) || !Uri.TryCreate(hostUrl, UriKind.Absolute, out host))
			{
				return false;
			}
			return Uri.Compare(target, host, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
		}

		/// <summary>
		/// Runs before each WebView2 navigation. Any target off the configured host is cancelled;
		/// of those, only http and https targets are opened in the default browser, so other
		/// schemes are simply dropped. For host pages it reads theme, language, credential and
		/// option values and writes them into localStorage through scripts that are started but not
		/// awaited.
		/// </summary>
		private void webView21_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
		{
			try
			{
				if (!IsHostPage(e.Uri))
				{
					e.Cancel = true;
					Uri external;
					if (Uri.TryCreate(e.Uri, UriKind.Absolute, out external) && (external.Scheme == Uri.UriSchemeHttp || external.Scheme == Uri.UriSchemeHttps))
					{
						new DomManipulationDotnetInterop().openUrlInDefaultBrowser(e.Uri);
					}
					return;
				}

				DomManipulationDotnetInterop DotnetInterop = new DomManipulationDotnetInterop();
				string outlookTheme = DotnetInterop.getOutlookTheme();
				string themeVersion = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "themeVersion", false);
				string themeObj = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "themeObj", false);
				string savedTimer = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "saved-timer", false);
				string email = XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "Email", true);
				string includeEmailHeaderAndTimeStamp = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "includeEmailHeaderAndTimeStamp", false);
				string includeEmailAttachmentInAutomatedRules = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "includeEmailAttachmentInAutomatedRules", false);
				string language = DotnetInterop.getLanguageSelected();
				string instanceType = XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "InstanceType", false);
				string url = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);

				if (!string.IsNullOrEmpty(url) && url != "http://" && url != "https://")
				{
					webView21.ExecuteScriptAsync("localStorage.setItem('url', " + JsonConvert.ToString(url, '\'') + ")");
				}
				else
				{
					webView21.ExecuteScriptAsync("localStorage.removeItem('url')");
				}
				webView21.ExecuteScriptAsync("localStorage.setItem('username', " + JsonConvert.ToString(email, '\'') + ")");
				webView21.ExecuteScriptAsync("localStorage.setItem('serverSelected', " + JsonConvert.ToString(instanceType, '\'') + ")");
				webView21.ExecuteScriptAsync("localStorage.setItem('language', " + JsonConvert.ToString(language, '\'') + ")");
				webView21.ExecuteScriptAsync("localStorage.setItem('auto-language', " + JsonConvert.ToString(language, '\'') + ")");
				webView21.ExecuteScriptAsync("localStorage.setItem('appTheme', " + JsonConvert.ToString(outlookTheme, '\'') + ")");
				webView21.ExecuteScriptAsync("localStorage.setItem('themeVersion', " + JsonConvert.ToString(themeVersion, '\'') + ")");
				webView21.ExecuteScriptAsync("localStorage.setItem('themeObj', " + JsonConvert.ToString(themeObj, '\'') + ")");
				webView21.ExecuteScriptAsync("localStorage.setItem('saved-timer', " + JsonConvert.ToString(savedTimer, '\'') + ")");






				// The image, user key, user id, option flags and license type are written only
				// when ThisAddIn.Stat is true. When it is false, this handler leaves any earlier
				// values in localStorage as they are.
				if (ThisAddIn.Stat)
				{
                    if (base64String != null)
                    {
						// Base64 text contains only letters, digits, +, / and =, so it can sit
						// inside the quotes without escaping. The data URL is labelled png.
						webView21.ExecuteScriptAsync("localStorage.setItem('userImagebase64', 'data:image/png;base64," + base64String + "')");
					}
					webView21.ExecuteScriptAsync("localStorage.setItem('userKey', " + JsonConvert.ToString(ThisAddIn.userKey, '\'') + ")");
					webView21.ExecuteScriptAsync("localStorage.setItem('userId', " + JsonConvert.ToString(ThisAddIn.userId, '\'') + ")");
					webView21.ExecuteScriptAsync("localStorage.setItem('includeEmailHeaderAndTimeStamp', " + JsonConvert.ToString(includeEmailHeaderAndTimeStamp, '\'') + ")");
					webView21.ExecuteScriptAsync("localStorage.setItem('includeEmailAttachmentInAutomatedRules', " + JsonConvert.ToString(includeEmailAttachmentInAutomatedRules, '\'') + ")");
					webView21.ExecuteScriptAsync("localStorage.setItem('licenseType', 'both')");
				}

			}
			catch (Exception exc)
			{
				CLogger.WriteLog(ELogLevel.ERROR, "MyUserControl -  webView21_NavigationStarting - Error: " + exc.Message.ToString());
				CLogger.WriteLog(ELogLevel.ERROR, "MyUserControl  -  webView21_NavigationStarting - Error: " + exc.StackTrace.ToString());
			}

		}

		void webView21_ContentLoading(object sender, Microsoft.Web.WebView2.Core.CoreWebView2ContentLoadingEventArgs e)
        {
			
		}

		

		void webView21_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
			

		}

		/// <summary>
		/// Does the same conversion as MyUserControl_Load but has no try block, so a missing or
		/// unreadable file throws to the caller.
		/// </summary>
		private void fillProfileImage()
        {

			//profile image
			var localPath = SetProfileImage();
			if (!string.IsNullOrEmpty(localPath))
			{
				using (var image = Image.FromFile(localPath))
				{
					var converter = new ImageConverter();
					var binImage = (byte[])converter.ConvertTo(image, typeof(byte[]));
					base64String = Convert.ToBase64String(binImage);
				}
			}
		}

		/// <summary>
		/// Static click counter. At 0, the next click on an input may move focus to the task pane;
		/// doc_Click raises it to 1 and each timer tick sets it back to 0.
		/// </summary>
		private static int counter = 0;  
		/// <summary>
		/// Click handler on the WebBrowser document. On the first click since the counter was
		/// reset, if the element under the pointer is an input whose type is not search, it pumps
		/// pending messages and focuses the custom task pane control. Every later click on such an
		/// input then focuses the element itself. All exceptions are swallowed.
		/// </summary>
		private void doc_Click(object sender, HtmlElementEventArgs e)
		{
			try
			{
				
				var el = webBrowser1?.Document?.GetElementFromPoint(e.ClientMousePosition);
                if (counter == 0)
                {
					counter++;
					if (el?.TagName?.ToLower() == "input" && el?.GetAttribute("type") != "search")
					{
                        
						// DoEvents lets queued window messages run before focus is moved.
						Application.DoEvents();
						if (ManagementRibbon.myCustomTaskPane != null)
						{
							ManagementRibbon.myCustomTaskPane?.Control?.Focus();
						}

					}
				}
                
				if (el?.TagName?.ToLower() == "input" && el?.GetAttribute("type") != "search")
				{
					el?.Focus();
				}

				//wait for 5 seconds
				if (!oneTimeClick)
				{
					// oneTimeClick belongs to the instance and is reset by
					// webBrowser1_DocumentCompleted, so this block runs once per loaded document.
					oneTimeClick = true;
					clickResetTimer.Enabled = true;
					clickResetTimer.Interval = 5000;
					clickResetTimer.Tick += new EventHandler(clickResetTimer_Tick);
				}

			}
			catch (Exception)
			{ }
		}

		private bool oneTimeClick = false;
		/// <summary>
		/// Runs on each tick, every 5000 ms, and re-opens the first-click focus step in doc_Click.
		/// </summary>
		static public void clickResetTimer_Tick(object sender, EventArgs e)
		{
			counter = 0;
		}
		


		/// <summary>
		/// Hooks doc_Click to the current document and focuses the task pane. With no document, the
		/// Click subscription throws and the empty catch swallows the error.
		/// </summary>
		private void setResetEventClickHandler()
		{
			try
			{
				var document = webBrowser1?.Document;
				document.Click += new HtmlElementEventHandler(doc_Click);

				ManagementRibbon.myCustomTaskPane?.Control?.Focus();
			}
			catch (Exception)
			{ }
		}
		/// <summary>
		/// Runs when the WebBrowser document has loaded. It resets oneTimeClick, writes the same
		/// localStorage keys as the WebView2 path, clears most of them when ThisAddIn.Stat is
		/// false, and then hooks the click handler. There is no try block here, so an exception
		/// leaves the remaining keys unwritten and the click handler unhooked.
		/// </summary>
		private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			
			oneTimeClick = false; 
			DomManipulationDotnetInterop DotnetInterop = new DomManipulationDotnetInterop();
			string outlookTheme = DotnetInterop.getOutlookTheme();
			string language = DotnetInterop.getLanguageSelected();

			string includeEmailHeaderAndTimeStamp = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "includeEmailHeaderAndTimeStamp", false);
			string includeEmailAttachmentInAutomatedRules = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "includeEmailAttachmentInAutomatedRules", false);
			string email = XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "Email", true);
			string instanceType = XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "InstanceType", false);

			string themeVersion = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "themeVersion", false);
			string themeObj = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "themeObj", false);
			string savedTimer = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "saved-timer", false);
			string url = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);
			if (!string.IsNullOrEmpty(url) && url != "http://" && url != "https://")
			{
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('url', " + JsonConvert.ToString(url, '\'') + ")", "JavaScript" });
			}
			else
			{
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.removeItem('url')", "JavaScript" });
			}
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('username', " + JsonConvert.ToString(email, '\'') + ")", "JavaScript" });
			webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('serverSelected', " + JsonConvert.ToString(instanceType, '\'') + ")", "JavaScript" });
			webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('language', " + JsonConvert.ToString(language, '\'') + ")", "JavaScript" });
			webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('auto-language', " + JsonConvert.ToString(language, '\'') + ")", "JavaScript" });
			webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('appTheme', " + JsonConvert.ToString(outlookTheme, '\'') + ")", "JavaScript" });
			webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('themeVersion', " + JsonConvert.ToString(themeVersion, '\'') + ")", "JavaScript" });
			webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('themeObj', " + JsonConvert.ToString(themeObj, '\'') + ")", "JavaScript" });
			webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('saved-timer', " + JsonConvert.ToString(savedTimer, '\'') + ")", "JavaScript" });
			if (ThisAddIn.Stat)
			{
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('userKey', " + JsonConvert.ToString(ThisAddIn.userKey, '\'') + ")", "JavaScript" });
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('userId', " + JsonConvert.ToString(ThisAddIn.userId, '\'') + ")", "JavaScript" });
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('includeEmailHeaderAndTimeStamp', " + JsonConvert.ToString(includeEmailHeaderAndTimeStamp, '\'') + ")", "JavaScript" });
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('includeEmailAttachmentInAutomatedRules', " + JsonConvert.ToString(includeEmailAttachmentInAutomatedRules, '\'') + ")", "JavaScript" });
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('licenseType', 'both')", "JavaScript" });
			}
			else
			{
				// Clears the url, identity, language, theme and option keys, url included even
				// though it was just set above. themeVersion, themeObj and saved-timer are kept.
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.removeItem('url')", "JavaScript" });
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.removeItem('username')", "JavaScript" });
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.removeItem('serverSelected')", "JavaScript" });
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.removeItem('language')", "JavaScript" });
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.removeItem('auto-language')", "JavaScript" });
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.removeItem('appTheme')", "JavaScript" });
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.removeItem('userKey')", "JavaScript" });
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.removeItem('userId')", "JavaScript" });
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.removeItem('includeEmailHeaderAndTimeStamp')", "JavaScript" });
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.removeItem('includeEmailAttachmentInAutomatedRules')", "JavaScript" });
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.removeItem('licenseType')", "JavaScript" });
			}
			setResetEventClickHandler();

						
		}

		/// <summary>
		/// Repeats the DocumentCompleted writes once navigation has finished, with errors logged
		/// instead of thrown.
		/// </summary>
		private  void webBrowser1_Navigated(object sender, WebBrowserNavigatedEventArgs e)
		{
			try {
				// Navigated can fire before a document exists, and returning early avoids calling
				// InvokeScript on null.
				if (webBrowser1.Document == null)
				{
					return;
				}

				DomManipulationDotnetInterop DotnetInterop = new DomManipulationDotnetInterop();
				string outlookTheme = DotnetInterop.getOutlookTheme();
				string language = DotnetInterop.getLanguageSelected();
				string includeEmailHeaderAndTimeStamp = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "includeEmailHeaderAndTimeStamp", false);
				string includeEmailAttachmentInAutomatedRules = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "includeEmailAttachmentInAutomatedRules", false);
				string email = XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "Email", true);
				string instanceType = XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "InstanceType", false);

				string themeVersion = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "themeVersion", false);
				string themeObj = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "themeObj", false);
				string savedTimer = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "saved-timer", false);
				string url = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);
				if (!string.IsNullOrEmpty(url) && url != "http://" && url != "https://")
				{
					webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('url', " + JsonConvert.ToString(url, '\'') + ")", "JavaScript" });
				}
				else
				{
					webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.removeItem('url')", "JavaScript" });
				}
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('username', " + JsonConvert.ToString(email, '\'') + ")", "JavaScript" });
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('serverSelected', " + JsonConvert.ToString(instanceType, '\'') + ")", "JavaScript" });
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('language', " + JsonConvert.ToString(language, '\'') + ")", "JavaScript" });
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('auto-language', " + JsonConvert.ToString(language, '\'') + ")", "JavaScript" });
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('appTheme', " + JsonConvert.ToString(outlookTheme, '\'') + ")", "JavaScript" });
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('themeVersion', " + JsonConvert.ToString(themeVersion, '\'') + ")", "JavaScript" });
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('themeObj', " + JsonConvert.ToString(themeObj, '\'') + ")", "JavaScript" });
				webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('saved-timer', " + JsonConvert.ToString(savedTimer, '\'') + ")", "JavaScript" });
				if (ThisAddIn.Stat)
				{
					webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('userKey', " + JsonConvert.ToString(ThisAddIn.userKey, '\'') + ")", "JavaScript" });
					webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('userId', " + JsonConvert.ToString(ThisAddIn.userId, '\'') + ")", "JavaScript" });
					webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('includeEmailHeaderAndTimeStamp', " + JsonConvert.ToString(includeEmailHeaderAndTimeStamp, '\'') + ")", "JavaScript" });
					webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('includeEmailAttachmentInAutomatedRules', " + JsonConvert.ToString(includeEmailAttachmentInAutomatedRules, '\'') + ")", "JavaScript" });
					webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.setItem('licenseType', 'both')", "JavaScript" });
				}
				else
				{
					webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.removeItem('url')", "JavaScript" });
					webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.removeItem('username')", "JavaScript" });
					webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.removeItem('serverSelected')", "JavaScript" });
					webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.removeItem('language')", "JavaScript" });
					webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.removeItem('auto-language')", "JavaScript" });
					webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.removeItem('appTheme')", "JavaScript" });
					webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.removeItem('userKey')", "JavaScript" });
					webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.removeItem('userId')", "JavaScript" });
					webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.removeItem('includeEmailHeaderAndTimeStamp')", "JavaScript" });
					webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.removeItem('includeEmailAttachmentInAutomatedRules')", "JavaScript" });
					webBrowser1.Document.InvokeScript("execScript", new Object[] { "localStorage.removeItem('licenseType')", "JavaScript" });
				}

			}
			catch (Exception exc)
			{
				CLogger.WriteLog(ELogLevel.ERROR, "MyUserControl -  webBrowser1_Navigated - Error: " + exc.Message.ToString());
				CLogger.WriteLog(ELogLevel.ERROR, "MyUserControl  -  webBrowser1_Navigated - Error: " + exc.StackTrace.ToString());
			}

				
		}

		/// <summary>
		/// Only http and https addresses are filtered here; other schemes load as requested.
		/// </summary>
		private void webBrowser1_Navigating(object sender, WebBrowserNavigatingEventArgs e)
		{
			try {
				// As in the WebView2 view, http and https pages away from the host never load
				// inside the pane, so only the hosted page reaches the script bridge. They open in
				// the default browser instead.
				if ((e.Url.Scheme == Uri.UriSchemeHttp || e.Url.Scheme == Uri.UriSchemeHttps) && !IsHostPage(e.Url.AbsoluteUri))
				{
					e.Cancel = true;
					new DomManipulationDotnetInterop().openUrlInDefaultBrowser(e.Url.AbsoluteUri);
					return;
				}
				if (webBrowser1.Document != null)
				{
					if (!isLocalStorageFilled)
					{
					}
				}
			}
			catch (Exception exc)
			{
				CLogger.WriteLog(ELogLevel.ERROR, "MyUserControl -  webBrowser1_Navigating - Error: " + exc.Message.ToString());
				CLogger.WriteLog(ELogLevel.ERROR, "MyUserControl  -  webBrowser1_Navigating - Error: " + exc.StackTrace.ToString());
			}
			
		}

		
		/// <summary>
		/// Builds the JSON object the page uses to restore a session, with property names exactly
		/// as assigned here: server address, email, user key and id, language, theme and the two
		/// email options. It also returns null when reading the config or credentials throws.
		/// </summary>
		public string getLoginData()
		{
			dynamic data = new ExpandoObject();
			try
			{
				DomManipulationDotnetInterop DotnetInterop = new DomManipulationDotnetInterop();

				
				string includeEmailHeaderAndTimeStamp = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "includeEmailHeaderAndTimeStamp", false);
				string includeEmailAttachmentInAutomatedRules = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "includeEmailAttachmentInAutomatedRules", false);
				string email = XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "Email", true);
				
				string outlookTheme = DotnetInterop.getOutlookTheme();
				string language = DotnetInterop.getLanguageSelected();
				if (ThisAddIn.Stat)
				{
					data.App4LegalURL = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);
					data.email = email;
					data.userKey = ThisAddIn.userKey;
					data.userId = ThisAddIn.userId;
					data.language = language;
					data.outlookTheme = outlookTheme;
					data.includeEmailHeaderAndTimeStamp = includeEmailHeaderAndTimeStamp;
					data.includeEmailAttachmentInAutomatedRules = includeEmailAttachmentInAutomatedRules;
                    
					string newMessage = JsonConvert.SerializeObject(data);
					return newMessage;
				}
				else
				{
					return null;
				}
			}
			catch(Exception exc)
			{
				CLogger.WriteLog(ELogLevel.ERROR, "MyUserControl -  webBrowser1_Navigating - Error: " + exc.Message.ToString());
				CLogger.WriteLog(ELogLevel.ERROR, "MyUserControl  -  webBrowser1_Navigating - Error: " + exc.StackTrace.ToString());
				return null;
			}
		}

		/// <summary>
		/// Disposes only the designer container. The browser controls sit in Controls and are
		/// disposed along with them by the base UserControl.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Sets font-based scaling and wires Load to MyUserControl_Load; the constructor calls it
		/// as its last step.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "MyUserControl";
			this.Load += new System.EventHandler(this.MyUserControl_Load);
			this.ResumeLayout(false);
		}
	}
}
