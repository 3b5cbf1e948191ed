/*
 * Creates an intellectual property record on the server from an Outlook mail item, a list of mail
 * items or nothing, through an HTML form shown in the embedded browser. On Load, a wait window
 * runs WorkerMethodGetAddIntellectualPropertyWebForm_Data, which downloads lookup lists, has
 * Fill_Data turn them into the static JsonFormat string, writes the embedded page to disk and
 * navigates to it. webBrowser1_DocumentCompleted then prefills subject, body, attachment lists and
 * translated labels. Page script calls back through ScriptManager to read JsonFormat, manage
 * attachments and save. SaveData builds the form body, and WorkerMethodbtnSave_Click posts it,
 * uploads attachments through sendingfile, tags the mail and closes the form.
 */
#pragma warning disable 1591
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Threading;
using System.Windows.Forms;
using System.Security.Permissions;
using Jacksonsoft;

using System.Runtime.InteropServices;
using System.Diagnostics;
using Microsoft.Office.Interop.Outlook;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using System.Net.NetworkInformation;
using A4O_MailItem_Class;
using App4legal.Model.Classes;
using Microsoft.CSharp;
using Exception = System.Exception;
using Action = System.Action;

namespace OutlookAddInApp4LegalV._1._0._0
{
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public partial class AddIntellectualPropertyCaseWebFormv2 : System.Windows.Forms.Form
    {
        
        #region Attributes
        private Language language;
        /// <summary>
        /// Window message and hit-test code sent by MoveWindow so that Windows treats a mouse press
        /// in the page as a press on the title bar, which starts a normal window drag.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;
        /// <summary>
        /// Set by SaveData from the page's "save another" value; a non-empty value makes the save
        /// worker open a fresh form after success instead of the success message.
        /// </summary>
        private String CreateAnother = null;
        private static List<IdName> nationality = new List<IdName>();
        /// <summary>
        /// URL-encoded request body that SaveData builds on the UI thread and
        /// WorkerMethodbtnSave_Click reads inside the wait window, so it must be filled before the
        /// wait window is shown.
        /// </summary>
        private string dataToPostAddCaseGL = string.Empty;
        /// <summary>
        /// Raw lookup response, filled by the load worker, parsed by Fill_Data and written to the
        /// log when parsing fails.
        /// </summary>
        private string jsondata = string.Empty;
        /// <summary>
        /// URL-encoded subject; besides going into the request body, it is reused as the subject
        /// text in the tag JSON written to the mail items after a save.
        /// </summary>
        private string txtSubject = string.Empty;
        /// <summary>
        /// When true, the description is filled with only the text selected in the email body
        /// instead of the whole converted body.
        /// </summary>
        private bool IsContextMenu = false;
        private static List<IdName> dataSourceShareWith1 = new List<IdName>();
        private static List<IdName> dataSourceSharecompanies = new List<IdName>();

        /// <summary>
        /// Static, so one string is shared by every open instance of this form; the page reads it
        /// through MethodScriptGetJsonData, and a form that rebuilds it changes what any other open
        /// page reads afterwards.
        /// </summary>
        private static String JsonFormat = string.Empty;
        /// <summary>
        /// Last lookup response deserialized by Fill_Data.
        /// </summary>
        private IPdata Gldata = null;
        /// <summary>
        /// HTML placed into the page's description field by DocumentCompleted.
        /// </summary>
        String body = string.Empty;
        /// <summary>
        /// The single mail item the form was opened from; null when opened by id or with a list. It
        /// drives prefill of subject and body, the email attachment list, the mail icon and the
        /// OTACases property.
        /// </summary>
        public MailItem itemGL = null;
        /// <summary>
        /// Attachments of itemGL as built by FillEmailAttach; here attach is the text shown and val
        /// is the key used for removal. It stays null until FillEmailAttach runs.
        /// </summary>
        private List<VA> EmailAttachList;
        /// <summary>
        /// Files added by the file dialog, drag-and-drop or page script; val is the bare file name,
        /// shown in the page and used as the removal key, and attach is the full path.
        /// </summary>
        private List<VA> ExtAttach = new List<VA>();
        /// <summary>
        /// Error text set by Fill_Data on a server error or exception; Load checks it after the
        /// wait window returns and closes the form when it is non-null.
        /// </summary>
        private String Error = null;
        /// <summary>
        /// Id of a record just saved when this form is opened by "save another"; DocumentCompleted
        /// shows a pop-up message with it.
        /// </summary>
        string IPID = null;
        private List<ContactData> dataSource = new List<ContactData>();
        /// <summary>
        /// Win32 call used by MoveWindow to post the caption-press message to this form's handle.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        /// <summary>
        /// Releases the mouse capture held by the browser control so the caption-press message can
        /// start a window drag.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool ReleaseCapture();
        /// <summary>
        /// Mail items the form was opened with; they are listed in the page, saved as attachments
        /// and tagged after a successful save.
        /// </summary>
        private List<MailItem> MailItemsSelected = null;
        #endregion

        #region constructors
        // ipid will be passed after add new case to open it again
        public AddIntellectualPropertyCaseWebFormv2(String ipid = null)
        {
            // Get selected language
            language = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            // Designer setup runs after the language is read, in each constructor, so all controls
            // and event handlers exist before Load.
            InitializeComponent();
            IPID = ipid;
        }

        /// <summary>
        /// Opens the form for one mail item; IsAContextMenu selects whether the description gets
        /// the selected text or the whole body.
        /// </summary>
        public AddIntellectualPropertyCaseWebFormv2(MailItem mailItem, Boolean IsAContextMenu = false)
        {
            // Get selected language
            language = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            InitializeComponent();
            itemGL = mailItem;
            IsContextMenu = IsAContextMenu;

        }

        /// <summary>
        /// Opens the form for several mail items; itemGL stays null, so no subject or body is
        /// prefilled and the single-email section is hidden.
        /// </summary>
        public AddIntellectualPropertyCaseWebFormv2(List<MailItem> mailItem, Boolean IsAContextMenu = false)
        {
            // Get selected language
            language = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            InitializeComponent();
            MailItemsSelected = mailItem;
            IsContextMenu = IsAContextMenu;
        }
        #endregion


        /// <summary>
        /// Order matters here: the scripting object is attached before any navigation so the page
        /// can call back, and the wait window blocks until the worker has fetched data and started
        /// navigation. Only then is Error inspected.
        /// </summary>
        private void AddIntellectualPropertyCaseWebFormv2_Load(object sender, EventArgs e)
        {

            // The local web resources folder is refreshed only when it was reported missing.
            if (ThisAddIn.newResourcesFolderExists == false)
            {
                Helpers.UpdateWebResourceDirectory();
            }
            // panel2 is a drop target laid over the browser; it stays behind the browser until a
            // drag over the page brings it forward.
            panel2.SendToBack();
            // The page reaches ScriptManager as window.external; this must be set before the page
            // loads or its calls have no target.
            webBrowser1.ObjectForScripting = new ScriptManager(this);
            Helpers.checkLicenceRequest(true);

            // Get the json get of the forms
            Jacksonsoft.WaitWindow.Show(WorkerMethodGetAddIntellectualPropertyWebForm_Data, "Please wait.....");
            // Error is set by Fill_Data inside the wait window; a failed load closes this form
            // first and then shows the error in a non-modal box.
            if (Error != null)
            {
                Close();
                OTAMessageBoxWebForm c = new OTAMessageBoxWebForm(Error, MessageTypeEnum.error);
                c.Show();
            }
        }

        /// <summary>
        /// Runs after the worker's navigation completes and the page's DOM exists. It applies the
        /// save block, wires Cancel, prefills from itemGL, fills attachment lists, draws the
        /// selected mail items, adjusts to the server version, translates labels and hooks DragOver
        /// last.
        /// </summary>
        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // While user actions are blocked, the page's save button is disabled.
            if (ThisAddIn.BlockUserAction == true)
            {
                HtmlElement saveBtn = this.webBrowser1.Document.GetElementById("edit-issue-submit");
                if (saveBtn != null)
                {
                    saveBtn.Enabled = false;
                }
            }
            // The page's Cancel button closes this form through a handler attached from .NET.
            HtmlElement btnClose = this.webBrowser1.Document.GetElementById("edit-issue-Cancel");
            if (btnClose != null)
            {
                btnClose.AttachEventHandler("onclick", delegate (Object se, EventArgs ar)
                {
                    Close();
                });
            }
            // Subject and body are prefilled only for a single mail item; a null subject leaves
            // the field as the page set it.
            if (itemGL != null)
            {
                if (itemGL.Subject != null)
                {
                    HtmlElement txtSub = this.webBrowser1.Document.GetElementById("Subject");
                    if (txtSub != null)
                    {
                        // Leading and trailing whitespace is trimmed, so a subject of "  Patent
                        // filing " becomes "Patent filing".
                        String trimmedSubject = itemGL.Subject.Trim();
                        txtSub.SetAttribute("value", trimmedSubject);
                    }
                }
                else
                {

                }
                #region Body
                // Prefill happens only when the body has non-whitespace text.
                if (itemGL.Body != null && !(itemGL.Body.Trim().Equals("")))
                {
                    HtmlElement txtbody = this.webBrowser1.Document.GetElementById("description");
                    if (txtbody != null)
                    {

                        // From the normal command the whole body is converted to an HTML view;
                        // from the context menu only the selected text is used.
                        if (IsContextMenu == false)
                        {
                            body = Helpers.ConvertingHtmlBodyView(itemGL, false);
                        }
                        else
                        {
                            body = Helpers.GetSelectedTextFromEmailBody(itemGL);
                        }

                    }
                    // The body is assigned as markup, so the formatting of the converted email is
                    // kept in the description.
                    txtbody.InnerHtml = body;
                }
                else
                {

                }
                #endregion
            }

            #region Attach
            // For a single mail item the email attachments are copied and listed, and the label
            // next to the include-email option shows the file name derived from the mail item in
            // parentheses.
            if (itemGL != null)
            {
                FillEmailAttach();
                HtmlElement lblattach = this.webBrowser1.Document.GetElementById("lblAttachName");
                if (lblattach != null)
                {
                    String validFileName = Helpers.getValidFileName(itemGL);
                    lblattach.InnerText = "(" + validFileName + ")";
                }
            }
            else
            {

            }
            // With no single mail item there is no email to attach, so the r-email section is
            // hidden.
            if (itemGL == null)
            {
                HtmlElement AEmail = this.webBrowser1.Document.GetElementById("r-email");
                if (AEmail != null)
                {
                    AEmail.Style = "display:none;";
                }
            }
            #endregion

            // Lists the selected mail items in the page when the form was opened with a list.
            MailItemHelper.drawMailItemInScreen(MailItemsSelected, webBrowser1);
            // The server version is read from the Versions file; when Helpers.IsNewerVersion
            // returns true for "6.0" against it, the IP statuses block is hidden.
            string App4legalVersion = XMLParser.ReadTextNode(ThisAddIn.Versions, "App4legalVersion", false);
            if (Helpers.IsNewerVersion("6.0", App4legalVersion))
            {
                HtmlElement ipStatusesDiv = this.webBrowser1.Document.GetElementById("IPStatusesDiv");
                if (ipStatusesDiv != null) { ipStatusesDiv.Style = "display:none;"; }
            }
            // Only a form opened by "save another" has IPID, so only it shows the pop-up about the
            // previous record.
            if (IPID != null) Helpers.ShowPopUPMsg(webBrowser1, "IP", IPID);
            // Each call wires a clear icon (second id) to empty one select field (third id); five
            // fields get this behaviour.
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_IPSubcategory", "IPSubcategory");
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_IPName", "IPName");
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_ClientName", "ClientName");
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_AssignedMember", "AssignedMember");
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_AgentName", "AgentName");
            // Labels are translated only now because their elements exist only once the document
            // has loaded.
            initializelb();
            ResizeForm();
            // Dragging over the page raises panel2 in front of the browser so that a file drop
            // lands on the WinForms panel, whose DragDrop handler records the files.
            this.webBrowser1.Document.Body.DragOver += new HtmlElementEventHandler(this.WebBrowser_DragOver);
        }

        /// <summary>
        /// Called from the page through MethodScriptBrowse. The dialog allows several files; each
        /// chosen file is appended, and choosing a file already listed adds a second entry. The
        /// list is redrawn even when the dialog is cancelled.
        /// </summary>
        public void OpenBrowse()
        {
            opf.FileName = "";

            DialogResult result = opf.ShowDialog();
            if (result == DialogResult.OK)
            {
                // SafeFileNames and FileNames share indexes, so index i pairs a bare name with its
                // full path.
                for (int i = 0; i < opf.FileNames.Length; i++)
                {
                    try
                    {
                        ExtAttach.Add(new VA() { val = opf.SafeFileNames[i], attach = opf.FileNames[i] });
                    }
                    catch (Exception)
                    {
                    }


                }
            }
            DrawAttachFilesInHtml();

        }
        /// <summary>
        /// Rebuilds the whole external attachment list from ExtAttach on every call. The file name
        /// is HTML-encoded for the text and the name attribute; for "a&amp;b.pdf" the markup holds
        /// "a&amp;amp;b.pdf", and the attribute read back in the page is "a&amp;b.pdf", which
        /// matches val again in RemoveExternalAttach.
        /// </summary>
        public void DrawAttachFilesInHtml()
        {
            HtmlElement list = this.webBrowser1.Document.GetElementById("UploadAttachlist");
            String listItems = string.Empty;
            foreach (var item in ExtAttach)
            {
                listItems += "<li>" + HttpUtility.HtmlEncode(item.val) + "<img src=\"" + Helpers.removeIconSource() + "\" class=\"removeIcon\" name=\"" + HttpUtility.HtmlEncode(item.val) + "\"  onclick=\"RemoveElem(this);\" title=\"Remove attachment\"></li>";
            }
            if (list != null)
            {
                // Replaces the previous list; an empty ExtAttach yields an empty ul.
                list.InnerHtml = "<ul id=\"mylist\" style=\"padding-top:5px;\">" + listItems + "</ul>";
            }
        }
        /// <summary>
        /// Called by page script; the page list is not redrawn here.
        /// </summary>
        public void SaveNewAttachFiles(String filename, String filePath)
        {
            ExtAttach.Add(new VA() { val = filename, attach = filePath });

        }

        /// <summary>
        /// Removes every entry whose name equals val, so two files both named "a.pdf" from
        /// different folders are removed together.
        /// </summary>
        public void RemoveExternalAttach(String val)
        {
            try
            {
                var items = (from r in ExtAttach where r.val == val select r).ToList();
                foreach (VA item in items)
                {
                    ExtAttach.Remove(item);

                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Single throws when no entry or more than one entry has this val, or when the list is
        /// null; the catch then leaves the list unchanged.
        /// </summary>
        public void RemoveFileFromEmailAttach(String val)
        {
            try
            {
                var items = EmailAttachList.Single(r => r.val == val);
                EmailAttachList.Remove(items);
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Runs inside the wait window, so it reaches the form only through Invoke. The newer
        /// server is queried with a GET on the IP add endpoint; the older one with a POST to the
        /// case load endpoint flagged as an add-in IP request.
        /// </summary>
        private void WorkerMethodGetAddIntellectualPropertyWebForm_Data(object sender, WaitWindowEventArgs e)
        {
            try
            {
                string myParameters = string.Empty;
                if (ThisAddIn.IsNewWebApp)
                {
                    jsondata = Web.sendRequestToGETtData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/intellectual_properties/add");
                    // Connection failures come back as message text in the response string, so
                    // they are detected by substring; the wait window is cancelled and the form
                    // replaced with the connection error form.
                    if (jsondata.Contains("The remote name could not be resolved") || jsondata.Contains("Unable to connect to the remote server"))
                    {
                        e.Window.Cancel();
                        this.Invoke(new Action(() =>
                        {
                            Close();
                            ConnErrorForm f = new ConnErrorForm();
                            f.Show();
                            // Setting TopMost on and then off brings the new form to the front
                            // without keeping it above other windows.
                            f.TopMost = true;
                            f.TopMost = false;
                        }));

                        return;
                    }
                }
                else
                {
                    myParameters = "&isOutlookAddIn=1&litigationFlag=ip";
                    jsondata = Web.sendRequestToPostData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/cases/load_data", myParameters);
                    if (jsondata.Contains("The remote name could not be resolved") || jsondata.Contains("Unable to connect to the remote server"))
                    {
                        e.Window.Cancel();
                        this.Invoke(new Action(() =>
                        {
                            Close();
                            ConnErrorForm f = new ConnErrorForm();
                            f.Show();
                            f.TopMost = true;
                            f.TopMost = false;
                        }));

                        return;
                    }
                }


                // Helpers.checkError handles an error response and stops the load when it returns
                // true.
                if (Helpers.checkError(jsondata, this, e))
                {
                    return;
                }


                // Builds JsonFormat and sets Error on failure; exceptions from the requests fall
                // to the empty catch below.
                Fill_Data();
            }
            catch (Exception)
            {
            }

            // The page comes from an embedded resource and is written to the forms folder on every
            // load, overwriting the earlier copy. This step is also reached when Fill_Data set
            // Error, so the page loads before Load closes the form.
            var html = OutlookAddInApp4LegalV._1._0._0.Properties.Resources.AddIntellectualPropertyCaseWebFormv2;

            File.WriteAllText(ThisAddIn.WebResourcePath + "\\forms\\IntellectualProperty.html", html);
            // Navigation goes through Invoke because the browser belongs to the UI thread; its
            // completion raises webBrowser1_DocumentCompleted.
            this.Invoke(new Action(() => webBrowser1.Navigate(ThisAddIn.WebResourcePath + "\\forms\\IntellectualProperty.html")));
        }

        /// <summary>
        /// Copies itemGL's attachments to the temporary directory and lists them in the page. It
        /// runs from DocumentCompleted and from page script; each run replaces EmailAttachList, so
        /// earlier removals are undone. Exceptions are swallowed.
        /// </summary>
        private void FillEmailAttach()
        {
            try
            {
                Helpers.AddEmailAttachToTempDir(itemGL);
                EmailAttachList = Helpers.AttachGetListOfDisPlayNameAndFileName(itemGL);
                // With no attachments the email-attachments checkbox label is hidden.
                if (EmailAttachList.Count > 0)
                {
                    HtmlElement listAttach = this.webBrowser1.Document.GetElementById("listAttach");
                    string listAttachItems = string.Empty;
                    listAttachItems = "<ul style=\"padding-top:5px;\" id=\"EmailAttachList\">";
                    if (listAttach != null)
                    {
                        foreach (var item in EmailAttachList)
                        {
                            // Shown text is attach, while the icon's name attribute carries val,
                            // which RemoveEmailAttach passes back to RemoveFileFromEmailAttach.
                            listAttachItems += "<li>" + HttpUtility.HtmlEncode(item.attach) + "<img class=\"removeIcon\" name=\"" + HttpUtility.HtmlEncode(item.val) + "\" src=\"" + Helpers.removeIconSource() + "\" title=\"Remove attachment\" onclick=\"RemoveEmailAttach(this); \"></li>";
                        }
                        listAttach.InnerHtml = listAttachItems + "</ul>";
                    }
                }
                else
                {
                    HtmlElement lblcbOne = this.webBrowser1.Document.GetElementById("lblcbOne");
                    if (lblcbOne != null) lblcbOne.Style = "display:none;";
                }
            }
            catch (Exception)
            {
            }
        }
        #region DataProperties

        /// <summary>
        /// Builds one JSON object by hand with the arrays result (rights), IPClasses,
        /// IPSubcategory, IPStatuses, SelectedProviderGroupID, ContactCompany, AssignedTeam, IPName
        /// and Country. Names lose backslashes and are JavaScript-string encoded, so "Acme \"X\""
        /// is written with escaped quotes. Entries with empty names are skipped.
        /// </summary>
        private void Fill_Data()
        {
            try
            {
                // Default label for the empty choice, with a leading space; a non-empty
                // translation of txtNone replaces it.
                string none = " None";
                Language language = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
                if (!string.IsNullOrEmpty(language.get("txtNone"))) none = language.get("txtNone");
                JsonFormat = "{\"result\":[";
                JavaScriptSerializer js = new JavaScriptSerializer();
                // The response is first read only for its error field; an empty string means
                // success, anything else goes to Error.
                errors obj = js.Deserialize<errors>(jsondata);
                if (obj.error == "")
                {

                    // The same text is read again into the full lookup model.
                    IPdata ipData = js.Deserialize<IPdata>(jsondata);
                    Gldata = ipData;
                    if (ipData.error == "")
                    {
                        // Each of these lists starts with an entry with empty id, so the page
                        // offers "None" as a choice.
                        JsonFormat += "{ \"id\":\"\", \"text\": \"" + none + "\" },";

                        foreach (var item in ipData.success.data.IPR)
                        {
                            if (!string.IsNullOrEmpty(item.name)) JsonFormat += "{ \"id\":\"" + item.id + "\", \"text\": \"" + HttpUtility.JavaScriptStringEncode(item.name.Replace("\\", "")) + "\" },";
                        }
                        // TrimEnd drops the comma after the last entry; with no entries the string
                        // ends in "[", nothing is trimmed, and the array closes with only the None
                        // entry.
                        JsonFormat = JsonFormat.TrimEnd(',');
                        JsonFormat += "],";


                        JsonFormat += "\"IPClasses\":[";
                        JsonFormat += "{ \"id\":\"\", \"text\": \"" + none + "\" },";

                        foreach (var item in ipData.success.data.ip_classes)
                        {
                            if (!string.IsNullOrEmpty(item.name)) JsonFormat += "{ \"id\":\"" + item.id + "\", \"text\": \"" + HttpUtility.JavaScriptStringEncode(item.name.Replace("\\", "")) + "\" },";
                        }
                        JsonFormat = JsonFormat.TrimEnd(',');
                        JsonFormat += "],";

                        JsonFormat += "\"IPSubcategory\":[";
                        JsonFormat += "{ \"id\":\"\", \"text\": \"" + none + "\" },";
                        foreach (var item in ipData.success.data.ip_subcategories)
                        {
                            if (!string.IsNullOrEmpty(item.name)) JsonFormat += "{ \"id\":\"" + item.id + "\", \"text\": \"" + HttpUtility.JavaScriptStringEncode(item.name.Replace("\\", "")) + "\" },";
                        }
                        JsonFormat = JsonFormat.TrimEnd(',');
                        JsonFormat += "],";

                        JsonFormat += "\"IPStatuses\":[";
                        JsonFormat += "{ \"id\":\"\", \"text\": \"" + none + "\" },";

                        foreach (var item in ipData.success.data.ip_statuses)
                        {
                            if (!string.IsNullOrEmpty(item.name)) JsonFormat += "{ \"id\":\"" + item.id + "\", \"text\": \"" + HttpUtility.JavaScriptStringEncode(item.name.Replace("\\", "")) + "\" },";
                        }
                        JsonFormat = JsonFormat.TrimEnd(',');
                        JsonFormat += "],";
                        JsonFormat += "\"SelectedProviderGroupID\":[";
                        // Holds the server's default provider group id as both id and text of one
                        // entry.
                        JsonFormat += "{ \"id\":\"" + ipData.success.data.default_values.provider_group_id + "\", \"text\": \"" + ipData.success.data.default_values.provider_group_id + "\" }";
                        JsonFormat += "],";
                        JsonFormat += "\"ContactCompany\":[";
                        List<IdName> clientType = new List<IdName>();

                        // Client type ids are the fixed strings "company" and "contact"; only
                        // their labels come from the server, and a type with an empty label is
                        // omitted.
                        clientType.Add(new IdName() { id = "company", name = ipData.success.data.clientTypes.company });
                        clientType.Add(new IdName() { id = "contact", name = ipData.success.data.clientTypes.contact });
                        foreach (var item in clientType)
                        {
                            if (!string.IsNullOrEmpty(item.name)) JsonFormat += "{ \"id\":\"" + item.id + "\", \"text\": \"" + HttpUtility.JavaScriptStringEncode(item.name.Replace("\\", "")) + "\" },";
                        }
                        JsonFormat = JsonFormat.TrimEnd(',');
                        JsonFormat += "],";

                    }
                    // This list has no None entry, and an empty Provider_Groups gives
                    // "AssignedTeam":[].
                    JsonFormat += "\"AssignedTeam\":[";
                    List<IdName> assignedTeam = new List<IdName>();
                    foreach (var item in ipData.success.data.Provider_Groups)
                    {
                        if (!string.IsNullOrEmpty(item.name)) assignedTeam.Add(new IdName() { id = item.id, name = item.name.Replace("\\", "") });
                    }

                    // Only the teams are sorted by name; every other list keeps the server's
                    // order.
                    assignedTeam = assignedTeam.OrderBy(o => o.name).ToList();

                    foreach (var item in assignedTeam)
                    {
                        JsonFormat += "{ \"id\":\"" + item.id + "\", \"text\": \"" + HttpUtility.JavaScriptStringEncode(item.name.Replace("\\", "")) + "\" },";
                    }
                    JsonFormat = JsonFormat.TrimEnd(',');
                    JsonFormat += "],";


                    JsonFormat += "\"IPName\":[";
                    JsonFormat += "{ \"id\":\"\", \"text\": \"" + none + "\" },";
                    foreach (var item in ipData.success.data.ip_names)
                    {
                        if (!string.IsNullOrEmpty(item.name)) JsonFormat += "{ \"id\":\"" + item.id + "\", \"text\": \"" + HttpUtility.JavaScriptStringEncode(item.name.Replace("\\", "")) + "\" },";
                    }
                    JsonFormat = JsonFormat.TrimEnd(',');
                    JsonFormat += "],";

                    // Countries have no None entry; an empty dictionary gives "Country":[], since
                    // nothing trails the bracket for TrimEnd to remove.
                    JsonFormat += "\"Country\":[";

                    // The countries dictionary maps id to name, so the key becomes id and the
                    // value becomes text.
                    foreach (KeyValuePair<String, String> item in ipData.success.data.countries)
                    {
                        if (!string.IsNullOrEmpty(item.Value)) JsonFormat += "{ \"id\":\"" + item.Key + "\", \"text\": \"" + HttpUtility.JavaScriptStringEncode(item.Value.Replace("\\", "")) + "\" },";
                    }
                    JsonFormat = JsonFormat.TrimEnd(',');
                    // The closing brace completes the object the page reads as JSON.
                    JsonFormat += "]}";



                }
                else
                {
                    Error = obj.error.ToString();
                }
            }

            catch (Exception ex)
            {
                // Any parse failure is reported through Error and logged with the full raw
                // response for diagnosis.
                Error = ex.Message.ToString();
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR ------- btnSave (Add IP Version 2  Form) " + Environment.NewLine + "Json Response:" + Environment.NewLine + jsondata + Environment.NewLine);

            }

        }
        #endregion


        /// <summary>
        /// Called by page script through ScriptManager. Null values become empty strings; only
        /// subject and description are URL-encoded. The body is stored in dataToPostAddCaseGL and
        /// posted by the save worker inside a wait window, or the setup form opens when no user key
        /// is set.
        /// </summary>
        public void SaveData(String IntellectualPropertyRightsHtml, string IPClassesHtml, string IPSubcategoryHtml, string IPNameHtml, string IPStatusesHtml, string SubjectHtml, string DescriptionHtml
            , string ContactCompanyHtml, string ClientNameHtml, string CountryHtml, string AssignedTeamHtml, String AssignedMemberHtml
            , string FiledonHtml, String FilingNbHtml, string RegistrationDateHtml, string RegistrationRefHtml, string ExpiryDateHtml, string AgentHtml, string AgentNameHtml
            , string CreateAnotherVal)
        {
            CLogger.WriteLog(ELogLevel.INFO, "SaveData() (AddLitigationCaseWebForm Form) - begin");
            try
            {
                // Kept for the save worker, which chooses between opening a new form and showing
                // the success message.
                CreateAnother = CreateAnotherVal;
                String IntellectualPropertyRightsId = string.Empty;
                String IPClassesId = string.Empty;
                String IPSubcategoryId = string.Empty;
                String IPNameId = string.Empty;
                String IPStatusesId = string.Empty;
                string CountryId = string.Empty;
                String AssignedTeamId = string.Empty;
                String AssignedMemberId = string.Empty;
                string FiledonId = string.Empty;
                string RegistrationDateId = string.Empty;
                string RegistrationRefId = string.Empty;
                string ExpiryDateId = string.Empty;
                string AgentVal = string.Empty;
                string AgentNameId = string.Empty;
                string FilingNbVal = string.Empty;
                #region IntellectualPropertyRightsIdCheck
                if (IntellectualPropertyRightsHtml != null) IntellectualPropertyRightsId = IntellectualPropertyRightsHtml;
                #endregion


                #region IPClassesIdCheck

                if (IPClassesHtml != null) IPClassesId = IPClassesHtml;

                #endregion

                #region IPSubcategoryCheck

                if (IPSubcategoryHtml != null) IPSubcategoryId = IPSubcategoryHtml;

                #endregion

                #region subjectCheck

                // URL encoding keeps text with "&" from splitting fields, so "Patent A&B" becomes
                // "Patent+A%26B". An empty subject leaves txtSubject at its earlier value.
                if (!string.IsNullOrEmpty(SubjectHtml)) txtSubject = HttpUtility.UrlEncode(SubjectHtml);

                #endregion

                #region DescriptionCheck
                string description = string.Empty;

                if (DescriptionHtml != null) description = HttpUtility.UrlEncode(DescriptionHtml);

                #endregion

                #region IPName
                if (IPNameHtml != null) IPNameId = IPNameHtml;

                #endregion

                #region IPStatuses
                if (IPStatusesHtml != null) IPStatusesId = IPStatusesHtml;

                #endregion

                #region ContactCompany
                string ContactCompany = string.Empty;
                if (ContactCompanyHtml != null) ContactCompany = ContactCompanyHtml;


                #endregion

                #region ClientName
                string ClientName = string.Empty;
                if (ClientNameHtml != null) ClientName = ClientNameHtml;
                #endregion

                #region Country

                if (CountryHtml != null) CountryId = CountryHtml;

                #endregion

                #region AssignedTeam
                if (AssignedTeamHtml != null) AssignedTeamId = AssignedTeamHtml;

                #endregion

                #region AssignedMember
                if (AssignedMemberHtml != null) AssignedMemberId = AssignedMemberHtml;
                #endregion

                #region FiledOn
                if (FiledonHtml != null) FiledonId = FiledonHtml;

                #endregion

                #region RegistrationDate
                if (RegistrationDateHtml != null) RegistrationDateId = RegistrationDateHtml;

                #endregion

                #region RegistrationRef

                if (RegistrationRefHtml != null) RegistrationRefId = RegistrationRefHtml;

                #endregion

                #region ExpiryDate

                if (ExpiryDateHtml != null) ExpiryDateId = ExpiryDateHtml;

                #endregion

                #region Agent

                if (AgentHtml != null) AgentVal = AgentHtml;

                #endregion

                #region AgentName

                if (AgentNameHtml != null) AgentNameId = AgentNameHtml;

                #endregion

                #region Filing Number
                if (FilingNbHtml != null) FilingNbVal = FilingNbHtml;
                #endregion

                // Without a stored user key nothing is posted; the setup form opens instead.
                if (!ThisAddIn.userKey.Equals(""))
                {

                    dataToPostAddCaseGL = string.Empty;

                    // Field names are the server's parameters; for example a right id of 3 and no
                    // class gives
                    // "intellectual_property_right_id=3&ip_class_id=&ip_subcategory_id=…".
                    dataToPostAddCaseGL = "intellectual_property_right_id=" + IntellectualPropertyRightsId + "&ip_class_id=" + IPClassesId + "&ip_subcategory_id=" +
                        IPSubcategoryId + "&ip_name_id=" + IPNameId + "&ip_status_id=" + IPStatusesId + "&subject=" + txtSubject + "&description=" + description +
                        "&clientType=" + ContactCompany + "&contact_company_id=" + ClientName +
                       "&country_id=" + CountryId + "&provider_group_id=" +
                        AssignedTeamId + "&user_id=" + AssignedMemberId +
                        "&arrivalDate=" + FiledonId + "&registrationDate=" + RegistrationDateId + "&registrationReference=" + RegistrationRefId +
                        "&agentType=" + AgentVal + "&agentId=" + AgentNameId + "&filingNumber="+ FilingNbVal + "&expiryDate=" + ExpiryDateId;
                    Jacksonsoft.WaitWindow.Show(WorkerMethodbtnSave_Click, "Please wait.....");
                }
                else
                {
                    SetupWebForm setup = new SetupWebForm();
                    setup.Show();
                }
            }
            catch (Exception ex)
            {
                // Any exception while building the request shows a translated generic error and is
                // logged.
                Language language = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
                OTAMessageBoxWebForm c = new OTAMessageBoxWebForm(language.get("Alert_Something_went_wrong_please_tryagain"), MessageTypeEnum.error);
                c.Show();
                
                CLogger.WriteLog(ELogLevel.ERROR, "SaveData() (AddLitigationCaseWebForm Form) - Exception:" + ex.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO,"SaveData() (AddLitigationCaseWebForm Form) - End");
        }


        /// <summary>
        /// Posts the body to the IP add endpoint on the newer server or the case add endpoint on
        /// the older one. On success it uploads attachments, collects upload errors, tags the mail
        /// items and replaces this form; on failure it shows each server error in its own window.
        /// </summary>
        private void WorkerMethodbtnSave_Click(object sender, WaitWindowEventArgs e)
        {
            String responseText = string.Empty;
            if (ThisAddIn.IsNewWebApp)
                responseText = Web.sendRequestToPostData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/intellectual_properties/add", dataToPostAddCaseGL);

            else
                responseText = Web.sendRequestToPostData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/cases/add", dataToPostAddCaseGL);
            JavaScriptSerializer js = new JavaScriptSerializer();
            errorsSave obj = js.Deserialize<errorsSave>(responseText);
            // An empty error field means the record was created.
            if (obj.error.ToString().Length == 0)
            {
                // The response is cleaned by Web.serializeJson before the created id is read.
                string jsonclean = Web.serializeJson(responseText);
                addedIP cid = js.Deserialize<addedIP>(jsonclean);
                Helpers.SetOTJMailIcon(itemGL);
                // Uploads files to the new record and returns the raw upload response, which is
                // mined for errors below.
                String result = sendingfile(cid.data.id);
                string additionalMessage = string.Empty;
                try
                {
                    // Each property of the upload response's error object is turned into text: a
                    // string value adds "key : value", and an array adds one line per item, so
                    // {"file":["too big","bad type"]} adds "file : too big" and "file : bad type"
                    // on new lines.
                    dynamic resultObject = Newtonsoft.Json.JsonConvert.DeserializeObject(result);

                    var errorData = resultObject["error"];
                    var jTokenData = (Newtonsoft.Json.Linq.JObject)errorData;
                    foreach (var data in jTokenData.Children())
                    {
                        // A property prints as "name": value, so wrapping it in braces forms a
                        // one-key JSON object.
                        string jsonLine = "{" + data.ToString() + "}";
                        var val = js.Deserialize<Dictionary<string, dynamic>>(jsonLine);
                        foreach (var k in val.Keys)
                        {
                            if (val[k] is string)
                            {

                                additionalMessage += k + " : " + val[k];
                            }
                            else
                            {
                                try
                                {
                                    // Values without Count, such as numbers, throw in the dynamic
                                    // call and are skipped by the inner catch; a parse failure
                                    // keeps the text built so far.
                                    if (val[k].Count > 0)
                                    {
                                        for (int i = 0; i < val[k].Count; i++)
                                        {
                                            additionalMessage += Environment.NewLine + k + " : " + val[k][i];
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {

                                }



                            }
                        }
                    }
                }
                catch (Exception ex)
                {

                }

                // Tag JSON stored on the mail; the id loses its first character, so an id "X15"
                // gives id "15", an edit URL ending "intellectual_properties/edit/15" and name
                // "15:" followed by the URL-encoded subject.
                string url = "{\"id\": \"" + cid.data.id.Substring(1) + "\",\"subject\":\"" + txtSubject + "\",\"url\":\"" + XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "intellectual_properties/edit/" + cid.data.id.Substring(1) + "\",\"name\":\"" + cid.data.id.Substring(1) + ":" + txtSubject + "\",\"type\":\"IP\"}";
                // Records the new record on the single mail item under the OTACases property.
                Helpers.AddUserProperty(itemGL, "OTACases", url);
                this.Invoke(new Action(() =>
                {

                    // Tagging the selected list runs on the UI thread because it reads the page.
                    MailItemHelper.tagSelectedMailItems(MailItemsSelected, webBrowser1);
                    MailItemHelper.AddUserPropertyForSelectedEmails(MailItemsSelected, url, webBrowser1);
                    if (!string.IsNullOrEmpty(CreateAnother))
                    {
                        // The new form receives the full id, untrimmed, and shows it in its
                        // pop-up.
                        AddIntellectualPropertyCaseWebFormv2 c = new AddIntellectualPropertyCaseWebFormv2(cid.data.id);
                        c.Show();
                        c.TopMost = true;
                        c.TopMost = false;
                    }
                    else
                    {
                        Language language = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
                        OTAMessageBoxWebForm c = new OTAMessageBoxWebForm(language.get("Alert_New_Case_added_successfully_IP"), MessageTypeEnum.success, FormNameEnum.intellectualProperty, cid.data.id, additionalMessage);
                        c.Show(); c.TopMost = true;
                        c.TopMost = false;
                    }

                    // This form closes after either branch.
                    Close();
                }));

            }
            else
            {
                // Every key in the error object gets its own numbered message window, so two field
                // errors open windows "1.   field : msg" and "2.   …".
                dynamic resultObject = Newtonsoft.Json.JsonConvert.DeserializeObject(responseText);
                var errorData = resultObject["error"];
                var jTokenData = (Newtonsoft.Json.Linq.JObject)errorData;
                int i = 0;
                foreach (var data in jTokenData.Children())
                {
                    string jsonLine = "{" + data.ToString() + "}";
                    var val = js.Deserialize<Dictionary<string, object>>(jsonLine);
                    foreach (var k in val.Keys)
                    {
                        i++;
                        // number is copied per iteration so each thread shows its own count rather
                        // than the final value of i.
                        int number = i;
                        Thread thr = new Thread(() =>
                        {
                            using (OTAMessageBoxWebForm form = new OTAMessageBoxWebForm(number.ToString() + ".   " + k + " : " + val[k], MessageTypeEnum.error))
                            {
                                System.Windows.Forms.Application.Run(form);
                            }

                        });
                        // A WinForms form needs an STA thread; Application.Run gives each error
                        // window its own message loop.
                        thr.SetApartmentState(ApartmentState.STA);
                        thr.Start();

                    }
                }
                CLogger.WriteLog(ELogLevel.INFO,"data.status doesn't have a value - btnSave (AddLegalMatter Form) ");
            }
        }


        /// <summary>
        /// Called from the save worker. On the UI thread it empties the temporary directory, then
        /// saves the email, its attachments, external files and selected mails there according to
        /// the page's checkboxes; off it, every file in the attachments directory is posted to the
        /// attachment endpoint. It returns the response, or an empty string on failure.
        /// </summary>
        public String sendingfile(String cid)
        {
            string result = string.Empty;
            // Read before Invoke; this directory is the one later uploaded as a whole.
            String attachFilePath = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "AttachmentsTemporaryDirectoryPath", false);
            this.Invoke(new Action(() =>
            {
                // With no document the null-conditional calls give null elements, which the checks
                // below skip.
                HtmlElement emailAttachmentsCheckBox = this.webBrowser1.Document?.GetElementById("cbOne");
                HtmlElement includeEmailCheckBox = this.webBrowser1.Document?.GetElementById("cbTwo");
                HtmlElement list = this.webBrowser1.Document?.GetElementById("listAttach");
                // Clearing first keeps files from an earlier save from being uploaded with this
                // record.
                MailItemHelper.DeleteFilesInTempDirectory();

                #region Save Mail A EML
                try
                {
                    if (itemGL != null)
                    {
                        if (includeEmailCheckBox != null)
                        {
                            // The checkbox state is read as the string of its checked attribute,
                            // compared without case.
                            if ((includeEmailCheckBox.GetAttribute("checked").ToLower() == "true"))
                            {
                                DateTime d = itemGL.ReceivedTime;

                                Helpers.SaveEmailAsAttachmentWeb(itemGL);
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("SaveAS Mail Error:" + ex.Message);
                }

                #endregion

                try
                {
                    string[] attachmentsToSend = Directory.GetFiles(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "AttachmentsTemporaryDirectoryPath", false));
                }
                catch (System.Exception ex)
                {
                    OTAMessageBoxWebForm c = new OTAMessageBoxWebForm("Error [attachmentsToSend] : " + ex, MessageTypeEnum.error);
                    c.Show();
                }



                // Email attachments are saved only when cbOne is checked, using the list left
                // after the user's removals.
                if (emailAttachmentsCheckBox != null)
                {
                    if (emailAttachmentsCheckBox.GetAttribute("checked").ToLower() == "true")
                    {
                        Helpers.SaveEmailAttachInTemporaryFileWeb(EmailAttachList, itemGL);

                    }
                }


                // External attachments are always saved; this does not depend on a checkbox.
                Helpers.SaveExternalAttachmentsWeb(ExtAttach);
                MailItemHelper.SaveSelectedMailItems(webBrowser1, MailItemsSelected);
            }));
            try
            {
                string[] files = Directory.GetFiles(ThisAddIn.pathTemporaryDirectory);
                // The record id loses its first character, as in the tag JSON; an empty id throws
                // and reaches the catch.
                String idsubstr = cid.Remove(0, 1);
                // This endpoint is used whichever server generation is in use.
                result = Web.sentRequestToPostFormDataANDMultipleFiles(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/cases/attachment_add", attachFilePath, "legal_case_id=" + idsubstr);
            }
            catch (System.Exception ex)
            {
                // Upload failures are logged and shown as a translated alert; the caller then sees
                // an empty result.
                Language language = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
                CLogger.WriteLog(ELogLevel.ERROR, ex.Message);
                this.Invoke(new Action(() =>
                {
                    OTAMessageBoxWebForm c = new OTAMessageBoxWebForm(language.get("Alert_Something_went_wrong_refer__logs_details"), MessageTypeEnum.error);
                    c.Show();
                }));
            }
            return result;
        }


        /// <summary>
        /// Exposed to the page as window.external; ComVisible lets the browser's script engine call
        /// its public methods, which forward to the form, the configuration or helper dialogs.
        /// </summary>
        [ComVisible(true)]
        #region class ScriptManager
        public class ScriptManager
        {
            private AddIntellectualPropertyCaseWebFormv2 mForm;
            /// <summary>
            /// A new key from the page is written to the XML settings file and to the in-memory key
            /// used by later requests.
            /// </summary>
            public void MethodScriptSetNewApiKey(string newApiKey)
            {
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", newApiKey, true);
                ThisAddIn.userKey = newApiKey;
            }
            /// <summary>
            /// Called by the page when the server rejects the user; logs out through the helper
            /// with this form.
            /// </summary>
            public void MethodScriptUnAutorizedUser()
            {
                Helpers.logOutFromCurrentUser(mForm);
            }
            public ScriptManager(AddIntellectualPropertyCaseWebFormv2 form)
            {
                mForm = form;
            }

            public string MethodScriptGetTranslationByLabel(string label)
            {
                return Helpers.getTranslationByLabel(label);
            }

            /// <summary>
            /// Removes an email attachment by the val stored in the icon's name attribute.
            /// </summary>
            public void DeleteAttacItem(string e)
            {
                mForm.RemoveFileFromEmailAttach(e);
            }

            public void DeleteExtAttachment(string fname)
            {
                mForm.RemoveExternalAttach(fname);
            }

            /// <summary>
            /// Opens the add-account dialog modally with the page's values.
            /// </summary>
            public void MethodScriptAddAccount(string jsonString, string category_Id, string type, string contactOrCompanyId)
            {
                AddAccount a = new AddAccount(jsonString, category_Id, type, contactOrCompanyId);
                a.ShowDialog();
            }
            /// <summary>
            /// Adds a file chosen by the page script without redrawing the list.
            /// </summary>
            public void AddExtAttach(String fname, String Fpath)
            {
                mForm.SaveNewAttachFiles(fname, Fpath);
            }
            public String MethodScriptGetUrl()
            {
                return XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);
            }

            public String MethodScriptGetApi()
            {
                return ThisAddIn.userKey;
            }

            /// <summary>
            /// Re-copies the email attachments and rebuilds their list, undoing earlier removals.
            /// </summary>
            public void MethodScriptFillEmailAttachments()
            {
                mForm.FillEmailAttach();
            }
            /// <summary>
            /// CreateAnother defaults to null when the page omits it, which leads to the success
            /// message instead of a new form.
            /// </summary>
            public void MethodScriptSaveData(String IntellectualPropertyRightsHtml, string IPClassesHtml, string IPSubcategoryHtml, string IPNameHtml, string IPStatusesHtml, string SubjectHtml, string DescriptionHtml
            , string ContactCompanyHtml, string ClientNameHtml, string CountryHtml, string AssignedTeamHtml, String AssignedMemberHtml
            , string FiledonHtml, String FilingNbHtml, string RegistrationDateHtml, string RegistrationRefHtml, string ExpiryDateHtml, string AgentHtml, string AgentNameHtml, String CreateAnother = null)
            {

                mForm.SaveData(IntellectualPropertyRightsHtml, IPClassesHtml, IPSubcategoryHtml, IPNameHtml, IPStatusesHtml, SubjectHtml, DescriptionHtml
           , ContactCompanyHtml, ClientNameHtml, CountryHtml, AssignedTeamHtml, AssignedMemberHtml
           , FiledonHtml, FilingNbHtml, RegistrationDateHtml, RegistrationRefHtml, ExpiryDateHtml, AgentHtml, AgentNameHtml, CreateAnother);

            }
            public void MethodScriptBrowse()
            {
                mForm.OpenBrowse();

            }

            /// <summary>
            /// Lets a press in the page's own header drag the borderless-looking form.
            /// </summary>
            public void MethodScriptMoveWindow()
            {
                mForm.MoveWindow();
            }

            /// <summary>
            /// Returns the static string built by Fill_Data; the page loads only after Fill_Data
            /// runs, so it reads this load's data.
            /// </summary>
            public String MethodScriptGetJsonData()
            {
                return JsonFormat;
            }
        }
        #endregion

        private void AddIntellectualPropertyCaseWebFormv2_Shown(object sender, EventArgs e)
        {

           
            ResizeForm();
            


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
        /// Releasing capture and posting a caption press makes Windows run a title-bar drag, so the
        /// form follows the mouse; failures are ignored.
        /// </summary>
        private void MoveWindow()
        {
            try
            {
                ReleaseCapture();
                SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// panel2 goes back behind the browser at once. Each dropped file is added with bare name
        /// and full path, each folder triggers a modal warning and is skipped, and the list is
        /// redrawn once; dropping "a.pdf" and a folder adds one entry and one warning.
        /// </summary>
        private void panel2_DragDrop(object sender, DragEventArgs e)
        {
            panel2.SendToBack();
            // A file drop yields an array of full paths.
            String[] filepaths = (String[])e.Data.GetData(DataFormats.FileDrop, false);

            for (int i = 0; i < filepaths.Length; i++)
            {
                System.IO.FileAttributes attr = System.IO.File.GetAttributes(Path.GetFullPath(filepaths[i]));
                if ((attr & FileAttributes.Directory) != FileAttributes.Directory)
                {
                    ExtAttach.Add(new VA() { val = Path.GetFileName(filepaths[i]), attach = Path.GetFullPath(filepaths[i]) });

                }
                else
                {
                    Language lang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
                    OTAMessageBoxWebForm c = new OTAMessageBoxWebForm(lang.get("Alert_Folders_not_allowed"), MessageTypeEnum.warning);
                    c.ShowDialog();
                }
            }
            DrawAttachFilesInHtml();
        }

        /// <summary>
        /// Only drags carrying files are accepted; anything else shows the no-drop cursor.
        /// </summary>
        private void panel2_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.All;
            else
                e.Effect = DragDropEffects.None;

        }

        /// <summary>
        /// Leaving without dropping puts the browser back on top so the page can be used again.
        /// </summary>
        private void panel2_DragLeave(object sender, EventArgs e)
        {
            panel2.SendToBack();
        }

        private void panel2_MouseLeave(object sender, EventArgs e)
        {
            panel2.SendToBack();
        }
        /// <summary>
        /// Raised by the page's body; bringing panel2 forward hands the drop to WinForms.
        /// </summary>
        private void WebBrowser_DragOver(object sender, HtmlElementEventArgs e)
        {
            panel2.BringToFront();
        }
        #region Filldata
        /// <summary>
        /// Builds the head of an HTML page with scripts, styles and calendar icon rules, all
        /// pointing into the local web resources folder.
        /// </summary>
        private String DrawHtmlFirstPart()
        {
            String first = "<!DOCTYPE html>" + Environment.NewLine +
                "<html>" + Environment.NewLine +
                "<head>" + Environment.NewLine +
                "<meta charset=\"UTF-8\">" + Environment.NewLine +
            "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=11;IE=10;IE=9;IE=Edge\" />" + Environment.NewLine +
            "<script src=\"" + ThisAddIn.WebResourcePath + "/js/apiRequests.js\"></script >" + Environment.NewLine +
            "<script src=\"" + ThisAddIn.WebResourcePath + "/js/globalFunc.js\"></script >" + Environment.NewLine +
            "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/jquery.min.js\"></script>" + Environment.NewLine +
            "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/aui.min.js\"></script >" + Environment.NewLine +
            "<link rel=\"stylesheet\" href=\"" + ThisAddIn.WebResourcePath + "/css/AddIntellectualPropertyStyle.css\" >" + Environment.NewLine +
            "<link rel=\"stylesheet\" href=\"" + ThisAddIn.WebResourcePath + "/css/FormStyle.css\" >" + Environment.NewLine +
            "<link rel=\"stylesheet\" href=\"" + ThisAddIn.WebResourcePath + "/aui/css/aui.min.css\">" + Environment.NewLine +
            "<link rel=\"stylesheet\" href=\"" + ThisAddIn.WebResourcePath + "/aui/css/aui-experimental.min.css\">" + Environment.NewLine +
            "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/aui-experimental.min.js\"></script >" + Environment.NewLine +
            "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/aui-datepicker.min.js\"></script>" + Environment.NewLine +
            "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/aui-soy.min.js\"></script>" + Environment.NewLine +
            "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/jquery-ui.js\"></script >" + Environment.NewLine +
            "<link rel=\"stylesheet\" href=\"" + ThisAddIn.WebResourcePath + "/aui/css/jquery-ui.css\" >" + Environment.NewLine +
            "<style>" +
            "#RegistrationDate" + "{" + "background: url('" + ThisAddIn.WebResourcePath + "/aui/images/calendar16.png') right center no-repeat;" + "background-position-x: 98%;" + "cursor:pointer;" + "}" + Environment.NewLine +
            "#Filedon" + "{" + "background: url('" + ThisAddIn.WebResourcePath + "/aui/images/calendar16.png') right center no-repeat;" + "background-position-x: 98%;" + "cursor:pointer;" + "}" + Environment.NewLine +
            "#ExpiryDate" + "{" + "background: url('" + ThisAddIn.WebResourcePath + "/aui/images/calendar16.png') right center no-repeat;" + "background-position-x: 98%;" + "cursor:pointer;" + "}" + Environment.NewLine +
            "#DialogBrowse" + "{" + "background: url('" + ThisAddIn.WebResourcePath + "/aui/images/DropImage.png');" + "cursor:pointer;" + "}" + Environment.NewLine +
            "</style>";

            // Every backslash becomes a slash so Windows paths work as URLs, so "C:\Res/js/a.js"
            // becomes "C:/Res/js/a.js".
            first = first.Replace(@"\", "/");
            return first;
        }
        #endregion

        /// <summary>
        /// Shortcuts are turned off while F5 is pressed so it does not refresh the page and lose
        /// the form's state; any other key turns them back on, restoring copy and paste.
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
        /// Fills each label and button by element id with its translation; an id missing from the
        /// page is skipped. It then asks the page script to set the autocomplete hint, logging
        /// script errors; other exceptions are swallowed.
        /// </summary>
        public void initializelb()
        {
            try
            {
                Language language = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
                //title
                #region header
                HtmlElement HeaderTitle = this.webBrowser1.Document.GetElementById("HeaderTitle");
                if (HeaderTitle != null) HeaderTitle.InnerText = language.get("add_ip_case");
                #endregion

                #region IntellectualPropertyRights
                HtmlElement lblIntellectualPropertyRights = this.webBrowser1.Document.GetElementById("lblIntellectualPropertyRights");
                if (lblIntellectualPropertyRights != null) lblIntellectualPropertyRights.InnerText = language.get("IPR");
                #endregion
                #region IPClasses
                HtmlElement lblIPClasses = this.webBrowser1.Document.GetElementById("lblIPClasses");
                if (lblIPClasses != null) lblIPClasses.InnerText = language.get("ip_classes");
                #endregion

                #region IPSubcategory
                HtmlElement lblIPSubcategory = this.webBrowser1.Document.GetElementById("lblIPSubcategory");
                if (lblIPSubcategory != null) lblIPSubcategory.InnerText = language.get("IP_subcategory");
                #endregion

                #region IPName
                HtmlElement lblIPName = this.webBrowser1.Document.GetElementById("lblIPName");
                if (lblIPName != null) lblIPName.InnerText = language.get("ip_name");
                #endregion

                #region IPStatuses
                HtmlElement lblIPStatuses = this.webBrowser1.Document.GetElementById("lblIPStatuses");
                if (lblIPStatuses != null) lblIPStatuses.InnerText = language.get("ip_statuses");
                #endregion
                #region Subject
                HtmlElement lblSubject = this.webBrowser1.Document.GetElementById("lblSubject");
                if (lblSubject != null) lblSubject.InnerText = language.get("subject");
                #endregion

                #region Description
                HtmlElement lblDescription = this.webBrowser1.Document.GetElementById("lblDescription");
                if (lblDescription != null) lblDescription.InnerText = language.get("IpDescription");
                #endregion

                #region ClientName
                HtmlElement lblClientName = this.webBrowser1.Document.GetElementById("lblClientName");
                if (lblClientName != null) lblClientName.InnerText = language.get("client_owner");
                #endregion

                #region Country
                HtmlElement lblCountry = this.webBrowser1.Document.GetElementById("lblCountry");
                if (lblCountry != null) lblCountry.InnerText = language.get("country");
                #endregion

                #region AssignedTeam
                HtmlElement lblAssignedTeam = this.webBrowser1.Document.GetElementById("lblAssignedTeam");
                if (lblAssignedTeam != null) lblAssignedTeam.InnerText = language.get("provider_group");
                #endregion

                #region AssignedMember
                HtmlElement lblAssignedMember = this.webBrowser1.Document.GetElementById("lblAssignedMember");
                if (lblAssignedMember != null) lblAssignedMember.InnerText = language.get("assignee");
                #endregion

                #region Filedon
                HtmlElement lblFiledon = this.webBrowser1.Document.GetElementById("lblFiledon");
                if (lblFiledon != null) lblFiledon.InnerText = language.get("labelFiledOn");

                #endregion

                #region FilingNb
                HtmlElement lblFilingNb = this.webBrowser1.Document.GetElementById("lblFilingNb");
                if (lblFilingNb != null) lblFilingNb.InnerText = language.get("labelFilingNumber");

                #endregion

                #region RegistrationDate
                HtmlElement lblRegistrationDate = this.webBrowser1.Document.GetElementById("lblRegistrationDate");
                if (lblRegistrationDate != null) lblRegistrationDate.InnerText = language.get("registration_date");
                #endregion

                #region RegistrationRef
                HtmlElement lblRegistrationRef = this.webBrowser1.Document.GetElementById("lblRegistrationRef");
                if (lblRegistrationRef != null) lblRegistrationRef.InnerText = language.get("registration_ref");
                #endregion

                #region Agent
                HtmlElement lblAgent = this.webBrowser1.Document.GetElementById("lblAgent");
                if (lblAgent != null) lblAgent.InnerText = language.get("agent");
                #endregion
                
                #region Attachments

                HtmlElement lblAttachments = this.webBrowser1.Document.GetElementById("lblAttachments");
                if (lblAttachments != null) lblAttachments.InnerText = language.get("attachments");

                #endregion

                #region IncludeEmailAsAtt

                HtmlElement lblIncludeEmailAsAtt = this.webBrowser1.Document.GetElementById("lblIncludeEmailAsAtt");
                if (lblIncludeEmailAsAtt != null) lblIncludeEmailAsAtt.InnerText = language.get("include_email_as_attachment");

                #endregion

                #region EmailAtt

                HtmlElement lblEmailAtt = this.webBrowser1.Document.GetElementById("lblEmailAtt");
                if (lblEmailAtt != null) lblEmailAtt.InnerText = language.get("email_attachments");

                #endregion
                #region SaveCancel
                HtmlElement btnSave = this.webBrowser1.Document.GetElementById("edit-issue-submit");
                if (btnSave != null) btnSave.InnerText = language.get("save");
                HtmlElement btnCancel = this.webBrowser1.Document.GetElementById("edit-issue-Cancel");
                if (btnCancel != null) btnCancel.InnerText = language.get("cancel");
                #endregion
                #region IncludeEmailsAttachments
                HtmlElement lblIncludeEmailsAttachments = this.webBrowser1.Document.GetElementById("lblIncludeEmailsAttachments");
                if (lblIncludeEmailsAttachments != null) lblIncludeEmailsAttachments.InnerText = language.get("lblIncludeEmailsAttachments");
                #endregion

                #region StartTypingToSelectPossibleMatches
                HtmlElement lblStartTypingToSelectPossibleMatches = this.webBrowser1.Document.GetElementById("lblStartTypingToSelectPossibleMatches");
                if (lblStartTypingToSelectPossibleMatches != null) lblStartTypingToSelectPossibleMatches.InnerText = language.get("start_typing");
                #endregion
                #region Save another
                HtmlElement btnSaveAnother = this.webBrowser1.Document.GetElementById("btnSaveAnother");
                if (btnSaveAnother != null) btnSaveAnother.InnerText = language.get("btnSaveAnother");
                #endregion

                try
                {
                    if (webBrowser1.Document != null)
                    {

                        // Calls the page function setAutoCompleteHint with the field id, the
                        // translated hint and a null third argument.
                        webBrowser1.Document.InvokeScript("setAutoCompleteHint", new object[] {
                         "select-statType",language.get("start_typing"), null
            });



                    }
                }
                catch (System.Exception ex)
                {
                    CLogger.WriteLog(ELogLevel.ERROR, "Add IP- setAutoCompleteHint - Error:  " + ex.Message.ToString());
                    CLogger.WriteLog(ELogLevel.ERROR, "Add  IP- setAutoCompleteHint - StackTrace:  " + ex.StackTrace.ToString());
                }
            }

            catch (Exception)
            {
            }
        }

    }
}
