using Newtonsoft.Json;
using OutlookAddInApp4LegalV._1._0._0.Model.SetupClasses;
using System;
using System.Windows.Forms;
using OutlookAddInApp4LegalV._1._0._0.Properties;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using System.Diagnostics;
using System.Web.Script.Serialization;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Linq;
using System.Net;

namespace OutlookAddInApp4LegalV._1._0._0
{
    [ComVisibleAttribute(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public partial class SetupWebForm : Form
    {
        /// <summary>
        /// Win32 message for a left button press in a window's non-client area; MoveWindow sends it
        /// with HT_CAPTION so the system starts a title-bar drag.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1;
        /// <summary>
        /// Hit-test code for the caption area, passed as wParam together with WM_NCLBUTTONDOWN.
        /// </summary>
        public const int HT_CAPTION = 0x2;
        /// <summary>
        /// Instance type used by the sign-in: SaveData sets "1" for the cloud choice and "0" for
        /// anything else, Fill_Data reloads it from the credentials file, and SaveCredentials
        /// writes it back.
        /// </summary>
        private string SelectedInstanceType = string.Empty;
        /// <summary>
        /// Cloud instances from the cloud sign-in reply, keyed by instance id with the display name
        /// as value; a single entry signs in directly, while more entries fill the chooser list.
        /// </summary>
        public Dictionary<string, string> Instances = new Dictionary<string, string>();
        /// <summary>
        /// Raw reply of the cloud sign-in request, filled by WorkerMethodbtnSave_Cloud and read by
        /// BtnSave_Cloud after the wait window returns.
        /// </summary>
        private string CloudApiValue = string.Empty;
        public static string CloudUrl = string.Empty;
        /// <summary>
        /// Raw reply of the server login request, reset by Login and then filled by
        /// WorkerMethodbtnSave_Server.
        /// </summary>
        private string valueReturnLogin = string.Empty;
        /// <summary>
        /// Form-encoded request body shared between a caller and the worker it starts; the worker
        /// takes no arguments and reads this field, so the caller must set it before the wait
        /// window runs.
        /// </summary>
        private string dataToPost = string.Empty;
        public bool LoginStatus = false;

        /// <summary>
        /// Copies of the URL, email and password fields taken in Fill_Data; BtnSave_Cloud refreshes
        /// the email and password, and SignIn falls back to them when the page inputs are missing.
        /// </summary>
        private string GLtxturlApp4Legal = string.Empty;
        private string GLtxtEmail = string.Empty;
        private string GLtxtPwd = string.Empty;
        /// <summary>
        /// Static, so one message slot is shared by every instance of the form and is read by
        /// ScriptManager through the class name; PostError writes it, and ShowMessageBox and
        /// MethodScriptSaveData read it.
        /// </summary>
        private static string ErroMsgForJS = string.Empty;
        /// <summary>
        /// Parsed success reply of the last server login; Login takes the stored user ID, key and
        /// profile image from it.
        /// </summary>
        private Success SucessRes = null;

        /// <summary>
        /// Licence status text and error message from the last availability check; both are cleared
        /// at the start of each check and are shown by updateLicence.
        /// </summary>
        private string LicenceStatus = string.Empty;
        private string LicenceMessage = string.Empty;

        /// <summary>
        /// Base address from the cloud sign-in reply; an instance id appended to it forms the
        /// server URL for that instance.
        /// </summary>
        private string GoToUrl = string.Empty;
        private string UrlInstance;

        /// <summary>
        /// Win32 imports that MoveWindow uses to hand a mouse drag over to the system's window-move
        /// handling.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SendMessage(
        IntPtr hWnd,      // Handle to the window
        int Msg,          // Message
        int wParam,       // First message parameter
        int lParam        // Second message parameter
        );
        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        /// <summary>
        /// Turns the pending message into feedback for the user. The success text or the sign-out
        /// text closes this form and shows a non-modal box, any other non-empty text shows a modal
        /// error and leaves the form open, and an empty message shows nothing.
        /// </summary>
        public void ShowMessageBox()
        {
            Language myLanguage = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            string Sucessmsg = "Successfully signed in";
            // Success text defaults to the English phrase and is replaced by the "alert_signed_in"
            // translation when that key has a value, which is the same lookup Login uses for the
            // message it posts, so an exact comparison matches.
            if (!string.IsNullOrEmpty(myLanguage.get("alert_signed_in"))) { Sucessmsg = myLanguage.get("alert_signed_in"); }
            //Do something with js messgae
            if (ErroMsgForJS != "")
            {
                if (ErroMsgForJS == Sucessmsg)
                {
                    // The form closes before the box is shown, so the box stays on screen after
                    // the form is gone.
                    this.Close();
                    OTAMessageBoxWebForm messageBox = new OTAMessageBoxWebForm(ErroMsgForJS, MessageTypeEnum.success);
                    messageBox.Show();
                    // Turning TopMost on and then off raises the box above other windows once
                    // without keeping it pinned on top.
                    messageBox.TopMost = true;
                    messageBox.TopMost = false;
                }
                else if (ErroMsgForJS == "Successfully signed out")
                {
                    this.Close();
                    OTAMessageBoxWebForm messageBox = new OTAMessageBoxWebForm(ErroMsgForJS, MessageTypeEnum.info);
                    messageBox.Show();
                    messageBox.TopMost = true;
                    messageBox.TopMost = false;
                }
                else
                {
                    OTAMessageBoxWebForm errorMessageBox = new OTAMessageBoxWebForm(ErroMsgForJS, MessageTypeEnum.error);
                    // ShowDialog blocks until the error is dismissed, and the sign-in form stays
                    // open for another attempt.
                    errorMessageBox.ShowDialog();
                }
            }
        }
        /// <summary>
        /// Builds the controls, then replaces the designer's title with the "login" translation
        /// when the selected language supplies one.
        /// </summary>
        public SetupWebForm()
        {
            InitializeComponent();
            Language myLanguage = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            if (!string.IsNullOrEmpty(myLanguage.get("login"))) { this.Text = myLanguage.get("login"); }

        }
        private void SetupWebForm_Load(object sender, EventArgs e)
        {
            // Exposes ScriptManager to page script as window.external; this is set before any
            // navigation, so the page can call back into the form as soon as it loads.
            webBrowser1.ObjectForScripting = new ScriptManager(this);

            // Runs the load worker behind a wait window; the page is only navigated to at the end
            // of that worker.
            Jacksonsoft.WaitWindow.Show(WorkerMethodSetupWebForm_Load, "Please wait.....");
        }
        /// <summary>
        /// Deletes only the .png profile picture under the web resource folder and logs any file
        /// error; DeleteAndHideProfileImage instead removes every extension and also hides the page
        /// element.
        /// </summary>
        private void RemoveProfilePic()
        {
            try
            {
                string GetProfileimagePath = ThisAddIn.WebResourcePath.Replace(@"\", "/") + "/aui/images/ProfileImage.png";
                if (File.Exists(GetProfileimagePath))
                    File.Delete(GetProfileimagePath);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "RemoveProfilePic (SetUp Web Form) - Exception:" + ex.Message);
            }
        }
        /// <summary>
        /// Load work done inside the wait window: refresh the profile picture with the stored
        /// credentials, check the licence only when already signed in, write the embedded page
        /// resource to forms\login.html, then navigate to it.
        /// </summary>
        private void WorkerMethodSetupWebForm_Load(object sender, Jacksonsoft.WaitWindowEventArgs e)
        {

            updateProfileImage();

            //Check Licence Request
            if (ThisAddIn.Stat)
            {
                checkLicenceRequestOnSetupLoad();
            }

            // Create html file.
            string view = Resources.SetupWebForm;
            // The file is rewritten from the resource on every load, so changes made to the file
            // on disk do not survive a reload of the form.
            System.IO.File.WriteAllText(ThisAddIn.WebResourcePath + "\\forms\\login.html", view);

            // Navigate goes through Invoke because the browser control belongs to the UI thread;
            // DocumentCompleted fires afterwards and fills the page.
            this.Invoke(new Action(() => webBrowser1.Navigate(ThisAddIn.WebResourcePath + "\\forms\\login.html")));
        }
        /// <summary>
        /// Handler behind the page's licence-check link: repeats the availability request, then
        /// writes the new status to the page.
        /// </summary>
        private void WorkerMethodCheckLicence(object sender, Jacksonsoft.WaitWindowEventArgs e)
        {
            checkLicenceRequestOnSetupLoad();
            updateLicence();
        }
        /// <summary>
        /// Queries the licence availability endpoint under the configured server URL and sets
        /// ThisAddIn.isLicenced from the returned status, calling ThisAddIn.r.Invalidate() after
        /// each change. The status and message are kept in fields for updateLicence.
        /// </summary>
        private void checkLicenceRequestOnSetupLoad()
        {
            LicenceStatus = string.Empty;
            LicenceMessage = string.Empty;
            // Read before the request because it decides how an expired licence is treated.
            string InstanceType = XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "InstanceType", false);
            try
            {
                var jsonCheckLic = Web.getdata(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/outlook/license/checkAvailability");

                // Parsed as a dynamic JObject; a missing "status" or "error" property gives null,
                // and a reply that is not JSON throws into the catch below.
                dynamic responseCheckLic = JObject.Parse(jsonCheckLic);
                string licenceStatus = responseCheckLic["status"];
                string licenceError = responseCheckLic["error"];
                // A null, empty or blank status leaves isLicenced as it was and LicenceStatus
                // empty, which updateLicence shows as "not valid".
                if (!string.IsNullOrEmpty(licenceStatus) && !string.IsNullOrWhiteSpace(licenceStatus))
                {
                    LicenceStatus = licenceStatus;
                    // A status other than the three handled values is stored for display but
                    // changes nothing else.
                    if (licenceStatus.Equals("not-valid"))
                    {
                        ThisAddIn.isLicenced = false;
                        ThisAddIn.r.Invalidate();
                        LicenceMessage = licenceError;
                    }
                    else if (licenceStatus.Equals("expired"))
                    {
                        // An expired licence still counts as licensed when the stored instance
                        // type is "0"; any other or missing type is treated like not-valid and
                        // shows the server's error text.
                        if (!string.IsNullOrEmpty(InstanceType) && InstanceType == "0")
                        {
                            ThisAddIn.isLicenced = true;
                            ThisAddIn.r.Invalidate();
                        }
                        else
                        {
                            ThisAddIn.isLicenced = false;
                            ThisAddIn.r.Invalidate();
                            LicenceMessage = licenceError;
                        }
                    }
                    else if (licenceStatus.Equals("valid"))
                    {
                        ThisAddIn.isLicenced = true;
                        ThisAddIn.r.Invalidate();
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed request or parse marks the add-in unlicensed without calling Invalidate
                // and leaves the status empty.
                ThisAddIn.isLicenced = false;
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR  Helper.cs - checkLicenceRequestOnSetupLoad . " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Lets page script start a window drag: releasing mouse capture and then sending a caption
        /// button-down makes the system move the form with the mouse until the button is released.
        /// </summary>
        private void MoveWindow()
        {
            try
            {
                ReleaseCapture();
                SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);

            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Runs when the page finishes loading: shows the licence state, hooks the licence-check
        /// link and the learn-more button, and sets the header image from the local resource
        /// folder. It then fills the form, applies translations and icons; initializelb runs after
        /// Fill_Data and sets the sign-in button label again from ThisAddIn.Stat.
        /// </summary>
        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            updateLicence();

            HtmlElement head = webBrowser1.Document.GetElementById("lnkChkLicence");
            if (head != null)
            {
                // A click runs WorkerMethodCheckLicence behind a wait window; that worker writes
                // to the page through updateLicence, which marshals back with Invoke.
                head.AttachEventHandler("onclick", (se, ar) =>
                {
                    Jacksonsoft.WaitWindow.Show(WorkerMethodCheckLicence, "Checking licence.....");
                });
            }

            HtmlElement btnLearnMore = webBrowser1.Document.GetElementById("btnLearnMore");
            if (btnLearnMore != null)
            {
                btnLearnMore.AttachEventHandler("onclick", (se, ar) =>
                {
                    // Opens the documentation page with the system's default handler for web
                    // addresses.
                    Process.Start("https://documentation.vendor.example/pages/viewpage.action?pageId=14549028");
                });
            }

            HtmlElement imgApp = webBrowser1.Document.GetElementById("imgApp");
            if (imgApp != null)
            {
                // Backslashes become forward slashes so the local folder path works as an image
                // source.
                imgApp.SetAttribute("src", $@"{ThisAddIn.WebResourcePath.Replace(@"\", "/")}/aui/images/SetupHeader.png");
            }

            Fill_Data();

            webBrowser1.ScrollBarsEnabled = false;
            initializelb();
            SetImages();
        }
        /// <summary>
        /// Writes LicenceStatus into the licenceStatus element, or "not valid" when it is empty,
        /// and writes LicenceMessage in parentheses into licenceMsg, or clears it. For status
        /// "expired" with message "x" the page shows "expired" and " (x)". The body runs through
        /// Invoke, so it can be called from the wait-window worker as well as from
        /// DocumentCompleted on the UI thread.
        /// </summary>
        private void updateLicence()
        {
            try
            {
                this.Invoke((Action)delegate
                {
                    HtmlElement licenceStatus = webBrowser1.Document.GetElementById("licenceStatus");
                    if (licenceStatus != null) { if (!string.IsNullOrEmpty(LicenceStatus)) licenceStatus.InnerText = LicenceStatus; else licenceStatus.InnerText = "not valid"; }
                    HtmlElement licenceMsg = webBrowser1.Document.GetElementById("licenceMsg");
                    if (licenceMsg != null) { if (!string.IsNullOrEmpty(LicenceMessage)) licenceMsg.InnerText = " (" + LicenceMessage + ")"; else licenceMsg.InnerText = ""; }
                    ResizeForm();
                });
            }
            catch (Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "updateLicence() (SetUp Web Form) - Exception:" + e.Message);
            }
        }

        /// <summary>
        /// Fills the page from stored settings: instance type, server URL and saved credentials. It
        /// then switches labels and visible sections between the signed-in and signed-out states
        /// and sets the version labels. An exception stops the rest of the filling and is logged,
        /// but GetUserDisplayName and ResizeForm still run afterwards.
        /// </summary>
        private void Fill_Data()
        {
            try
            {
                Language myLanguage = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
                SelectedInstanceType = XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "InstanceType", false);

                var selectServerCloud = webBrowser1.Document.GetElementById("cbServerCloud");
                var Url = webBrowser1.Document.GetElementById("inputUrl");
                var login = webBrowser1.Document.GetElementById("inputUsername");
                var pswd = webBrowser1.Document.GetElementById("inputPassword");
                HtmlElement BtnSubmit = webBrowser1.Document.GetElementById("btnLogin");
                HtmlElement lbl = webBrowser1.Document.GetElementById("lbltitle");
                HtmlElement page = webBrowser1.Document.GetElementById("page");
                HtmlElement urlDivHide = webBrowser1.Document.GetElementById("UrlDiv");
                HtmlElement cloudUrl = webBrowser1.Document.GetElementById("CloudUrl");
                HtmlElement stateButtinDisplay = webBrowser1.Document.GetElementById("loginStat");


                // Any stored type other than "1", including an empty one, calls the page's
                // selectServer script so the server layout is shown.
                if (SelectedInstanceType == "1")
                {
                }
                else
                {
                    InvokeScriptInstanceType("selectServer");

                }
                // The URL field always shows the configured URL, and the three GL fields are
                // copied from the page after SetCredentails, so they hold the stored values.
                Url.SetAttribute("value", XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false));
                SetCredentails();
                GLtxturlApp4Legal = Url.GetAttribute("value");
                GLtxtEmail = login.GetAttribute("value");
                GLtxtPwd = pswd.GetAttribute("value");

                if (ThisAddIn.Stat)
                {
                    if (BtnSubmit != null) BtnSubmit.SetAttribute("value", myLanguage.get("sign_out"));
                    // loginStat holds the fixed English state "Sign Out" or "Sign In" whatever the
                    // language; SaveData compares against it, so translating the visible button
                    // text does not change the decision.
                    if (stateButtinDisplay != null) stateButtinDisplay.SetAttribute("value", "Sign Out");
                    if (lbl != null) lbl.SetAttribute("value", myLanguage.get("setup"));

                    //Display ProfileImage div
                    SetProfileImage();

                    // Both instance types show the organization name; only type "0" also runs the
                    // page's ServerChoiceClick script, and only type "1" refills the credentials.
                    if (SelectedInstanceType == "1")
                    {
                        SetOrganizationName();
                    }
                    if (SelectedInstanceType == "0")
                    {
                        //Display OrganizationName div
                        SetOrganizationName();

                        webBrowser1.Document.InvokeScript("ServerChoiceClick");

                    }
                    if (SelectedInstanceType == "1")
                    {
                        SetCredentails();
                    }
                    // CloudUrl shows the configured URL, which after a cloud sign-in is the
                    // instance address built in SignIn.
                    if (cloudUrl != null)
                    {
                        cloudUrl.InnerText = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);
                    }
                }
                else
                {
                    if (BtnSubmit != null) BtnSubmit.SetAttribute("value", myLanguage.get("sign_in"));
                    if (stateButtinDisplay != null) stateButtinDisplay.SetAttribute("value", "Sign In");
                    if (lbl != null) lbl.SetAttribute("value", myLanguage.get("Sign_in_to_App4Legal"));
                }
                SetOTAVersion();
                SetApp4LegalVersion();
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Fill_Data() (Setup Web Form) - Error: " + ex.Message.ToString());
            }
            GetUserDisplayName();
            ResizeForm();
        }

        /// <summary>
        /// Calls the named function of the loaded page with no arguments; nothing happens before a
        /// document exists.
        /// </summary>
        private void InvokeScriptInstanceType(string FunctionName)
        {
            try
            {
                if (webBrowser1.Document != null)
                {
                    HtmlDocument doc = webBrowser1.Document;
                    doc.InvokeScript(FunctionName);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Passes the translated placeholders for the URL, email and password inputs to the page's
        /// PlaceHolderTranslation function, in that order.
        /// </summary>
        private void InvokeScriptPlaceHolderTranslation(String url, String username, String password)
        {
            try
            {
                if (webBrowser1.Document != null)
                {
                    HtmlDocument doc = webBrowser1.Document;
                    doc.InvokeScript("PlaceHolderTranslation", new object[] { url, username, password });
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Puts the stored email and password into the page inputs, skipping any input the page
        /// lacks.
        /// </summary>
        private void SetCredentails()
        {
            var login = webBrowser1.Document.GetElementById("inputUsername");
            var pwd = webBrowser1.Document.GetElementById("inputPassword");

            if (login != null)
                login.SetAttribute("value", XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "Email", true));

            if (pwd != null)
                pwd.SetAttribute("value", XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "Password", true));

            var instanceTypeAttribute = XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "InstanceType", true);
        }
        /// <summary>
        /// Entry point for the page's sign-in button through MethodScriptSaveData. "cloud" in any
        /// letter case selects instance type "1", anything else "0". When loginStat says "Sign Out"
        /// and the add-in is signed in, it signs out instead: resets labels, removes the profile
        /// picture, clears the stored password, user ID and key, and posts the sign-out message.
        /// Otherwise it runs the cloud or server flow, then the newer-version check.
        /// </summary>
        public void SaveData(string dllServerCloudhtml, string Urlhtml, string Usernamehtml, string passwordhtml)
        {
            CLogger.WriteLog(ELogLevel.INFO, "SaveData() (Setup Web Form) - begin");
            try
            {
                Language myLanguage = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));

                string DllServerCloudval = string.Empty;
                string Url = string.Empty;
                string login = string.Empty;
                string pwd = string.Empty;

                DllServerCloudval = dllServerCloudhtml;
                // ToLower throws on a null choice, which lands in the catch below and shows the
                // generic warning.
                if (DllServerCloudval.ToLower() == "cloud")
                {
                    SelectedInstanceType = "1";
                }
                else
                {
                    SelectedInstanceType = "0";
                }

                Url = Urlhtml;
                login = Usernamehtml;
                pwd = passwordhtml;


                HtmlElement BtnSubmit = webBrowser1.Document?.GetElementById("btnLogin");
                HtmlElement stateButtinDisplay = webBrowser1.Document?.GetElementById("loginStat");
                var username = webBrowser1.Document?.GetElementById("inputUsername");
                HtmlElement lbl = webBrowser1.Document?.GetElementById("lbltitle");
                // If loginStat is missing or does not say "Sign Out", or Stat is already false,
                // the request falls through to a sign-in attempt.
                if (stateButtinDisplay != null)
                {
                    if (stateButtinDisplay.GetAttribute("value") == "Sign Out")
                    {
                        if (ThisAddIn.Stat)
                        {

                            stateButtinDisplay.SetAttribute("value", "Sign In");
                            BtnSubmit.SetAttribute("value", myLanguage.get("sign_in"));
                            if (lbl != null) lbl.SetAttribute("value", "Sign in to App4Legal");

                            //Hide click image and remove file
                            DeleteAndHideProfileImage();
                            ThisAddIn.IsUpdateFound = false;

                            //Delete credentials from xml
                            if (username != null)
                            {
                                // With no reply and no password, SaveCredentials clears the stored
                                // password, user ID and key and turns Stat off through
                                // WhenSuccess, while the email stays stored so it can be prefilled
                                // next time.
                                SaveCredentials(SelectedInstanceType, null, username.GetAttribute("value"));
                            }

                            PostError("Successfully signed out");
                            // Returning here skips CheckWebIsNewerVersion, which only follows a
                            // sign-in attempt.
                            return;
                        }
                    }
                }
                if (DllServerCloudval.ToLower() == "cloud")
                {
                    BtnSave_Cloud(Url, login, pwd);
                }
                else
                {
                    BtnSave_Server(Url, login, pwd);
                }

                OutlookAddInApp4LegalV._1._0._0.Helpers.CheckWebIsNewerVersion();

            }
            catch (Exception ex)
            {
                // Shown directly with MessageBox rather than through PostError, so
                // MethodScriptSaveData returns whatever message was posted before the failure,
                // possibly an empty one.
                MessageBox.Show("Something went wrong,please try again", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                CLogger.WriteLog(ELogLevel.ERROR, "SaveData() (SetUp Web Form) - Exception:" + ex.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "SaveData() (Setup Web Form) - End");
        }
        private void SetupWebForm_Shown(object sender, EventArgs e)
        {
            ResizeForm();
        }
        /// <summary>
        /// Persists or clears the signed-in identity: email, password and instance type go to the
        /// credentials file, the user ID and key go to the main XML file and to ThisAddIn, and the
        /// profile picture is saved from the reply or deleted. With no reply both ID and key are
        /// null, so WhenSuccess turns Stat off; a reply holding both turns it on.
        /// </summary>
        private void SaveCredentials(string InstanceType, Success res = null, string UserEmail = null, string Password = null)
        {
            string userId = null;
            string userKey = null;
            try
            {
                // A null value is written with the last flag false and a real value with true; the
                // password below is handled the same way.
                if (UserEmail == null)
                {
                    XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "Email", UserEmail, false);
                }
                else
                {
                    XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "Email", UserEmail, true);
                }
                if (Password == null)
                {
                    XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "Password", Password, false);
                }
                else
                {
                    XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "Password", Password, true);
                }

                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "InstanceType", InstanceType, false);

                if (res != null)
                {
                    userId = res.data.userId;
                    userKey = res.data.key;
                }
                Helpers helper = new Helpers();
                string officeVersion = string.Empty;
                officeVersion = helper.GetOfficeVersion();
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalLoginUserID", userId, false);
                // The static copies use empty strings in place of null, while the stored user ID
                // may be written as null.
                ThisAddIn.userId = userId ?? string.Empty;
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", userKey ?? "", true);
                ThisAddIn.userKey = userKey ?? string.Empty;
                WhenSuccess(userId, userKey);
                if (res != null) Helpers.SaveProfileImage(res);
                else
                    DeleteAndHideProfileImage();
                // ThisAddIn.r.Invalidate() is called after the change in every case except when
                // the reported Office version is 2007.
                if (officeVersion == "2007")
                {
                }
                else
                {
                    ThisAddIn.r.Invalidate();
                }
            }
            catch (Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, $"SaveCredentials Error {(e.InnerException ?? e).ToString()}");
            }

        }

        /// <summary>
        /// Refreshes the profile picture at load by repeating the login request with the stored
        /// email and password and saving the image from the returned user data. A non-empty error
        /// field leaves the current picture as it is; a missing error field or a reply that is not
        /// JSON throws and is only logged.
        /// </summary>
        public void updateProfileImage()
        {
            try
            {
                string pwd = XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "Password", true);
                string login = XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "Email", true);
                // Values are URL-encoded so characters such as & or = in an email or password
                // cannot split the form body; for the email a&b the body contains email=a%26b.
                string post = "email=" + WebUtility.UrlEncode(login) + "&password=" + WebUtility.UrlEncode(pwd) + "&lang=english&userLogin=" + WebUtility.UrlEncode(login);
                string value = Web.sendRequestToPostData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/users/login/", post);
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                string error = string.Empty;

                error = JsonConvert.DeserializeObject<dynamic>(value).error.ToString();
                if (error.Equals(""))
                {
                    string successJson = Web.serializeJson(value);
                    Success res = serializer.Deserialize<Success>(successJson);

                    if (res != null) Helpers.SaveProfileImage(res);
                    else
                        DeleteAndHideProfileImage();
                }
            }
            catch (Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "updateProfileImage() (SetUp Web Form) - Exception:" + e.Message);
            }
        }
        /// <summary>
        /// Signed in only when both the user ID and the key are present; a reply carrying just one
        /// of them still leaves Stat false.
        /// </summary>
        private void WhenSuccess(string UId, string Ukey)
        {
            if (UId != null && Ukey != null)
            {
                ThisAddIn.Stat = true;
            }
            else
            {
                ThisAddIn.Stat = false;
            }
        }

        /// <summary>
        /// Runs inside the wait window and posts dataToPost to the login endpoint under the URL
        /// read from the config file at that moment, so BtnSave_Server must save a new URL before
        /// Login starts this worker.
        /// </summary>
        private void WorkerMethodbtnSave_Server(object sender, Jacksonsoft.WaitWindowEventArgs e)
        {
            valueReturnLogin = Web.sendRequestToPostData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/users/login/", dataToPost);
        }

        /// <summary>
        /// Validates URL, email and password in that order, each failure posting its own message. A
        /// URL without a trailing slash gets one in both the local copy and the page field, so
        /// "host/app" becomes "host/app/". When the trimmed URL differs from the stored one, the
        /// new URL is saved and the stored identity cleared before Login posts the credentials.
        /// </summary>
        private void BtnSave_Server(string urlhtml, string Emailhtml, string pswdhtml)
        {
            string Url = urlhtml;
            string login = Emailhtml;
            string pwd = pswdhtml;

            CLogger.WriteLog(ELogLevel.INFO, "BtnSave_Server (SetupForm Form) - Begin");
            var Urlval = webBrowser1.Document?.GetElementById("inputUrl");
            try
            {
                //URL VALIDATIN
                if (!string.IsNullOrEmpty(Url) || !string.IsNullOrWhiteSpace(Url))
                {
                    if (!string.IsNullOrEmpty(login) || !string.IsNullOrWhiteSpace(login))
                    {
                        if (!string.IsNullOrEmpty(pwd) || !string.IsNullOrWhiteSpace(pwd))
                        {
                            if (!Url.Trim().EndsWith("/"))
                            {
                                if (Urlval != null)
                                {
                                    Urlval.SetAttribute("value", Urlval.GetAttribute("value") + "/");
                                }
                                Url = Url + "/";
                            }
                            Helpers helper = new Helpers();
                            string officeVersion = string.Empty;
                            string urlValue = string.Empty;

                            // The trimmed URL is the value compared with the stored one and saved.
                            urlValue = Url.Trim();

                            officeVersion = helper.GetOfficeVersion();
                            //OTA13-997 : During New login to a different instance, the add-in still tries to reference 
                            //or point to the previous server instance version and throws message if API is old
                            if (!XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false).Equals(urlValue))
                            {
                                ThisAddIn.Stat = false;
                                XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "App4LegalURL", urlValue, false);
                                SaveCredentials(SelectedInstanceType);
                            }
                            if (officeVersion == "2007")
                            {
                            }
                            else
                            {
                                ThisAddIn.r.Invalidate();
                            }
                            Login(login, pwd);
                        }
                        else
                        {
                            PostError("Password is required !");
                        }
                    }
                    else
                    {
                        PostError("Email is required !");
                    }
                }
                else
                {
                    XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "App4LegalURL", "http://", false);
                    SaveCredentials(SelectedInstanceType);
                    WhenSuccess(null, null);
                    PostError("Url is required !");
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "BtnSave_Server (SetupForm Form) - Exception:" + ex.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "BtnSave_Server (SetupForm Form) - End");
        }

        /// <summary>
        /// First step of cloud sign-in: posts only the email to the cloud sign-in endpoint behind a
        /// wait window, then reads which instances the account can reach. A reply whose text
        /// contains "error" is read as an error object and its message posted; otherwise a single
        /// instance signs in at once through SignIn, and several are listed in the page's modal for
        /// the user to pick.
        /// </summary>
        private void BtnSave_Cloud(string urlhtml, string Emailhtml, string pswdhtml)
        {
            string Url = urlhtml;
            string login = Emailhtml;
            string pwd = pswdhtml;

            CLogger.WriteLog(ELogLevel.INFO, "BtnSave_Cloud() (SetupForm Form) - Begin");
            try
            {
                if (!string.IsNullOrEmpty(login) || !string.IsNullOrWhiteSpace(login))
                {
                    if (!string.IsNullOrEmpty(pwd) || !string.IsNullOrWhiteSpace(pwd))
                    {

                        string valLogin = string.Empty;
                        valLogin = login;
                        GLtxtEmail = login;
                        GLtxtPwd = pwd;
                        // No password is sent here; it is kept in GLtxtPwd and only used when
                        // signing in to the chosen instance.
                        dataToPost = "email=" + WebUtility.UrlEncode(valLogin) + "&userLogin=" + WebUtility.UrlEncode(valLogin);

                        // The lines below read CloudApiValue as set by this worker, so they depend
                        // on the worker having finished when Show returns.
                        Jacksonsoft.WaitWindow.Show(WorkerMethodbtnSave_Cloud, "Please wait.....");
                        JavaScriptSerializer serializer = new JavaScriptSerializer();

                        // The test is a substring match on the whole reply text, not a check of a
                        // parsed field.
                        if (CloudApiValue.Contains("error"))
                        {
                            errors CloudValResult = serializer.Deserialize<errors>(CloudApiValue);
                            PostError(CloudValResult.error.ToString());
                        }
                        else
                        {
                            string gotToUrl = string.Empty;
                            dynamic cloudResponse = JsonConvert.DeserializeObject<dynamic>(CloudApiValue);
                            // instances is re-serialized from the JObject and read as id-to-name
                            // pairs; goToURL is the base address shared by every instance.
                            Instances = serializer.Deserialize<Dictionary<string, string>>(((JObject)cloudResponse.instances).ToString());

                            gotToUrl = (string)cloudResponse.goToURL;
                            GoToUrl = gotToUrl;

                            if (Instances.Count == 1)
                            {
                                string cloudID = string.Empty;
                                cloudID = Instances.Keys.First();
                                // For goToURL "base" and id "42" the instance URL is "base/42/".
                                UrlInstance = GoToUrl + "/" + cloudID + "/";
                                SignIn(cloudID);
                            }
                            else
                            {
                                string instantList = string.Empty;
                                foreach (KeyValuePair<string, string> itemInstance in Instances)
                                {
                                    // The id is first made into a JavaScript string literal and
                                    // then HTML-encoded, because it sits inside an onclick
                                    // attribute. The id a"b becomes "a\"b", then
                                    // &quot;a\&quot;b&quot;. The browser decodes the attribute
                                    // before running the script.
                                    string keyLiteral = WebUtility.HtmlEncode(serializer.Serialize(itemInstance.Key));
                                    instantList = instantList + "<li class=\"list-group-item\"  role=\"presentation\"><a href=\"javascript:;\" id=\"" + WebUtility.HtmlEncode(itemInstance.Key) + "\" onclick=\"loginApp4Legal(" + keyLiteral + ");\">" + WebUtility.HtmlEncode(itemInstance.Value) + "</a></li>";
                                }
                                // The built list replaces the content of instances-list, then the
                                // page's openModal script shows it; a click passes the instance id
                                // to the page's loginApp4Legal function.
                                HtmlElement instancesListElement = webBrowser1.Document?.GetElementById("instances-list");
                                if (instancesListElement != null)
                                {
                                    instancesListElement.InnerHtml = instantList;
                                }
                                webBrowser1.Document?.InvokeScript("openModal");
                            }
                        }
                    }
                    else
                    {
                        PostError("Password is required !");
                    }
                }
                else
                {
                    PostError("Email is required !");
                }
            }
            catch (Exception Ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "BtnSave_Cloud() (SetupForm Form) - Exception:" + Ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "BtnSave_Cloud() (SetupForm Form) - End");
        }
        private void WorkerMethodbtnSave_Cloud(object sender, Jacksonsoft.WaitWindowEventArgs e)
        {
            // Runs inside the wait window; the base address comes from Helpers.CloudSignInURL
            // given a default, with the sign-in path appended.
            CloudApiValue = Web.sendRequestToPostData(Helpers.CloudSignInURL("https://cc.legalcloud.example/") + "public/api/appSignin/", dataToPost);
        }
        /// <summary>
        /// Posts the trimmed email and password to the configured server behind a wait window and
        /// acts on the reply. An empty error field means success: credentials and identity are
        /// saved, the update URL stored and updates checked, and version compatibility picks
        /// between the success message with licence and version checks or a compatibility message
        /// with Stat off. A non-empty error clears the identity and update URL.
        /// </summary>
        private void Login(string Emailhtml, string pswdhtml)
        {
            Language myLanguage = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            string Sucessmsg = "Successfully signed in";
            if (!string.IsNullOrEmpty(myLanguage.get("alert_signed_in"))) { Sucessmsg = myLanguage.get("alert_signed_in"); }

            CLogger.WriteLog(ELogLevel.INFO, "btnSubmit_Click (LoginForm Form) - Begin");
            try
            {



                valueReturnLogin = string.Empty;

                string Email = string.Empty;
                string pswd = string.Empty;

                Email = Emailhtml.Trim();
                pswd = pswdhtml.Trim();

                // Emptiness is tested after trimming, so a password of only spaces is rejected
                // here even though BtnSave_Server let it through.
                if (!Email.Equals(""))
                {
                    if (!pswd.Equals(""))
                    {
                        // The trimmed values are both sent and, on success, stored.
                        dataToPost = "email=" + WebUtility.UrlEncode(Email) + "&password=" + WebUtility.UrlEncode(pswd) + "&lang=english&userLogin=" + WebUtility.UrlEncode(Email);

                        Jacksonsoft.WaitWindow.Show(WorkerMethodbtnSave_Server, "Please wait.....");
                        JavaScriptSerializer serializer = new JavaScriptSerializer();
                        string error = string.Empty;
                        // The error field picks the branch; an absent error property throws on
                        // ToString and ends in the connection message below.
                        error = JsonConvert.DeserializeObject<dynamic>(valueReturnLogin).error.ToString();
                        if (error.Equals(""))
                        {
                            string successJson = Web.serializeJson(valueReturnLogin);
                            Success res = serializer.Deserialize<Success>(successJson);
                            SucessRes = res;
                            string HttpUpdateUrl = string.Empty;

                            // Compares the add-in version with the server; the handled results are
                            // "equal", "outlook", "webapp" and "error", and any other value posts
                            // an empty message, which ShowMessageBox ignores.
                            string versionstatus = Helpers.CheckVersionCompatibility(ThisAddIn.version);

                            if (versionstatus == "equal")
                            {
                                SaveCredentials(SelectedInstanceType, SucessRes, Email, pswd);
                                PostError(Sucessmsg);
                                HttpUpdateUrl = Helpers.GetHttpUrl();
                                XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "OTAUpdateUrl", HttpUpdateUrl, false);

                                Helpers.checkLicenceRequest(true);
                                Helpers.CheckWebIsNewerVersion();
                            }
                            else
                            {
                                // On a mismatch the credentials are still saved, which sets Stat
                                // through WhenSuccess, but Stat is forced off below while userKey
                                // keeps the key from the reply.
                                SaveCredentials(SelectedInstanceType, SucessRes, Email, pswd);
                                HttpUpdateUrl = Helpers.GetHttpUrl();
                                XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "OTAUpdateUrl", HttpUpdateUrl, false);
                                string message = string.Empty;
                                if (versionstatus == "outlook")
                                {
                                    message = "The current version of Outlook To App4Legal is not compatible with your current App4Legal application version. Ask your administrator to upgrade App4Legal.";
                                }
                                if (versionstatus == "webapp")
                                {
                                    message = "A recent version of Outlook To App4Legal Add-in is launched. Update your Add-in to the latest compatible version.";
                                }
                                if (versionstatus == "error")
                                {
                                    message = "App4Legal application that you are trying to log in to is not compatible with the current version of Outlook To App4Legal. Ask your administrator to upgrade App4Legal before proceeding.";
                                }
                                PostError(message);
                                ThisAddIn.Stat = false;
                                ThisAddIn.r.Invalidate();
                                ThisAddIn.userKey = SucessRes.data.key;
                            }

                            // Runs after both success branches, with the update URL just read from
                            // Helpers.GetHttpUrl.
                            HttpUpdate httpUpdate = new HttpUpdate();
                            httpUpdate.CheckForUpdates(HttpUpdateUrl, true);


                        }
                        else
                        {
                            // A rejected login clears the stored email too, since SaveCredentials
                            // is given neither email nor password here.
                            SaveCredentials(SelectedInstanceType);
                            //Delete HttpUrl Value
                            XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "OTAUpdateUrl", "", false);
                            PostError("Username or password is incorrect!");
                        }
                    }
                    else
                    {
                        PostError("The password field is empty");
                    }
                }
                else
                {
                    PostError("The login field is empty");
                }
            }
            catch (Exception ex)
            {
                // Overwrites any message posted earlier in the try, so a failure after the success
                // message shows the connection error instead.
                PostError("Could not connect to the server please check App4Legal URL");
                CLogger.WriteLog(ELogLevel.ERROR, "btnSubmit_Click (LoginForm Form) - Exception:" + ex.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "btnSubmit_Click (LoginForm Form) - End");
        }

        /// <summary>
        /// Only records the message; nothing appears until ShowMessageBox runs, and
        /// MethodScriptSaveData returns the same text to the page. Each call replaces the previous
        /// message.
        /// </summary>
        public void PostError(string ErrorMsg)
        {
            ErroMsgForJS = ErrorMsg;
        }
        /// <summary>
        /// Points the ProfileImage element at ProfileImage with the configured image format,
        /// defaulting to png, or at defaultProfile.png when that file is missing, then shows
        /// ProfileImageDiv. Nothing changes when the page has no image element.
        /// </summary>
        public void SetProfileImage()
        {
            try
            {
                HtmlElement profileImageElement = webBrowser1.Document.GetElementById("ProfileImage");
                string imageformat = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "ImageFormat", false);
                if (string.IsNullOrEmpty(imageformat)) imageformat = "png";
                if (profileImageElement != null)
                {
                    string GetProfileimagePath = ThisAddIn.WebResourcePath.Replace(@"\", "/") + "/aui/images/ProfileImage." + imageformat;
                    string defaultProfileimagePath = ThisAddIn.WebResourcePath.Replace(@"\", "/") + "/aui/images/defaultProfile.png";


                    if (File.Exists(GetProfileimagePath))
                    {
                        profileImageElement.SetAttribute("src", GetProfileimagePath);
                    }
                    else
                        profileImageElement.SetAttribute
                              ("src", defaultProfileimagePath);

                    //Set  ProfileImage element   
                    HtmlElement displayImageDivElement = webBrowser1.Document.GetElementById("ProfileImageDiv");
                    if (displayImageDivElement != null) displayImageDivElement.Style = "display:block";
                }
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// Deletes ProfileImage files of any extension from the images folder and hides
        /// ProfileImageDiv; a missing folder makes GetFiles throw, which skips the hiding step.
        /// </summary>
        public void DeleteAndHideProfileImage()
        {
            try
            {
                //Delete Image file path, whatever its type
                foreach (string profileImagepath in Directory.GetFiles(ThisAddIn.WebResourcePath + "/aui/images", "ProfileImage.*"))
                    File.Delete(profileImagepath);

                //Hide ProfileImage element
                HtmlElement displayImageDivElement = webBrowser1.Document.GetElementById("ProfileImageDiv");
                if (displayImageDivElement != null)
                {
                    displayImageDivElement.Style = "display:none";
                }
            }
            catch (Exception ex) { }

        }
        private void ResizeForm()
        {
            try
            {
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Shows the organization name stored in the versions file and makes its section visible,
        /// touching each element only when the page contains it.
        /// </summary>
        public void SetOrganizationName()
        {
            HtmlElement OrganizationNameElement = webBrowser1.Document.GetElementById("OrganizationName");
            if (OrganizationNameElement != null)
            {
                OrganizationNameElement.InnerText = XMLParser.ReadTextNode(ThisAddIn.Versions, "OrganizationName", false);
            }

            //Display OrganizationName div
            HtmlElement displayOrganizationDiv = webBrowser1.Document.GetElementById("OrganizationNameDiv");
            if (displayOrganizationDiv != null) displayOrganizationDiv.Style = "display:block;";
        }
        /// <summary>
        /// Fills the add-in version label from the translation and the value from
        /// ThisAddIn.version.
        /// </summary>
        public void SetOTAVersion()
        {
            Language myLanguage = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            HtmlElement OTAVersionElement = webBrowser1.Document.GetElementById("OTAVersion");
            HtmlElement OTAVersionLableElement = webBrowser1.Document.GetElementById("lblOTAVersion");
            if (OTAVersionLableElement != null)
            {
                OTAVersionLableElement.InnerText = myLanguage.get("ota_version");
            }
            if (OTAVersionElement != null)
            {
                OTAVersionElement.InnerText = ThisAddIn.version;
            }
        }
        /// <summary>
        /// Fills the server application version label from the translation and the value from the
        /// versions file.
        /// </summary>
        public void SetApp4LegalVersion()
        {
            Language myLanguage = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            HtmlElement App4LegalVersionElement = webBrowser1.Document.GetElementById("App4LegalVersion");
            HtmlElement App4LegalVersionLableElement = webBrowser1.Document.GetElementById("lblApp4LegalVersion");
            if (App4LegalVersionLableElement != null)
            {
                App4LegalVersionLableElement.InnerText = myLanguage.get("app4Legal_version");
            }
            if (App4LegalVersionElement != null)
            {
                App4LegalVersionElement.InnerText = XMLParser.ReadTextNode(ThisAddIn.Versions, "App4legalVersion", false);
            }
        }




        /// <summary>
        /// Builds the opening of an HTML page head that references script and style files under the
        /// web resource folder, turning every backslash into a forward slash so the paths work as
        /// addresses.
        /// </summary>
        private string DrawHtmlFirstPart()
        {
            string crmMain = "<!DOCTYPE html>" + Environment.NewLine +
                   "<html>" + Environment.NewLine +
                   "<head>" + Environment.NewLine +
                   "<meta charset=\"UTF-8\">" + Environment.NewLine +
                   "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=11;IE=10;IE=9;IE=Edge\" />" + Environment.NewLine +
                   "<script src=\"" + ThisAddIn.WebResourcePath + "/js/apiRequests.js\"></script >" + Environment.NewLine +
                   "<script src=\"" + ThisAddIn.WebResourcePath + "/js/globalFunc.js\"></script >" + Environment.NewLine +
                   "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/jquery.min.js\"></script>" + Environment.NewLine +
                    "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/aui.min.js\"></script >" + Environment.NewLine +
                    "<link rel=\"stylesheet\" href=\"" + ThisAddIn.WebResourcePath + "/aui/css/aui.min.css\">" + Environment.NewLine +
                    "<link rel=\"stylesheet\" href=\"" + ThisAddIn.WebResourcePath + "/aui/css/aui-experimental.min.css\">" + Environment.NewLine +
                    "<link rel=\"stylesheet\" href=\"" + ThisAddIn.WebResourcePath + "/css/SetupStyle.css\">" + Environment.NewLine +
                  "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/aui-experimental.min.js\"></script >" + Environment.NewLine +
                  "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/aui-datepicker.min.js\"></script>" + Environment.NewLine +
                  "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/aui-soy.min.js\"></script>";

            crmMain = crmMain.Replace("\\", "/");
            return crmMain;
        }
        /// <summary>
        /// Runs before the browser handles each key: F5 turns browser shortcuts off so the page
        /// cannot be refreshed, and any other key turns them back on, so the setting follows the
        /// most recent key press.
        /// </summary>
        private void webBrowser1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
            {
                // disables the browser shortcuts for F5
                webBrowser1.WebBrowserShortcutsEnabled = false;
            }
            else
            {
                // ensures that other control keys are enabled
                webBrowser1.WebBrowserShortcutsEnabled = true;
            }
        }
        /// <summary>
        /// Saves the chosen language, then relabels the page, calls ThisAddIn.r.Invalidate() and
        /// refills the form, so every translated text is read again from the new setting.
        /// </summary>
        public void ChangeLanguage(string lang)
        {
            try
            {
                XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "SelectedLanguage", lang, false);
                initializelb();
                ThisAddIn.r.Invalidate();
                Fill_Data();
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Returns the stored language name, or "English" when the setting is empty or cannot be
        /// read.
        /// </summary>
        public string GetSelectedLanguage()
        {
            string language = string.Empty;
            try
            {
                string selectedLanguage = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false);
                if (!string.IsNullOrEmpty(selectedLanguage))
                {
                    language = selectedLanguage;
                }
                else
                {
                    language = "English";
                }
            }
            catch (Exception ex)
            {
                language = "English";
            }

            return language;
        }
        /// <summary>
        /// Applies the selected language's texts to page labels, placeholders and buttons; the
        /// sign-in button shows sign_out or sign_in according to ThisAddIn.Stat. For the cloud,
        /// server, URL and single sign-on labels, the page keeps its own text when the translation
        /// is empty.
        /// </summary>
        public void initializelb()
        {
            try
            {
                Language myLanguage = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
                
                HtmlElement lblApp4legalUrl = webBrowser1.Document.GetElementById("lblApp4legalUrl");
                if (lblApp4legalUrl != null) lblApp4legalUrl.InnerText = myLanguage.get("app4Legal_url");
                HtmlElement lbllanguage = webBrowser1.Document.GetElementById("lbllanguage");
                if (lbllanguage != null) lbllanguage.InnerText = myLanguage.get("language");

                // Placeholders are handled by page script, so they are set through a script call
                // rather than on an element.
                InvokeScriptPlaceHolderTranslation(myLanguage.get("app4Legal_url"), myLanguage.get("EnterYourEmail"), myLanguage.get("EnterYourPassword"));

                HtmlElement btnLogin = webBrowser1.Document.GetElementById("btnLogin");
                HtmlElement lbl = webBrowser1.Document.GetElementById("lbltitle");

                if (ThisAddIn.Stat)
                {
                    btnLogin.SetAttribute("value", myLanguage.get("sign_out"));
                }
                else
                {
                    btnLogin.SetAttribute("value", myLanguage.get("sign_in"));
                }
                HtmlElement btnCancel = webBrowser1.Document.GetElementById("btnCancel");
                if (btnCancel != null)
                {
                    btnCancel.InnerText = myLanguage.get("cancel");
                }

                HtmlElement lblDisplayUserName = webBrowser1.Document.GetElementById("lblDisplayUserName");
                if (lblDisplayUserName != null)
                {
                    lblDisplayUserName.InnerText = myLanguage.get("email");
                }
                HtmlElement lblPassword = webBrowser1.Document.GetElementById("lblPassword");
                if (lblPassword != null)
                {
                    lblPassword.InnerText = myLanguage.get("password");
                }
                HtmlElement lblLanguage = webBrowser1.Document.GetElementById("lblLanguage");
                if (lblLanguage != null)
                {
                    lblLanguage.InnerText = myLanguage.get("language");
                }

                //AboutUs Translation
                HtmlElement lblApp4LegalSecureTech = webBrowser1.Document.GetElementById("lblApp4legalSecureTech");
                HtmlElement learnmore = webBrowser1.Document.GetElementById("btnLearnMore");

                if (lblApp4LegalSecureTech != null)
                {
                    lblApp4LegalSecureTech.InnerText = myLanguage.get("app4Legal_uses_the_most_secure_encryption_technologies");
                }

                if (learnmore != null)
                {
                    learnmore.InnerText = myLanguage.get("learnmore");
                }



                HtmlElement CloudChoice = webBrowser1.Document.GetElementById("CloudChoice");
                if (CloudChoice != null && !string.IsNullOrEmpty(myLanguage.get("btnCloud"))) CloudChoice.InnerText = myLanguage.get("btnCloud");
                HtmlElement ServerChoice = webBrowser1.Document.GetElementById("ServerChoice");
                if (ServerChoice != null && !string.IsNullOrEmpty(myLanguage.get("btnServer"))) ServerChoice.InnerText = myLanguage.get("btnServer");
                HtmlElement labelApp4LegalUrl = webBrowser1.Document.GetElementById("labelApp4LegalUrl");
                if (labelApp4LegalUrl != null && !string.IsNullOrEmpty(myLanguage.get("app4Legal_url"))) labelApp4LegalUrl.InnerText = myLanguage.get("app4Legal_url");
                HtmlElement btnSSOLogin = webBrowser1.Document.GetElementById("btnSSOLogin");
                if (btnSSOLogin != null && !string.IsNullOrEmpty(myLanguage.get("loginUsingAzureAd"))) btnSSOLogin.SetAttribute("value", myLanguage.get("loginUsingAzureAd"));
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Asks the page's SetLangInputWidth script to size the language input once a document
        /// exists.
        /// </summary>
        private void SetControlLangWidth()
        {
            if (webBrowser1.Document != null)
            {
                HtmlDocument doc = webBrowser1.Document;
                doc.InvokeScript("SetLangInputWidth");
            }
        }

        /// <summary>
        /// Calls the check_api endpoint under the configured server URL and shows the returned
        /// username and profile name. A non-empty error leaves the page untouched, an empty name
        /// hides its section, and a failed request or parse is only logged.
        /// </summary>
        private void GetUserDisplayName()
        {
            CLogger.WriteLog(ELogLevel.INFO, "GetUserDisplayName() (Setup Web Form) - Begin: ");

            try
            {
                var checkAPIResponse = Web.sendRequestToGETtData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/users/check_api");
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                errors checkAPIError = serializer.Deserialize<errors>(checkAPIResponse);
                if (checkAPIError.error.Equals(""))
                {
                    string newResonse = Web.serializeJson(checkAPIResponse);
                    Model.SetupClasses.CheckAPISuccess checkAPIResult = serializer.Deserialize<Model.SetupClasses.CheckAPISuccess>(newResonse);

                    HtmlElement displayUserNameelement = webBrowser1.Document.GetElementById("DisplayUserName");
                    HtmlElement displayUserNamefDivelement = webBrowser1.Document.GetElementById("DisplayUserNameDiv");
                    if (displayUserNameelement != null)
                    {
                        if (!string.IsNullOrEmpty(checkAPIResult.data.username))
                        {
                            //Display DisplayUserName div
                            if (displayUserNamefDivelement != null) displayUserNameelement.InnerText = checkAPIResult.data.username;
                        }
                        else
                        {
                            //Hide DisplayUserName div
                            if (displayUserNamefDivelement != null) displayUserNamefDivelement.Style = "display:none;";
                        }
                    }

                    HtmlElement displayUserRealNameelement = webBrowser1.Document.GetElementById("DisplayName");
                    HtmlElement displayUserRealNameDivelement = webBrowser1.Document.GetElementById("DisplayNameDiv");
                    if (displayUserRealNameelement != null)
                    {
                        if (!string.IsNullOrEmpty(checkAPIResult.data.profileName))
                        {
                            //Display DisplayName div
                            if (displayUserRealNameelement != null) displayUserRealNameelement.InnerText = checkAPIResult.data.profileName;
                        }
                        else
                        {
                            //Hide DisplayName div
                            if (displayUserRealNameDivelement != null) displayUserRealNameDivelement.Style = "display:none;";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "GetUserDisplayName() (Setup Web Form) - Error: " + ex.Message.ToString());
            }

            CLogger.WriteLog(ELogLevel.INFO, "GetUserDisplayName() (Setup Web Form) - End: ");
        }

        /// <summary>
        /// Sets the user, URL and password icons from the local images folder, with backslashes
        /// turned into forward slashes.
        /// </summary>
        private void SetImages()
        {
            try
            {
                HtmlElement ImgUserLoginElement = webBrowser1.Document.GetElementById("ImgUserLogin");
                HtmlElement ImgUrlElement = webBrowser1.Document.GetElementById("ImgUrl");
                HtmlElement ImgPasswordElement = webBrowser1.Document.GetElementById("ImgPassword");
                string imgPath = ThisAddIn.WebResourcePath.Replace(@"\", "/");
                if (ImgUserLoginElement != null) ImgUserLoginElement.SetAttribute("src", imgPath + "/aui/images/UserLogin.png");
                if (ImgUrlElement != null) ImgUrlElement.SetAttribute("src", imgPath + "/aui/images/ImgUrl.png");
                if (ImgPasswordElement != null) ImgPasswordElement.SetAttribute("src", imgPath + "/aui/images/PasswordIcon.png");
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "SetImages() (Setup Web Form) - Error: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Signs out on a page script request when signed in: removes the profile picture, resets
        /// the update flag, clears the stored password, user ID and key while keeping the email,
        /// closes the form and shows the sign-out notice. When not signed in nothing happens.
        /// </summary>
        private void LogOut()
        {
            try
            {
                if (ThisAddIn.Stat)
                {
                    var username = webBrowser1.Document.GetElementById("inputUsername");
                    DeleteAndHideProfileImage();
                    ThisAddIn.IsUpdateFound = false;
                    //Delete credentials from xml
                    if (username != null)
                    {
                        SaveCredentials(SelectedInstanceType, null, username.GetAttribute("value"));
                    }
                    // The form is closed before the message is posted; ShowMessageBox then closes
                    // it again on the sign-out text and shows an information box.
                    this.Close();
                    PostError("Successfully signed out");
                    ShowMessageBox();
                    return;
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Second step of cloud sign-in: builds the chosen instance's URL from GoToUrl and the id
        /// and runs the server flow against it, so the instance URL is checked, stored and logged
        /// into like a typed server URL.
        /// </summary>
        private void SignIn(string cloudid)
        {
            string _Url = string.Empty;
            string login = string.Empty;
            string pswd = string.Empty;
            var UserElement = webBrowser1.Document?.GetElementById("inputUsername");
            var PassElement = webBrowser1.Document?.GetElementById("inputPassword");
            // Without a rendered page, the values the cloud sign-in started with.
            login = UserElement?.GetAttribute("value") ?? GLtxtEmail;
            pswd = PassElement?.GetAttribute("value") ?? GLtxtPwd;
            _Url = GoToUrl + "/" + cloudid + "/";
            BtnSave_Server(_Url, login, pswd);
        }
        /// <summary>
        /// When the stored instance type is "0", clicks the page's ServerChoice element so the page
        /// switches to server mode; other types leave the page as it is.
        /// </summary>
        private void setServerChoise()
        {
            var dllServerCloud = XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "InstanceType", false);
            if (dllServerCloud == "0")
            {
                HtmlElement serverChoice = webBrowser1.Document.GetElementById("ServerChoice");
                if (serverChoice != null)
                    serverChoice.InvokeMember("click");

            }

        }

        /// <summary>
        /// Object handed to the page as window.external; COM visibility lets page script call its
        /// public methods, each of which forwards to the owning form or to add-in helpers.
        /// </summary>
        [ComVisible(true)]
        public class ScriptManager
        {
            /// <summary>
            /// Form that created this object in SetupWebForm_Load; every call acts on it.
            /// </summary>
            private SetupWebForm mForm;

            public ScriptManager(SetupWebForm form)
            {
                mForm = form;
            }
            /// <summary>
            /// Stores a new key from the page with the same call SaveCredentials uses and updates
            /// ThisAddIn.userKey, leaving the user ID as it is.
            /// </summary>
            public void MethodScriptSetNewApiKey(string newApiKey)
            {
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", newApiKey, true);
                ThisAddIn.userKey = newApiKey;
            }
            /// <summary>
            /// Page report that the server rejected the user; sign-out is handed to
            /// Helpers.logOutFromCurrentUser with this form.
            /// </summary>
            public void MethodScriptUnAutorizedUser()
            {
                Helpers.logOutFromCurrentUser(mForm);
            }
            public void MethodScriptSetServer()
            {
                mForm.setServerChoise();
            }
            public void MethodScriptTranslations()
            {
                mForm.initializelb();
            }
            public void MethodScriptCheckForUpdates()
            {
                ManagementRibbon.openAC();
            }
            public void LogOut()
            {
                mForm.LogOut();
            }
            public void handleCancelAction()
            {
                mForm.Close();
            }
            public void MethodScriptChangeLanguage(string lang)
            {
                mForm.ChangeLanguage(lang);
            }
            public string MethodScriptGetselectedLanguage()
            {
                return mForm.GetSelectedLanguage();
            }
            /// <summary>
            /// Clears the shared message first so the page never receives one left from an earlier
            /// attempt, then runs SaveData and ShowMessageBox and returns the message; an empty
            /// return means nothing was posted.
            /// </summary>
            public string MethodScriptSaveData(string dllServerCloudhtml, string Urlhtml, string Usernamehtml, string passwordhtml)
            {
                SetupWebForm.ErroMsgForJS = string.Empty;
                mForm.SaveData(dllServerCloudhtml, Urlhtml, Usernamehtml, passwordhtml);
                mForm.ShowMessageBox();
                return SetupWebForm.ErroMsgForJS;
            }
            public void MethodScriptCloseWindow()
            {
                mForm.Close();
            }
            /// <summary>
            /// Returns the fixed English label matching the loginStat values that SaveData checks,
            /// chosen by ThisAddIn.Stat.
            /// </summary>
            public string MethodScriptLoginStatus()
            {
                if (ThisAddIn.Stat)
                {
                    return "Sign Out";
                }
                else
                {
                    return "Sign In";
                }
            }
            public void MethodScriptMoveWindow()
            {
                mForm.MoveWindow();
            }
            /// <summary>
            /// Page callback after the user picks an instance from the modal: signs in to that
            /// instance, then shows whatever message the attempt posted.
            /// </summary>
            public void MethodScriptLoginCloud(string cloudid)
            {
                mForm.SignIn(cloudid);
                mForm.ShowMessageBox();
            }
            /// <summary>
            /// Creates the single sign-on form before closing this one, then opens it through
            /// Helpers.OpenForm.
            /// </summary>
            public void MethodScriptLoginSSO()
            {
                LoginSSOAD loginSSOForm = new LoginSSOAD();
                mForm.Close();
                Helpers.OpenForm(loginSSOForm);
            }
            public void MethodScriptResizeForm()
            {
                mForm.ResizeForm();
            }
        }
    }
}
