/*
 * Creates a corporate legal matter by showing an HTML form in a WebBrowser and sending what the
 * user enters to the App4Legal server. The form can start from one Outlook mail item, from a list
 * of selected mail items, or with no mail (optionally carrying the id of a case just created). On
 * load, a wait-window worker fetches the form's lookup JSON into LoadJsonData, writes the embedded
 * page to forms\Matter.html and navigates to it. DocumentCompleted then fills the page from the
 * mail and translates its labels. After that the page's JavaScript drives the form through
 * ScriptManager: SaveData builds the post body, and a second worker posts it, uploads attachments,
 * tags the mail items and closes the form. Two lists hold attachments: ExtAttach for files added
 * by browsing, dropping or script, and EmailAttachList for the mail's own attachments.
 */
#region Using Directives

using A4O_MailItem_Class;
using App4legal.Model.Classes;
using HtmlAgilityPack;
using Jacksonsoft;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using static OutlookAddInApp4LegalV._1._0._0.Helpers;
using IdName = App4legal.Model.Classes.IdName;
using outlook = Microsoft.Office.Interop.Outlook;
using VA = App4legal.Model.Classes.VA;

#endregion Using Directives

namespace OutlookAddInApp4LegalV._1._0._0
{
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public partial class AddLegalMatterWeb : Form
    {
        private static List<IdName> nationality = new List<IdName>();
        private static List<IdName> dataSourceShareWith1 = new List<IdName>();
        private static List<IdName> dataSourceSharecompanies = new List<IdName>();
        /// <summary>
        /// The fetched lookup JSON that the page reads through MethodScriptGetJsonData. Because the
        /// field is static, every open instance of this form shares it, and the most recent
        /// successful load overwrites it for all of them.
        /// </summary>
        private static string LoadJsonData = String.Empty;

        private jdataCase Gldata;
        /// <summary>
        /// The mail item's attachments as built by FillEmailAttach. It stays null until that method
        /// runs, so a removal request that arrives earlier throws inside RemoveFileFromEmailAttach
        /// and is swallowed.
        /// </summary>
        private List<VA> EmailAttachList = null;
        /// <summary>
        /// Win32 message for a left click in a window's non-client area. MoveWindow sends it
        /// together with HT_CAPTION so Windows handles the click as a title-bar drag.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;

        /// <summary>
        /// Used only by MoveWindow to post a fake title-bar click to this form's handle.
        /// </summary>
        [DllImportAttribute("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd,
                         int Msg, int wParam, int lParam);

        /// <summary>
        /// Releases mouse capture before the fake title-bar message is sent, so Windows can start
        /// its own move loop.
        /// </summary>
        [DllImportAttribute("user32.dll")]
        public static extern bool ReleaseCapture();

        /// <summary>
        /// Set from the last SaveData call. After a successful save, a non-empty value opens a new
        /// AddLegalMatterWeb for the created case instead of the success message box.
        /// </summary>
        private string CreateAnother = null;

        /// <summary>
        /// The complete form-encoded request body. SaveData builds it on the UI thread and
        /// WorkerMethodbtnSave_Click reads it on the worker, so it must be fully assigned before
        /// the wait window starts.
        /// </summary>
        private string dataToPostAddCaseGL = string.Empty;
        /// <summary>
        /// Holds the load response. WorkerMethodbtnSave_Click and GetAssignedMember declare locals
        /// with the same name, so they do not touch this field.
        /// </summary>
        private string jsondata = string.Empty;
        /// <summary>
        /// When non-empty, DocumentCompleted shows this value in parentheses next to the case value
        /// field.
        /// </summary>
        private string caseValueCurrency = string.Empty;
        /// <summary>
        /// The URL-encoded subject. It is kept across calls because the save worker reuses it in
        /// the OTACases JSON. SaveData assigns it only for a non-empty subject, so an empty subject
        /// sends whatever the field already held, which is empty on the first save.
        /// </summary>
        private string txtSubject = string.Empty;
        private System.Windows.Forms.Timer timer1;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        /// <summary>
        /// The single mail item this form was opened from. It is null when either of the other
        /// constructors is used, and much of DocumentCompleted and sendingfile is skipped in that
        /// case.
        /// </summary>
        public Microsoft.Office.Interop.Outlook.MailItem itemGL = null;
        /// <summary>
        /// When true, only the selected text of the mail body goes into the description; otherwise
        /// the whole body is converted.
        /// </summary>
        private bool IsContextMenu = false;
        private string body = string.Empty;
        /// <summary>
        /// Files added from outside the mail. val holds the display name and is the key used for
        /// removal; attach holds the full path that is later copied for upload.
        /// </summary>
        private List<VA> ExtAttach = new List<VA>();
        /// <summary>
        /// Checked after the load wait window returns. A non-null value closes the form and shows
        /// the text as an error box.
        /// </summary>
        private string Error = null;
        /// <summary>
        /// Case id passed by the "create another" path. When set, DocumentCompleted shows a pop-up
        /// for that case.
        /// </summary>
        private string LegalID = null;
        private List<ContactData> dataSource = new List<ContactData>();
        /// <summary>
        /// Mail items chosen in Outlook. MailItemHelper uses them to draw, save and tag those
        /// items; it is null for the other two constructors.
        /// </summary>
        private List<outlook.MailItem> MailItemsSelected = null;

        /// <summary>
        /// Bridge object assigned to ObjectForScripting, so page scripts reach these public methods
        /// through window.external. The class and its methods must stay public and COM-visible, or
        /// the WebBrowser cannot expose them. Each method either reads configuration or forwards to
        /// the owning form.
        /// </summary>
        [ComVisible(true)]
        public class ScriptManager
        {
            private AddLegalMatterWeb mForm;

            /// <summary>
            /// Stores the new API key in the XML settings file and in memory, so the change affects
            /// both later requests and later sessions.
            /// </summary>
            public void MethodScriptSetNewApiKey(string newApiKey)
            {
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", newApiKey, true);
                ThisAddIn.userKey = newApiKey;
            }

            /// <summary>
            /// Opens AddAccount modally, so the script call does not return until that dialog is
            /// closed.
            /// </summary>
            public void MethodScriptAddAccount(string jsonString, string category_Id, string type, string contactOrCompanyId)
            {
                AddAccount form = new AddAccount(jsonString, category_Id, type, contactOrCompanyId);
                form.ShowDialog();
            }

            public void MethodScriptUnAutorizedUser()
            {
                Helpers.logOutFromCurrentUser(mForm);
            }

            /// <summary>
            /// Prefixes the page's error text with this form's Name, so log entries can be traced
            /// back to this form.
            /// </summary>
            public void MethodScriptWriteLog(string error)
            {
                CLogger.WriteLog(ELogLevel.ERROR, mForm.Name + " JavaScript Error: " + error);
            }

            /// <summary>
            /// Returns the translation of txtNone for the selected language. If that translation is
            /// empty, it returns the default " None", which includes a leading space.
            /// </summary>
            public string MethodScriptNoneValue()
            {
                string noneVal = " None";
                Language lan = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
                if (!string.IsNullOrEmpty(lan.get("txtNone"))) noneVal = lan.get("txtNone");
                return noneVal;
            }

            /// <summary>
            /// Reports whatever Helpers.IsNewerVersion returns for the fixed string "7.8.1" and the
            /// server version read from the Versions file, letting the page switch behaviour by
            /// server version.
            /// </summary>
            public bool MethodScriptIsNewerVersion()
            {
                bool res = false;
                string currentversion = XMLParser.ReadTextNode(ThisAddIn.Versions, "App4legalVersion");
                if (Helpers.IsNewerVersion("7.8.1", currentversion))
                {
                    res = true;
                }
                return res;
            }

            public ScriptManager(AddLegalMatterWeb form)
            {
                mForm = form;
            }

            /// <summary>
            /// The argument is the val of an email attachment, taken from the name attribute
            /// written by FillEmailAttach.
            /// </summary>
            public void DeleteAttacItem(string e)
            {
                mForm.RemoveFileFromEmailAttach(e);
            }

            /// <summary>
            /// The argument is the val (display name) of an external file, taken from the name
            /// attribute written by DrawAttachFilesInHtml.
            /// </summary>
            public void DeleteExtAttachment(string fname)
            {
                mForm.RemoveExternalAttach(fname);
            }

            public string MethodScriptGetTranslationByLabel(string label)
            {
                return Helpers.getTranslationByLabel(label);
            }

            /// <summary>
            /// Called when the team selection changes. The form rebuilds the assignee drop-down
            /// from the server's answer before this call returns.
            /// </summary>
            public void MethodScriptGetAssignedMember(string PID)
            {
                mForm.GetAssignedMember(PID);
            }

            /// <summary>
            /// Only records the file. Unlike OpenBrowse and the drop handler, it does not redraw
            /// the list, so the page must show the entry itself.
            /// </summary>
            public void AddExtAttach(string fname, string Fpath)
            {
                mForm.SaveNewAttachFiles(fname, Fpath);
            }

            public string MethodScriptGetUrl()
            {
                return XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL");
            }

            /// <summary>
            /// Returns an empty string until a load worker in any instance has stored a response
            /// that passed checkError.
            /// </summary>
            public string MethodScriptGetJsonData()
            {
                return LoadJsonData;
            }

            /// <summary>
            /// Forwards all arguments in the same order. A script that omits the last argument
            /// passes null, which means no follow-up form opens after saving.
            /// </summary>
            public void MethodScriptSaveData(string CaseStatushtml, string txtSubjecthtml, string caseDescriptionhtml,
                string CaseTypehtml, string AssignedTeamhHtml, string AssignedMemberHtml, string FileRefHtml,
                string referredByhtml, string requestedByhtml, string RelatedContactHtml, string ContactCompanyHtml,
                string ClientNameHtml, string CaseStageHtml, string CasePriorityHtml, string ArrivalDatehtml,
                string Filedonhtml, string DueDatehtml, string RelatedCompanyhtml, string casevaluehtml, string EstimatedEfforthtml, string cbPrivateHtml, string SharedWithHtml, string CreateAnother = null)
            {
                mForm.SaveData(CaseStatushtml, txtSubjecthtml, caseDescriptionhtml, CaseTypehtml, AssignedTeamhHtml, AssignedMemberHtml, FileRefHtml, referredByhtml, requestedByhtml, RelatedContactHtml, ContactCompanyHtml, ClientNameHtml, CaseStageHtml, CasePriorityHtml, ArrivalDatehtml, Filedonhtml, DueDatehtml, RelatedCompanyhtml, casevaluehtml, EstimatedEfforthtml, cbPrivateHtml, SharedWithHtml, CreateAnother);
            }

            public string MethodScriptGetApi()
            {
                return ThisAddIn.userKey;
            }

            public void MethodScriptBrowse()
            {
                mForm.OpenBrowse();
            }

            public void MethodScriptFillEmailAttachments()
            {
                mForm.FillEmailAttach();
            }

            /// <summary>
            /// Backslashes are swapped for forward slashes so the page can build resource URLs from
            /// the path.
            /// </summary>
            public string MethodScriptGetpath()
            {
                return ThisAddIn.WebResourcePath.Replace("\\", "/");
            }

            public void MethodScriptMoveWindow()
            {
                mForm.MoveWindow();
            }
        }

        /// <summary>
        /// Used with no mail item. The email row is hidden, and a non-null legalid shows the pop-up
        /// for that case once the page loads.
        /// </summary>
        public AddLegalMatterWeb(string legalid = null)
        {
            InitializeComponent();
            this.LegalID = legalid;
        }

        public AddLegalMatterWeb(Microsoft.Office.Interop.Outlook.MailItem mailItem, bool IsAContextMenu = false)
        {
            InitializeComponent();
            this.itemGL = mailItem;
            IsContextMenu = IsAContextMenu;
        }

        public AddLegalMatterWeb(List<Microsoft.Office.Interop.Outlook.MailItem> mailItem, bool IsAContextMenu = false)
        {
            InitializeComponent();
            MailItemsSelected = mailItem;
            IsContextMenu = IsAContextMenu;
        }

        /// <summary>
        /// The order matters here. The web resources are brought up to date first, and
        /// ObjectForScripting is set before the worker navigates, so the page finds window.external
        /// as soon as its scripts run. panel1 is sent behind the browser so the HTML form is
        /// visible; it only comes forward during a drag.
        /// </summary>
        private void AddLegalMatterHtml_Load(object sender, EventArgs e)
        {
            if (!ThisAddIn.newResourcesFolderExists)
            {
                UpdateWebResourceDirectory();
            }
            panel1.SendToBack();
            webBrowser1.ObjectForScripting = new ScriptManager(this);
            Helpers.checkLicenceRequest(true);
            // The worker fetches the lookup data and starts navigation. Error is checked only
            // after this call returns.
            Jacksonsoft.WaitWindow.Show(WorkerMethodGetAddLegalMatter_Data, "Please wait.....");
            if (Error != null)
            {
                // The form is closed before the message box appears, so the error box is the only
                // window left.
                this.Close();
                OTAMessageBoxWebForm f = new OTAMessageBoxWebForm(Error, MessageTypeEnum.error);
                f.Show();
            }
        }

        /// <summary>
        /// Runs after the page finishes loading and fills it in: mail subject and body, attachment
        /// lists, hidden rows, version-dependent fields, clear icons, translations and the drag
        /// hook. Every element lookup is by id, so renaming an id in Matter.html silently turns off
        /// that step.
        /// </summary>
        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (ThisAddIn.BlockUserAction)
            {
                // While user actions are blocked, the save button is disabled so the page cannot
                // submit.
                HtmlElement submit11 = webBrowser1.Document.GetElementById("edit-issue-submit");
                if (submit11 != null)
                {
                    submit11.Enabled = false;
                }
            }

            HtmlElement close = webBrowser1.Document.GetElementById("edit-issue-Cancel");
            if (close != null)
            {
                // The page's Cancel button closes this WinForms form directly instead of going
                // through script.
                close.AttachEventHandler("onclick", (se, ar) => { this.Close(); });
            }

            if (itemGL != null)
            {
                if (itemGL.Subject != null)
                {
                    HtmlElement ctx = webBrowser1.Document.GetElementById("Subject");

                    if (ctx != null)
                    {
                        // The subject is trimmed before it goes into the Subject input, e.g. "
                        // Lease review " becomes "Lease review".
                        string msgsub = itemGL.Subject.Trim();
                        ctx.SetAttribute("value", msgsub);
                    }
                }
                if (itemGL.Body != null && !itemGL.Body.Trim().Equals(""))
                {
                    HtmlElement ctx = webBrowser1.Document.GetElementById("description");

                    if (ctx != null)
                    {
                        // When opened from the context menu, only the selected part of the body is
                        // used; otherwise the full body goes through ConvertingHtmlBodyView with
                        // false as its second argument.
                        if (IsContextMenu)
                        {
                            body = GetSelectedTextFromEmailBody(itemGL);
                        }
                        else
                        {
                            body = ConvertingHtmlBodyView(itemGL, false);
                        }
                    }

                    ctx.InnerText = body;
                }
            }

            if (itemGL != null)
            {
                // The mail's attachments are copied and listed. The label next to them then shows
                // the mail's file name in parentheses, e.g. "(Lease review)".
                this.FillEmailAttach();
                HtmlElement ctx = webBrowser1.Document.GetElementById("lblAttachName");
                if (ctx != null)
                {
                    String validFileName = getValidFileName(itemGL);
                    ctx.InnerText = "(" + validFileName + ")";
                }
            }

            if (itemGL == null)
            {
                // With no single mail item there is nothing to attach, so the whole email row is
                // hidden.
                HtmlElement emailRow = webBrowser1.Document.GetElementById("r-email");
                if (emailRow != null)
                {
                    emailRow.Style = "display:none;";
                }
            }

            // Draws the selected mail items into the page. This helper is called whether
            // MailItemsSelected is null or not.
            MailItemHelper.drawMailItemInScreen(MailItemsSelected, webBrowser1);
            HtmlElement ctxt = webBrowser1.Document.GetElementById("smallCaseValue");
            if (!string.IsNullOrEmpty(caseValueCurrency))
            {
                if (ctxt != null)
                {
                    ctxt.InnerText = "(" + caseValueCurrency + ")";
                }
            }

            string currentversion = XMLParser.ReadTextNode(ThisAddIn.Versions, "App4legalVersion");
            // Hides the case status block when Helpers.IsNewerVersion("6.0", server version) is
            // true. The status value is then not read from the page and the post may omit it.
            if (Helpers.IsNewerVersion("6.0", currentversion))
            {
                HtmlElement ctx = webBrowser1.Document.GetElementById("CaseStatusDiv");
                if (ctx != null)
                {
                    ctx.Style = "display:none;";
                }
            }

            if (LegalID != null)
            {
                Helpers.ShowPopUPMsg(webBrowser1, "legal", LegalID);
            }
            // Hooks up the clear icon of each select field through the page's Clearselect2
            // routine, one call per field. A new select field that needs a clear icon needs its
            // own call here.
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_CaseType", "CaseType");
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_ClientName", "ClientName");
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_AssignedMember", "AssignedMember");
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_CaseStage", "CaseStage");
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_ReferredBy", "ReferredBy");
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_RequestedBy", "RequestedBy");
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_RelatedContact", "RelatedContact");
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_RelatedCompany", "RelatedCompany");

            // Labels are translated only after the page exists, because every label is found by
            // element id.
            initializelb();

            this.ResizeForm();
            // A drag over the page brings the transparent panel1 to the front, so the drop lands
            // in panel1_DragDrop, where the files are added to ExtAttach.
            webBrowser1.Document.Body.DragOver += new HtmlElementEventHandler(WebBrowser_DragOver);
        }

        /// <summary>
        /// Lets the user pick several files and adds each as a pair of name without folder and full
        /// path. The same file picked twice is added twice. A failure on one file is skipped, and
        /// the list is redrawn even when the dialog is cancelled.
        /// </summary>
        public void OpenBrowse()
        {
            opf.FileName = "";
            DialogResult result = opf.ShowDialog();
            if (result == DialogResult.OK)
            {
                for (int i = 0; i < opf.FileNames.Length; i++)
                {
                    try
                    {
                        ExtAttach.Add(new VA { val = opf.SafeFileNames[i], attach = opf.FileNames[i] });
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            DrawAttachFilesInHtml();
        }

        /// <summary>
        /// Rebuilds the whole external-attachment list from ExtAttach on every call. The name is
        /// HTML-encoded for display and attribute-encoded for the name attribute, e.g.
        /// "a&amp;b.pdf" is shown as "a&amp;amp;b.pdf". RemoveElem later sends the name attribute
        /// back as the removal key.
        /// </summary>
        public void DrawAttachFilesInHtml()
        {
            HtmlElement ctxUploadAttachlist = webBrowser1.Document.GetElementById("UploadAttachlist");
            string HtmlData = string.Empty;
            foreach (VA v in ExtAttach)
            {
                HtmlData += "<li>" + HttpUtility.HtmlEncode(v.val) + "<img class=\"removeIcon\" src=\"" + removeIconSource() + "\" title=\"Remove attachment\" name=\"" + HttpUtility.HtmlAttributeEncode(v.val) + "\" onclick=\"RemoveElem(this);\"></li>";
            }

            if (ctxUploadAttachlist != null)
            {
                ctxUploadAttachlist.InnerHtml = "<ul id=\"mylist\" style=\"padding-top:5px;\">" + HtmlData + "</ul>";
            }
        }

        public void SaveNewAttachFiles(string filename, string filePath)
        {
            ExtAttach.Add(new VA { val = filename, attach = filePath });
        }

        /// <summary>
        /// Posts the chosen team id to the users autocomplete endpoint and replaces
        /// AssignedMemberDiv with a new labelled select. The select starts with an empty "--"
        /// option, followed by one option per member with the id as value and "first last" as text;
        /// e.g. id 5, Ann, Lee gives &lt;option value="5"&gt;Ann Lee&lt;/option&gt;. An empty id
        /// leaves the current select unchanged. A server error shows a message box, and any
        /// exception is only logged.
        /// </summary>
        public void GetAssignedMember(string providergroupid)
        {
            Language lan = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
            CLogger.WriteLog(ELogLevel.INFO, "cmbProviderGroups_SelectedIndexChanged (LitigationCase Form) - Begin");
            HtmlElement ctx = webBrowser1.Document.GetElementById("AssignedMemberDiv");
            try
            {
                if (!string.IsNullOrEmpty(providergroupid))
                {
                    JavaScriptSerializer objserializer = new JavaScriptSerializer();
                    string result = string.Empty;
                    string post = "&isOutlookAddIn=1&litigationFlag=litigation&provider_group_id=" + providergroupid;

                    result = Web.sendRequestToPostData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL") + "modules/api/auth_users/autocomplete", post);

                    errors error = objserializer.Deserialize<errors>(result);

                    // An empty error string marks success. Any other value is shown to the user
                    // and the drop-down is not rebuilt.
                    if (error.error == "")
                    {
                        string jsondata = Web.serializeJson(result);
                        getProviderGroups pg = objserializer.Deserialize<getProviderGroups>(jsondata);
                        List<IdName> provider_groups = new List<IdName>();
                        if (ctx != null)
                        {
                            string select = "<label for=\"AssignedMember\">" + lan.get("assignee") + "</label>" + Environment.NewLine + "<select id=\"AssignedMember\">";
                            select = select + "<option value=\"\" selected>--</option>";
                            foreach (var ai in pg.data)
                            {
                                string name = ai.firstName + " " + ai.lastName;
                                select += "<option value=\"" + HttpUtility.HtmlAttributeEncode(Convert.ToString(ai.id)) + "\">" + HttpUtility.HtmlEncode(name) + "</option>";
                            }

                            // The replacement HTML includes a new clear_AssignedMember icon with
                            // src '#', because setting InnerHtml discards the old icon element
                            // along with the old select.
                            ctx.InnerHtml = select + "</select><img id='clear_AssignedMember' src='#' alt='' style='cursor: pointer;position: relative;top: -8px;'/>";
                        }
                    }
                    else
                    {
                        var f = new OTAMessageBoxWebForm(error.error, MessageTypeEnum.error);
                        f.Show();
                        CLogger.WriteLog(ELogLevel.INFO, "data.status doesn't have a value - cmbProviderGroups_SelectedIndexChanged (LitigationCase Form) ");
                    }
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "cmbProviderGroups_SelectedIndexChanged (LitigationCase Form) - Exception:" + ex.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "cmbProviderGroups_SelectedIndexChanged (LitigationCase Form) - End");
        }

        /// <summary>
        /// Removes external files whose display name equals val. Two files with the same name from
        /// different folders share one key. Any exception here is swallowed, so the caller gets no
        /// sign of failure.
        /// </summary>
        public void RemoveExternalAttach(string val)
        {
            try
            {
                var itemToRemove = ExtAttach.Where(r => r.val == val);
                foreach (var v in itemToRemove)
                {
                    ExtAttach.Remove(v);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Single throws when no entry or more than one entry has that val, or when the list is
        /// still null. The exception is swallowed and the list is left unchanged.
        /// </summary>
        public void RemoveFileFromEmailAttach(string val)
        {
            try
            {
                VA itemToRemove = EmailAttachList.Single(r => r.val == val);
                EmailAttachList.Remove(itemToRemove);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Wait-window worker that loads the form. The new web app gets its data with a GET from
        /// cases/add_legal_matter; the older one gets it with a POST to cases/load_data, flagged as
        /// a corporate case. It touches the form only through Invoke. Connection failures and
        /// server errors end it early; otherwise it stores the JSON and then loads the page.
        /// </summary>
        private void WorkerMethodGetAddLegalMatter_Data(object sender, WaitWindowEventArgs e)
        {
            try
            {
                string post = string.Empty;
                if (ThisAddIn.IsNewWebApp)
                {
                    jsondata = Web.sendRequestToGETtData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL") + "modules/api/cases/add_legal_matter");


                    // Connection failures come back as message text inside the response string, so
                    // they are detected by substring. The wait window is cancelled, the form
                    // closed and a connection-error form shown. Setting TopMost on and then off
                    // brings that form to the front without keeping it above other windows.
                    if (jsondata.Contains("The remote name could not be resolved") || jsondata.Contains("Unable to connect to the remote server"))
                    {
                        e.Window.Cancel();
                        this.Invoke(new Action(() =>
                        {
                            this.Close();
                            ConnErrorForm err = new ConnErrorForm();
                            err.Show();
                            err.TopMost = true;
                            err.TopMost = false;
                        }));
                        return;
                    }
                }
                else
                {
                    post = "&isOutlookAddIn=1&litigationFlag=corporate";
                    jsondata = Web.sendRequestToPostData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL") + "modules/api/cases/load_data", post);

                    if (jsondata.Contains("The remote name could not be resolved") || jsondata.Contains("Unable to connect to the remote server"))
                    {
                        e.Window.Cancel();
                        this.Invoke(new Action(() =>
                        {
                            this.Close();
                            ConnErrorForm err = new ConnErrorForm();
                            err.Show();
                            err.TopMost = true;
                            err.TopMost = false;
                        }));
                        return;
                    }


                }




                // checkError handles a server-reported error itself and returns true, in which
                // case the page is never loaded.
                if (checkError(jsondata, this, e)) { return; }
                LoadJsonData = jsondata;
            }
            catch (Exception ex)
            {
                // An exception in the fetch is only logged. Execution falls through, so the page
                // is still written and loaded, and its script then reads whatever LoadJsonData
                // already holds.
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR:  (AddLegalMatterWEb Form) -ERROR MESSAGE:" + Environment.NewLine + ex.Message.ToString() + Environment.NewLine);
            }
            try
            {
                string html = OutlookAddInApp4LegalV._1._0._0.Properties.Resources.Addlegalmater;

                // The embedded HTML is written to disk on every load, overwriting any earlier
                // Matter.html, so relative links to the web resources resolve from the forms
                // folder.
                File.WriteAllText(ThisAddIn.WebResourcePath + @"\forms\Matter.html", html);
                // Navigation has to run on the UI thread, so it is marshalled through Invoke from
                // the worker.
                this.Invoke(new Action(() => webBrowser1.Navigate(ThisAddIn.WebResourcePath + @"\forms\Matter.html")));
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR:  (AddLegalMatterWEb Form) -Matter.htm -ERROR MESSAGE:" + Environment.NewLine + ex.Message.ToString() + Environment.NewLine);
            }
            return;
        }

        /// <summary>
        /// Copies the mail's attachments to the temporary folder and lists them in the page. Each
        /// entry shows its attach value as text and carries its val as the removal key, the reverse
        /// of the external list. With no attachments, the checkbox for including email attachments
        /// is hidden. A null itemGL or any other failure is swallowed.
        /// </summary>
        private void FillEmailAttach()
        {
            try
            {
                AddEmailAttachToTempDir(itemGL);

                EmailAttachList = AttachGetListOfDisPlayNameAndFileName(itemGL);

                if (EmailAttachList.Count > 0)
                {
                    HtmlElement ctxEmailAttachlist = webBrowser1.Document.GetElementById("listAttach");
                    string HtmlData = string.Empty;
                    HtmlData = "<ul style=\"padding-top:5px;\" id=\"EmailAttachList\">";
                    if (ctxEmailAttachlist != null)
                    {
                        foreach (VA v in EmailAttachList)
                        {
                            HtmlData += "<li>" + HttpUtility.HtmlEncode(v.attach) + "<img class=\"removeIcon\" src=\"" + removeIconSource() + "\" title=\"Remove attachment\" name=\"" + HttpUtility.HtmlAttributeEncode(v.val) + "\" onclick=\"RemoveEmailAttach(this); \"></li>";
                        }
                        ctxEmailAttachlist.InnerHtml = HtmlData + "</ul>";
                    }
                }
                else
                {
                    //hide select attach Email cb
                    HtmlElement ctxcbOne = webBrowser1.Document.GetElementById("lblcbOne");
                    if (ctxcbOne != null)
                        ctxcbOne.Style = "display:none;";
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Turns the page's field values into one form-encoded body. Each non-null value becomes a
        /// "&amp;key=value" fragment. Only the subject and description are URL-encoded; the other
        /// values are sent exactly as the page supplied them. A missing API key opens the setup
        /// form instead of saving. Any exception shows a generic error and is logged.
        /// </summary>
        public void SaveData(string CaseStatushtml, string txtSubjecthtml, string caseDescriptionhtml,
                string CaseTypehtml, string AssignedTeamhHtml, string AssignedMemberHtml, string FileRefHtml,
                string referredByhtml, string requestedByhtml, string RelatedContactHtml, string ContactCompanyHtml,
                string ClientNameHtml, string CaseStageHtml, string CasePriorityHtml, string ArrivalDatehtml,
                string Filedonhtml, string DueDatehtml, string RelatedCompanyhtml, string casevaluehtml, string EstimatedEfforthtml, string cbPrivateHtml, string SharedWithHtml, string CreateAnotherVal)
        {
            CLogger.WriteLog(ELogLevel.INFO, "SaveData() (AddLegalMatterWEb Form) - begin");
            try
            {
                this.CreateAnother = CreateAnotherVal;
                string caseStatus = string.Empty;
                string caseDescription = string.Empty;
                string caseType = string.Empty;
                string providegroup = string.Empty;
                string asignedto = string.Empty;
                string FileRef = string.Empty;
                string ReferredBy = string.Empty;
                string RequestedBy = string.Empty;
                string caseContactId = string.Empty;
                string clientType = string.Empty;
                string contactCompanyId = string.Empty;
                string caseStage = string.Empty;
                string casePriority = string.Empty;
                string caseArrivalDate = string.Empty;
                string caseArrivalDateFile = string.Empty;
                string caseDue = string.Empty;
                string caseCompanyId = string.Empty;
                string caseValue = string.Empty;
                string TimeSelectorEstEffort = string.Empty;
                string Private = string.Empty;
                string SharedWith = string.Empty;

                if (CaseStatushtml != null)
                    caseStatus = "&case_status_id=" + CaseStatushtml;
                if (!string.IsNullOrEmpty(txtSubjecthtml))
                    txtSubject = System.Web.HttpUtility.UrlEncode(txtSubjecthtml);
                if (caseDescriptionhtml != null)
                    caseDescription = "&description=" + System.Web.HttpUtility.UrlEncode(caseDescriptionhtml);
                if (CaseTypehtml != null)
                    caseType = "&case_type_id=" + CaseTypehtml;
                if (AssignedTeamhHtml != null)
                    providegroup = "&provider_group_id=" + AssignedTeamhHtml;
                if (AssignedMemberHtml != null)
                    asignedto = "&assignedTo=" + AssignedMemberHtml;
                if (FileRefHtml != null)
                    FileRef = "&internalReference=" + FileRefHtml;
                if (referredByhtml != null)
                    ReferredBy = "&referredBy=" + referredByhtml;
                if (requestedByhtml != null)
                    RequestedBy = "&requestedBy=" + requestedByhtml;
                if (RelatedContactHtml != null)
                    caseContactId = "&caseContactId=" + RelatedContactHtml;
                if (ContactCompanyHtml != null)
                    clientType = "&clientType=" + ContactCompanyHtml;
                if (ClientNameHtml != null)
                    contactCompanyId = "&contact_company_id=" + ClientNameHtml;
                if (CaseStageHtml != null)
                    caseStage = "&legal_case_stage_id=" + CaseStageHtml;
                // Priority is lowercased before it is sent, e.g. "High" becomes "&priority=high".
                if (CasePriorityHtml != null)
                    casePriority = "&priority=" + CasePriorityHtml.ToLower();
                if (ArrivalDatehtml != null)
                    caseArrivalDate = "&caseArrivalDate=" + ArrivalDatehtml;
                if (Filedonhtml != null)
                    caseArrivalDateFile = "&arrivalDate=" + Filedonhtml;
                if (DueDatehtml != null)
                    caseDue = "&dueDate=" + DueDatehtml;
                if (RelatedCompanyhtml != null)
                    caseCompanyId = "&caseCompanyId=" + RelatedCompanyhtml;
                if (casevaluehtml != null)
                    caseValue = "&caseValue=" + casevaluehtml;
                if (EstimatedEfforthtml != null)
                    TimeSelectorEstEffort = "&estimatedEffort=" + EstimatedEfforthtml;

                #region "New Add Case"

                if (!ThisAddIn.userKey.Equals(""))
                {
                    string sharewith = string.Empty;
                    if (!string.IsNullOrEmpty(SharedWithHtml))
                    {
                        // Each comma-separated id becomes an indexed watcher entry, e.g. "1,7"
                        // becomes
                        // "&Legal_Case_Watchers_Users[0]=1&Legal_Case_Watchers_Users[1]=7".
                        for (int i = 0; i < SharedWithHtml.Split(',').Length; i++)
                        {
                            sharewith += "&Legal_Case_Watchers_Users[" + i + "]=" + SharedWithHtml.Split(',')[i];
                        }
                    }
                    if (!string.IsNullOrEmpty(cbPrivateHtml))
                    {
                        // "&private=yes" is sent only when the private box reads "true" and at
                        // least one user is shared. A private matter shared with nobody is posted
                        // without the private flag.
                        if (cbPrivateHtml.ToLower() == "true")
                        {
                            if (!string.IsNullOrEmpty(SharedWithHtml))
                            {
                                Private = "&private=yes";
                                for (int i = 0; i < SharedWithHtml.Split(',').Length; i++)
                                {
                                    sharewith += "&Legal_Case_Watchers_Users[" + i + "]=" + SharedWithHtml.Split(',')[i];
                                }
                            }
                        }
                    }
                    dataToPostAddCaseGL = "";
                    // Only the older web app gets the channel and corporate-flag prefix. Both
                    // versions always send the fixed lawSuit, externalizeLawyers and archived
                    // values of "no".
                    if (!ThisAddIn.IsNewWebApp)
                        dataToPostAddCaseGL = "channel=outlook&litigationFlag=corporate&";
                    dataToPostAddCaseGL += "subject=" + txtSubject + caseDescription + caseStatus + caseType + providegroup + casePriority + "&lawSuit=no&externalizeLawyers=no&archived=no" + caseStage + asignedto + caseArrivalDate + caseArrivalDateFile + Private + sharewith + FileRef + caseDue + ReferredBy + RequestedBy + TimeSelectorEstEffort + clientType + contactCompanyId + caseValue + caseCompanyId + caseContactId;

                    // Saving continues in WorkerMethodbtnSave_Click, which reads the body just
                    // stored in dataToPostAddCaseGL.
                    Jacksonsoft.WaitWindow.Show(WorkerMethodbtnSave_Click, "Please wait.....");
                }
                else
                {
                    SetupWebForm form = new SetupWebForm();
                    form.Show();
                }

                #endregion "New Add Case"
            }
            catch (Exception ex)
            {
                Language lan = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
                OTAMessageBoxWebForm f = new OTAMessageBoxWebForm(lan.get("Alert_Something_went_wrong_please_tryagain"), MessageTypeEnum.error);
                f.Show();
                CLogger.WriteLog(ELogLevel.ERROR, "SaveData() (AddLegalMatterWEb Form) - Exception:" + ex.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "SaveData() (AddLegalMatterWEb Form) - End");
        }

        /// <summary>
        /// Posts the built body to cases/add_legal_matter for the new web app or to cases/add for
        /// the older one. On success it uploads files, records the case on the mail items and
        /// closes the form. On failure it shows one numbered message per field error returned by
        /// the server.
        /// </summary>
        private void WorkerMethodbtnSave_Click(object sender, WaitWindowEventArgs e)
        {
            string jsondata = String.Empty;

            if (ThisAddIn.IsNewWebApp)
                jsondata = Web.sendRequestToPostData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL") + "modules/api/cases/add_legal_matter", dataToPostAddCaseGL);
            else
                jsondata = Web.sendRequestToPostData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL") + "modules/api/cases/add", dataToPostAddCaseGL);

            var serializer = new JavaScriptSerializer();

            errorsSave error = serializer.Deserialize<errorsSave>(jsondata);

            if (error.error.ToString().Length == 0)
            {
                string data = Web.serializeJson(jsondata);
                // The reply is passed through Web.serializeJson before being read as addedCase,
                // which supplies case_id for the upload and the links below.
                addedCase cid = serializer.Deserialize<addedCase>(data);

                SetOTJMailIcon(itemGL);
                #region Send Attachments
                sendingfile(cid.data.case_id);
                #endregion Send Attachments

                // Builds the OTACases record by hand. The first character of case_id is dropped
                // for the id, edit URL and name, e.g. "X17" gives "17". txtSubject is inserted
                // still URL-encoded, so "Lease review" appears as "Lease+review".
                string url = "{\"id\": \"" + cid.data.case_id.Substring(1) + "\",\"subject\":\"" + txtSubject + "\",\"url\":\"" + XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL") + "cases/edit/" + cid.data.case_id.Substring(1) + "\",\"name\":\"" + cid.data.case_id.Substring(1) + ":" + txtSubject + "\",\"type\":\"LegalMatter\"}";
                Helpers.AddUserProperty(itemGL, "OTACases", url);
                // Tagging the mail items and opening new forms must happen on the UI thread. The
                // full case_id, with its first character, is what the "create another" form
                // receives.
                this.Invoke(new Action(() =>
                {
                    MailItemHelper.tagSelectedMailItems(MailItemsSelected, webBrowser1);
                    MailItemHelper.AddUserPropertyForSelectedEmails(MailItemsSelected, url, webBrowser1);
                    if (!string.IsNullOrEmpty(CreateAnother))
                    {
                        AddLegalMatterWeb form = new AddLegalMatterWeb(cid.data.case_id);
                        form.Show();
                        form.TopMost = true;
                        form.TopMost = false;
                    }
                    else
                    {
                        Language lan = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
                        OTAMessageBoxWebForm f = new OTAMessageBoxWebForm(lan.get("Alert_New_Case_added_successfully_LegalMatter"), MessageTypeEnum.success, FormNameEnum.legal, cid.data.case_id);
                        f.Show();
                        f.TopMost = true;
                        f.TopMost = false;
                    }
                    this.Close();
                }));
            }
            else
            {
                // The error member is read as a JSON object. Each property is wrapped in braces so
                // it can be deserialized into a one-entry dictionary, giving its key and its
                // message.
                dynamic data = JsonConvert.DeserializeObject(jsondata);
                JObject errorEntries = data["error"];
                int i = 0;
                foreach (JToken errorEntry in errorEntries.Children())
                {
                    string entryJson = "{" + errorEntry.ToString() + "}";
                    var newVal = serializer.Deserialize<Dictionary<string, object>>(entryJson);
                    foreach (string k in newVal.Keys)
                    {
                        i++;
                        // Copies the counter so each thread's closure keeps its own number. For
                        // {"subject":"required","dueDate":"invalid"} the boxes read "1.   subject
                        // : required" and "2.   dueDate : invalid".
                        int number = i;

                        // Each message box runs its own message loop on a new STA thread, so it
                        // stays open after this worker thread ends.
                        System.Threading.Thread newThread = new System.Threading.Thread(delegate ()
                        {
                            using (OTAMessageBoxWebForm form = new OTAMessageBoxWebForm(number.ToString() + ".   " + k + " : " + newVal[k], MessageTypeEnum.error))
                                System.Windows.Forms.Application.Run(form);
                        });
                        newThread.SetApartmentState(System.Threading.ApartmentState.STA);
                        newThread.Start();
                    }
                }
                CLogger.WriteLog(ELogLevel.INFO, "AddLegalMatterWeb.cs -WorkerMethodbtnSave_Click - DeserializeObject - casesAdd");
            }
        }

        /// <summary>
        /// Collects every file to upload in the temporary attachments folder, then posts that
        /// folder to cases/attachment_add with the case id minus its first character. The page
        /// checkboxes and the Outlook objects are read inside Invoke on the UI thread; the upload
        /// itself runs on the calling worker thread.
        /// </summary>
        public void sendingfile(String cid)
        {
            string result = string.Empty;
            //如果有文件上传
            string filedir = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "AttachmentsTemporaryDirectoryPath");

            this.Invoke(new Action(() =>
            {
                HtmlElement emailAttachmentsCheckBox = webBrowser1.Document?.GetElementById("cbOne");
                HtmlElement includeEmailCheckBox = webBrowser1.Document?.GetElementById("cbTwo");
                HtmlElement listAttach = webBrowser1.Document?.GetElementById("listAttach");

                // Files are deleted before anything is saved for this case; calling it later would
                // remove the files just written.
                MailItemHelper.DeleteFilesInTempDirectory();

                try
                {
                    if (itemGL != null)
                    {
                        if (includeEmailCheckBox != null)
                        {
                            // Checkbox state is read from the "checked" attribute as a string, so
                            // only the text "true" in any letter case counts as ticked. cbTwo
                            // saves the mail itself as an attachment.
                            if (includeEmailCheckBox.GetAttribute("checked").ToLower() == "true")
                            {
                                DateTime saveEmailasAttachFileTime = itemGL.ReceivedTime;
                                Helpers.SaveEmailAsAttachmentWeb(itemGL);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    OTAMessageBoxWebForm f = new OTAMessageBoxWebForm("SaveAS Mail Error:" + ex.Message, MessageTypeEnum.error);
                    f.Show();
                }

                try
                {
                    string[] attachmentsToSend = System.IO.Directory.GetFiles(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "AttachmentsTemporaryDirectoryPath"));
                }
                catch (Exception noFiles)
                {
                    OTAMessageBoxWebForm f = new OTAMessageBoxWebForm("Error[attachmentsToSend] : " + noFiles, MessageTypeEnum.error);
                    f.Show();
                }
                if (emailAttachmentsCheckBox != null)
                {
                    // cbOne copies the mail's own attachments, using whatever entries are left in
                    // EmailAttachList after removals.
                    if (emailAttachmentsCheckBox.GetAttribute("checked").ToLower() == "true")
                    {
                        SaveEmailAttachInTemporaryFileWeb(EmailAttachList, itemGL);
                    }
                }
                // External files and the selected mail items are always saved, whatever the
                // checkboxes say.
                SaveExternalAttachmentsWeb(ExtAttach);

                MailItemHelper.SaveSelectedMailItems(webBrowser1, MailItemsSelected);
            }));

            try
            {
                string[] fList = System.IO.Directory.GetFiles(ThisAddIn.pathTemporaryDirectory);
                string cidNew = cid.Remove(0, 1);
                // The upload sends the whole folder named by AttachmentsTemporaryDirectoryPath. A
                // failure is logged and shown as a generic error, but the case itself has already
                // been created.
                result = Web.sentRequestToPostFormDataANDMultipleFiles(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL") + "modules/api/cases/attachment_add", filedir, "legal_case_id=" + cidNew);
            }
            catch (Exception ex)
            {
                Language lan = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
                CLogger.WriteLog(ELogLevel.ERROR, ex.Message);
                OTAMessageBoxWebForm f = new OTAMessageBoxWebForm(lan.get("Alert_Something_went_wrong_refer__logs_details"), MessageTypeEnum.error);

                f.Show();
            }
        }

        private void AddLegalMatterWeb_Shown(object sender, EventArgs e)
        {
            this.ResizeForm();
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
        /// Ends a drag over the overlay. panel1 goes back behind the browser, each dropped file is
        /// added as a name and full-path pair, and each dropped folder raises its own modal warning
        /// and is skipped. Dropping "C:\docs\a.pdf" together with one folder adds a.pdf and shows
        /// one warning, and the list is then redrawn.
        /// </summary>
        private void panel1_DragDrop(object sender, DragEventArgs e)
        {
            panel1.SendToBack();
            string[] DropPath = (string[])e.Data.GetData(DataFormats.FileDrop, false);
            for (int i = 0; i < DropPath.Length; i++)
            {
                FileAttributes attr = File.GetAttributes(Path.GetFullPath(DropPath[i]));
                if (!((attr & FileAttributes.Directory) == FileAttributes.Directory))
                {
                    ExtAttach.Add(new VA { val = Path.GetFileName(DropPath[i]), attach = Path.GetFullPath(DropPath[i]) });
                }
                else
                {
                    Language lan = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
                    OTAMessageBoxWebForm f = new OTAMessageBoxWebForm(lan.get("Alert_Folders_not_allowed"), MessageTypeEnum.warning);
                    f.ShowDialog();
                }
            }
            DrawAttachFilesInHtml();
        }

        /// <summary>
        /// Only file drops are accepted; any other data shows the no-drop cursor.
        /// </summary>
        private void panel1_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.All;
            else
                e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Leaving the overlay without dropping puts the browser back in front, so the form can be
        /// clicked again.
        /// </summary>
        private void panel1_DragLeave(object sender, EventArgs e)
        {
            panel1.SendToBack();
        }

        private void panel1_MouseLeave(object sender, EventArgs e)
        {
            panel1.SendToBack();
        }

        private void WebBrowser_DragOver(object sender, HtmlElementEventArgs e)
        {
            panel1.BringToFront();
        }

        private string DrawHtmlFirstPart()
        {
            string data = "<!DOCTYPE html>" + Environment.NewLine +
                 "<html>" + Environment.NewLine +
                 "<head>" + Environment.NewLine +
                 "<meta charset=\"UTF-8\">" + Environment.NewLine +
                 "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=11;IE=10;IE=9;IE=Edge\" />" + Environment.NewLine +
                 "<script src=\"" + ThisAddIn.WebResourcePath + "/js/apiRequests.js\"></script >" + Environment.NewLine +
                 "<script src=\"" + ThisAddIn.WebResourcePath + "/js/globalFunc.js\"></script >" + Environment.NewLine +
                 "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/jquery.min.js\"></script>" + Environment.NewLine +
                 "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/aui.min.js\"></script >" + Environment.NewLine +
                 "<link rel=\"stylesheet\" href=\"" + ThisAddIn.WebResourcePath + "/css/FormStyle.css\" >" + Environment.NewLine +
                 "<link rel=\"stylesheet\" href=\"" + ThisAddIn.WebResourcePath + "/css/SwitchStyle.css\" >" + Environment.NewLine +
                 "<link rel=\"stylesheet\" href=\"" + ThisAddIn.WebResourcePath + "/css/AddLegalMatterStyle.css\" >" + Environment.NewLine +
                 "<link rel=\"stylesheet\" href=\"" + ThisAddIn.WebResourcePath + "/aui/css/aui.min.css\">" + Environment.NewLine +
                 "<link rel=\"stylesheet\" href=\"" + ThisAddIn.WebResourcePath + "/aui/css/aui-experimental.min.css\">" + Environment.NewLine +
                 "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/aui-experimental.min.js\"></script >" + Environment.NewLine +
                 "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/aui-soy.min.js\"></script>" + Environment.NewLine +
                 "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/jquery-ui.js\"></script >" + Environment.NewLine +
                 "<link rel=\"stylesheet\" href=\"" + ThisAddIn.WebResourcePath + "/aui/css/jquery-ui.css\" >" + Environment.NewLine +
                 "<style>#ArrivalDate{background: url('" + ThisAddIn.WebResourcePath + "/aui/images/calendar16.png') right center no-repeat;background-position-x: 98%;cursor:pointer;}" + Environment.NewLine +
                 "#Filedon{background: url('" + ThisAddIn.WebResourcePath + "/aui/images/calendar16.png') right center no-repeat;background-position-x: 98%;cursor:pointer;}" + Environment.NewLine +
                 "#DueDate{background: url('" + ThisAddIn.WebResourcePath + "/aui/images/calendar16.png') right center no-repeat;background-position-x: 98%;cursor:pointer;} " + Environment.NewLine +
                 "#DialogBrowse{background: url('" + ThisAddIn.WebResourcePath + "/aui/images/DropImage.png');cursor:pointer;}" + Environment.NewLine +
                 "</style>";

            data = data.Replace("\\", "/");
            return data;
        }

        /// <summary>
        /// F5 turns off the browser shortcuts so it cannot reload Matter.html and lose what was
        /// typed. Any other key turns them back on, keeping copy, paste and similar keys working.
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

        /// <summary>
        /// Sets each label's text from the selected language by element id, skipping any id the
        /// page lacks, and calls the page's setPlaceHolder and setAutoCompleteHint functions. An
        /// exception in any label step is logged and skips every later label. The hint call has its
        /// own try, so its failure is logged separately.
        /// </summary>
        public void initializelb()
        {
            try
            {
                Language lan = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));

                HtmlElement headerTitle = webBrowser1.Document.GetElementById("HeaderTitle");
                if (headerTitle != null) headerTitle.InnerText = lan.get("add_matter_case");

                HtmlElement Subject = webBrowser1.Document.GetElementById("lblSubject");
                if (Subject != null) Subject.InnerText = lan.get("labelMatterTitle");

                HtmlElement morelbl = webBrowser1.Document.GetElementById("lblmore");
                if (morelbl != null) morelbl.InnerText = lan.get("more");

                HtmlElement Description = webBrowser1.Document.GetElementById("lblDescription");
                if (Description != null) Description.InnerText = lan.get("labelMatterDescription");

                HtmlElement Status = webBrowser1.Document.GetElementById("lblCaseStatus");
                if (Status != null) Status.InnerText = lan.get("case_status");

                HtmlElement Type = webBrowser1.Document.GetElementById("lblCaseType");
                if (Type != null) Type.InnerText = lan.get("case_type");

                HtmlElement Client = webBrowser1.Document.GetElementById("lblClientName");
                if (Client != null) Client.InnerText = lan.get("client_name");

                HtmlElement Team = webBrowser1.Document.GetElementById("lblAssignedTeam");
                if (Team != null) Team.InnerText = lan.get("provider_group");

                HtmlElement Member = webBrowser1.Document.GetElementById("lblAssignedMember");
                if (Member != null) Member.InnerText = lan.get("assignee");

                HtmlElement AD = webBrowser1.Document.GetElementById("lblArrivalDate");
                if (AD != null) AD.InnerText = lan.get("arrival_date");

                HtmlElement FU = webBrowser1.Document.GetElementById("lblFiledon");
                if (FU != null) FU.InnerText = lan.get("filed_on");

                HtmlElement DD = webBrowser1.Document.GetElementById("lblDueDate");
                if (DD != null) DD.InnerText = lan.get("due_date");

                HtmlElement Priority = webBrowser1.Document.GetElementById("lblCasePriority");
                if (Priority != null) Priority.InnerText = lan.get("case_priority");

                HtmlElement Stage = webBrowser1.Document.GetElementById("lblCaseStage");
                if (Stage != null) Stage.InnerText = lan.get("case_stage");

                HtmlElement FileRef = webBrowser1.Document.GetElementById("lblFileRef");
                if (FileRef != null) FileRef.InnerText = lan.get("reference_case");

                HtmlElement ReferredBy = webBrowser1.Document.GetElementById("lblReferredBy");
                if (ReferredBy != null) ReferredBy.InnerText = lan.get("referred_by");

                HtmlElement RequestedBy = webBrowser1.Document.GetElementById("lblRequestedBy");
                if (RequestedBy != null) RequestedBy.InnerText = lan.get("requested_by");

                HtmlElement RC = webBrowser1.Document.GetElementById("lblRelatedContact");
                if (RC != null) RC.InnerText = lan.get("related_contact");

                HtmlElement RCompany = webBrowser1.Document.GetElementById("lblRelatedCompany");
                if (RCompany != null) RCompany.InnerText = lan.get("related_company");

                HtmlElement lblCaseValue = webBrowser1.Document.GetElementById("lblCaseValue");
                if (lblCaseValue != null) lblCaseValue.InnerText = lan.get("case_value");

                HtmlElement TT = webBrowser1.Document.GetElementById("lblEstimatedEffort");
                if (TT != null) TT.InnerText = lan.get("estimated_effort");

                HtmlElement Private = webBrowser1.Document.GetElementById("lblPrivate");
                if (Private != null) Private.InnerText = lan.get("Private");

                HtmlElement SharedW = webBrowser1.Document.GetElementById("lblSharedWith");
                if (SharedW != null) SharedW.InnerText = lan.get("shared_with");

                HtmlElement Attachments = webBrowser1.Document.GetElementById("lblAttachments");
                if (Attachments != null) Attachments.InnerText = lan.get("attachments");

                HtmlElement submit = webBrowser1.Document.GetElementById("edit-issue-submit");
                if (submit != null) submit.InnerText = lan.get("save");

                HtmlElement Cancel = webBrowser1.Document.GetElementById("edit-issue-Cancel");
                if (Cancel != null) Cancel.InnerText = lan.get("cancel");


                HtmlElement lblIncludeEmailAsAtt = webBrowser1.Document.GetElementById("lblIncludeEmailAsAtt");
                if (lblIncludeEmailAsAtt != null) lblIncludeEmailAsAtt.InnerText = lan.get("include_email_as_attachment");


                HtmlElement lblEmailAtt = webBrowser1.Document.GetElementById("lblEmailAtt");
                if (lblEmailAtt != null) lblEmailAtt.InnerText = lan.get("email_attachments");


                HtmlElement SubjectAccuracy = webBrowser1.Document.GetElementById("lblInternalRefNumThatIsUsedByYourFirm");
                if (SubjectAccuracy != null) SubjectAccuracy.InnerText = lan.get("lblInternalRefNumThatIsUsedByYourFirm");

                HtmlElement AutoCompleteLbl = webBrowser1.Document.GetElementById("lblStartTypingToSelectPossibleMatches");
                if (AutoCompleteLbl != null) AutoCompleteLbl.InnerText = lan.get("start_typing");

                HtmlElement AutoCompleteLblshare = webBrowser1.Document.GetElementById("lblStartTypingToSelectPossibleMatches1");
                if (AutoCompleteLblshare != null) AutoCompleteLblshare.InnerText = lan.get("start_typing");

                HtmlElement btnSaveAnother = webBrowser1.Document.GetElementById("btnSaveAnother");
                if (btnSaveAnother != null) btnSaveAnother.InnerText = lan.get("btnSaveAnother");

                HtmlElement includeemailsandattachs = webBrowser1.Document.GetElementById("lblIncludeEmailsAttachments");
                if (includeemailsandattachs != null) includeemailsandattachs.InnerText = lan.get("lblIncludeEmailsAttachments");

                HtmlElement hintEstimatedTime = webBrowser1.Document.GetElementById("hintEstimatedTime");
                // The estimated-effort hint is fixed example text and is not translated.
                if (hintEstimatedTime != null) hintEstimatedTime.InnerHtml = "1h 45m <b>or</b> 1h <b>or</b> 40m";

                HtmlElement TimeSelectorEstEffort = webBrowser1.Document.GetElementById("EstimatedEffort");
                if (TimeSelectorEstEffort != null)
                {
                    if (webBrowser1.Document != null)
                    {
                        webBrowser1.Document.InvokeScript("setPlaceHolder", new object[] { "EstimatedEffort", lan.get("hintEstimatedTime"), null });
                    }
                }

                try
                {
                    if (webBrowser1.Document != null)
                    {
                        webBrowser1.Document.InvokeScript("setAutoCompleteHint", new object[] { "select-statType", lan.get("start_typing"), null });
                    }
                }
                catch (Exception er)
                {
                    CLogger.WriteLog(ELogLevel.ERROR, "Add Legal Matter - setAutoCompleteHint - Error:  " + er.Message.ToString());
                    CLogger.WriteLog(ELogLevel.ERROR, "Add Legal Litigation - setAutoCompleteHint - StackTrace:  " + er.StackTrace.ToString());
                }
            }
            catch (Exception er)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Add Legal Matter - initializing language translations - Error:  " + er.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "Add Legal Litigation - initializing language translations - StackTrace:  " + er.StackTrace.ToString());
            }
        }

        /// <summary>
        /// Lets the page's header act as a title bar. Releasing capture and sending
        /// WM_NCLBUTTONDOWN with HT_CAPTION makes Windows start its own move loop for this form.
        /// Any failure is ignored.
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
    }
}
