/*
 * Runs an add-company dialog whose form is an HTML page inside a WebBrowser control, with this
 * class feeding the page data and sending what it submits to the server. On load, a wait-window
 * worker GETs the companies/add endpoint, turns its lists of legal types, companies, countries and
 * currencies into the static LoadJsonData string, writes the embedded page to the web resource
 * folder and navigates to it. When the document completes, the code disables or wires buttons,
 * translates labels and hooks up the clear icons. Page script reaches the form through
 * ScriptManager, exposed as window.external. Through it the page reads the URL, key and lookup
 * data, drags the window and calls SaveData, which POSTs the fields to the same endpoint and then
 * opens either a fresh form or a success message.
 */
using App4legal.Model.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Web.Script.Serialization;
using System.IO;
using Microsoft.Web.WebView2.WinForms;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using System.Diagnostics.Eventing.Reader;

namespace OutlookAddInApp4LegalV._1._0._0
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Security.Permissions.PermissionSetAttribute(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    public partial class AddCompanySupportMultiAddress : Form
    {
        /// <summary>
        /// Static, so one value is shared by every open instance of this form. Fill_Data rebuilds
        /// it and the page reads it back through MethodScriptGetJsonData. It is filled before the
        /// page is navigated to, so the page's first read finds the current lists.
        /// </summary>
        static string LoadJsonData = string.Empty;
        private static List<IdName> nationality = new List<IdName>();
        private static List<IdName> dataSourceShareWith1 = new List<IdName>();
        private static List<IdName> dataSourceSharecompanies = new List<IdName>();
        /// <summary>
        /// Win32 message for a mouse press in a window's non-client area. When it is sent with
        /// HT_CAPTION, Windows treats the press as one on the title bar, which is how MoveWindow
        /// starts a drag.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;
        /// <summary>
        /// Raw text of the GET response. The worker sets it and Fill_Data parses it.
        /// </summary>
        string jsondata = string.Empty;
        /// <summary>
        /// Id of a company just saved by an earlier instance of this form, passed in through the
        /// constructor. When it is set, the loaded page shows a pop-up for that company; for a
        /// plain open it stays null.
        /// </summary>
        private string CompanyID = null;
        /// <summary>
        /// Object given to page script as window.external. It must be COM-visible for the
        /// WebBrowser control to expose it. Each method forwards to mForm, to the static fields or
        /// to the config files.
        /// </summary>
        [ComVisible(true)]
        public class ScriptManager
        {
            private AddCompanySupportMultiAddress mForm;
            /// <summary>
            /// Writes the key to the XML file first, then to the in-memory copy that
            /// MethodScriptGetApi and SaveData read.
            /// </summary>
            public void MethodScriptSetNewApiKey(string newApiKey)
            {
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", newApiKey, true);
                ThisAddIn.userKey = newApiKey;
            }
            public void MethodScriptUnAutorizedUser()
            {
                Helpers.logOutFromCurrentUser(mForm);
            }
            public ScriptManager(AddCompanySupportMultiAddress form)
            {
                mForm = form;
            }
            /// <summary>
            /// Lets page script translate the labels of address blocks it builds; the label-to-key
            /// mapping lives in the form's method of the same name.
            /// </summary>
            public string additionalAddressTranslation(string label)
            {
                return mForm.additionalAddressTranslation(label);
            }
            /// <summary>
            /// Reads the base URL from the config file on each call, so a changed config is picked
            /// up without reopening the form.
            /// </summary>
            public string MethodScriptGetUrl()
            {
                return XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL");
            }
            public string MethodScriptGetClearIconSource()
            {
                return Helpers.clearIconSource();
            }
            public string MethodScriptGetApi()
            {
                return ThisAddIn.userKey;
            }
            /// <summary>
            /// Returns an empty string until Fill_Data has written the lookup JSON.
            /// </summary>
            public string MethodScriptGetJsonData()
            {
                return LoadJsonData;
            }
            /// <summary>
            /// Lets the page start a window drag from a mouse press inside the HTML.
            /// </summary>
            public void MethodScriptMoveWindow()
            {
                mForm.MoveWindow();
            }
            /// <summary>
            /// Entry point for saving from page script. The last argument is optional, so the page
            /// may leave it out. Any non-empty value makes the form reopen for another company
            /// after a successful save.
            /// </summary>
            public void MethodScriptSaveData(string NameHtml, string ShortNameHtml, string CompanyLegalTypeHtml, string CompanyContainerHtml, string NationalityHtml, string AddressHtml, string CompanyLawyerHtml, string CapitalHtml, string CurrencyHtml, string ReferenceHtml, string ObjectHtml, string CommercialRegReleaseHtml, string CommercialRegNbHtml, string cbPrivateHtml, string SharedWithResultsHtml, string CommentsHtml, string CreateAnother = null)
            {
                mForm.SaveData(NameHtml, ShortNameHtml, CompanyLegalTypeHtml, CompanyContainerHtml, NationalityHtml, AddressHtml, CompanyLawyerHtml, CapitalHtml, CurrencyHtml, ReferenceHtml, ObjectHtml, CommercialRegReleaseHtml, CommercialRegNbHtml, cbPrivateHtml, SharedWithResultsHtml, CommentsHtml, CreateAnother);
            }
            /// <summary>
            /// Shows a plain message box with text supplied by the page.
            /// </summary>
            public void AnotherMethod(string message)
            {
                MessageBox.Show(message);
            }
        }

        /// <summary>
        /// Used together with ReleaseCapture by MoveWindow to hand a mouse press to Windows as a
        /// title-bar press.
        /// </summary>
        [DllImportAttribute("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        /// <summary>
        /// Releases this thread's mouse capture so that Windows can take over the current press for
        /// the drag.
        /// </summary>
        [DllImportAttribute("user32.dll")]
        public static extern bool ReleaseCapture();
        /// <summary>
        /// Companyid is only passed when this form is opened after a save with CreateAnother;
        /// otherwise it stays null.
        /// </summary>
        public AddCompanySupportMultiAddress(string Companyid = null)
        {
            InitializeComponent();
            CompanyID = Companyid;
        }
        private void AddCompanySupportMultiAddress_Load(object sender, EventArgs e)
        {
            // Refreshes the local web resource folder only when the add-in reports the new folder
            // as missing. The page written later and any files it loads come from that folder.
            if (!ThisAddIn.newResourcesFolderExists)
            {
                Helpers.UpdateWebResourceDirectory();
            }
            Helpers.checkLicenceRequest(true);
            // Set before any navigation, so page scripts can call window.external as soon as the
            // page runs.
            webBrowser1.ObjectForScripting = new ScriptManager(this);
            // The server data is fetched while the wait window is shown. The page is also written
            // inside the worker, which passes the navigation to this form's thread.
            Jacksonsoft.WaitWindow.Show(WorkerMethodGetCompanyData, "Please wait.....");
        }
        /// <summary>
        /// Runs inside the wait window, off the form's thread. For that reason every action on the
        /// form or its controls goes through Invoke. On a connection or permission failure it
        /// returns before the page is written.
        /// </summary>
        private void WorkerMethodGetCompanyData(object sender, Jacksonsoft.WaitWindowEventArgs e)
        {
            try
            {
                // The endpoint is the configured base URL plus modules/api/companies/add/, the
                // same address SaveData posts to. The raw reply is kept in jsondata for Fill_Data.
                jsondata = Web.sendRequestToGETtData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL") + "modules/api/companies/add/");
                // Connection failures are recognised by either of these two messages appearing
                // anywhere in the returned text.
                if (jsondata.Contains("The remote name could not be resolved") || jsondata.Contains("Unable to connect to the remote server"))
                {
                    // The wait window is cancelled first, then the form is closed on its own
                    // thread before the error window opens. Setting TopMost to true and then false
                    // brings a window to the front without keeping it above other windows.
                    e.Window.Cancel();
                    this.Invoke(new Action(() =>
                    {
                        this.Close();
                        ConnErrorForm ErrorForm = new ConnErrorForm();
                        ErrorForm.Show();
                        ErrorForm.TopMost = true;
                        ErrorForm.TopMost = false;
                    }));
                    return;
                }
                string errorMsg = string.Empty;
                // The helper inspects the reply for a permission denial and fills errorMsg. On
                // denial the form closes and the message is shown as a warning, in the same order
                // as the connection-error branch.
                if (!Helpers.userHavePermission(jsondata, out errorMsg))
                {
                    e.Window.Cancel();
                    this.Invoke(new Action(() =>
                    {
                        this.Close();
                        OTAMessageBoxWebForm myform = new OTAMessageBoxWebForm(errorMsg, MessageTypeEnum.warning);
                        myform.Show();
                        myform.TopMost = true;
                        myform.TopMost = false;
                    }));
                    return;
                }
                // Builds LoadJsonData before the page is written and loaded, so the page's first
                // read of it already finds the lists.
                Fill_Data();
                // Fill_Data's error branch has closed the form.
                if (IsDisposed) return;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not the stack trace.
                CLogger.WriteLog(ELogLevel.ERROR, "AddCompanySupportMultiAddress.cs - WorkerMethodGetCompanyData - Error:" + ex.Message.ToString());
            }
            // Also reached after an exception was logged above. Only the early returns skip
            // writing and loading the page.
            string html = OutlookAddInApp4LegalV._1._0._0.Properties.Resources.AddCompanySupportMultiAddress;
            // The embedded page is written to forms\Company.html on every open, replacing any
            // earlier copy. It is then loaded from that path.
            File.WriteAllText(ThisAddIn.WebResourcePath + "\\forms\\Company.html", html);
            // Navigate acts on the control, so it is marshalled to the form's thread. Invoke waits
            // until the call has run.
            this.Invoke(new Action(() => webBrowser1.Navigate(ThisAddIn.WebResourcePath + "\\forms\\Company.html")));
        }
        /// <summary>
        /// Runs after the page has loaded and adjusts it from C#. It depends on element ids in the
        /// embedded page; any id that is not found is skipped.
        /// </summary>
        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // While the add-in blocks user actions, the page's submit button is disabled.
            if (ThisAddIn.BlockUserAction)
            {
                HtmlElement submitpost = webBrowser1.Document.GetElementById("edit-issue-submit");
                if (submitpost != null)
                {
                    submitpost.Enabled = false;
                }
            }
            HtmlElement cancelButton = webBrowser1.Document.GetElementById("edit-issue-Cancel");
            if (cancelButton != null)
            {
                // The page's cancel button closes the form from C#, so the page needs no script of
                // its own for it.
                cancelButton.AttachEventHandler("onclick", (se, ar) =>
                {
                    this.Close();
                });
            }
            // CompanyID is non-null only when this form was opened after a save with
            // CreateAnother, and the pop-up refers to the company just created.
            if (CompanyID != null)
                Helpers.ShowPopUPMsg(webBrowser1, "company", CompanyID);
            initializelb();
            // Each call pairs a clear_ icon id with the field of the same name. The five calls
            // cover the legal type, container, nationality, country and currency fields.
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_CompanyLegalType", "CompanyLegalType");
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_CompanyContainer", "CompanyContainer");
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_Nationality", "Nationality");
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_Country", "Country");
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_Currency", "Currency");
            ResizeForm();
        }
        /// <summary>
        /// Turns the GET reply into one JSON object with four arrays (result, Companies, Countries
        /// and Currencies), each holding { id, text } items. It is called from the worker thread
        /// before the page exists.
        /// </summary>
        private void Fill_Data()
        {
            // Reset on each call, so a new instance does not append to lists left by an earlier
            // one.
            LoadJsonData = "{\"result\":[";
            JavaScriptSerializer jss = new JavaScriptSerializer();
            // The reply is first read only for its error field. An empty string means success; any
            // other value is the message shown to the user. If the field is missing, ToString
            // throws, and the worker's catch logs the exception.
            errors errorResult = jss.Deserialize<errors>(jsondata);
            string err = errorResult.error.ToString();
            if (err.Equals(""))
            {
                string json = Web.serializeJson(jsondata);
                CompanySuccess addCompany = jss.Deserialize<CompanySuccess>(json);
                // For example, legal types {"1":"LLC","2":""} give { "id": "1", "text": "LLC" },
                // followed by a comma. Key 2 is skipped because its value is empty. Backslashes
                // are stripped from the value first, and then JsonConvert.ToString quotes and
                // escapes it. Keys are inserted as they are.
                foreach (var item in addCompany.data.Company_Legal_Types)
                {
                    if (!string.IsNullOrEmpty(item.Value))
                        LoadJsonData += "{ \"id\": \"" + item.Key + "\", \"text\": " + JsonConvert.ToString(item.Value.Replace("\\", "")) + " },";
                }
                // TrimEnd drops the trailing comma after the last item. If no value was non-empty,
                // the array is just [].
                LoadJsonData = LoadJsonData.TrimEnd(',');
                LoadJsonData += "],";
                LoadJsonData += "\"Companies\":[";
                foreach (var item in addCompany.data.Companies)
                {
                    if (!string.IsNullOrEmpty(item.Value))
                        LoadJsonData += "{ \"id\": \"" + item.Key + "\", \"text\": " + JsonConvert.ToString(item.Value.Replace("\\", "")) + " },";
                }
                LoadJsonData = LoadJsonData.TrimEnd(',');
                LoadJsonData += "],";

                LoadJsonData += "\"Countries\":[";
                foreach (var item in addCompany.data.Countries)
                {
                    if (!string.IsNullOrEmpty(item.Value))
                        LoadJsonData += "{ \"id\": \"" + item.Key + "\", \"text\": " + JsonConvert.ToString(item.Value.Replace("\\", "")) + " },";
                }
                LoadJsonData = LoadJsonData.TrimEnd(',');
                LoadJsonData += "],";

                LoadJsonData += "\"Currencies\":[";
                foreach (var item in addCompany.data.Currencies)
                {
                    if (!string.IsNullOrEmpty(item.Value))
                        LoadJsonData += "{ \"id\": \"" + item.Key + "\", \"text\": " + JsonConvert.ToString(item.Value.Replace("\\", "")) + " },";
                }
                LoadJsonData = LoadJsonData.TrimEnd(',');
                LoadJsonData += "]";
            }
            else
            {
                // This runs on the worker thread, so the close and the dialog are executed on the
                // form's thread. ShowDialog blocks the Invoke, and therefore the worker, until the
                // message is dismissed. After that the worker sees IsDisposed and returns.
                this.Invoke(new Action(() =>
                {
                    Close();
                    OTAMessageBoxWebForm myform = new OTAMessageBoxWebForm(err, MessageTypeEnum.error);
                    myform.ShowDialog();
                }));
            }
            // Closes the object on the success path; it is also appended after the error branch.
            LoadJsonData += "}";
        }
        /// <summary>
        /// Builds a name=value body joined with &amp;, from the page's values, and POSTs it to the
        /// companies/add endpoint. A null argument leaves its parameter out, while an empty string
        /// still sends it with no value. Name comes first and carries no leading &amp;.
        /// </summary>
        public void SaveData(string NameHtml, string ShortNameHtml, string CompanyLegalTypeHtml, string CompanyContainerHtml, string NationalityHtml, string AddressHtml, string CompanyLawyerHtml, string CapitalHtml, string CurrencyHtml, string ReferenceHtml, string ObjectHtml, string CommercialRegReleaseHtml, string CommercialRegNbHtml, string cbPrivateHtml, string SharedWithResultsHtml, string CommentsHtml, string CreateAnother)
        {
            string name = string.Empty;
            if (NameHtml != null)
                name = "name=" + NameHtml;
            string shortName = string.Empty;
            if (ShortNameHtml != null)
                shortName = "&shortName=" + ShortNameHtml;
            string company_legal_type_id = string.Empty;
            if (CompanyLegalTypeHtml != null)
                company_legal_type_id = "&company_legal_type_id=" + CompanyLegalTypeHtml;

            string company_id = string.Empty;
            if (CompanyContainerHtml != null)
                company_id = "&company_id=" + CompanyContainerHtml;
            string nationality_id = string.Empty;
            if (NationalityHtml != null)
                nationality_id = "&nationality_id=" + NationalityHtml;
            string capital = string.Empty;
            if (CapitalHtml != null)
                capital = "&capital=" + CapitalHtml;
            string currency = string.Empty;
            if (CurrencyHtml != null)
                currency = "&capitalCurrency=" + CurrencyHtml;
            string internalReference = string.Empty;
            if (ReferenceHtml != null)
                internalReference = "&internalReference=" + ReferenceHtml;
            string obj = string.Empty;
            if (ObjectHtml != null)
                obj = "&object=" + ObjectHtml;
            string crReleasedOn = string.Empty;
            if (CommercialRegReleaseHtml != null)
                crReleasedOn = "&crReleasedOn=" + CommercialRegReleaseHtml;
            string registrationNb = string.Empty;
            if (CommercialRegNbHtml != null)
                registrationNb = "&registrationNb=" + CommercialRegNbHtml;
            string Comments = string.Empty;
            // Unlike the other fields, comments are left out when they are empty or only
            // whitespace, not just when null.
            if (!string.IsNullOrWhiteSpace(CommentsHtml))
                Comments = "&comments=" + CommentsHtml;
            try
            {
                // When no API key is stored, nothing is sent and the form stays open with no
                // message.
                if (!ThisAddIn.userKey.Equals(""))
                {
                    string privateParam = string.Empty;
                    string shareResult = string.Empty;
                    // The company is marked private only when the flag reads "true" in any letter
                    // case and a share list came with it. A null flag throws here, and the catch
                    // below logs it.
                    if (cbPrivateHtml.ToLower() == "true")
                    {
                        if (SharedWithResultsHtml != null)
                        {
                            privateParam = "&private=yes";
                            shareResult = "&Company_Users=";
                            // For example, "5,9" gives
                            // &Company_Users=&Company_Users[0]=5&Company_Users[1]=9, after which
                            // &private=yes is appended.
                            for (int i = 0; i < SharedWithResultsHtml.Split(',').Length; i++)
                            {
                                shareResult += "&Company_Users[" + i + "]=" + SharedWithResultsHtml.Split(',')[i];
                            }
                        }
                    }
                    // Category and status are fixed values. AddressHtml is inserted exactly as the
                    // page sends it, so it has to carry its own leading & and key names.
                    string dataToPass = name + shortName + "&category=Internal&status=Active" + company_id + internalReference + nationality_id + company_legal_type_id + obj + AddressHtml +
                    capital + currency + crReleasedOn + registrationNb + Comments + shareResult + privateParam + Comments;
                    string result = Web.sendRequestToPostData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL") + "modules/api/companies/add/", dataToPass);
                    // The reply is read dynamically for its error and success keys, and both are
                    // checked. A reply carrying both shows the warning and still completes the
                    // save.
                    dynamic jsonObj = JsonConvert.DeserializeObject(result);
                    dynamic error = jsonObj["error"];
                    dynamic success = jsonObj["success"];
                    if (error != null)
                    {
                        string output = Convert.ToString(error);
                        if (!string.IsNullOrWhiteSpace(output))
                        {
                            // For example, an error of {"name":"required"} loses its braces and
                            // has each quote turned into a space, which leaves roughly " name :
                            // required ".
                            output = output.Replace("{", "").Replace("}", "").Replace('"', ' ');
                            OTAMessageBoxWebForm myform = new OTAMessageBoxWebForm(output, MessageTypeEnum.warning);
                            myform.Show();
                        }
                    }
                    if (success != null)
                    {
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(success)))
                        {
                            // The typed parse is needed only for data.company_id, which is passed
                            // on to whichever window opens next.
                            JavaScriptSerializer jss = new JavaScriptSerializer();
                            string json = Web.serializeJson(result);
                            CompanyResponseSuccess addNewCompany = jss.Deserialize<CompanyResponseSuccess>(json);
                            // This form closes before the next window opens, whichever branch
                            // runs.
                            this.Close();
                            if (!string.IsNullOrEmpty(CreateAnother))
                            {
                                // The new instance fetches its own lookup data on load, and
                                // because it gets the new id it shows the pop-up for the company
                                // just saved.
                                AddCompanySupportMultiAddress myform = new AddCompanySupportMultiAddress(addNewCompany.data.company_id);
                                myform.Show();
                                myform.TopMost = true;
                                myform.TopMost = false;
                            }
                            else
                            {
                                // The language is read from the config on each save, so the
                                // success text follows the current setting.
                                Language language = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
                                OTAMessageBoxWebForm myform = new OTAMessageBoxWebForm(language.get("Alert_New_Company_added_successfully"), MessageTypeEnum.success, FormNameEnum.company, addNewCompany.data.company_id);
                                myform.Show();
                                myform.TopMost = true;
                                myform.TopMost = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the user sees no error for an exception in
                // this method.
                CLogger.WriteLog(ELogLevel.ERROR, "AddCompanySupportMultiAddress.cs - SaveData - Error: " + ex.Message.ToString());
            }
        }
        private void AddCompany_Shown(object sender, EventArgs e)
        {
            ResizeForm();
        }
        private void ResizeForm()
        {
            try
            {
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Builds the head of an HTML page whose scripts and styles load from the local web
        /// resource folder. An inline style places a calendar icon at the right of the
        /// CommercialRegRelease field.
        /// </summary>
        private string DrawHtmlFirstPart()
        {
            string firstPart = "<!DOCTYPE html>" + Environment.NewLine +
                                     "<html>" + Environment.NewLine +
                                     "<head>" + Environment.NewLine +
                                     "<meta charset=\"UTF-8\">" + Environment.NewLine +
                                     "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=11;IE=10;IE=9;IE=Edge\" />" + Environment.NewLine +
                                     "<script src=\"" + ThisAddIn.WebResourcePath + "/js/apiRequests.js\"></script >" + Environment.NewLine +
                                     "<script src=\"" + ThisAddIn.WebResourcePath + "/js/globalFunc.js\"></script >" + Environment.NewLine +
                                     "<script src=\"" + ThisAddIn.WebResourcePath + "/js/globalFunc.js\"></script >" + Environment.NewLine +
                                     "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/jquery.min.js\"></script>" + Environment.NewLine +
                                     "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/aui.min.js\"></script >" + Environment.NewLine +
                                     "<link rel=\"stylesheet\" href=\"" + ThisAddIn.WebResourcePath + "/css/AddCompanyStyle.css\" >" + Environment.NewLine +
                                     "<link rel=\"stylesheet\" href=\"" + ThisAddIn.WebResourcePath + "/css/SwitchStyle.css\" >" + Environment.NewLine +
                                     "<link rel=\"stylesheet\" href=\"" + ThisAddIn.WebResourcePath + "/aui/css/aui.min.css\" media=\"all\">" + Environment.NewLine +

                                    "<link rel=\"stylesheet\" href=\"" + ThisAddIn.WebResourcePath + "/aui/css/aui-experimental.min.css\" media=\"all\">" + Environment.NewLine +
                                     "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/aui-experimental.min.js\"></script >" + Environment.NewLine +

                                     "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/aui-datepicker.min.js\"></script>" + Environment.NewLine +
                                     "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/aui-soy.min.js\"></script>" + Environment.NewLine +
                                     "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/jquery-ui.js\"></script >" + Environment.NewLine +
                                     "<link rel=\"stylesheet\" href=\"" + ThisAddIn.WebResourcePath + "/aui/css/jquery-ui.css\" >" + Environment.NewLine +
                                     "<link rel=\"stylesheet\" href=\"" + ThisAddIn.WebResourcePath + "/css/FormStyle.css\" >" + Environment.NewLine +
                                     "<style>" +
                                     "#CommercialRegRelease{" +
                                        "background: url('" + ThisAddIn.WebResourcePath + "/aui/images/calendar16.png') right center no-repeat;" +
                                        "background-position-x: 98%;" +
                                        "cursor:pointer;" +
                                    "}" + Environment.NewLine +
                                     "</style>";
            // Every backslash in the whole string becomes a forward slash, so the Windows folder
            // paths work as URL paths in src, href and url().
            firstPart = firstPart.Replace("\\", "/");
            return firstPart;
        }
        /// <summary>
        /// Sets the visible text of labels and buttons from the language chosen in the config,
        /// looking each element up by id. An exception stops the remaining labels and is logged.
        /// </summary>
        public void initializelb()
        {
            try
            {
                Language language = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
                // Each element is set only if found, so a page missing some of these ids still
                // gets the rest translated.
                HtmlElement mainHeaderLb = webBrowser1.Document.GetElementById("HeaderTitle");
                if (mainHeaderLb != null)
                    mainHeaderLb.InnerText = language.get("add_company");

                HtmlElement shortNameLb = webBrowser1.Document.GetElementById("lblshortname");
                if (shortNameLb != null)
                    shortNameLb.InnerText = language.get("short_name");

                HtmlElement nameLb = webBrowser1.Document.GetElementById("lblname");
                if (nameLb != null)
                    nameLb.InnerText = language.get("name");

                HtmlElement companyLegalTypeLb = webBrowser1.Document.GetElementById("lblCompanyLegalType");
                if (companyLegalTypeLb != null)
                    companyLegalTypeLb.InnerText = language.get("company_legal_type");

                HtmlElement labelCompanyContainerLb = webBrowser1.Document.GetElementById("lblCompanyContainer");
                if (labelCompanyContainerLb != null)
                    labelCompanyContainerLb.InnerText = language.get("companyContainer");

                HtmlElement moreLb = webBrowser1.Document.GetElementById("lblmore");
                if (moreLb != null)
                    moreLb.InnerText = language.get("more");

                HtmlElement nationalityLb = webBrowser1.Document.GetElementById("lblNationality");
                if (nationalityLb != null)
                    nationalityLb.InnerText = language.get("nationality");

                HtmlElement address1Lb = webBrowser1.Document.GetElementById("lblAddress1");
                if (address1Lb != null)
                    address1Lb.InnerText = language.get("address1");
                HtmlElement address2Lb = webBrowser1.Document.GetElementById("lblAddress2");
                if (address2Lb != null)
                    address2Lb.InnerText = language.get("address2");

                HtmlElement AddressLb = webBrowser1.Document.GetElementById("lblAddress");
                if (AddressLb != null)
                    AddressLb.InnerText = language.get("Address");

                HtmlElement cityLb = webBrowser1.Document.GetElementById("lblCity");
                if (cityLb != null)
                    cityLb.InnerText = language.get("city");

                HtmlElement stateLb = webBrowser1.Document.GetElementById("lblState");
                if (stateLb != null)
                    stateLb.InnerText = language.get("state");

                HtmlElement countryLb = webBrowser1.Document.GetElementById("lblCountry");
                if (countryLb != null)
                    countryLb.InnerText = language.get("country");

                HtmlElement zipLb = webBrowser1.Document.GetElementById("lblZip");
                if (zipLb != null)
                    zipLb.InnerText = language.get("zip");

                HtmlElement websiteLb = webBrowser1.Document.GetElementById("lblWebsite");
                if (websiteLb != null)
                    websiteLb.InnerText = language.get("website");

                HtmlElement phoneLb = webBrowser1.Document.GetElementById("lblPhone");
                if (phoneLb != null)
                    phoneLb.InnerText = language.get("phone");

                HtmlElement faxLb = webBrowser1.Document.GetElementById("lblFax");
                if (faxLb != null)
                    faxLb.InnerText = language.get("fax");

                HtmlElement capitalLb = webBrowser1.Document.GetElementById("lblCapital");
                if (capitalLb != null)
                    capitalLb.InnerText = language.get("capital");

                HtmlElement currencyLb = webBrowser1.Document.GetElementById("lblCurrency");
                if (currencyLb != null)
                    currencyLb.InnerText = language.get("currency");

                HtmlElement labelInternalReferenceLb = webBrowser1.Document.GetElementById("lblReference");
                if (labelInternalReferenceLb != null)
                    labelInternalReferenceLb.InnerText = language.get("labelInternalReference");

                // The hint under the reference field is translated the same way as a label.
                HtmlElement hintInternalReferenceLb = webBrowser1.Document.GetElementById("hintInternalReference");
                if (hintInternalReferenceLb != null)
                    hintInternalReferenceLb.InnerText = language.get("hintInternalReference");

                HtmlElement mobileLb = webBrowser1.Document.GetElementById("lblMobile");
                if (mobileLb != null)
                    mobileLb.InnerText = language.get("mobile");

                HtmlElement emailLb = webBrowser1.Document.GetElementById("lblEmail");
                if (emailLb != null)
                    emailLb.InnerText = language.get("email");

                HtmlElement labelActivityLb = webBrowser1.Document.GetElementById("lblObject");
                if (labelActivityLb != null)
                    labelActivityLb.InnerText = language.get("labelActivity");

                HtmlElement labelCrReleasedOnLb = webBrowser1.Document.GetElementById("lblRegistrationDate");
                if (labelCrReleasedOnLb != null)
                    labelCrReleasedOnLb.InnerText = language.get("labelCrReleasedOn");

                HtmlElement labelCrNumberLb = webBrowser1.Document.GetElementById("lblRegistrationNb");
                if (labelCrNumberLb != null)
                    labelCrNumberLb.InnerText = language.get("labelcrNumber");

                HtmlElement PrivateLb = webBrowser1.Document.GetElementById("lblcbPrivate");
                if (PrivateLb != null)
                    PrivateLb.InnerText = language.get("Private");

                HtmlElement shareWithLb = webBrowser1.Document.GetElementById("lblSharedWith");
                if (shareWithLb != null)
                    shareWithLb.InnerText = language.get("shared_with");

                HtmlElement commentsLb = webBrowser1.Document.GetElementById("lblComments");
                if (commentsLb != null)
                    commentsLb.InnerText = language.get("comments");

                // The buttons get their captions here as well, including the submit and cancel
                // buttons already handled in DocumentCompleted.
                HtmlElement submitButton = webBrowser1.Document.GetElementById("edit-issue-submit");
                if (submitButton != null)
                    submitButton.InnerText = language.get("save");

                HtmlElement cancelButton = webBrowser1.Document.GetElementById("edit-issue-Cancel");
                if (cancelButton != null)
                    cancelButton.InnerText = language.get("cancel");


                HtmlElement lblStartTypingToSelectPossibleMatches = webBrowser1.Document.GetElementById("lblStartTypingToSelectPossibleMatches");
                if (lblStartTypingToSelectPossibleMatches != null)
                    lblStartTypingToSelectPossibleMatches.InnerText = language.get("lblStartTypingToSelectPossibleMatches");

                HtmlElement lblStartTypingToSelectFromPossibleMatchesOrUseMatterId = webBrowser1.Document.GetElementById("lblStartTypingToSelectFromPossibleMatchesOrUseMatterId");
                if (lblStartTypingToSelectFromPossibleMatchesOrUseMatterId != null)
                    lblStartTypingToSelectFromPossibleMatchesOrUseMatterId.InnerText = language.get("lblStartTypingToSelectFromPossibleMatchesOrUseMatterId");

                HtmlElement lblUserSemicolonsSeparatorToAddMultiEmails = webBrowser1.Document.GetElementById("lblUserSemicolonsSeparatorToAddMultiEmails");
                if (lblUserSemicolonsSeparatorToAddMultiEmails != null)
                    lblUserSemicolonsSeparatorToAddMultiEmails.InnerText = language.get("lblUserSemicolonsSeparatorToAddMultiEmails");

                HtmlElement btnSaveAnother = webBrowser1.Document.GetElementById("btnSaveAnother");
                if (btnSaveAnother != null)
                    btnSaveAnother.InnerText = language.get("btnSaveAnother");
                HtmlElement btnAddAnotherAddress = webBrowser1.Document.GetElementById("btnAddAnotherAddress");
                if (btnAddAnotherAddress != null)
                    btnAddAnotherAddress.InnerText = language.get("btnAddAnotherAddress");
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "AddCompanySupportMultiAddress.cs - initializelb - Error: " + ex.Message.ToString());
            }
        }

        #region Browser Events
        /// <summary>
        /// F5 turns the browser's own shortcuts off, so it does not reload the generated page. Any
        /// other key turns them back on, so the remaining shortcuts keep working.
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
        #endregion

        /// <summary>
        /// Releases the mouse capture and then sends WM_NCLBUTTONDOWN with HT_CAPTION, so Windows
        /// drags the window with the current mouse press as if the title bar had been pressed.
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
        /// Maps a label sent by page script to a language key. The keys differ in case from the
        /// labels: "City" looks up "city", while "Address" keeps its capital. "smallEmail" maps to
        /// the semicolon hint and "remove" to btnRemove. Any other label is returned unchanged,
        /// untranslated.
        /// </summary>
        public string additionalAddressTranslation(string label)
        {
            // The language is read from the config on each call, so every label the page asks for
            // follows the current setting.
            Language language = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
            switch (label)
            {
                case "Address": return language.get("Address");
                case "City": return language.get("city");
                case "State": return language.get("state");
                case "Country": return language.get("country");
                case "Zip": return language.get("zip");
                case "Website": return language.get("website");
                case "Phone": return language.get("phone");
                case "Fax": return language.get("fax");
                case "Mobile": return language.get("mobile");
                case "Email": return language.get("email");
                case "smallEmail": return language.get("lblUserSemicolonsSeparatorToAddMultiEmails");
                case "remove": return language.get("btnRemove");
                default: return label;
            }
        }
    }
}
