/*
 * Runs a single sign-on login inside an embedded browser form. On load it writes a bundled HTML
 * page to disk and shows it, and page script calls back into the form through ScriptManager.
 * Submitting an email posts it to a cloud sign-in endpoint under a wait window, then either
 * navigates to the SSO page of the only returned instance or fills a chooser list and opens a
 * modal so the user picks one. The chosen instance's base URL is saved to the config file first,
 * and the Navigated handler later uses it to fetch user info. When navigation reaches the redirect
 * host with an sso_response of status 200, the handler stores the email, token and user id, sets
 * ThisAddIn.Stat and closes the form.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Newtonsoft.Json;
using OutlookAddInApp4LegalV._1._0._0.Properties;

namespace OutlookAddInApp4LegalV._1._0._0
{
    public class LoginSSOAD : System.Windows.Forms.Form
    {
        private System.Windows.Forms.WebBrowser webBrowser1;
        /// <summary>
        /// Instance id to display name, replaced on each successful getApp4LegalInstances call; its
        /// size picks between direct navigation and the chooser modal.
        /// </summary>
        private Dictionary<string, string> Instances = new Dictionary<string, string>();
        string ErroMsgForJS = string.Empty;
        private string ssoLoginUrl = string.Empty;
        /// <summary>
        /// Form-encoded body built in getApp4LegalInstances and read by
        /// WorkerMethodSSOLoginRequest, so it must be set before the wait window starts the worker.
        /// </summary>
        private string dataToPost = string.Empty;
        /// <summary>
        /// Raw sign-in response written by the worker and parsed right after the wait window
        /// returns; it keeps the previous value until the next request overwrites it.
        /// </summary>
        private string ssoAPIResponse = string.Empty;
        /// <summary>
        /// Base URL from the sign-in response, later combined with a chosen instance id; if the
        /// script starts authentication before any instance lookup, it stays empty and the saved
        /// URL becomes "/" + id + "/".
        /// </summary>
        private string GoToUrl = string.Empty;
        /// <summary>
        /// Used twice: base64-encoded into the login link by setSSOUrl, and parsed by
        /// IsSSORedirectUrl to recognise the return navigation by scheme, host and port.
        /// </summary>
        private const string ssoRedirectUrl = "https://sso-portal.example/login/sso/index.html?state=yes";
        private System.ComponentModel.IContainer components = null;

        public LoginSSOAD()
        {
            InitializeComponent();
        }

        private void LoginSSOAD_Load(object sender, EventArgs e)
        {
            CLogger.WriteLog(ELogLevel.INFO, "LoginSSOAD_Load - Start");
            try
            {
                // The scripting object must exist before the page loads so its script can reach
                // the ScriptManager methods through window.external.
                webBrowser1.ObjectForScripting = new ScriptManager(this);

                string html = Resources.ssoLogin;
                // The page is rewritten from resources on every load, replacing any earlier copy,
                // and the browser is then pointed at the file path.
                System.IO.File.WriteAllText(ThisAddIn.WebResourcePath + "\\forms\\" + "ssoLogin.html", html);

                string pathFileName = ThisAddIn.WebResourcePath + "\\forms\\" + "ssoLogin.html";
                webBrowser1.Navigate(pathFileName);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "LoginSSOAD_Load - Error: " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Localises the button and label texts after each document load; the null checks make it a
        /// no-op on pages, such as the remote SSO pages, that lack these ids.
        /// </summary>
        public void initializeLabelText()
        {
            CLogger.WriteLog(ELogLevel.INFO, "initializeLabelText - Start");
            try
            {
                Language language = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));

                HtmlElement elementLogin = webBrowser1.Document.GetElementById("btnLogin");
                if (elementLogin != null)
                {
                    // Only the sign-in button falls back to "Sign In" when the translation is
                    // empty; cancel and email labels take whatever the language lookup returns.
                    elementLogin.SetAttribute("value", (!String.IsNullOrEmpty(language.get("sign_in")) ? language.get("sign_in") : "Sign In"));
                }

                HtmlElement elementCancel = webBrowser1.Document.GetElementById("btnCancel");
                if (elementCancel != null)
                    elementCancel.InnerText = language.get("cancel");

                HtmlElement elementLabelDisplayUserName = webBrowser1.Document.GetElementById("lblDisplayUserName");
                if (elementLabelDisplayUserName != null)
                {
                    elementLabelDisplayUserName.InnerText = language.get("email");
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "initializeLabelText - Error: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Pre-fills the username box with the email last saved to the credentials file, which
        /// getApp4LegalInstances and a successful login both write.
        /// </summary>
        private void fill_Login_AD()
        {
            CLogger.WriteLog(ELogLevel.INFO, "fill_Login_AD - Start");
            try
            {
                Language language = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));

                HtmlElement elementInputUserName = webBrowser1.Document.GetElementById("inputUsername");
                if (elementInputUserName != null)
                    elementInputUserName.SetAttribute("value", XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "Email", true));
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "fill_Login_AD - Error: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Builds the external SSO login link for one instance; the return address is passed
        /// base64-encoded in redirect_url so the portal sends the browser back to the host
        /// IsSSORedirectUrl watches for.
        /// </summary>
        private string setSSOUrl(string instanceId)
        {
            string redirectUrl = ssoRedirectUrl;

            String convertedUrl = Base64Encode(redirectUrl);

            return "https://site.legal-portal.example/" + instanceId + "/users/login_sso_external?redirect_url=" + convertedUrl;
        }

        private static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }

        private static string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }

        /// <summary>
        /// WebBrowser.ObjectForScripting requires a COM-visible object; these public methods are
        /// what page script can invoke.
        /// </summary>
        [ComVisible(true)]
        public class ScriptManager
        {
            private LoginSSOAD mForm;
            public ScriptManager(LoginSSOAD form)
            {
                mForm = form;
            }

            public void MethodScriptGetInstances(string email)
            {
                mForm.getApp4LegalInstances(email);
            }

            public void MethodScriptCloseForm()
            {
                mForm.Close();
            }

            public void MethodScripStartAuthentication(string instanceId)
            {
                string ssoUrl = mForm.setSSOUrl(instanceId);
                // Mirrors the single-instance branch of getApp4LegalInstances: with GoToUrl "G"
                // and id "12" the stored App4LegalURL becomes "G/12/", which the Navigated handler
                // later reads to request user info.
                string newGoToUrl = mForm.GoToUrl + "/" + instanceId + "/";
                XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "App4LegalURL", newGoToUrl, false);
                mForm.webBrowser1.Navigate(ssoUrl);
            }
        }

        /// <summary>
        /// Fires for every finished document, including the remote SSO pages, so both helpers rely
        /// on their element null checks.
        /// </summary>
        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            CLogger.WriteLog(ELogLevel.INFO, "webBrowser1_DocumentCompleted - Start");
            try
            {
                fill_Login_AD();
                initializeLabelText();
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "webBrowser1_DocumentCompleted - Error: " + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Looks up the instances for an email; blank or whitespace input does nothing, leaving the
        /// page as it is.
        /// </summary>
        private void getApp4LegalInstances(string email)
        {
            CLogger.WriteLog(ELogLevel.INFO, "getApp4LegalInstances - Start");
            try
            {
                //Validate E-mail
                if (!String.IsNullOrEmpty(email) && !String.IsNullOrWhiteSpace(email))
                {
                    // The same encoded email fills both fields; for "a b@x" the body is
                    // "email=a+b%40x&userLogin=a+b%40x".
                    dataToPost = "email=" + HttpUtility.UrlEncode(email) + "&userLogin=" + HttpUtility.UrlEncode(email);
                    // The response is read right after Show returns, so this relies on the worker
                    // having finished and written ssoAPIResponse by then.
                    Jacksonsoft.WaitWindow.Show(WorkerMethodSSOLoginRequest, "Please wait.....");

                    JavaScriptSerializer serializer = new JavaScriptSerializer();

                    // A substring test on the raw text: the word anywhere in the body selects the
                    // error branch and deserialises it into the errors type.
                    if (ssoAPIResponse.Contains("error"))
                    {
                        errors errtemp = serializer.Deserialize<errors>(ssoAPIResponse);

                        OTAMessageBoxWebForm oTAMessageBoxWebForm = new OTAMessageBoxWebForm(errtemp.error.ToString(), MessageTypeEnum.error);
                        oTAMessageBoxWebForm.Show();
                        // Setting TopMost on and then off brings the message window to the front
                        // without pinning it above other windows.
                        oTAMessageBoxWebForm.TopMost = true;
                        oTAMessageBoxWebForm.TopMost = false;
                        return;
                    }
                    else
                    {
                        // The email is saved only on the non-error path, before the instance list
                        // is parsed, so later pre-fills reuse it.
                        XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "Email", email, true);

                        String goToURL = String.Empty;
                        dynamic cloudResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<object>(ssoAPIResponse);

                        Newtonsoft.Json.Linq.JObject instancesJson = cloudResponse["instances"];
                        Instances = serializer.Deserialize<Dictionary<string, string>>(instancesJson.ToString());

                        goToURL = cloudResponse["goToURL"];
                        GoToUrl = goToURL;

                        // One instance skips the chooser and navigates straight to its SSO page;
                        // zero or several instances take the else branch, so an empty result still
                        // opens the modal with an empty list.
                        if (Instances.Count == 1)
                        {
                            string instanceId = Instances.Keys.First();
                            string newGoToUrl = goToURL + "/" + instanceId + "/";
                            XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "App4LegalURL", newGoToUrl, false);
                            string ssoUrl = setSSOUrl(instanceId);

                            webBrowser1.Navigate(ssoUrl);
                        }
                        else
                        {
                            string instancesList = string.Empty;

                            foreach (var item in Instances)
                            {
                                // Each key becomes both the link's element id and the argument to
                                // loginApp4LegalSSO, and each value is the visible link text.
                                instancesList = instancesList + "<li class=\"list-group-item\"  role=\"presentation\"><a href=\"javascript:;\" id=\"" + item.Key + "\" onclick=\"loginApp4LegalSSO(" + item.Key + ");\">" + item.Value + "</a></li>";
                            }

                            HtmlElement instancesListElement = webBrowser1.Document.GetElementById("instances-list");
                            if (instancesListElement != null)
                            {
                                instancesListElement.InnerHtml = instancesList;
                            }

                            webBrowser1.Document.InvokeScript("openModal");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "getApp4LegalInstances - Error: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Fires on every navigation; all work is skipped unless the new URL is on the redirect
        /// host, and a response whose status is not 200 leaves the form open.
        /// </summary>
        private void webBrowser1_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            CLogger.WriteLog(ELogLevel.INFO, "webBrowser1_Navigated - Start");
            try
            {
                if (!IsSSORedirectUrl(webBrowser1.Url))
                {
                    return;
                }

                // The whole absolute URI is parsed as a query string, so the first pair's name
                // carries everything before its '='; sso_response is found by exact name among the
                // pairs.
                NameValueCollection queryParameters = HttpUtility.ParseQueryString(webBrowser1.Url.AbsoluteUri);
                foreach (string parameterName in queryParameters)
                {
                    if (parameterName == "sso_response")
                    {
                        string encodedResponse = queryParameters[parameterName];
                        // The parameter holds base64 of UTF-8 JSON carrying status plus
                        // success.msg and success.data with token, username and email.
                        byte[] encodedDataAsBytes = System.Convert.FromBase64String(encodedResponse);
                        string returnValue = System.Text.Encoding.UTF8.GetString(encodedDataAsBytes);

                        dynamic dynObj = Newtonsoft.Json.JsonConvert.DeserializeObject(returnValue);

                        if (dynObj.status == 200)
                        {
                            string message = dynObj.success.msg;

                            string token = dynObj.success.data.token;

                            string username = dynObj.success.data.username;

                            string email = dynObj.success.data.email;

                            XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "Email", email, true);

                            // The token is stored persistently and in ThisAddIn.userKey so later
                            // requests can use it without logging in again.
                            XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", token, true);

                            ThisAddIn.userKey = token;

                            // Any failure fetching or parsing user info is swallowed, so the login
                            // still completes with the token stored but without user id or profile
                            // image.
                            try
                            {
                                // Uses the App4LegalURL saved before navigating to the SSO page,
                                // so it targets the chosen instance.
                                var userInfo = Web.sendRequestToPostData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + App4Legal_API_Reference.userInfoApi, "lang=en");
                                dynamic userInfoobj = Newtonsoft.Json.JsonConvert.DeserializeObject(userInfo);

                                if (userInfoobj.error == "")
                                {
                                    string userid = userInfoobj.success.data.userId;
                                    XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalLoginUserID", userid, false);
                                    ThisAddIn.userId = userid;

                                    if (!string.IsNullOrEmpty(userInfo))
                                    {
                                        var serializer = new JavaScriptSerializer();
                                        var userLogged = Web.serializeJson(userInfo);
                                        Model.SetupClasses.Success resultSuccess = serializer.Deserialize<Model.SetupClasses.Success>(userLogged);
                                        Helpers.SaveProfileImage(resultSuccess);
                                    }
                                }

                            }
                            catch (Exception)
                            {
                            }

                            ThisAddIn.Stat = true;

                            // The form closes before the success message is shown; message was
                            // read from the response earlier, so nothing here depends on the form
                            // staying open.
                            Close();

                            OTAMessageBoxWebForm oTAMessageBoxWebForm = new OTAMessageBoxWebForm(message, MessageTypeEnum.success);
                            oTAMessageBoxWebForm.Show();
                            oTAMessageBoxWebForm.TopMost = true;
                            oTAMessageBoxWebForm.TopMost = false;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "webBrowser1_Navigated - Error: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Matches only scheme, host and port, ignoring path and query; an https URL with no
        /// explicit port reports 443, so it matches the constant's default port.
        /// </summary>
        private static bool IsSSORedirectUrl(Uri current)
        {
            if (current == null || !current.IsAbsoluteUri)
                return false;
            Uri expected = new Uri(ssoRedirectUrl);
            return string.Equals(current.Scheme, expected.Scheme, StringComparison.OrdinalIgnoreCase)
                && string.Equals(current.Host, expected.Host, StringComparison.OrdinalIgnoreCase)
                && current.Port == expected.Port;
        }

        /// <summary>
        /// Runs inside the wait window and only stores the posted response; all parsing happens
        /// back in getApp4LegalInstances.
        /// </summary>
        private void WorkerMethodSSOLoginRequest(object sender, Jacksonsoft.WaitWindowEventArgs e)
        {
            ssoAPIResponse = Web.sendRequestToPostData(Helpers.CloudSignInURL("https://cc.legal-portal.example/") + "public/api/appSignin/", dataToPost);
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
        /// Besides layout, wires the Load, DocumentCompleted and Navigated handlers that drive the
        /// whole flow, and suppresses script error dialogs from loaded pages.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoginSSOAD));
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.ScriptErrorsSuppressed = true;
            this.webBrowser1.Size = new System.Drawing.Size(549, 496);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
            this.webBrowser1.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(this.webBrowser1_Navigated);
            // 
            // LoginSSOAD
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(549, 496);
            this.Controls.Add(this.webBrowser1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "LoginSSOAD";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SSO Login";
            this.Load += new System.EventHandler(this.LoginSSOAD_Load);
            this.ResumeLayout(false);
        }
    }
}
