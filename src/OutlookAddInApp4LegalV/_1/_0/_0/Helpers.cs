/*
 * Prepares local files on start-up: web resources, language files and missing Config.xml elements.
 * It also queries the server for versions and licence state, publishes the results as static
 * fields on ThisAddIn, and turns server replies into error dialogs or a sign-out. Other helpers
 * build page links and image URLs, and download and unpack update packages over FTP. Settings are
 * read through XMLParser on each call rather than cached, so a changed setting applies to the next
 * call. Most helpers catch and log their own failures and return an empty or neutral result, while
 * downloadFile and Unzip let failures reach the caller.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using Ionic.Zip;
using Jacksonsoft;
using Newtonsoft.Json.Linq;
using OutlookAddInApp4LegalV._1._0._0.Model.SetupClasses;

namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// Start-up, configuration, server, version, licence, UI and FTP helpers. The mail helpers
    /// are in Helpers.Mail.cs.
    /// </summary>
    public partial class Helpers
    {
        #region Instance members

        /// <summary>
        /// "2007" for Outlook 12; otherwise the version number Outlook reports. Only "2007" is
        /// compared by the callers.
        /// </summary>
        public string GetOfficeVersion()
        {
            try
            {
                string version = Globals.ThisAddIn.Application.Version;
                return version.StartsWith("12.") ? "2007" : version;
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "GetOfficeVersion method (Helpers Class) - Exception:" + ex.Message);
                // An empty string rather than null, so callers comparing with "2007" simply see no
                // match.
                return string.Empty;
            }
        }

        /// <summary>
        /// Version of the assemblyIdentity in the deployment manifest fileName on the FTP server,
        /// or "" when it cannot be read.
        /// </summary>
        public string readRemoteVersion(string ftpServer, string fileName, string user, string pass)
        {
            try
            {
                // Server address and file name are joined by plain concatenation, so ftpServer
                // must end with a separator.
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ftpServer + fileName);
                request.Method = WebRequestMethods.Ftp.DownloadFile;
                request.Credentials = new NetworkCredential(user, pass);
                using (WebResponse response = request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                {
                    XmlDocument manifest = new XmlDocument();
                    manifest.Load(stream);
                    // The first assemblyIdentity in any namespace is taken. With none, the list
                    // indexer gives null and the result is an empty string.
                    XmlElement identity = (XmlElement)manifest.GetElementsByTagName("assemblyIdentity", "*")[0];
                    return identity?.GetAttribute("version") ?? string.Empty;
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "readRemoteVersion method (Helpers Class) - Exception:" + ex.Message);
                return string.Empty;
            }
        }

        #endregion

        #region Start-up and config

        /// <summary>
        /// Writes every embedded "webresources/..." resource under WebResourcePath, overwriting
        /// the files of an earlier version and keeping any other file (e.g. the profile picture).
        /// </summary>
        public static void UpdateWebResourceDirectory()
        {
            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                foreach (string name in assembly.GetManifestResourceNames())
                {
                    // Only resources under the webresources/ prefix are written, and the prefix is
                    // matched without regard to case.
                    if (!name.StartsWith("webresources/", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    // A Windows build names nested resources with backslashes.
                    string target = Path.Combine(ThisAddIn.WebResourcePath, name.Substring("webresources/".Length).Replace('\\', '/'));
                    // Parent folders are created first because File.Create does not create them.
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    using (Stream resource = assembly.GetManifestResourceStream(name))
                    using (FileStream file = File.Create(target))
                    {
                        resource.CopyTo(file);
                    }
                }
                // The forms folder is created even when no resource lives in it. The flag is set
                // only after every file was written, because any failure jumps to the catch.
                Directory.CreateDirectory(Path.Combine(ThisAddIn.WebResourcePath, "forms"));
                ThisAddIn.newResourcesFolderExists = true;
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "UpdateWebResourceDirectory method (Helpers Class) - Exception:" + ex.Message);
            }
        }

        public static void CopyAndExtractWebResourseFolder()
        {
            // Delegates entirely, so callers of either method get the same files.
            UpdateWebResourceDirectory();
        }

        public static void UpdateLangResourcesAtFirstRun()
        {
            try
            {
                Directory.CreateDirectory(ThisAddIn.langpath);
                // langpath is joined by concatenation, so it must end with a separator. Each file
                // is overwritten with the embedded text on every call.
                File.WriteAllText(ThisAddIn.langpath + "English.resx", Properties.Resources.English);
                File.WriteAllText(ThisAddIn.langpath + "Arabic.resx", Properties.Resources.Arabic);
                File.WriteAllText(ThisAddIn.langpath + "French.resx", Properties.Resources.French);
                File.WriteAllText(ThisAddIn.langpath + "Spanish.resx", Properties.Resources.Spanish);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "UpdateLangResourcesAtFirstRun method (Helpers Class) - Exception:" + ex.Message);
            }
        }

        /// <summary>
        /// Every element XMLParser.CreateXMLConfig writes at the top of Config.xml, with its default.
        /// </summary>
        internal static readonly string[][] ConfigDefaults =
        {
            new[] { "App4LegalURL", "http://" }, new[] { "OTAUpdateUrl", "" },
            new[] { "AttachmentsTemporaryDirectoryPath", "" }, new[] { "App4LegalLogFile", "" },
            new[] { "FTP", "" }, new[] { "FTPU", "" }, new[] { "FTPState", "" }, new[] { "FTPP", "" },
            new[] { "OTAStatus", "0" }, new[] { "reactApp", "0" },
            new[] { "includeEmailHeaderAndTimeStamp", "no" }, new[] { "includeEmailAttachmentInAutomatedRules", "no" },
            new[] { "outlookTheme", "light" }, new[] { "themeVersion", "" }, new[] { "themeObj", "" },
            new[] { "saved-timer", "" }, new[] { "SelectedLanguage", "" }, new[] { "webView2Rendering", "no" },
            new[] { "HostedAppURL", "" }, new[] { "ImageFormat", "" }, new[] { "CloudSignInURL", "" }
        };

        /// <summary>
        /// Adds to the existing Config.xml every element XMLParser.CreateXMLConfig writes that the
        /// file lacks (with the same defaults), since ChangeXmlNode cannot create elements, and
        /// points the path elements at the current folders.
        /// </summary>
        public static void UpdateXMlpathConfigFile()
        {
            // The shared lock keeps other XMLParser readers and writers out while the file is
            // loaded, changed and saved.
            lock (XMLParser.FileLock)
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(ThisAddIn.pathConfigFile);
                XmlElement root = xmlDoc.DocumentElement;
                // Existing elements keep their values. Only missing ones are added under the root,
                // with the defaults from ConfigDefaults.
                foreach (string[] node in ConfigDefaults)
                {
                    EnsureXmlNode(xmlDoc, root, node[0], node[1]);
                }
                // The log path element lives inside the log file element, which the loop has just
                // ensured. Both path elements are then overwritten with the current folders even
                // when they already exist.
                EnsureXmlNode(xmlDoc, (XmlElement)xmlDoc.GetElementsByTagName("App4LegalLogFile")[0], "App4LegalLogFilePath", "").InnerText = ThisAddIn.pathLogFile;
                EnsureXmlNode(xmlDoc, root, "AttachmentsTemporaryDirectoryPath", "").InnerText = ThisAddIn.pathTemporaryDirectory;
                xmlDoc.Save(ThisAddIn.pathConfigFile);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "UpdateXMlpathConfigFile method (Helpers Class) - Exception:" + ex.Message);
            }
        }

        private static XmlElement EnsureXmlNode(XmlDocument xmlDoc, XmlElement parent, string name, string text)
        {
            // The lookup searches the whole document by name, not just under parent. The first
            // match wins, and parent matters only when the element has to be created.
            XmlElement node = (XmlElement)xmlDoc.GetElementsByTagName(name)[0];
            if (node == null)
            {
                node = xmlDoc.CreateElement(name);
                node.AppendChild(xmlDoc.CreateTextNode(text));
                parent.AppendChild(node);
            }
            return node;
        }

        /// <summary>
        /// Base address of the cloud sign-in service: Config's CloudSignInURL, else the given one.
        /// </summary>
        public static string CloudSignInURL(string defaultURL)
        {
            string url = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "CloudSignInURL", false);
            // A missing or empty setting gives the default, e.g. "" returns defaultURL.
            return string.IsNullOrEmpty(url) ? defaultURL : url;
        }

        public static void UpdateXMLogesPath()
        {
            // Only updates the element; UpdateXMlpathConfigFile is what adds it when it is
            // missing.
            XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "App4LegalLogFilePath", ThisAddIn.pathLogFile, false);
        }

        /// <summary>
        /// Nothing to prepare for a private instance: its address is the configured App4LegalURL.
        /// </summary>
        public static void forApp4LegalPrivateInstance()
        {
        }

        /// <summary>
        /// Moves a stored legacy default hosted-app address to the new default.
        /// </summary>
        public static void updatedHostedaAppURL()
        {
            // Only the exact old default is replaced. Any other stored address, including an empty
            // one, is kept.
            if (XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "HostedAppURL", false) == ConnectionStringProvider.defaultAppURL)
            {
                XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "HostedAppURL", ConnectionStringProvider.newDefaultAppURL, false);
            }
        }

        /// <summary>
        /// Base64 text (ASCII bytes) of the data protected for the current user.
        /// </summary>
        public static byte[] Protect(byte[] data)
        {
            // Encrypted for the current user with no extra entropy, so only that user's profile
            // can reverse it. The bytes are then written as base64 text so they can be stored as
            // text.
            return Encoding.ASCII.GetBytes(Convert.ToBase64String(ProtectedData.Protect(data, null, DataProtectionScope.CurrentUser)));
        }

        /// <summary>
        /// Inverse of Protect; throws on text that Protect did not produce.
        /// </summary>
        public static byte[] Unprotect(byte[] data)
        {
            // Runs Protect's steps in reverse: the ASCII text is base64-decoded, then decrypted
            // with the same scope and null entropy.
            return ProtectedData.Unprotect(Convert.FromBase64String(Encoding.ASCII.GetString(data)), null, DataProtectionScope.CurrentUser);
        }

        #endregion

        #region Server, versions, licence

        public static string GetHttpUrl()
        {
            // The setting is concatenated as it is, so it must end with a slash for the path to
            // join correctly.
            return XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/outlook/updates/latest";
        }

        /// <summary>
        /// Compares major.minor of addinVersion with the server's outlookVersion: "equal",
        /// "outlook" (server too old for the add-in), "webapp" (the add-in must update) or
        /// "error" when the server cannot tell.
        /// </summary>
        public static string CheckVersionCompatibility(string addinVersion)
        {
            try
            {
                string outlookVersion = (string)ServerVersions()["outlookVersion"];
                // Only the first two parts are compared. Add-in 3.2.7 is "equal" against 3.2.1,
                // "outlook" against 3.1.9 and "webapp" against 3.10.0. A missing field or a
                // non-numeric part throws and gives "error".
                int compare = CompareVersions(string.Join(".", addinVersion.Split('.').Take(2)), string.Join(".", outlookVersion.Split('.').Take(2)));
                return compare == 0 ? "equal" : compare > 0 ? "outlook" : "webapp";
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "CheckVersionCompatibility method (Helpers Class) - Exception:" + ex.Message);
                return "error";
            }
        }

        public static void CheckWebIsNewerVersion()
        {
            try
            {
                JToken versions = ServerVersions();
                string webAppVersion = (string)versions["webAppVersion"];
                string apiVersion = (string)versions["apiVersion"];
                // Both versions are written to the Versions file before the flags are worked out.
                XMLParser.ChangeXmlNode(ThisAddIn.Versions, "App4legalVersion", webAppVersion, false);
                XMLParser.ChangeXmlNode(ThisAddIn.Versions, "apiVersion", apiVersion, false);
                // Only the major part is compared with 8, e.g. 8.1 and 10.0 count as new while 7.9
                // does not.
                ThisAddIn.IsNewWebApp = CompareVersions(webAppVersion.Split('.')[0], "8") >= 0;
                // IsNewerVersion wants a strictly higher version, so an API version of exactly 2.0
                // leaves this flag false while 2.1 sets it.
                ThisAddIn.IsApiVersionAbove2 = IsNewerVersion("2.0", apiVersion);
                ThisAddIn.IsApiVersionAbove3 = IsNewerVersion("3.0", apiVersion);
                // This fetches the versions a second time. "webapp" means the server's major.minor
                // is above the add-in's.
                ThisAddIn.IsNewApiVersion = CheckVersionCompatibility(ThisAddIn.version) == "webapp";
            }
            catch (Exception ex)
            {
                // Flags that were not reached before the failure keep the values from earlier
                // calls.
                CLogger.WriteLog(ELogLevel.ERROR, "CheckWebIsNewerVersion method (Helpers Class) - Exception:" + ex.Message);
            }
        }

        private static JToken ServerVersions()
        {
            string json = Web.sendRequestToGETtData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/outlook/versions");
            // The reply must contain success.data. A missing member makes the indexer throw, and
            // each caller catches that.
            return JObject.Parse(json)["success"]["data"];
        }

        /// <summary>
        /// Sets the licence state from the server. An unknown status changes nothing; a failed
        /// request counts as unlicensed.
        /// </summary>
        public static void checkLicenceRequest(bool b = false)
        {
            try
            {
                JObject reply = JObject.Parse(Web.getdata(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/outlook/license/checkAvailability"));
                string status = reply["status"]?.ToString();
                string error = reply["error"]?.ToString();
                // Each known status sets both flags. valid clears both messages, not-valid sets
                // the licence message, and expired sets the block message.
                if (status == "valid")
                {
                    ThisAddIn.isLicenced = true;
                    ThisAddIn.BlockUserAction = false;
                    ThisAddIn.A4OLicenseMsg = string.Empty;
                    ThisAddIn.A4OBlockMsg = string.Empty;
                }
                else if (status == "not-valid")
                {
                    ThisAddIn.isLicenced = false;
                    ThisAddIn.BlockUserAction = true;
                    ThisAddIn.A4OLicenseMsg = error;
                }
                else if (status == "expired")
                {
                    // An expired licence still counts as licensed when the credentials'
                    // InstanceType is "0", and actions then stay unblocked.
                    ThisAddIn.isLicenced = XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "InstanceType", false) == "0";
                    ThisAddIn.BlockUserAction = !ThisAddIn.isLicenced;
                    ThisAddIn.A4OBlockMsg = error;
                }
            }
            catch (Exception ex)
            {
                // A failed request or an unreadable reply blocks the user but leaves both messages
                // unchanged.
                ThisAddIn.isLicenced = false;
                ThisAddIn.BlockUserAction = true;
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR  Helper.cs - checkLicenceRequest . " + ex.Message);
            }
            // Runs after every outcome, including an unknown status, and is skipped when r is
            // null.
            ThisAddIn.r?.Invalidate();
        }

        /// <summary>
        /// True only when the dotted ver is higher than baseVer (missing parts count as 0);
        /// false when either cannot be read.
        /// </summary>
        public static bool IsNewerVersion(string baseVer, string ver)
        {
            try
            {
                // The arguments swap here, so ver is measured against baseVer.
                // IsNewerVersion("2.0", "2.0.1") is true and IsNewerVersion("2.0", "2") is false.
                return CompareVersions(ver, baseVer) > 0;
            }
            catch (Exception)
            {
                // A part that int.Parse rejects, e.g. "2.0-beta", or a null argument gives false.
                return false;
            }
        }

        private static int CompareVersions(string a, string b)
        {
            string[] x = a.Trim().Split('.');
            string[] y = b.Trim().Split('.');
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                // NumberStyles.None accepts digits only, with no sign, inner spaces or separators.
                // An empty part such as the end of "2." throws, and so does a part too large for
                // int.
                int p = i < x.Length ? int.Parse(x[i], NumberStyles.None, CultureInfo.InvariantCulture) : 0;
                int q = i < y.Length ? int.Parse(y[i], NumberStyles.None, CultureInfo.InvariantCulture) : 0;
                // The first differing part decides, compared as numbers, so 1.10 is above 1.9.
                // Missing trailing parts count as 0, so 1.0 equals 1.
                if (p != q)
                {
                    return p.CompareTo(q);
                }
            }
            return 0;
        }

        #endregion

        #region UI

        public static void OpenForm(Form f)
        {
            f.Show();
            // Setting TopMost on and then off brings the form to the front without keeping it
            // above other windows.
            f.TopMost = true;
            f.TopMost = false;
        }

        /// <summary>
        /// The page reported that the key is no longer accepted: sign out and close the form.
        /// </summary>
        public static void logOutFromCurrentUser(Form f)
        {
            // Sign-out runs on whichever thread calls. Only closing the form is marshalled to the
            // form's own thread.
            HelperModule.logOut();
            try
            {
                if (f == null || f.IsDisposed)
                {
                    return;
                }
                // A form must be closed on the thread that created it, so Invoke is used when the
                // caller is on another thread.
                if (f.InvokeRequired)
                {
                    f.Invoke(new Action(f.Close));
                }
                else
                {
                    f.Close();
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "logOutFromCurrentUser method (Helpers Class) - Exception:" + ex.Message);
            }
        }

        /// <summary>
        /// True when the reply is not JSON, is unauthorised (401, which also signs out) or carries
        /// an error: the wait window is cancelled, the form closed and the message shown.
        /// </summary>
        public static bool checkError(string json, Form f, WaitWindowEventArgs e)
        {
            string message = null;
            bool unauthorized = false;
            try
            {
                JObject reply = JObject.Parse(json);
                // The status is compared as text, so both 401 and "401" match.
                unauthorized = reply["status"]?.ToString() == "401";
                message = ErrorText(reply["error"]);
                // A 401 without error text still counts as an error, so the user is signed out.
                if (unauthorized && string.IsNullOrEmpty(message))
                {
                    message = "Unauthorized";
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "checkError method (Helpers Class) - Exception:" + ex.Message);
                // A reply that is not JSON counts as an error with the translated generic message,
                // or the English text when the translation is null.
                message = getTranslationByLabel("Alert_Something_went_wrong_please_tryagain") ?? "Something went wrong. Please try again.";
            }
            // Without a message the reply is treated as good, and nothing is cancelled or closed.
            if (string.IsNullOrEmpty(message))
            {
                return false;
            }
            // e may be null. When it is given, its wait window is cancelled on the calling thread
            // before the dialog opens.
            e?.Window.Cancel();
            Action show = () =>
            {
                if (unauthorized)
                {
                    HelperModule.logOut();
                }
                f?.Close();
                OTAMessageBoxWebForm box = new OTAMessageBoxWebForm(message, MessageTypeEnum.error);
                OpenForm(box);
            };
            // With no form, or when already on the form's thread, the actions run directly.
            // Otherwise Invoke blocks until the form's thread has run them.
            if (f != null && f.InvokeRequired)
            {
                f.Invoke(show);
            }
            else
            {
                show();
            }
            return true;
        }

        /// <summary>
        /// False, with the server's text in errorMsg, when the reply's error mentions a missing
        /// permission or denied access.
        /// </summary>
        public static bool userHavePermission(string json, out string errorMsg)
        {
            errorMsg = string.Empty;
            try
            {
                string error = ErrorText(JObject.Parse(json)["error"]) ?? string.Empty;
                // Matches by substring without regard to case, e.g. "You do not have Permission"
                // or "Access denied." returns false. Any other error, or unreadable JSON, counts
                // as allowed.
                if (error.IndexOf("permission", StringComparison.OrdinalIgnoreCase) >= 0 || error.IndexOf("access denied", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    errorMsg = error;
                    return false;
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "userHavePermission method (Helpers Class) - Exception:" + ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Text of an "error" member: the string itself, or one line per field of an error object.
        /// </summary>
        private static string ErrorText(JToken error)
        {
            if (error == null || error.Type == JTokenType.Null)
            {
                return null;
            }
            if (error.Type == JTokenType.Object)
            {
                // Each field of an error object becomes one line, with array values joined by
                // spaces. {"name":["required","too long"],"id":"bad"} gives "required too long"
                // and "bad" on two lines.
                return string.Join(Environment.NewLine, ((JObject)error).Properties().Select(p => p.Value.Type == JTokenType.Array ? string.Join(" ", p.Value.Select(v => v.ToString())) : p.Value.ToString()));
            }
            return error.ToString();
        }

        public static string getTranslationByLabel(string label)
        {
            // A new Language is built from the selected language on each call.
            return new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false)).get(label);
        }

        /// <summary>
        /// Puts the "record created" text and a link to that record into the page's #popUpMsg.
        /// Case ids come as "M42"; their links use the number only.
        /// </summary>
        public static void ShowPopUPMsg(WebBrowser wb, string formType, string id)
        {
            try
            {
                HtmlElement popUp = wb?.Document?.GetElementById("popUpMsg");
                if (popUp == null || string.IsNullOrEmpty(id))
                {
                    return;
                }
                // Any leading letter is dropped, not only M. Company links below use the full id.
                string number = char.IsLetter(id[0]) ? id.Substring(1) : id;
                // These defaults cover case notes and any unknown formType. "legal" changes only
                // the text.
                string key = "Alert_Case_Note_added_successfully";
                string link = "cases/edit/" + number;
                if (formType == "company")
                {
                    key = "Alert_New_Company_added_successfully";
                    link = "companies/tab_company/" + id;
                }
                else if (formType == "legal")
                {
                    key = "Alert_New_Case_added_successfully_LegalMatter";
                }
                else if (formType == "IP")
                {
                    key = "Alert_New_Case_added_successfully_IP";
                    link = "intellectual_properties/edit/" + number;
                }
                string url = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + link;
                // The translated text and the id are HTML-encoded, and the address is
                // attribute-encoded, before they go into InnerHtml, so their characters show as
                // text.
                popUp.InnerHtml = HttpUtility.HtmlEncode(getTranslationByLabel(key)) + " <a href=\"" + HttpUtility.HtmlAttributeEncode(url) + "\" target=\"_blank\">" + HttpUtility.HtmlEncode(id) + "</a>";
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ShowPopUPMsg method (Helpers Class) - Exception:" + ex.Message);
            }
        }

        public static void ClearAUIIconClick(WebBrowser wb, string jsFunc, string iconId, string selectId)
        {
            HtmlElement icon = wb?.Document?.GetElementById(iconId);
            if (icon != null)
            {
                // Each click calls the page's jsFunc with selectId. A missing icon gets no
                // handler.
                icon.AttachEventHandler("onclick", (sender, args) => wb.Document?.InvokeScript(jsFunc, new object[] { selectId }));
            }
        }

        public static string removeIconSource()
        {
            return ImageUrl("remove.png");
        }

        public static string clearIconSource()
        {
            return ImageUrl("clear.png");
        }

        private static string ImageUrl(string fileName)
        {
            // GetFullPath makes the path absolute so Uri can build a file URI, with spaces encoded
            // as %20.
            return new Uri(Path.GetFullPath(Path.Combine(ThisAddIn.WebResourcePath, "aui", "images", fileName))).AbsoluteUri;
        }

        public static void openInExplorer(string path)
        {
            try
            {
                // /select opens Explorer with the item highlighted. The path is quoted so spaces
                // in it are kept.
                Process.Start("explorer.exe", "/select,\"" + path + "\"");
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "openInExplorer method (Helpers Class) - Exception:" + ex.Message);
            }
        }

        /// <summary>
        /// Writes the signed-in user's picture as aui/images/ProfileImage.&lt;type&gt; and stores
        /// the type in Config ImageFormat. A type that would leave that folder is ignored.
        /// </summary>
        public static void SaveProfileImage(Success login)
        {
            try
            {
                string type = login.data.profilePicture.type;
                string folder = Path.GetFullPath(Path.Combine(ThisAddIn.WebResourcePath, "aui", "images"));
                string file = Path.GetFullPath(Path.Combine(folder, "ProfileImage." + type));
                // The type "png" gives ProfileImage.png directly in the images folder and passes.
                // The type "png/x" resolves into a folder named ProfileImage.png, so the parent
                // differs and nothing is written.
                if (!string.Equals(Path.GetDirectoryName(file), folder, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                Directory.CreateDirectory(folder);
                // The content is base64. Bad text throws before ImageFormat changes, so the
                // setting is written only after the file has been.
                File.WriteAllBytes(file, Convert.FromBase64String(login.data.profilePicture.content));
                XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "ImageFormat", type, false);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "SaveProfileImage method (Helpers Class) - Exception:" + ex.Message);
            }
        }

        #endregion

        #region FTP update

        /// <summary>
        /// Downloads ftpFileUrl to localPath, advancing bar (0-100) while the form's thread waits.
        /// Failures reach the caller.
        /// </summary>
        public static void downloadFile(string user, string pass, string ftpFileUrl, string localPath, ProgressBar bar)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ftpFileUrl);
            request.Method = WebRequestMethods.Ftp.DownloadFile;
            request.Credentials = new NetworkCredential(user, pass);
            using (WebResponse response = request.GetResponse())
            using (Stream source = response.GetResponseStream())
            using (FileStream target = File.Create(localPath))
            {
                byte[] buffer = new byte[81920];
                long total = 0;
                int read;
                while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    target.Write(buffer, 0, read);
                    total += read;
                    // Progress needs a known length: 40,000 of 160,000 bytes gives 25. Math.Min
                    // caps the value at 100 if more arrives than announced. Without a length the
                    // bar does not move.
                    if (bar != null && response.ContentLength > 0)
                    {
                        bar.Value = (int)Math.Min(100, total * 100 / response.ContentLength);
                        // DoEvents processes pending window messages so the bar repaints while
                        // this loop holds the UI thread.
                        Application.DoEvents();
                    }
                }
            }
        }

        public static void Unzip(string zipPath, string destDir)
        {
            using (ZipFile zip = ZipFile.Read(zipPath))
            {
                // Files already in destDir are overwritten without prompting.
                zip.ExtractAll(destDir, ExtractExistingFileAction.OverwriteSilently);
            }
        }

        #endregion
    }
}
