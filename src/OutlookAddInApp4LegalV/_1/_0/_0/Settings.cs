/*
 * Shows a settings page as local HTML in an embedded WebBrowser and drives that page from C#. On
 * load the form writes the page resource to disk and navigates to it. Once the document completes,
 * it attaches click handlers and fills labels, versions, credentials and the profile picture from
 * the XML config and credential files. Page script calls back through the nested ScriptManager,
 * set as ObjectForScripting, to save, sign out, change language or check for updates. Messages for
 * the page pass through the static ErroMsgForJS, and sign-in state is kept in ThisAddIn.Stat and
 * the credentials file.
 */
namespace OutlookAddInApp4LegalV._1._0._0
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using OutlookAddInApp4LegalV._1._0._0.Properties;
    using System.IO;
    using System.ComponentModel.Design;
    using System.Net.Mime;
    using System.Web;
    using System.Diagnostics;
    using Model.SetupClasses;

    using System.Web.Script.Serialization;
    using System.Security.Permissions;
    using System.Runtime.InteropServices;
    using Ionic.Zip;
    using Jacksonsoft;
    using Newtonsoft.Json.Linq;
    using Newtonsoft.Json;
    using Microsoft.Web.WebView2.WinForms;
    using Microsoft.Web.WebView2.Core;
    using Microsoft.Win32;

    /// <summary>
    /// The WebBrowser control only accepts a COM-visible object for ObjectForScripting, so the
    /// scripting bridge types here carry ComVisible.
    /// </summary>
    [ComVisibleAttribute(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class Settings : System.Windows.Forms.Form
    {
        #region variables

        /// <summary>
        /// Raw response body of the cloud sign-in POST. WorkerMethodbtnSave_Cloud writes it and
        /// BtnSave_Cloud reads it after WaitWindow.Show returns.
        /// </summary>
        string CloudApiValue = string.Empty;
        /// <summary>
        /// Form-encoded body built by BtnSave_Cloud. The worker delegate only receives sender and
        /// event args, so this field is how the body reaches it.
        /// </summary>
        string dataToPost = string.Empty;
        /// <summary>
        /// InstanceType from the credentials file, read in Fill_Data. The code handles the values
        /// "0" and "1" specially.
        /// </summary>
        string SelectedInstanceType = string.Empty;
        /// <summary>
        /// Instance id mapped to display name, taken from the "instances" object of the sign-in
        /// response.
        /// </summary>
        public Dictionary<string, string> Instances = new Dictionary<string, string>();
        /// <summary>
        /// Base address from the response's goToURL field, joined with an instance id when only one
        /// instance comes back.
        /// </summary>
        string GoToUrl = string.Empty;
        /// <summary>
        /// Set only when exactly one instance is returned, as GoToUrl + "/" + id + "/". For
        /// example, base "B" and id "7" give "B/7/".
        /// </summary>
        string UrlInstance;
        /// <summary>
        /// Static, so every Settings instance and the ScriptManager share one pending message. An
        /// empty string means there is nothing to show.
        /// </summary>
        static string ErroMsgForJS = string.Empty;
        /// <summary>
        /// Fill_Data declares a local HtmlElement with this same name, which hides this field
        /// inside that method.
        /// </summary>
        public static string CloudUrl = string.Empty;
        string GLtxturlApp4Legal = string.Empty;
        string GLtxtEmail = string.Empty;
        string GLtxtPwd = string.Empty;
        string valueReturnLogin = string.Empty;
        Success SucessRes = null;
        /// <summary>
        /// Holds the result of the update check that runs in Settings_Load.
        /// </summary>
        string checkForUpdatesMsg = string.Empty;

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Hosts the whole settings UI. It is created in InitializeComponent, which raises
        /// DocumentCompleted and PreviewKeyDown into this form.
        /// </summary>
        private System.Windows.Forms.WebBrowser webBrowser1;

        #endregion

        #region Settings

        /// <summary>
        /// InitializeComponent runs first, then the window title comes from the "settings"
        /// translation. If that lookup returns null or empty, the title falls back to "Settings".
        /// </summary>
        public Settings()
        {
            #region lang
            InitializeComponent();
            Language lng = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
            String settings = "Settings";
            if (!string.IsNullOrEmpty(lng.get("settings"))) settings = lng.get("settings");
            this.Text = settings;
            #endregion lang


        }
        #endregion
        #region New update (Downloading and installing Updates Manualy)
        /// <summary>
        /// Reads OTAUpdateUrl from the config on every call and returns whatever text
        /// SettingCheckForUpdates produces. The page reaches this through MethodScriptUpdates.
        /// </summary>
        public string Updates()
        {
            HttpUpdate httpUpdate = new HttpUpdate();
            string url = string.Empty;
            url = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "OTAUpdateUrl");
            return httpUpdate.SettingCheckForUpdates(url);
        }
        #endregion update
        #region events

        /// <summary>
        /// The order matters here. The scripting bridge is attached before navigation so page
        /// script can call into C# from its first run. The stale profile picture is deleted and
        /// fetched again, the licence is checked, and the update check runs, all on the UI thread
        /// before the page starts loading.
        /// </summary>
        private void Settings_Load(object sender, EventArgs e)
        {

            // Without this assignment, page calls to window.external would have no target.
            webBrowser1.ObjectForScripting = new ScriptManager(this);
            string htmlString = global::OutlookAddInApp4LegalV._1._0._0.Properties.Resources.settings;
            RemoveProfilePic();
            updateProfileImage();
            Helpers.checkLicenceRequest();
            HttpUpdate httpUpdate = new HttpUpdate();
            String url = string.Empty;
            url = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "OTAUpdateUrl");
            // The update check blocks the form's load until SettingCheckForUpdates returns.
            checkForUpdatesMsg = httpUpdate.SettingCheckForUpdates(url);


            // The embedded resource overwrites settings.html on every load, so any edit made to
            // that file on disk is replaced.
            System.IO.File.WriteAllText(ThisAddIn.WebResourcePath + "\\forms\\settings.html", (htmlString));

            // The page is loaded from the file just written. DocumentCompleted then does the rest
            // of the setup.
            webBrowser1.Navigate(ThisAddIn.WebResourcePath + "\\forms\\settings.html");


        }

        #endregion events
        #region functions

        /// <summary>
        /// When a password is saved, signs in again with the stored email and password. Otherwise
        /// it asks the user-info endpoint. A response whose "error" field is the empty string is
        /// re-serialized, read as Success, and its picture is saved. A null Success removes the
        /// picture. A missing "error" field makes ToString throw, and that is logged.
        /// </summary>
        public void updateProfileImage()
        {
            try
            {
                string jsonResponse = string.Empty;
                string password = XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "Password", true);
                if (!string.IsNullOrEmpty(password))
                {
                    string email = XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "Email", true);
                    // Both values are URL-encoded so characters like '&' or '+' cannot split the
                    // body. A password "a&b" is sent as "a%26b". The email is sent twice, as email
                    // and as userLogin.
                    string dataToPost = "email=" + HttpUtility.UrlEncode(email) + "&password=" + HttpUtility.UrlEncode(password) + "&lang=english&userLogin=" + HttpUtility.UrlEncode(email);
                    jsonResponse = Web.sendRequestToPostData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL") + "modules/api/users/login/", dataToPost);
                }
                else
                {
                    jsonResponse = Web.sendRequestToGETtData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL") + App4Legal_API_Reference.userInfoApi);

                }
                JavaScriptSerializer js = new JavaScriptSerializer();

                string value = string.Empty;

                var data = JsonConvert.DeserializeObject<dynamic>(jsonResponse);

                value = (data["error"]).ToString();
                // A non-empty error leaves the current picture untouched, because neither branch
                // runs.
                if (value.Equals(""))
                {
                    string json = Web.serializeJson(jsonResponse);
                    Success success = js.Deserialize<Success>(json);
                    if (success != null) Helpers.SaveProfileImage(success);
                    else DeleteAndHideProfileImage();
                }

            }
            catch (Exception err)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "updateProfileImage() (SetUp Web Form) - Exception:" + err.Message);
            }
        }
        /// <summary>
        /// Runs inside WaitWindow. updateLicence marshals its DOM writes with Invoke, so this
        /// method does not depend on which thread WaitWindow uses.
        /// </summary>
        private void WorkerMethodCheckLicence(object sender, WaitWindowEventArgs e)
        {
            Helpers.checkLicenceRequest();
            updateLicence();
        }
        /// <summary>
        /// Only deletes ProfileImage.png. DeleteAndHideProfileImage removes every ProfileImage.*
        /// file and also hides the picture on the page.
        /// </summary>
        private void RemoveProfilePic()

        {
            try
            {


                string imgURL = ThisAddIn.WebResourcePath.Replace("\\", "/") + "/aui/images/ProfileImage.png";
                if (System.IO.File.Exists(imgURL))
                    System.IO.File.Delete(imgURL);
            }
            catch (Exception Ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Settings (SetUp Web Form) - Exception:" + Ex.Message);
            }
        }

        /// <summary>
        /// Only acts when ThisAddIn.IsUpdateFound is set. It writes the localized notice in
        /// parentheses and reveals btnUpdate. Any exception, such as a null Document, is swallowed.
        /// </summary>
        private void checkForNewVersion()
        {
            Language lng = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
            try
            {


                if (ThisAddIn.IsUpdateFound)
                {

                    HtmlElement newVersionMsg = webBrowser1.Document.GetElementById("newVersionMsg");
                    if (newVersionMsg != null)
                    {
                        newVersionMsg.InnerText = "(" + lng.get("Alert_New_OTA_version_detected_updatenow") + ")";
                    }
                    HtmlElement btnUpdate = webBrowser1.Document.GetElementById("btnUpdate");
                    if (btnUpdate != null)
                    {
                        // display:initial undoes the page's default hiding of the update button.
                        btnUpdate.Style = "display:initial;";
                    }

                }
            }
            catch (Exception ex)
            {

            }

        }

        /// <summary>
        /// Returns "English" when the config node is empty or when reading it throws, so the page
        /// always gets a language name.
        /// </summary>
        public string GetSelectedLanguage()
        {
            string LngName = string.Empty;
            try
            {
                string val = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage");
                if (!string.IsNullOrEmpty(val))
                {
                    LngName = val;
                }
                else
                {
                    LngName = "English";
                }
            }
            catch (Exception ex)
            {
                LngName = "English";
            }
            return LngName;

        }

        /// <summary>
        /// The new value is written first because initializelb and Fill_Data each build their
        /// Language from the config file. Refilling them before the write would show the old
        /// language. Exceptions are swallowed, so a failed write leaves the page unchanged without
        /// notice.
        /// </summary>
        public void ChangeLanguage(string lang)
        {
            try
            {
                XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "SelectedLanguage", lang);
                initializelb();
                ThisAddIn.r.Invalidate();
                Fill_Data();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Only stores the text. It is shown by ShowMessageBox or returned to the page by
        /// MethodScriptSaveData.
        /// </summary>
        public void PostError(string ErrorMsg)
        {
            ErroMsgForJS = ErrorMsg;
        }

        /// <summary>
        /// When signed in, removes the picture and rewrites the credentials with the stored email
        /// and instance type, a null password and no Success, which clears user id and key. In
        /// every case it then clears the flags and password, closes the form and shows the
        /// localized signed-out text.
        /// </summary>
        private void LogOut()
        {
            Language lng = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
            string sgnOut = "Successfully signed out";
            if (!string.IsNullOrEmpty(lng.get("alert_signed_out"))) sgnOut = lng.get("alert_signed_out");

            try
            {
                if (ThisAddIn.Stat)
                {
                    string email = XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "Email", true);
                    string InstType = XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "InstanceType");
                    DeleteAndHideProfileImage();
                    ThisAddIn.IsUpdateFound = false;
                    if (email != null)
                    {
                        // A null Success makes SaveCredentials clear the stored user id and key
                        // and set Stat to false.
                        this.SaveCredentials(InstType, null, email, null);
                    }
                }

                ThisAddIn.IsUpdateFound = false;
                ThisAddIn.Stat = false;
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "Password", null, false);
                this.Close();
                // This is the same localized text that ShowMessageBox compares against, so the
                // message appears as an info box rather than an error.
                this.PostError(sgnOut);
                this.ShowMessageBox();

            }
            catch (Exception err)
            {

            }
        }


        /// <summary>
        /// Called from page script through MethodScriptSaveData. It either signs out, when the page
        /// and ThisAddIn.Stat both show a session, or runs the newer-version check. On any
        /// exception it shows a generic box and logs the message.
        /// </summary>
        public void SaveData(string dllServerCloudhtml,
                             string Urlhtml,
                             string Usernamehtml, string passwordhtml)
        {
            Language lng = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
            string sgnOut = "Successfully signed out";
            if (!string.IsNullOrEmpty(lng.get("alert_signed_out"))) sgnOut = lng.get("alert_signed_out");
            CLogger.WriteLog(ELogLevel.INFO, "SaveData() (Setup Web Form) - begin");

            try
            {
                #region logout
                Language lng1 = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
                HtmlElement button = webBrowser1.Document.GetElementById("btnLogin");
                HtmlElement loginStat = webBrowser1.Document.GetElementById("loginStat");
                HtmlElement lbltitle = webBrowser1.Document.GetElementById("lbltitle");



                // This acts as a toggle: when the page shows signed in, it signs out, flips the
                // page back to Sign In and returns before the version check. The early return also
                // skips the End log line.
                if (loginStat != null)
                {
                    // Both conditions must hold. If the page says "Sign Out" while Stat is false,
                    // the sign-out is skipped and the version check runs.
                    if (loginStat.GetAttribute("value") == "Sign Out" && ThisAddIn.Stat)
                    {
                        loginStat.SetAttribute("value", "Sign In");
                        button.SetAttribute("value", lng1.get("sign_in"));
                        if (lbltitle != null) lbltitle.SetAttribute("value", "Sign in to App4Legal");
                        DeleteAndHideProfileImage();
                        ThisAddIn.IsUpdateFound = false;
                        // Keeps the stored instance type and email but passes no password and no
                        // Success. This clears the password node, user id and key, and Stat.
                        SaveCredentials(XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "InstanceType"), null, XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "Email", true));
                        PostError(sgnOut);
                        return;
                    }
                }
                #endregion logout

                Helpers.CheckWebIsNewerVersion();
            }
            catch (Exception err)
            {
                MessageBox.Show("Something went wrong,please try again", "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                CLogger.WriteLog(ELogLevel.ERROR, "SaveData() (SetUp Web Form) - Exception:" + err.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "SaveData() (Setup Web Form) - End");
        }



        /// <summary>
        /// Accepts only a non-empty email and password, though only the email goes into the POST
        /// body. It blocks in WaitWindow while the worker posts, then reads CloudApiValue. One
        /// instance sets UrlInstance. Any other count, zero included, fills the instances-list with
        /// entries, so zero gives an empty list. In each case openModal is called afterwards.
        /// </summary>
        private void BtnSave_Cloud(string urlhtml, string Emailhtml, string pswdhtml)
        {
            string Email = Emailhtml;
            string pswd = pswdhtml;
            CLogger.WriteLog(ELogLevel.INFO, "BtnSave_Cloud() (SetupForm Form) - Begin");
            try
            {
                // Either check passing is enough, so only null or empty text is rejected and
                // whitespace-only text gets through.
                if (!string.IsNullOrEmpty(Email) || !string.IsNullOrWhiteSpace(Email))
                {
                    if (!string.IsNullOrEmpty(pswd) || !string.IsNullOrWhiteSpace(pswd))

                    {

                        #region from request response

                        #region responceRequest
                        string user = string.Empty;


                        user = Email;
                        dataToPost = "email=" + HttpUtility.UrlEncode(user) + "&userLogin=" + HttpUtility.UrlEncode(user);

                        // WaitWindow.Show returns after the worker finishes, so CloudApiValue is
                        // filled when the code below reads it.
                        WaitWindow.Show(WorkerMethodbtnSave_Cloud, "Please wait.....");

                        JavaScriptSerializer js = new JavaScriptSerializer();

                        // This is a plain substring test, so the text "error" anywhere in the body
                        // is treated as an error object.
                        if (CloudApiValue.Contains("error"))
                        {
                            errors err = js.Deserialize<errors>(CloudApiValue);
                            PostError(err.error.ToString());

                        }
                        else
                        {
                            var data = JsonConvert.DeserializeObject<dynamic>(CloudApiValue);
                            // If "instances" is missing or is not an object, the cast or the next
                            // line throws. That exception is logged by the catch below.
                            JObject instances = (JObject)data["instances"];
                            Instances = js.Deserialize<Dictionary<string, string>>(instances.ToString());
                            GoToUrl = (data["goToURL"]).ToString();
                            if (Instances.Count == 1)
                            {
                                string InstanceId = string.Empty;
                                InstanceId = Instances.Keys.First();
                                this.UrlInstance = this.GoToUrl + "/" + InstanceId + "/";
                            }
                            else
                            {
                                string lstItems = string.Empty;

                                foreach (KeyValuePair<string, string> kvp in Instances)
                                {

                                    string keyArg;
                                    long keyNumber;
                                    // Numeric keys go into the call as bare number literals. Any
                                    // other key becomes a quoted script string first and is then
                                    // attribute-encoded, because the browser decodes the attribute
                                    // before it runs the script. For example, key 42 gives
                                    // loginApp4Legal(42), while a key containing a double quote is
                                    // escaped as \" and then as &quot;. Reversing the two
                                    // encodings would break the onclick handler.
                                    if (long.TryParse(kvp.Key, out keyNumber)) keyArg = kvp.Key;
                                    else keyArg = HttpUtility.JavaScriptStringEncode(kvp.Key, true);
                                    // The key is attribute-encoded as the element id, and the
                                    // display name is HTML-encoded as the link text, so neither
                                    // can inject markup into the list.
                                    lstItems += "<li  role=\"presentation\"><a href=\"javascript:;\" id=\"" + HttpUtility.HtmlAttributeEncode(kvp.Key) + "\" onclick=\"loginApp4Legal(" + HttpUtility.HtmlAttributeEncode(keyArg) + ");\">" + HttpUtility.HtmlEncode(kvp.Value) + "</a></li>";
                                }
                                HtmlElement div = webBrowser1.Document.GetElementById("instances-list");
                                if (div != null)
                                {
                                    div.InnerHtml = lstItems;
                                }

                            }
                            // The modal opens whether one instance was found or a list was built.
                            webBrowser1.Document.InvokeScript("openModal");

                        }
                        #endregion

                        #endregion from request response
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
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "BtnSave_Cloud() (SetupForm Form) - Exception:" + ex.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "BtnSave_Cloud() (SetupForm Form) - End");
        }

        /// <summary>
        /// The delegate WaitWindow runs. It posts dataToPost and leaves the raw response in
        /// CloudApiValue for BtnSave_Cloud.
        /// </summary>
        private void WorkerMethodbtnSave_Cloud(object sender, WaitWindowEventArgs e)
        {

            CloudApiValue = Web.sendRequestToPostData("https://www.signin-portal.example/cc/public/app/signin/", dataToPost);

        }


        /// <summary>
        /// Stat becomes true only when both values are non-null. Empty strings still count as
        /// signed in.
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
        /// The picture's extension comes from ImageFormat in the config, with png as the default.
        /// If that file does not exist, the default picture is shown. The picture container is made
        /// visible in either case.
        /// </summary>
        public void SetProfileImage()
        {
            try
            {
                HtmlElement imgProfile = webBrowser1.Document.GetElementById("ProfileImage");
                string imgURL = string.Empty;
                string imgFormat = string.Empty;
                string defImgURL = string.Empty;
                imgFormat = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "ImageFormat");
                if (string.IsNullOrEmpty(imgFormat)) imgFormat = "png";

                if (imgProfile != null)
                {

                    imgURL = ThisAddIn.WebResourcePath.Replace("\\", "/") + "/aui/images/ProfileImage." + imgFormat;
                    defImgURL = ThisAddIn.WebResourcePath.Replace("\\", "/") + "/aui/images/defaultProfile.png";
                    if (System.IO.File.Exists(imgURL)) imgProfile.SetAttribute("src", imgURL);
                    else imgProfile.SetAttribute("src", defImgURL);

                    HtmlElement imgProfileDiv = webBrowser1.Document.GetElementById("ProfileImageDiv");
                    if (imgProfileDiv != null)
                        imgProfileDiv.Style = "display:block";
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Writes email, password and instance type to the credentials file. It then writes user id
        /// and key from res to the other XML file and to ThisAddIn. It sets Stat, saves or removes
        /// the picture, and refreshes unless the Office version is "2007". With res null, id and
        /// key are cleared and Stat becomes false.
        /// </summary>
        private void SaveCredentials(string InstanceType, Success res = null,
                                     string UserEmail = null, string Password = null)
        {
            string UID1 = null; string Ukey1 = null;
            try
            {


                //write Email
                if (UserEmail == null)
                {
                    XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "Email", UserEmail, false);

                }
                else
                {

                    // A non-null email is written with the flag set to true, and a null email with
                    // false. The password below follows the same rule.
                    XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "Email", UserEmail, true);

                }

                //write password
                if (Password == null)
                {
                    XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "Password", Password, false);

                }
                else
                {

                    XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "Password", Password, true);

                }

                //write InstanceType
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "InstanceType", InstanceType, false);


                if (res != null)
                {
                    UID1 = res.data.userId;
                    Ukey1 = res.data.key;
                }
                Helpers help = new Helpers();
                string OfName = string.Empty;

                OfName = help.GetOfficeVersion();

                //Write UserID
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalLoginUserID", UID1, false);
                // A null id is written to the XML as null but kept in memory as an empty string.
                ThisAddIn.userId = UID1 ?? string.Empty;


                //Write UserKey
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", Ukey1 ?? "", true);
                ThisAddIn.userKey = Ukey1 ?? string.Empty;

                // Stat follows from the values just written, so any caller that passes a null
                // Success signs the add-in out.
                WhenSuccess(UID1, Ukey1);
                if (res != null) Helpers.SaveProfileImage(res);
                else DeleteAndHideProfileImage();

                // Only version "2007" skips the Invalidate call.
                if (OfName == "2007")
                {

                }
                else
                {
                    ThisAddIn.r.Invalidate();
                }
            }

            catch (Exception ex)
            {
                // Logs the full inner exception when there is one, otherwise only the message.
                CLogger.WriteLog(ELogLevel.ERROR, "SaveCredentials Error " + (ex.InnerException != null ? ex.InnerException.ToString() : ex.Message));
            }
        }

        /// <summary>
        /// Does nothing while ErroMsgForJS is empty. The localized signed-out text closes this form
        /// and opens an info box. Any other text opens an error box.
        /// </summary>
        public void ShowMessageBox()
        {
            Language lng = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
            string sgnOut = "Successfully signed out";
            if (!string.IsNullOrEmpty(lng.get("alert_signed_out"))) sgnOut = lng.get("alert_signed_out");

            if (ErroMsgForJS != "")
            {
                if (ErroMsgForJS == sgnOut)
                {
                    this.Close();
                    OTAMessageBoxWebForm frm = new OTAMessageBoxWebForm(ErroMsgForJS, MessageTypeEnum.info, null);
                    frm.Show();
                    // Setting TopMost to true and then false brings the box in front once without
                    // keeping it above other windows.
                    frm.TopMost = true;
                    frm.TopMost = false;
                }
                else
                {
                    OTAMessageBoxWebForm frm = new OTAMessageBoxWebForm(ErroMsgForJS, MessageTypeEnum.error, null);
                    frm.Show();
                    frm.TopMost = true;
                    frm.TopMost = false;
                }
            }
        }
        /// <summary>
        /// Calls check_api and deserializes the result as errors. Only an empty error leads to
        /// reading CheckAPISuccess and filling the name fields. A null error makes Equals throw,
        /// and that is logged. Empty names hide their containers.
        /// </summary>
        private void GetUserDisplayName()
        {
            CLogger.WriteLog(ELogLevel.INFO, "GetUserDisplayName() (Setup Web Form) - Begin: ");
            try
            {
                string jsonResponse = Web.sendRequestToGETtData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL") + "modules/api/users/check_api");
                JavaScriptSerializer js = new JavaScriptSerializer();
                errors e = js.Deserialize<errors>(jsonResponse);

                if (e.error.Equals(""))
                {
                    string json = Web.serializeJson(jsonResponse);
                    Model.SetupClasses.CheckAPISuccess check_api = js.Deserialize<Model.SetupClasses.CheckAPISuccess>(json);


                    HtmlElement DisplayUserName = webBrowser1.Document.GetElementById("DisplayUserName");
                    HtmlElement DisplayUserNameDiv = webBrowser1.Document.GetElementById("DisplayUserNameDiv");
                    if (DisplayUserName != null)
                    {
                        if (!string.IsNullOrEmpty(check_api.data.username))
                        {
                            // The username text is only written when the container div also
                            // exists.
                            if (DisplayUserNameDiv != null)
                                DisplayUserName.InnerText = check_api.data.username;
                        }
                        else
                        {
                            if (DisplayUserNameDiv != null)
                                DisplayUserNameDiv.Style = "display:none;";
                        }
                    }
                    HtmlElement DisplayName = webBrowser1.Document.GetElementById("DisplayName");
                    HtmlElement DisplayNameDiv = webBrowser1.Document.GetElementById("DisplayNameDiv");
                    if (DisplayName != null)
                    {
                        if (!string.IsNullOrEmpty(check_api.data.profileName))
                        {
                            if (DisplayName != null)
                                DisplayName.InnerText = check_api.data.profileName;
                        }
                        else
                        {
                            if (DisplayNameDiv != null)
                                DisplayNameDiv.Style = "display:none;";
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
        /// Called on sign-out, by SaveCredentials without a Success, and when the profile fetch
        /// returns no Success.
        /// </summary>
        public void DeleteAndHideProfileImage()
        {
            try
            {
                // The picture is deleted whatever its type. The catch also absorbs a null Document,
                // so hiding may silently not happen.
                foreach (string imgURL in System.IO.Directory.GetFiles(ThisAddIn.WebResourcePath + "/aui/images", "ProfileImage.*"))
                    System.IO.File.Delete(imgURL);
                // Deletion happens before this lookup, so the files are gone even when the page
                // has no Document.
                HtmlElement imgProfileDiv = webBrowser1.Document.GetElementById("ProfileImageDiv");
                if (imgProfileDiv != null)
                {
                    imgProfileDiv.Style = "display:none";
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Calls a named page function with no arguments. It does nothing when no document is
        /// loaded, and swallows script failures.
        /// </summary>
        private void InvokeScriptInstanceType(String FunctionName)
        {
            try
            {
                if (webBrowser1.Document != null)
                {

                    HtmlDocument doc = webBrowser1.Document;
                    doc.InvokeScript(FunctionName);
                }
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Pre-fills the page's username and password inputs from the credentials file. This is why
        /// a saved password reappears on the page.
        /// </summary>
        private void SetCredentails()
        {
            HtmlElement inputUsername = webBrowser1.Document.GetElementById("inputUsername");
            HtmlElement inputPassword = webBrowser1.Document.GetElementById("inputPassword");
            if (inputUsername != null)
                inputUsername.SetAttribute("value", XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "Email", true));
            if (inputPassword != null)
                inputPassword.SetAttribute("value", XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "Password", true));
            string instanceType = XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "InstanceType", true);

        }

        /// <summary>
        /// The organization name comes from the Versions file. The container is shown even when the
        /// name element is absent.
        /// </summary>
        public void SetOrganizationName()
        {
            HtmlElement OrganizationName = webBrowser1.Document.GetElementById("OrganizationName");
            if (OrganizationName != null)
            {
                OrganizationName.InnerText = XMLParser.ReadTextNode(ThisAddIn.Versions, "OrganizationName");
            }
            HtmlElement OrganizationNameDiv = webBrowser1.Document.GetElementById("OrganizationNameDiv");
            if (OrganizationNameDiv != null) OrganizationNameDiv.Style = "display:block;";
        }
        /// <summary>
        /// Runs after the page loads and after a language change. Instance type "1" leaves the
        /// server choice as it is, and any other value calls selectServer. When signed in, it sets
        /// the sign-out state, picture, organization and address, then versions and the update
        /// notice.
        /// </summary>
        private void Fill_Data()
        {
            try
            {
                Language lng = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
                SelectedInstanceType = XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "InstanceType");
                HtmlElement button = webBrowser1.Document.GetElementById("btnLogin");
                HtmlElement page = webBrowser1.Document.GetElementById("page");
                HtmlElement UrlDiv = webBrowser1.Document.GetElementById("UrlDiv");
                HtmlElement CloudUrl = webBrowser1.Document.GetElementById("CloudUrl");
                HtmlElement loginStat = webBrowser1.Document.GetElementById("loginStat");
                if (SelectedInstanceType == "1")
                {

                }
                else
                {
                    // An empty or missing instance type also lands here, because only "1" is
                    // handled in the other branch.
                    InvokeScriptInstanceType("selectServer");

                }

                SetCredentails();
                if (ThisAddIn.Stat)
                {
                    if (button != null)
                        button.SetAttribute("value", lng.get("sign_out"));
                    // SaveData compares against this same literal, so changing it in one place
                    // breaks the sign-out toggle.
                    if (loginStat != null)
                        loginStat.SetAttribute("value", "Sign Out");
                    SetProfileImage();
                    if (SelectedInstanceType == "1")
                    {
                        SetOrganizationName();
                    }

                    // Type "0" also calls the page's ServerChoiceClick after the organization name
                    // is shown.
                    if (SelectedInstanceType == "0")
                    {
                        SetOrganizationName();
                        webBrowser1.Document.InvokeScript("ServerChoiceClick");
                    }

                    if (CloudUrl != null)
                    {

                        // The node is read from the config file, so the page shows the stored
                        // address rather than the one typed in.
                        CloudUrl.InnerText = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL");

                    }
                }
                SetOTAVersion();
                SetApp4LegalVersion();
                // The update container stays hidden unless an update was found earlier.
                if (ThisAddIn.IsUpdateFound)
                {
                    HtmlElement chkupdatesDiv = webBrowser1.Document.GetElementById("chkupdatesDiv");
                    if (chkupdatesDiv != null) chkupdatesDiv.Style = "display:block;";
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Fill_Data() (Setup Web Form) - Error: " + ex.Message.ToString());
            }
            // This sits outside the try, so the display name is still fetched when Fill_Data fails
            // partway.
            GetUserDisplayName();

        }
        /// <summary>
        /// The label comes from the app4Legal_version translation and the value from the
        /// App4legalVersion node of the Versions file.
        /// </summary>
        public void SetApp4LegalVersion()
        {
            Language lng = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));

            HtmlElement App4LegalVersion = webBrowser1.Document.GetElementById("App4LegalVersion");
            HtmlElement lblApp4LegalVersion = webBrowser1.Document.GetElementById("lblApp4LegalVersion");
            if (lblApp4LegalVersion != null)
            {
                lblApp4LegalVersion.InnerText = lng.get("app4Legal_version");
            }
            if (App4LegalVersion != null)
            {
                App4LegalVersion.InnerText = XMLParser.ReadTextNode(ThisAddIn.Versions, "App4legalVersion");
            }
        }
        /// <summary>
        /// The label comes from the ota_version translation and the value from ThisAddIn.version.
        /// </summary>
        public void SetOTAVersion()
        {
            Language lng = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));

            HtmlElement OTAVersion = webBrowser1.Document.GetElementById("OTAVersion");
            HtmlElement lblOTAVersion = webBrowser1.Document.GetElementById("lblOTAVersion");
            if (lblOTAVersion != null)
            {
                lblOTAVersion.InnerText = lng.get("ota_version");
            }
            if (OTAVersion != null)
            {
                OTAVersion.InnerText = ThisAddIn.version;
            }
        }




        /// <summary>
        /// Sets the block message from the translation when the API version is flagged as new, then
        /// writes the block and licence messages on the form's thread. Invoke blocks until the
        /// write is done, and throws if the form has no handle yet. That is logged.
        /// </summary>
        private void updateLicence()
        {
            Language lng = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
            if (ThisAddIn.IsNewApiVersion) ThisAddIn.A4OBlockMsg = lng.get("Alert_OTA_blocked_not compatible_version");
            try
            {
                Invoke(new Action(() =>
                {
                    HtmlElement blockMsg = webBrowser1.Document.GetElementById("blockMsg");
                    if (blockMsg != null)
                    {
                        blockMsg.InnerText = ThisAddIn.A4OBlockMsg;
                    }
                    HtmlElement licenceMsg = webBrowser1.Document.GetElementById("licenceMsg");
                    if (licenceMsg != null)
                    {
                        // A licence message "Trial" is shown as " (Trial)". An empty message
                        // clears the element.
                        if (!string.IsNullOrEmpty(ThisAddIn.A4OLicenseMsg)) licenceMsg.InnerText = " (" + ThisAddIn.A4OLicenseMsg + ")"; else licenceMsg.InnerText = "";
                    }
                }));
            }
            catch (Exception Ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "updateLicence() (SetUp Web Form) - Exception:" + Ex.Message);
            }
        }

        #region initializelb

        /// <summary>
        /// Refreshes each fixed label from its translation key. Labels missing from the page are
        /// skipped, and any failure is logged.
        /// </summary>
        public void initializelb()
        {

            try
            {
                Language lng = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));

                HtmlElement lbLanguage = webBrowser1.Document.GetElementById("lbLanguage");
                if (lbLanguage != null) lbLanguage.InnerText = lng.get("Language_val");

                HtmlElement lbLicence = webBrowser1.Document.GetElementById("lbLicence");
                if (lbLicence != null) lbLicence.InnerText = lng.get("Licence_val");

                HtmlElement lblupdate = webBrowser1.Document.GetElementById("lblupdate");
                if (lblupdate != null) lblupdate.InnerText = lng.get("update");

                HtmlElement lblcontact = webBrowser1.Document.GetElementById("lblcontact");
                if (lblcontact != null) lblcontact.InnerText = lng.get("contactsupport");
                HtmlElement lbldocumentation = webBrowser1.Document.GetElementById("lbldocumentation");
                if (lbldocumentation != null) lbldocumentation.InnerText = lng.get("documentation");

                HtmlElement lbllogs = webBrowser1.Document.GetElementById("lbllogs");
                if (lbllogs != null) lbllogs.InnerText = lng.get("logs");

                HtmlElement btnLgout = webBrowser1.Document.GetElementById("btnLgout");
                if (btnLgout != null) btnLgout.InnerText = lng.get("logout");
                HtmlElement btnLogin = webBrowser1.Document.GetElementById("btnLogin");
                if (btnLogin != null) btnLogin.InnerText = lng.get("login");

            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Settings.cs - initializelb - Error: " + ex.Message.ToString());
            }

        }

        #endregion initializelb
        #region SetImages
        /// <summary>
        /// Points the login image at UserLogin.png under the resource folder, using forward
        /// slashes.
        /// </summary>
        private void SetImages()
        {
            try
            {

                HtmlElement ImgUserLogin = webBrowser1.Document.GetElementById("ImgUserLogin");
                string imgURL = ThisAddIn.WebResourcePath.Replace("\\", "/");
                if (ImgUserLogin != null) ImgUserLogin.SetAttribute("src", imgURL + "/aui/images/UserLogin.png");

            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "SetImages() (Setup Web Form) - Error: " + ex.Message.ToString());
            }
        }
        #endregion SetImages

        /// <summary>
        /// Passes the three values in order as the arguments of the page function
        /// PlaceHolderTranslation. It is a no-op without a document, and script errors are
        /// swallowed.
        /// </summary>
        private void InvokeScriptPlaceHolderTranslation(
            String url, String username, String password)
        {

            try
            {
                if (webBrowser1.Document != null)
                {

                    HtmlDocument doc = webBrowser1.Document;
                    object[] objs = new object[3];
                    objs[0] = url;
                    objs[1] = username;
                    objs[2] = password;
                    doc.InvokeScript("PlaceHolderTranslation", objs);

                }
            }
            catch (Exception e)
            {
            }
        }

        #endregion functions

        /// <summary>
        /// Main setup point once the page has loaded. When signed out, it hides the profile,
        /// update, instance and version sections and shows the login section. It wires the button
        /// and link handlers, writes the licence and version notices, then fills data, labels and
        /// images.
        /// </summary>
        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            HtmlElement InstanceSelector = webBrowser1.Document.GetElementById("list-profile-list");
            if (!ThisAddIn.Stat)
            {
                HtmlElement profileSection = webBrowser1.Document.GetElementById("profile-section");
                if (profileSection != null) { profileSection.Style = "display:none"; }

                HtmlElement btnCheckForUpdates = webBrowser1.Document.GetElementById("btnCheckForUpdates");
                if (btnCheckForUpdates != null) { btnCheckForUpdates.Style = "display:none;"; }


                if (InstanceSelector != null) { InstanceSelector.Style = "display:none;"; }


                HtmlElement VersionSection = webBrowser1.Document.GetElementById("app4legal-version-section");
                if (VersionSection != null) { VersionSection.Style = "display:none;"; }


                HtmlElement loginSection = webBrowser1.Document.GetElementById("login-section");
                // The login section is shown as flex because the page hides it by default.
                if (loginSection != null) { loginSection.Style = "display:flex;"; }

            }

            HtmlElement getLoggers = webBrowser1.Document.GetElementById("getLoggers");
            if (getLoggers != null)
            {
                getLoggers.AttachEventHandler("onclick", (se, ar) =>
                {
                    // Builds and reveals the diagnostics archive when the page element is clicked.
                    zipLoggersFile();
                });
            }

            HtmlElement btnUpdate = webBrowser1.Document.GetElementById("btnUpdate");
            if (btnUpdate != null)
            {
                btnUpdate.AttachEventHandler("onclick", (se, ar) =>
                {
                    Close();
                    // The downloader gets its own STA thread and message loop, so it keeps running
                    // after this form closes. The using block disposes it when that loop ends.
                    Thread thr = new Thread(() =>
                    {
                        using (httpDownloadingProgressbar hDloader = new httpDownloadingProgressbar())
                        {
                            Application.Run(hDloader);
                        }
                    });

                    // Windows Forms windows require a single-threaded apartment, so this must be
                    // set before Start.
                    thr.SetApartmentState(ApartmentState.STA);
                    thr.Start();
                });

            }

            // Licence and update notices are written before Fill_Data, which reveals the update
            // container when an update was found.
            updateLicence();
            checkForNewVersion();

            if (InstanceSelector != null)
            {
                InstanceSelector.AttachEventHandler("onclick", (se, ar) =>
                {
                    // Each click on the instance selector re-checks the licence inside a wait
                    // window.
                    Object result0 = WaitWindow.Show(WorkerMethodCheckLicence, "Checking licence.....");
                });
            }


            HtmlElement btnOpenDoc = webBrowser1.Document.GetElementById("lnkDoc");
            if (btnOpenDoc != null)
            {
                btnOpenDoc.AttachEventHandler("onclick", (se, ar) =>
                {
                    // The form closes before the external page opens in the default browser. The
                    // contact link below does the same.
                    Close();
                    Process.Start("https://docs.example/x/lx0GAQ");
                });
            }

            HtmlElement lnkcontact = webBrowser1.Document.GetElementById("lnkcontact");
            if (lnkcontact != null)
            {
                lnkcontact.AttachEventHandler("onclick", (se, ar) =>
                {
                    Close();
                    Process.Start("https://helpdesk.example/servicedesk/customer/portal/4");
                });
            }
            HtmlElement btnLearnMore = webBrowser1.Document.GetElementById("btnLearnMore");
            if (btnLearnMore != null)
            {
                btnLearnMore.AttachEventHandler("onclick", (se, ar) =>
                {
                    Process.Start("https://docs.example/pages/viewpage.action?pageId=14549028");
                });
            }

            //icon
            HtmlElement imgApp = webBrowser1.Document.GetElementById("imgApp");
            if (imgApp != null)
            {
                // The header image is set from the local resource folder, with backslashes
                // converted to forward slashes.
                imgApp.SetAttribute("src", ThisAddIn.WebResourcePath.Replace("\\", "/") + "/aui/images/SetupHeader.png");
            }
            // Fill_Data runs before initializelb, so the label text set by initializelb is what
            // remains on shared elements like btnLogin.
            Fill_Data();
            initializelb();
            SetImages();
        }

        /// <summary>
        /// Builds an archive with up to five of the newest log files and four XML configuration
        /// files, saves it in the debug folder and opens it in Explorer. Any failure is logged with
        /// its stack trace.
        /// </summary>
        private void zipLoggersFile()
        {
            try
            {
                // The folder path is joined without a separator, so DebuggerFolderPath must
                // already end with one. The format uses the 24-hour "HH", so 14:07 ends in
                // "-14-07". Two saves that fall in the same minute write to the same name.
                string zipName = ThisAddIn.DebuggerFolderPath + "OTA-Loggers-" +
                               DateTime.Now.ToString("dd-MM-yyyy-HH-mm") + ".zip";

                using (ZipFile zip = new ZipFile())
                {

                    AddlastModifiedFilesInloggers(zip);
                    // The second argument is the folder inside the archive, so these files are not
                    // stored under their full source paths.
                    zip.AddFile(ThisAddIn.pathXMLCredentals, "\\");
                    zip.AddFile(ThisAddIn.Versions, "\\");
                    zip.AddFile(ThisAddIn.OutlookVerPath, "\\");
                    zip.AddFile(ThisAddIn.pathXMLFile, "\\");
                    zip.Save(zipName);

                }
                Helpers.openInExplorer(zipName);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "About.cs - Function name: zipLoggersFile - Error: " + ex.StackTrace.ToString());
            }
        }

        /// <summary>
        /// Clicks the page's ServerChoice element when the stored instance type is "0".
        /// </summary>
        private void setServerChoise()
        {
            string value = XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "InstanceType");

            if (value == "0")
            {
                HtmlElement ServerChoice = webBrowser1.Document.GetElementById("ServerChoice");
                if (ServerChoice != null) ServerChoice.InvokeMember("click");
            }
        }

        /// <summary>
        /// Asks the page to size its language input when a document is loaded. It does nothing
        /// otherwise.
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
        /// Sorts the log folder's files by last write time, newest first, and adds entries until
        /// index 4 is added. Eight logs give five entries and three logs give all three. A missing
        /// folder throws, which is logged, and the caller still saves the archive without logs.
        /// </summary>
        private void AddlastModifiedFilesInloggers(ZipFile zip)
        {
            List<FileList> Files = new List<FileList>();
            try
            {
                var logFiles = Directory.GetFiles(ThisAddIn.logFolderpath);
                for (int i = 0; i < logFiles.Length; i++)
                {
                    var lastWriteTime = File.GetLastWriteTime(logFiles[i]);

                    Files.Add(new FileList { FilePath = logFiles[i], ModifiedDate = lastWriteTime });
                }
                Files = Files.OrderByDescending(x => x.ModifiedDate).ToList();
                if (Files.Count > 0)
                {
                    for (int i = 0; i < Files.Count; i++)
                    {
                        zip.AddFile(Files[i].FilePath, "\\");
                        if (i == 4) break;
                    }
                }
            }
            catch (Exception ex)
            { CLogger.WriteLog(ELogLevel.ERROR, "About.cs - Function: GetlastModifiedFilesInloggers - Error:" + ex.StackTrace.ToString()); }
        }

        /// <summary>
        /// Pairs a log path with its last write time so the files can be sorted by date.
        /// </summary>
        public class FileList
        {
            public string FilePath { get; set; }
            public DateTime ModifiedDate { set; get; }
        }

        /// <summary>
        /// Turns browser shortcuts off while F5 is pressed so the key cannot reload the page. Any
        /// other key turns them back on.
        /// </summary>
        private void webBrowser1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
            {
                webBrowser1.WebBrowserShortcutsEnabled = false;
            }
            else
            {
                webBrowser1.WebBrowserShortcutsEnabled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ScriptErrorsSuppressed keeps page script errors from opening dialogs.
        /// AllowWebBrowserDrop set to false stops a dropped file from replacing the page.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Settings));
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.AllowWebBrowserDrop = false;
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.Margin = new System.Windows.Forms.Padding(0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(16, 17);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.ScriptErrorsSuppressed = true;
            this.webBrowser1.Size = new System.Drawing.Size(783, 428);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
            this.webBrowser1.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.webBrowser1_PreviewKeyDown);
            // 
            // Settings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(783, 428);
            this.Controls.Add(this.webBrowser1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "Settings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Settings";
            this.Load += new System.EventHandler(this.Settings_Load);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The object that page script calls through window.external. Each method forwards to the
        /// owning Settings form held in mForm.
        /// </summary>
        [ComVisibleAttribute(true)]
        public class ScriptManager
        {
            private Settings mForm;

            /// <summary>
            /// Stores the new key both in the XML file and in memory, so later requests and the
            /// next start use it.
            /// </summary>
            public void MethodScriptSetNewApiKey(string newApiKey)
            {
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", newApiKey, true);
                ThisAddIn.userKey = newApiKey;
            }
            public void MethodScriptUnAutorizedUser()
            {

                Helpers.logOutFromCurrentUser(mForm);
                //Unautorized session.
            }

            /// <summary>
            /// The error is cleared first so a stale message is not returned. SaveData may set it,
            /// ShowMessageBox shows it natively, and the same text goes back to the page. The
            /// signed-out text also closes the form.
            /// </summary>
            public String MethodScriptSaveData(string dllServerCloudhtml,
                                                string Urlhtml,
                                                string Usernamehtml, string passwordhtml)
            {
                Settings.ErroMsgForJS = string.Empty;
                mForm.SaveData(dllServerCloudhtml, Urlhtml, Usernamehtml, passwordhtml);
                mForm.ShowMessageBox();
                return Settings.ErroMsgForJS;
            }


            public ScriptManager(Settings form)
            {
                mForm = form;
            }

            public String MethodScriptUpdates()
            {
                return mForm.Updates();
            }
            public String MethodScriptGetselectedLanguage()
            {
                return mForm.GetSelectedLanguage();
            }
            public void MethodScriptChangeLanguage(string lang)
            {
                mForm.ChangeLanguage(lang);
            }

            public void LogOut()
            {
                mForm.LogOut();
            }

            /// <summary>
            /// Closes this form and opens SetupWebForm in its place.
            /// </summary>
            public void LogIn()
            {
                mForm.Close();
                SetupWebForm frm = new SetupWebForm();
                frm.Show();

            }
            /// <summary>
            /// Any exception from closing is swallowed, so the page call always returns.
            /// </summary>
            public void MethodScriptCloseWindow()
            {
                try
                {
                    mForm.Close();
                }
                catch (Exception ex)
                {

                }
            }
        }


    }

}
