/*
 * Lets an Outlook user turn one mail item, or several selected ones, into a note on a case, using
 * an HTML page hosted in a WebBrowser instead of native controls. Loading runs on a wait window:
 * the mail's header, timestamp, subject and body are turned into HTML fragments, and the page is
 * written to disk and opened. When the document completes, its checkboxes and buttons are wired
 * back to C#. The page then calls into the nested ScriptManager to fill the note, add or remove
 * attachments and submit. SaveData stores the page's values and sendingfile stages files. A worker
 * posts them to the server and marshals every UI step back through Invoke before closing the form.
 */
using App4legal.Model.Classes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using OutlookAddInApp4LegalV._1._0._0;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json;
using A4O_MailItem_Class;
using Exception = System.Exception;
using Action = System.Action;

namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// ComVisible exposes the form to COM; the object given to the browser as ObjectForScripting
    /// must be COM-visible, and ScriptManager below carries the same attribute.
    /// </summary>
    [PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    [ComVisible(true)]
    public class AddNoteToCaseWebForm : Form
    {

        #region global var
        /// <summary>
        /// Sent through SendMessage by MoveWindow with HT_CAPTION, so a drag that starts in the
        /// page moves the form as though its caption bar had been pressed.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;

        /// <summary>
        /// Only GetSenderSMTPAddress is called on this instance; the other Helpers members used in
        /// this class are static.
        /// </summary>
        Helpers h = new Helpers();
        private string txtSubject { get; set; } = string.Empty;
        private Boolean IsContextMenu { get; set; }
        /// <summary>
        /// Set from the page on save; when non-empty, a successful save opens a fresh form for the
        /// same mail instead of showing the success message box.
        /// </summary>
        private String CreateAnother { get; set; }
        /// <summary>
        /// MailHeader, MailSubject, MailBody and MailTimeStamp are HTML fragments built once in
        /// WorkerMethodLoading; FillNote later joins whichever ones the page's checkboxes select.
        /// </summary>
        private string MailHeader { get; set; } = string.Empty;
        private string MailSubject { get; set; } = string.Empty;
        private string MailBody { get; set; } = string.Empty;
        private string MailTimeStamp { get; set; } = string.Empty;
        private string BodyDesc { get; set; } = string.Empty;
        /// <summary>
        /// Set only by the single-mail constructor; when it is null the form runs in multi-mail
        /// mode and MailItemsSelected is used instead.
        /// </summary>
        private MailItem itemGL { get; set; }
        /// <summary>
        /// Null until FillEmailAttach runs; filled from the mail's attachments, trimmed by the
        /// page's remove icons through DeleteAttacItem, and handed to
        /// SaveEmailAttachInTemporaryFileWeb at submit.
        /// </summary>
        private List<VA> EmailAttachList { get; set; }
        /// <summary>
        /// Files added by the browse dialog, by drag-and-drop or by the page's AddExtAttach; val is
        /// the display name and the removal key, attach the full path. Duplicate names are allowed.
        /// </summary>
        private List<VA> ExtAttach { get; set; } = new List<VA>();
        /// <summary>
        /// Set from the page in SaveData and sent as case_id; prefixed with "M" when it is passed
        /// to a reopened form or to the success box.
        /// </summary>
        private string CaseId { get; set; } = string.Empty;
        private string Casetext { get; set; } = string.Empty;
        private string note { get; set; } = string.Empty;
        /// <summary>
        /// Non-null only when the form is reopened after "save and create another";
        /// DocumentCompleted then shows a pop-up and clicks the content checkboxes.
        /// </summary>
        private string CaseNoteID { get; set; }
        private List<MailItem> MailItemsSelected { get; set; }

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        [DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
        public static extern bool ReleaseCapture();
        /// <summary>
        /// Server version string read from the Versions file; compared with "7.6" to choose the API
        /// and page layout, and with "7.20.0" for the page's own check.
        /// </summary>
        private string app4legalVersion { get; set; }
        Language lang;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.WebBrowser webBrowser1;
        private System.Windows.Forms.Timer timer1;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.OpenFileDialog opf;
        /// <summary>
        /// panel1 lies behind the browser as a drop target and is only brought to the front while a
        /// drag is over the page.
        /// </summary>
        private HeaderPanel headerPanel1;
        private System.Windows.Forms.Panel panel1;
        #endregion

        #region Constructor and UI

        /// <summary>
        /// Single-mail mode: itemGL is set and MailItemsSelected stays null, which later routes
        /// sendingfile to the single-mail worker.
        /// </summary>
        public AddNoteToCaseWebForm(MailItem mailItem, bool IsAContextMenu = false, string casenoteid = null)
        {
            app4legalVersion = XMLParser.ReadTextNode(ThisAddIn.Versions, "App4legalVersion", false);
            lang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            InitializeComponent();
            itemGL = mailItem;
            IsContextMenu = IsAContextMenu;
            CaseNoteID = casenoteid;
        }

        /// <summary>
        /// Multi-mail mode: only MailItemsSelected is set, so the single-mail sections of the page
        /// are hidden and saving uses WorkerMethodAddMatterNoteMultiEmail.
        /// </summary>
        public AddNoteToCaseWebForm(List<MailItem> mailItem, bool IsAContextMenu = false, string casenoteid = null)
        {
            app4legalVersion = XMLParser.ReadTextNode(ThisAddIn.Versions, "App4legalVersion", false);
            lang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            InitializeComponent();
            MailItemsSelected = mailItem;
            IsContextMenu = IsAContextMenu;
            CaseNoteID = casenoteid;
        }
        private void AddCaseNoteWebForm_Load(object sender, EventArgs e)
        {
            // Rebuilds the web resource folder when it is missing, so the page and its scripts
            // exist before WorkerMethodLoading navigates to them.
            if (!ThisAddIn.newResourcesFolderExists)
            {
                Helpers.UpdateWebResourceDirectory();
            }
            panel1.SendToBack(); // used to enable for external resource drag-and-drop purpose
            // Assigned before any navigation, so the page's scripts can reach ScriptManager from
            // their first run.
            webBrowser1.ObjectForScripting = new ScriptManager(this); // This is optional, and its most used to call Scripts and C# functions back and forth
            Helpers.checkLicenceRequest(true);
            // WorkerMethodLoading builds the mail fragments and sets the browser's Url; the page
            // loads after that, and webBrowser1_DocumentCompleted takes over.
            Jacksonsoft.WaitWindow.Show(this.WorkerMethodLoading, "Please wait...");
        }
        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // While the add-in blocks user actions, the page's submit button is disabled so
            // nothing can be saved.
            if (ThisAddIn.BlockUserAction)
            {
                HtmlElement submitbut = webBrowser1.Document.GetElementById("edit-issue-submit");
                if (submitbut != null)
                    submitbut.Enabled = false;
            }

            HtmlElement x = webBrowser1.Document.GetElementById("edit-issue-submit");
            HtmlElement y = webBrowser1.Document.GetElementById("edit-issue-Cancel");
            // The page's Cancel button closes the form directly from C#.
            if (y != null)
            {
                y.AttachEventHandler("onclick", (object se, EventArgs ar) => { this.Close(); });
            }

            //Do not display "include email as attachment"
            bool newerVersion = Helpers.IsNewerVersion("7.6", app4legalVersion);
            // When IsNewerVersion reports true for "7.6" against the stored version, the "include
            // email as attachment" block is hidden.
            if (newerVersion)
            {
                HtmlElement s = webBrowser1.Document.GetElementById("divAddEmailAsAttach");
                if (s != null)
                {
                    s.Style = "display:none;";
                }
            }

            // Must run before the CaseNoteID block below, because the scripted checkbox clicks
            // there rely on these handlers to call FillNote.
            addCheckBoxesEventHandler();

            // Single-mail mode: list the mail's attachments and show the mail's file name next to
            // the attachment label.
            if (itemGL != null)
            {
                FillEmailAttach();
                string filename;
                HtmlElement l = webBrowser1.Document.GetElementById("lblAttachName");
                if (l != null)
                {
                    filename = Helpers.getValidFileName(itemGL);
                    l.InnerText = "(" + filename + ")";
                }
            }
            // Multi-mail mode has no single mail, so the email section and the
            // header/body/timestamp options are hidden.
            if (itemGL == null)
            {
                HtmlElement r = webBrowser1.Document.GetElementById("r-email");
                if (r != null)
                {
                    r.Style = "display:none;";
                }

                HtmlElement emailHeaders = webBrowser1.Document.GetElementById("EmailHeaders");
                if (emailHeaders != null)
                {
                    emailHeaders.Style = "display:none;";
                }
            }

            // Called in both modes; in single-mail mode it receives a null list.
            MailItemHelper.drawMailItemInScreen(MailItemsSelected, webBrowser1);

            // A reopened form re-ticks header, body, timestamp and inline images by clicking them;
            // each click toggles its box and, through the handlers above, rebuilds the note.
            if (CaseNoteID != null)
            {
                Helpers.ShowPopUPMsg(webBrowser1, "Casenote", CaseNoteID);
                HtmlElement Eheader = webBrowser1.Document.GetElementById("Eheader");
                if (Eheader != null) Eheader.InvokeMember("click");
                HtmlElement Ebody = webBrowser1.Document.GetElementById("Ebody");
                if (Ebody != null) Ebody.InvokeMember("click");
                HtmlElement ETimestamp = webBrowser1.Document.GetElementById("ETimestamp");
                if (ETimestamp != null) ETimestamp.InvokeMember("click");
                HtmlElement EInlineImages = webBrowser1.Document.GetElementById("EInlineImages");
                if (EInlineImages != null) EInlineImages.InvokeMember("click");
            }

            setLabelsTranslations();
            ResizeForm();
            // When a drag enters the page body, panel1 is raised above the browser so that the
            // Windows Forms drop handlers receive the files.
            webBrowser1.Document.Body.DragOver += new HtmlElementEventHandler(WebBrowser_DragOver);
        }

        /// <summary>
        /// Called from the page; clearing FileName first keeps the previous choice out of the
        /// dialog.
        /// </summary>
        public void OpenBrowse()
        {
            opf.FileName = "";
            DialogResult result = opf.ShowDialog();
            if (result == DialogResult.OK)
            {
                // FileNames and SafeFileNames are paired by index; a failure on one file skips
                // only that file.
                for (int i = 0; i < opf.FileNames.Length; i++)
                {
                    try
                    {
                        ExtAttach.Add(new VA { val = opf.SafeFileNames[i], attach = opf.FileNames[i] });
                    }
                    catch (System.Exception) { }
                }
            }
            // Runs even when the dialog is cancelled, which just redraws the current list.
            DrawAttachFilesInHtml();
        }

        /// <summary>
        /// Rebuilds the whole external attachment list from ExtAttach each time; nothing is written
        /// when the page has no UploadAttachlist element.
        /// </summary>
        public void DrawAttachFilesInHtml()
        {
            HtmlElement l = webBrowser1.Document.GetElementById("UploadAttachlist");
            string str = string.Empty;

            foreach (var x in ExtAttach)
            {
                // The name is HTML-encoded as text and attribute-encoded in the name attribute
                // that RemoveElem passes back; for example "a&b.pdf" is shown as "a&amp;b.pdf",
                // yet the page returns "a&b.pdf" to match val.
                str += "<li>" + HttpUtility.HtmlEncode(x.val) + "<img class=\"removeIcon\" src=\"" + Helpers.removeIconSource() + "\" title=\"Remove attachment\" name=\"" + HttpUtility.HtmlAttributeEncode(x.val) + "\"  onclick=\"RemoveElem(this);\"></li>";
            }

            if (l != null)
            {
                l.InnerHtml = "<ul id=\"mylist\" style=\"padding-top:5px;\">" + str + "</ul>";
            }
        }

        /// <summary>
        /// Called by the page through AddExtAttach; it does not redraw the list.
        /// </summary>
        public void SaveNewAttachFiles(string filename, string filePath)
        {
            ExtAttach.Add(new VA { val = filename, attach = filePath });
        }

        /// <summary>
        /// Removes every entry with the given name, so two files added under the same name are both
        /// dropped.
        /// </summary>
        public void RemoveExternalAttach(string val)
        {
            try
            {
                // The matches are copied with ToList first, because removing from ExtAttach while
                // enumerating a lazy Where over it would throw.
                IEnumerable<VA> tmpVA = ExtAttach.Where(r => r.val == val).ToList();
                foreach (VA va in tmpVA)
                {
                    ExtAttach.Remove(va);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Single throws when no entry or more than one entry matches, or when the list is still
        /// null; the catch then leaves the list unchanged.
        /// </summary>
        public void RemoveFileFromEmailAttach(string val)
        {
            try
            {
                var tmpVA = EmailAttachList.Single(r => r.val == val);
                EmailAttachList.Remove(tmpVA);
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Runs under the wait window before the page exists; the fragments are built only for a
        /// single mail whose body is not blank.
        /// </summary>
        private void WorkerMethodLoading(object sender, Jacksonsoft.WaitWindowEventArgs e)
        {
            try
            {
                if (itemGL != null)
                {
                    if (IsContextMenu == true)
                    {
                        // Opened from the context menu: the body fragment holds only the text
                        // selected in the mail, and BodyDesc is ordered header, timestamp,
                        // subject, body.
                        if (itemGL.Body != null && !itemGL.Body.Trim().Equals(""))
                        {
                            MailHeader = "<b>From:</b>  " + h.GetSenderSMTPAddress(itemGL) + "<br><b>To:</b>  " + itemGL.To + "<br>";

                            if (itemGL.CC != null)
                            {
                                MailHeader += "<b>CC</b>: " + itemGL.CC + "<br>";
                            }
                            MailTimeStamp = "<b>Received on:</b> " + itemGL.ReceivedTime.ToString() + "<br>";
                            MailSubject = "<b>E-mail Subject:</b> " + itemGL.Subject + "<br>";
                            MailBody = Helpers.GetSelectedTextFromEmailBody(itemGL) + "<br>";
                            BodyDesc = MailHeader + MailTimeStamp + MailSubject + MailBody;
                        }
                    }
                    else
                    {
                        // Otherwise the whole body is used after RemoveUnwantedTags, and BodyDesc
                        // is header, body, timestamp with no subject line.
                        if (itemGL.Body != null && !itemGL.Body.Trim().Equals(""))
                        {
                            MailHeader = "<b>From:</b>  " + h.GetSenderSMTPAddress(itemGL) + "<br><b>To:</b>  " + itemGL.To + "<br>";

                            if (itemGL.CC != null)
                            {
                                MailHeader += "<b>CC</b>: " + itemGL.CC + "<br>";
                            }
                            MailTimeStamp = "<b>Received on:</b> " + itemGL.ReceivedTime.ToString() + "<br>";
                            MailSubject = "<b>E-mail Subject:</b> " + itemGL.Subject + "<br>";
                            MailBody = Helpers.RemoveUnwantedTags(itemGL, true) + "<br>";
                            BodyDesc = MailHeader + MailBody + MailTimeStamp;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "AddNoteToCaseWebForm.cs - WorkerMethodLoading - Error :" + ex.Message.ToString());
            }
            try
            {
                // The embedded page is written into the forms folder on every load, so the file on
                // disk always matches the resource, and then opened by its file URL; failures here
                // are swallowed.
                string data = OutlookAddInApp4LegalV._1._0._0.Properties.Resources.AddCaseNote;
                File.WriteAllText(ThisAddIn.WebResourcePath + "\\forms\\addMatterNote.html", data);
                webBrowser1.Url = new Uri(String.Format("file:///{0}/addMatterNote.html", ThisAddIn.WebResourcePath + "\\forms"));
            }
            catch (Exception)
            {
            }

        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// ReleaseCapture frees the mouse held by the control so that Windows can start its own
        /// move loop on the caption message; called by the page through MethodScriptMoveWindow.
        /// </summary>
        private void MoveWindow()
        {
            try
            {
                ReleaseCapture();
                SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
            catch (System.Exception)
            {
            }
        }

        private void checkboxesChecked()
        {
            try
            {
                HtmlElement eHeader = webBrowser1.Document.GetElementById("Eheader");
                HtmlElement ebody = webBrowser1.Document.GetElementById("Ebody");
                HtmlElement etimeStamp = webBrowser1.Document.GetElementById("ETimestamp");
                HtmlElement einlineImgs = webBrowser1.Document.GetElementById("EInlineImages");
                if (eHeader != null) eHeader.SetAttribute("checked", "checked");
                if (ebody != null) ebody.SetAttribute("checked", "checked");
                if (etimeStamp != null) etimeStamp.SetAttribute("checked", "checked");
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "AddNoteToCaseWebForm.cs - checkboxesChecked - Error: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Handlers are attached only under the same condition that built the mail fragments;
        /// inline images gets none, because it does not change the note text.
        /// </summary>
        private void addCheckBoxesEventHandler()
        {
            if (itemGL != null)
            {
                if (itemGL.Body != null && !itemGL.Body.Trim().Equals(""))
                {
                    HtmlElement eHeader = webBrowser1.Document.GetElementById("Eheader");
                    HtmlElement ebody = webBrowser1.Document.GetElementById("Ebody");
                    HtmlElement etimeStamp = webBrowser1.Document.GetElementById("ETimestamp");
                    HtmlElement einlineImgs = webBrowser1.Document.GetElementById("EInlineImages");

                    if (eHeader != null)
                    {
                        eHeader.AttachEventHandler("onclick", (object se, EventArgs ar) => { FillNote(); });
                    }

                    if (ebody != null)
                    {
                        ebody.AttachEventHandler("onclick", (object se, EventArgs ar) => { FillNote(); });
                    }

                    if (etimeStamp != null)
                    {
                        etimeStamp.AttachEventHandler("onclick", (object se, EventArgs ar) => { FillNote(); });
                    }
                }
            }
        }

        //Get the attach to display them in the apps list
        private void FillEmailAttach()
        {
            // Attachments are copied to the temp directory before the list is read; calling this
            // again, for example from MethodScriptFillEmailAttachments, replaces EmailAttachList,
            // so entries removed earlier come back.
            try
            {
                Helpers.AddEmailAttachToTempDir(itemGL);
                EmailAttachList = Helpers.AttachGetListOfDisPlayNameAndFileName(itemGL);
                if (EmailAttachList.Count > 0)
                {
                    HtmlElement l = webBrowser1.Document.GetElementById("listAttach");
                    string str = string.Empty;
                    str = "<ul style=\"padding-top:5px;\" id=\"EmailAttachList\">";
                    if (l != null)
                    {
                        foreach (var x in EmailAttachList)
                        {
                            // In this list the visible text comes from attach, while val goes into
                            // the name attribute that RemoveEmailAttach sends back as the removal
                            // key.
                            str += "<li>" + HttpUtility.HtmlEncode(x.attach) + "<img class=\"removeIcon\" src=\"" + Helpers.removeIconSource() + "\" title=\"Remove attachment\" name=\"" + HttpUtility.HtmlAttributeEncode(x.val) + "\" onclick=\"RemoveEmailAttach(this); \"></li>";
                        }

                        l.InnerHtml = str + "</ul>";
                    }
                }
                else
                {
                    // With no attachments, the label of the email-attachments option is hidden.
                    HtmlElement l1 = webBrowser1.Document.GetElementById("lblcbOne");
                    if (l1 != null)
                        l1.Style = "display:none;";
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "AddNoteToCaseWebForm.cs - FillEmailAttach - Error: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Entry point of the page's Save button; it stores the page's values, normalises the note,
        /// and either sends or asks for setup.
        /// </summary>
        public void SaveData(string CaseSubjecthtml, string Casetexthtml, string notehtml, string CreateAnotherVal)
        {
            CLogger.WriteLog(ELogLevel.INFO, "SaveData() (AddNoteToCase Form) - begin");
            try
            {
                CreateAnother = CreateAnotherVal;
                CaseId = CaseSubjecthtml;
                Casetext = Casetexthtml;
                // Trace: "a&amp;b<br>c?" decodes to "a&b<br>c?", the break becomes a newline,
                // newlines become spaces giving "a&b c?", and the replacements yield "a and b c".
                // Only the exact tags "<br>" and "<BR>" match the regex.
                if (notehtml != null)
                {
                    note = notehtml;

                    //Convert html Line breaks to \n new line char
                    Regex rx = new Regex("\\<(br|BR)\\>");
                    note = HttpUtility.HtmlDecode(note);
                    note = rx.Replace(note, Environment.NewLine);
                    note = note.Replace("\r", "").Replace("\n", " "); //<br> also displays line feed so it'll display twice
                    note = note.Replace("&", " and ").Replace("=", " equal ").Replace("?", "");
                }

                // Both the user id and the key are required; without them the setup form opens and
                // nothing is sent.
                if (!string.IsNullOrEmpty(ThisAddIn.userId) && !string.IsNullOrEmpty(ThisAddIn.userKey))
                {
                    sendingfile();
                }
                else
                {
                    SetupWebForm setup = new SetupWebForm();
                    setup.Show();
                }


            }
            catch (Exception ex)
            {
                // Any exception in this path shows a generic retry alert and is logged.
                OTAMessageBoxWebForm MessageBoxWEbForm = new OTAMessageBoxWebForm(lang.get("Alert_Something_went_wrong_please_tryagain"), MessageTypeEnum.error);
                MessageBoxWEbForm.Show();
                CLogger.WriteLog(ELogLevel.ERROR, "AddNoteToCaseWebForm.cs - SaveData - Error: " + ex.Message.ToString());
            }
            CLogger.WriteLog(ELogLevel.INFO, "AddNoteToCaseWebForm - SaveData() - End");
        }

        /// <summary>
        /// MailItemHelper.DeleteFilesInTempDirectory runs first, so this save's staging starts
        /// after that clean-up.
        /// </summary>
        public void sendingfile()
        {
            MailItemHelper.DeleteFilesInTempDirectory();
            if (itemGL != null)
            {
                // Staging runs on the UI thread before the wait window, since it reads checkbox
                // states from the page; the worker then uploads.
                SavingFilesBeforeSend();
                Jacksonsoft.WaitWindow.Show(this.WorkerMethodSendingFilesAddCaseNote, "Please wait.....");
            }
            else if (MailItemsSelected != null)
            {
                Jacksonsoft.WaitWindow.Show(this.WorkerMethodAddMatterNoteMultiEmail, "Please wait.....");
            }
            else
            {
                CLogger.WriteLog(ELogLevel.INFO, "mail is null - Upload To App4Legal (AddNoteToCase Form) ");
            }
        }

        /// <summary>
        /// Copies the files chosen on the page into temporary storage; each stage has its own try,
        /// so a failure in one still lets the later ones run.
        /// </summary>
        private void SavingFilesBeforeSend()
        {
            try
            {
                HtmlElement emailAttachmentsCheckBox = webBrowser1.Document.GetElementById("cbOne");
                HtmlElement includeEmailCheckBox = webBrowser1.Document.GetElementById("cbTwo");
                HtmlElement elist = webBrowser1.Document.GetElementById("listAttach");
                HtmlElement ebody = webBrowser1.Document.GetElementById("Ebody");
                HtmlElement einline = webBrowser1.Document.GetElementById("EInlineImages");
                try
                {
                    // Inline images are staged only when both the body and the inline-images boxes
                    // are ticked; a missing element throws here and is only logged.
                    if (ebody.GetAttribute("checked").ToString().ToLower() == "true" && einline.GetAttribute("checked").ToString().ToLower() == "true")
                    {
                        Helpers.AddInlineImageToTempDir(itemGL);
                    }
                }
                catch (Exception ex)
                {
                    CLogger.WriteLog(ELogLevel.ERROR, "(AddNoteToCase Form) AddInlineImageToTempDir Error: " + ex.Message);
                }

                //checking if Save as Attachment is checked.
                try
                {
                    // Saving the mail itself as an attachment shows an error box on failure, but
                    // the external and email attachments are still staged.
                    if (includeEmailCheckBox != null)
                    {
                        if (includeEmailCheckBox.GetAttribute("checked").ToString().ToLower() == "true")
                        {
                            if (itemGL != null)
                            {
                                Helpers.SaveEmailAsAttachmentWeb(itemGL);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    CLogger.WriteLog(ELogLevel.ERROR, "Save Email as Attachment Error:" + ex.Message);
                    OTAMessageBoxWebForm MessageBoxWEbForm = new OTAMessageBoxWebForm("Save Email as Attachment Error:" + ex.Message, MessageTypeEnum.error);
                    MessageBoxWEbForm.Show();
                }

                try
                {
                    var AttachedFilesArray = Directory.GetFiles(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "AttachmentsTemporaryDirectoryPath", false));
                }
                catch (Exception ex)
                {
                    CLogger.WriteLog(ELogLevel.ERROR, "AddNoteToCaseWebForm.cs - Sending attachment Error : " + ex.Message);
                    OTAMessageBoxWebForm MessageBoxWEbForm = new OTAMessageBoxWebForm("Sending attachment Error : " + ex.Message, MessageTypeEnum.error);
                    MessageBoxWEbForm.Show();
                }

                // Email attachments are staged only when cbOne is ticked, using whatever remains
                // in EmailAttachList after removals on the page.
                if (emailAttachmentsCheckBox != null)
                {
                    if (emailAttachmentsCheckBox.GetAttribute("checked").ToLower() == "true")
                    {
                        Helpers.SaveEmailAttachInTemporaryFileWeb(EmailAttachList, itemGL);
                    }
                }
                // External attachments are always staged, whatever the checkboxes say.
                Helpers.SaveExternalAttachmentsWeb(ExtAttach);

            }
            catch (Exception) { }
        }

        /// <summary>
        /// Parses with the current culture and returns "yyyy-MM-dd HH:mm:ss", which is four-digit
        /// year, two-digit month and day, and 24-hour time; if parsing fails, the input is logged
        /// and returned unchanged.
        /// </summary>
        private string reformatDate(string dateAsString)
        {
            string finalDate = string.Empty;
            try
            {
                finalDate = Convert.ToDateTime(dateAsString).ToString("yyyy-MM-dd HH:mm:ss");
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "AddNoteToCaseWebForm.cs - String - reformatDate - Date as string : " + dateAsString);
                CLogger.WriteLog(ELogLevel.ERROR, "AddNoteToCaseWebForm.cs - String - reformatDate - Error: " + ex.Message.ToString());
                return dateAsString;
            }

            return finalDate;
        }


        /// <summary>
        /// Runs on the wait window's worker thread; every read of the page and every form action
        /// goes through Invoke.
        /// </summary>
        private void WorkerMethodSendingFilesAddCaseNote(object sender, Jacksonsoft.WaitWindowEventArgs e)
        {
            string data = string.Empty;
            string CustomerPortal = string.Empty;
            string dir = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "AttachmentsTemporaryDirectoryPath", false);

            // Invoke blocks until the lambda finishes, so CustomerPortal is set before the request
            // is built; when the checkbox is absent, the parameter is left out.
            this.Invoke((Action)(() =>
            {
                HtmlElement CPortal = webBrowser1.Document?.GetElementById("CustomerPortal");
                if (CPortal != null)
                {
                    if (CPortal.GetAttribute("checked").ToString().ToLower() == "true") CustomerPortal = "&isVisibleToCP=yes"; else CustomerPortal = "&isVisibleToCP=no";
                }
            }));
            try
            {
                var AttachedFilesArray = Directory.GetFiles(ThisAddIn.pathTemporaryDirectory);
                string urparams = string.Empty;
                note = HttpUtility.HtmlDecode(note);
                // Newer servers get the email metadata parameters and a different endpoint; older
                // ones get only the comment, the portal flag and case_id.
                if (Helpers.IsNewerVersion("7.6", app4legalVersion))
                {
                    string CaseNotesParams = string.Empty;
                    // UrlEncode of a null or empty To gives null or empty, so a mail without
                    // recipients sends "Unknown".
                    if (string.IsNullOrEmpty(HttpUtility.UrlEncode(itemGL.To)))
                        CaseNotesParams += "&email_to=Unknown";
                    else CaseNotesParams += "&email_to=" + HttpUtility.UrlEncode(itemGL.To);
                    CaseNotesParams += "&email_from=" + HttpUtility.UrlEncode(h.GetSenderSMTPAddress(itemGL));
                    CaseNotesParams += "&email_from_name=" + HttpUtility.UrlEncode(itemGL.SenderName);
                    CaseNotesParams += "&email_date=" + reformatDate(itemGL.ReceivedTime.ToString());
                    CaseNotesParams += "&email_subject=" + HttpUtility.UrlEncode(Helpers.getValidSubjectName(itemGL));

                    // With note "a and b", case 12 and the portal box ticked, this yields
                    // "&comment=", a newline, "a+and+b", two newlines, a fixed footer line,
                    // "&isVisibleToCP=yes&case_id=12", then the email fields.
                    urparams = "&comment=" + Environment.NewLine + HttpUtility.UrlEncode(note) + Environment.NewLine + Environment.NewLine + "Added By App4Legal for Outlook." + CustomerPortal + "&case_id=" + CaseId + CaseNotesParams;
                    data = Web.sendRequestToPostFormDataAddEmailAsNote(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + App4Legal_API_Reference.NewAddNoteApi, dir, urparams);
                }
                else
                {
                    urparams = "&comment=" + Environment.NewLine + HttpUtility.UrlEncode(note) + Environment.NewLine + Environment.NewLine + "Added By App4Legal for Outlook." + CustomerPortal + "&case_id=" + CaseId;
                    data = Web.sentRequestToPostFormDataANDMultipleFiles(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/cases/note_add", dir, urparams);
                }
                var ser = new JavaScriptSerializer();
                // An empty error string in the reply is treated as success; anything else is
                // handled as access denied, field warnings or merged messages.
                errorSave errSave = ser.Deserialize<errorSave>(data);
                if (errSave.error.ToString().Length == 0)
                {
                    Helpers.SetOTJMailIcon(itemGL);

                    this.Invoke((Action)(() =>
                    {
                        // For case 12 titled "Lease" this stores {"id":
                        // "12","subject":"Lease","url":"<server>cases/edit/12","name":"Lease","type":"CaseNote"}
                        // in the mail's OTACases property.
                        string valueObject = "{\"id\": \"" + CaseId + "\",\"subject\":\"" + Helpers.RemoveSpecialCharacters(Casetext) + "\",\"url\":\"" + XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "cases/edit/" + CaseId + "\",\"name\":\"" + Helpers.RemoveSpecialCharacters(Casetext) + "\",\"type\":\"CaseNote\"}";
                        Helpers.AddUserProperty(itemGL, "OTACases", valueObject);
                        if (!string.IsNullOrEmpty(CreateAnother))
                        {
                            // The "M" + CaseId argument makes the new form show its pop-up and
                            // re-tick the content boxes when its page completes.
                            AddNoteToCaseWebForm anotherForm = new AddNoteToCaseWebForm(itemGL, IsContextMenu, "M" + CaseId);
                            anotherForm.Show();
                            // Setting TopMost true and then false brings the window to the front
                            // without leaving it above other windows.
                            anotherForm.TopMost = true;
                            anotherForm.TopMost = false;
                        }
                        else
                        {
                            OTAMessageBoxWebForm MessageBoxWEbForm = new OTAMessageBoxWebForm(lang.get("Alert_Case_Note_added_successfully"), MessageTypeEnum.success, FormNameEnum.Casenote, "M" + CaseId);
                            MessageBoxWEbForm.Show();
                            MessageBoxWEbForm.TopMost = true;
                            MessageBoxWEbForm.TopMost = false;

                        }
                        this.Close();
                    }));
                }
                else
                {
                    string SuccessWithErrorMsg = null;
                    try
                    {
                        // Access denied closes the form, shows the server's message as a warning,
                        // and ends the worker.
                        if (errSave.error.ToString().ToLower().Contains("access denied"))
                        {
                            this.Invoke((Action)(() =>
                            {
                                this.Close();
                                OTAMessageBoxWebForm MessageBoxWEbForm = new OTAMessageBoxWebForm(errSave.error.ToString(), MessageTypeEnum.warning);
                                MessageBoxWEbForm.Show();
                                MessageBoxWEbForm.TopMost = true;
                                MessageBoxWEbForm.TopMost = false;
                            }));
                            return;
                        }
                    }
                    catch { }
                    try
                    {
                        // Each property of the error object is wrapped in braces and read as a
                        // one-entry dictionary. A list value is appended as indented "-" lines:
                        // {"warning":["x","y"]} gives two lines, "-x" and "-y". A string value
                        // replaces the message.
                        dynamic jsonObject = Newtonsoft.Json.JsonConvert.DeserializeObject(data);
                        dynamic errorObject = jsonObject["error"];
                        // If the error is a plain string rather than an object, this cast throws,
                        // and the catch below cancels the wait window and shows the generic alert.
                        var myJObject = (Newtonsoft.Json.Linq.JObject)errorObject;
                        int childrenCount = 0;
                        foreach (var child in myJObject.Children())//For the new API 7.6 both warning and success can be returned, so we merge them in one message
                        {
                            string jsontoString = "{" + child.ToString() + "}";
                            Dictionary<string, Object> des = ser.Deserialize<Dictionary<string, Object>>(jsontoString);
                            foreach (KeyValuePair<string, Object> entry in des)
                            {
                                childrenCount += 1;
                                if (entry.Value is System.Collections.ArrayList)
                                {
                                    for (int i = 0; i < ((System.Collections.ArrayList)entry.Value).Count; i++)
                                    {
                                        SuccessWithErrorMsg = SuccessWithErrorMsg + System.Environment.NewLine + "            -" + ((System.Collections.ArrayList)entry.Value)[i];
                                    }
                                    CLogger.WriteLog(ELogLevel.ERROR, "Add Note to Matter - Error: " + entry.Key.ToString() + " : " + SuccessWithErrorMsg);
                                }
                                else
                                {
                                    SuccessWithErrorMsg = (string)entry.Value;
                                    CLogger.WriteLog(ELogLevel.ERROR, "Add Note to Matter - Error: " + entry.Key.ToString() + " : " + SuccessWithErrorMsg);
                                    // A string error on one of the email fields shows a modal
                                    // warning and returns without closing the form, so the user
                                    // can change it and save again.
                                    if (entry.Key.Equals("email_to") || entry.Key.Equals("email_from") || entry.Key.Equals("email_from_name") || entry.Key.Equals("email_subject"))
                                    {
                                        this.Invoke((Action)(() =>
                                        {
                                            OTAMessageBoxWebForm MessageBoxWEbForm = new OTAMessageBoxWebForm(entry.Key.ToString() + " : " + SuccessWithErrorMsg, MessageTypeEnum.warning);
                                            MessageBoxWEbForm.ShowDialog();
                                        }));
                                        return;
                                    }
                                }
                            }
                        }

                        CLogger.WriteLog(ELogLevel.INFO, "data.status doesn't have a value - Upload To App4Legal (AddNoteToCase Form) ");
                    }
                    catch (Exception ex)
                    {
                        e.Window.Cancel();
                        this.Invoke((Action)(() =>
                        {
                            OTAMessageBoxWebForm MessageBoxWEbForm = new OTAMessageBoxWebForm(lang.get("Alert_Something_went_wrong_refer__logs_details"), MessageTypeEnum.error);
                            MessageBoxWEbForm.Show();
                            MessageBoxWEbForm.TopMost = true;
                            MessageBoxWEbForm.TopMost = false;
                        }));
                        CLogger.WriteLog(ELogLevel.ERROR, "JsonConvert.DeserializeObject (Case Note Form)  ERROR JOSN:" + ex.StackTrace.ToString());
                        return;
                    }

                    // Any other error content is treated as a save with messages; here "create
                    // another" opens the form without a case note id, and the success box also
                    // shows the gathered text.
                    this.Invoke((Action)(() =>
                    {
                        if (!string.IsNullOrEmpty(CreateAnother))
                        {
                            AddNoteToCaseWebForm anotherForm = new AddNoteToCaseWebForm(itemGL, IsContextMenu);
                            anotherForm.Show();
                            anotherForm.TopMost = true;
                            anotherForm.TopMost = false;
                        }
                        else
                        {
                            OTAMessageBoxWebForm MessageBoxWEbForm = new OTAMessageBoxWebForm(lang.get("Alert_Case_Note_added_successfully"), MessageTypeEnum.success, FormNameEnum.Casenote, "M" + CaseId, SuccessWithErrorMsg);
                            MessageBoxWEbForm.Show();
                            MessageBoxWEbForm.TopMost = true;
                            MessageBoxWEbForm.TopMost = false;
                        }
                        this.Close();
                    }));
                }

            }
            catch (Exception ex)
            {
                // Any other exception is logged and reported on the UI thread; the form stays
                // open.
                this.Invoke((Action)(() =>
                {
                CLogger.WriteLog(ELogLevel.ERROR, "AddNoteToCaseWebForm.cs - WorkerMethodSendingFilesAddCaseNote - Error:" + ex.Message.ToString());
                OTAMessageBoxWebForm MessageBoxWEbForm = new OTAMessageBoxWebForm(lang.get("Alert_Something_went_wrong_refer__logs_details"), MessageTypeEnum.error);
                MessageBoxWEbForm.Show();
                MessageBoxWEbForm.TopMost = true;
                MessageBoxWEbForm.TopMost = false;
                }));
            }

        }

        /// <summary>
        /// Multi-mail variant of the upload worker; the selected mails are saved and posted by
        /// MailItemHelper rather than by this class.
        /// </summary>
        private void WorkerMethodAddMatterNoteMultiEmail(object sender, Jacksonsoft.WaitWindowEventArgs e)
        {
            string data = string.Empty;
            string CustomerPortal = string.Empty;
            string dir = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "AttachmentsTemporaryDirectoryPath", false);

            // Saving the selected items and reading the portal flag both happen inside Invoke,
            // with the browser passed in.
            this.Invoke((Action)(() =>
            {
                MailItemHelper.SaveSelectedMailItems(webBrowser1, MailItemsSelected);
                HtmlElement CPortal = webBrowser1.Document?.GetElementById("CustomerPortal");
                if (CPortal != null)
                {
                    if (CPortal.GetAttribute("checked").ToString().ToLower() == "true") CustomerPortal = "&isVisibleToCP=yes"; else CustomerPortal = "&isVisibleToCP=no";
                }
            }));
            try
            {
                var AttachedFilesArray = Directory.GetFiles(ThisAddIn.pathTemporaryDirectory);
                string urparams = string.Empty;
                note = HttpUtility.HtmlDecode(note);
                // Item1 reports overall success, and Item2 carries the per-request responses that
                // are shown to the user.
                Tuple<bool, List<requestResponseObj>> responses = MailItemHelper.addMailItemSelected(MailItemsSelected, CustomerPortal, note, CaseId, ExtAttach, webBrowser1);

                // The mails are tagged and given the OTACases property before Item1 is checked, so
                // this happens even when the server reports a failure.
                this.Invoke((Action)(() =>
                {
                    //In case of Specific E-mail Selection, we need to Mark Selected E-mails 
                    MailItemHelper.tagSelectedMailItems(MailItemsSelected, webBrowser1);
                    string valueObject = "{\"id\": \"" + CaseId + "\",\"subject\":\"" + Helpers.RemoveSpecialCharacters(Casetext) + "\",\"url\":\"" + XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "cases/edit/" + CaseId + "\",\"name\":\"" + Helpers.RemoveSpecialCharacters(Casetext) + "\",\"type\":\"CaseNote\"}";
                    MailItemHelper.AddUserPropertyForSelectedEmails(MailItemsSelected, valueObject, webBrowser1);
                }));

                if (responses.Item1)
                {
                    this.Invoke((Action)(() =>
                    {
                        if (!string.IsNullOrEmpty(CreateAnother))
                        {
                            AddNoteToCaseWebForm anotherForm = new AddNoteToCaseWebForm(MailItemsSelected, IsContextMenu, "M" + CaseId);
                            anotherForm.Show();
                            anotherForm.TopMost = true;
                            anotherForm.TopMost = false;
                        }
                        else
                        {
                            OTAMessageBoxWebForm MessageBoxWEbForm = new OTAMessageBoxWebForm(lang.get("Alert_Case_Note_added_successfully"), MessageTypeEnum.success, FormNameEnum.Casenote, "M" + CaseId, responses.Item2);
                            MessageBoxWEbForm.Show();
                            MessageBoxWEbForm.TopMost = true;
                            MessageBoxWEbForm.TopMost = false;

                        }
                        this.Close();
                    }));
                }
                else
                {
                    // On failure only the first response's message is shown, in a modal warning,
                    // and the form stays open for another try.
                    this.Invoke((Action)(() =>
                    {
                        List<requestResponseObj> responseMsg = responses.Item2;
                        OTAMessageBoxWebForm MessageBoxWEbForm = new OTAMessageBoxWebForm(responseMsg[0].message, MessageTypeEnum.warning);
                        MessageBoxWEbForm.ShowDialog();
                    }));
                }

            }
            catch (Exception ex)
            {
                this.Invoke((Action)(() =>
                {
                    CLogger.WriteLog(ELogLevel.ERROR, "AddNoteToCaseWebForm.cs - WorkerMethodSendingFilesAddCaseNote - Error:" + ex.Message.ToString());
                    OTAMessageBoxWebForm MessageBoxWEbForm = new OTAMessageBoxWebForm(lang.get("Alert_Something_went_wrong_refer__logs_details"), MessageTypeEnum.error);
                    MessageBoxWEbForm.Show();
                    MessageBoxWEbForm.TopMost = true;
                    MessageBoxWEbForm.TopMost = false;
                }));
            }

        }

        /// <summary>
        /// Reached from checkbox clicks and from MethodScripFillNote.
        /// </summary>
        private void FillNote()
        {
            /*
			 * the purpose of this function is to fill a note with:
			 * header,body or timestamp
			 */

            HtmlElement eHeader = webBrowser1.Document.GetElementById("Eheader");
            HtmlElement ebody = webBrowser1.Document.GetElementById("Ebody");
            HtmlElement etimeStamp = webBrowser1.Document.GetElementById("ETimestamp");
            string sendInfo = string.Empty;



            // The order is header, timestamp, subject, body, and the subject follows the header
            // box; with header and body ticked and timestamp clear, the result is MailHeader +
            // MailSubject + MailBody.
            if (eHeader != null)
            {
                if (eHeader.GetAttribute("checked").ToLower() == "true")
                {
                    sendInfo = MailHeader;
                }
            }

            if (etimeStamp != null)
            {
                if (etimeStamp.GetAttribute("checked").ToLower() == "true")
                {
                    sendInfo += MailTimeStamp;
                }
            }
            if (eHeader != null)
            {
                if (eHeader.GetAttribute("checked").ToLower() == "true")
                {
                    sendInfo += MailSubject;
                }
            }

            if (ebody != null)
            {
                if (ebody.GetAttribute("checked").ToLower() == "true")
                {
                    sendInfo += MailBody;
                }
            }

            // When no box is ticked, an empty string is passed to the page.
            FillDescriptionTag(sendInfo);

        }
        #endregion

        #region Size of Form
        private void AddNoteToCaseWebForm_Shown(object sender, EventArgs e)
        {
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
        private int getUnwantedHeight()
        {
            var res = 80;
            try
            {
                int topheight = 0, bottomheight = 0, totalHeight = 0;
                HtmlElement x = webBrowser1.Document.GetElementById("headerNav");
                HtmlElement y = webBrowser1.Document.GetElementById("footerNav");

                if (x != null)
                {
                    topheight = x.ClientRectangle.Height;
                }
                if (y != null)
                {
                    bottomheight = y.ClientRectangle.Height;
                }
                if (topheight != 0)
                    totalHeight += topheight;
                if (bottomheight != 0)
                    totalHeight += bottomheight;
                if (totalHeight != 0)
                    if (topheight != 0 && bottomheight != 0)
                        res = totalHeight;
            }
            catch (Exception)
            {

            }
            return res;
        }
        #endregion

        #region Drag and Drop Controls

        /// <summary>
        /// panel1 is sent back first so the browser regains the mouse. Each dropped file is added
        /// by name and full path, while each folder raises a modal warning and is skipped.
        /// </summary>
        private void panel1_DragDrop(object sender, DragEventArgs e)
        {
            panel1.SendToBack();
            string[] FileList = (string[])e.Data.GetData(DataFormats.FileDrop, false);
            for (int i = 0; i < FileList.Length; i++)
            {
                FileAttributes attr = File.GetAttributes(Path.GetFullPath(FileList[i]));

                //detect whether its a directory or file
                if ((attr & FileAttributes.Directory) != FileAttributes.Directory)
                {
                    ExtAttach.Add(new VA { val = Path.GetFileName(FileList[i]), attach = Path.GetFullPath(FileList[i]) });
                }
                else
                {
                    OTAMessageBoxWebForm MessageBoxWEbForm = new OTAMessageBoxWebForm(lang.get("Alert_Folders_not_allowed"), MessageTypeEnum.warning);
                    MessageBoxWEbForm.ShowDialog();
                }
            }
            DrawAttachFilesInHtml();
        }

        private void panel1_DragEnter(object sender, DragEventArgs e)
        {

            // Only file drops are accepted; any other dragged data shows the no-drop cursor.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.All;
            else
                e.Effect = DragDropEffects.None;
        }
        /// <summary>
        /// Leaving the panel, by drag or by mouse, puts it behind the browser again so ordinary
        /// clicks reach the page.
        /// </summary>
        private void panel1_DragLeave(object sender, EventArgs e)
        {
            panel1.SendToBack();
        }
        private void panel1_MouseLeave(object sender, EventArgs e)
        {
            panel1.SendToBack();
        }
        /// <summary>
        /// First step of a file drop: the page body's DragOver raises panel1, which then gets
        /// DragEnter and DragDrop.
        /// </summary>
        private void WebBrowser_DragOver(object sender, HtmlElementEventArgs e)
        {
            panel1.BringToFront();
        }
        //Call javascript functions from c#
        private void FillDescriptionTag(string bdy)
        {
            // Calls the page's FillNote script function with the HTML fragment, and only once a
            // document is loaded.
            if (webBrowser1.Document != null)
            {
                webBrowser1.Document.InvokeScript("FillNote", new object[] { bdy });
            }
        }

        private string DrawHtmlFirstPart()
        {
            string javascript = @"<!DOCTYPE html>" + Environment.NewLine +
"<html>" + Environment.NewLine +
"<!-- saved from url=(0014)about:internet -->" + Environment.NewLine +
"<head>" + Environment.NewLine +
"<meta charset=\"UTF-8\">" + Environment.NewLine +
"<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\" >" + Environment.NewLine +
"<meta name=\"viewport\" content=\"width=device-width, initial-scale=1, shrink-to-fit=no\">" + Environment.NewLine +
"<meta name=\"description\" content=\"\">" + Environment.NewLine +
"<meta name=\"author\" content=\"\">" + Environment.NewLine +
"<meta http-equiv=\"cache-control\" content=\"no-cache\" />" + Environment.NewLine +
"<script type=\"text/javascript\" src=\"" + ThisAddIn.WebResourcePath + "/tinymce/tinymce.min.js\"></script>" + Environment.NewLine +
"<script src=\"" + ThisAddIn.WebResourcePath + "/js/apiRequests.js\"></script >" + Environment.NewLine +
"<script src=\"" + ThisAddIn.WebResourcePath + "/js/globalFunc.js\"></script >" + Environment.NewLine +
"<script src=\"" + ThisAddIn.WebResourcePath + "/jquery/jquery-3.4.1.min.js\"></script>" + Environment.NewLine +
"<script src=\"" + ThisAddIn.WebResourcePath + "/popper/popper.js\"></script >" + Environment.NewLine +
"<link href=\"" + ThisAddIn.WebResourcePath + "/hijri/bootstrap/bootstrap-datetimepicker.min.css\" media=\"all\" rel=\"stylesheet\" />" + Environment.NewLine +
"<link href=\"" + ThisAddIn.WebResourcePath + "/font-awesome/css/all.min.css\" media=\"all\" rel=\"stylesheet\" />" + Environment.NewLine +

        "<link rel=\"stylesheet\" href=\"" + ThisAddIn.WebResourcePath + "/bootstrap/css/bootstrap.min.css\">" + Environment.NewLine +
        "<link rel=\"stylesheet\" href=\"" + ThisAddIn.WebResourcePath + "/select2/css/select2.css\">" + Environment.NewLine +
        "<script src=\"" + ThisAddIn.WebResourcePath + "/bootstrap/js/bootstrap.min.js\"></script >" + Environment.NewLine +
        "<script src=\"" + ThisAddIn.WebResourcePath + "/select2/js/select2.js\"></script >" + Environment.NewLine +
        "<link rel=\"stylesheet\" href=\"" + ThisAddIn.WebResourcePath + "/bootstrap-datepicker-1.6.4-dist/css/bootstrap-datepicker.min.css\">" + Environment.NewLine +
        "<script src=\"" + ThisAddIn.WebResourcePath + "/bootstrap-datepicker-1.6.4-dist/js/bootstrap-datepicker.min.js\"></script >" + Environment.NewLine +

"<style>#DialogBrowse { background: url('" + ThisAddIn.WebResourcePath + "/aui/images/draganddropImage.png');cursor:pointer;background-position:center;background-repeat:no-repeat;}" + Environment.NewLine +
".nicEdit-button { background-image: url('" + ThisAddIn.WebResourcePath + "/aui/images/nicEditorIcons.gif') !important;}" + Environment.NewLine +
"</style>";
            javascript = javascript.Replace("\\", "/");
            return javascript;
        }


        #endregion

        #region Some HTML Events

        private void webBrowser1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Shortcuts are off only while F5 is pressed, so the browser ignores it; any other key
            // turns them back on, and copy and paste keep working.
            if (e.KeyCode == Keys.F5)
            {
                this.webBrowser1.WebBrowserShortcutsEnabled = false;
            }
            else
            {
                this.webBrowser1.WebBrowserShortcutsEnabled = true;
            }
        }

        private void updateStatus(string statusDataToPost)
        {
            try
            {
                // Posts the page's data to the add_screen_transition endpoint and ignores the
                // reply; errors go back to the calling script.
                string data = Web.sendRequestToPostData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/cases/add_screen_transition", statusDataToPost);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Fills the page's labels and buttons from the configured language, and skips any element
        /// that the page does not contain.
        /// </summary>
        public void setLabelsTranslations()
        {
            try
            {
                Language lang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));

                HtmlElement x = webBrowser1.Document.GetElementById("HeaderTitle");
                if (x != null) x.InnerText = lang.get("add_email_as_case_note");

                HtmlElement y = webBrowser1.Document.GetElementById("lblCaseSubject");
                if (y != null) y.InnerText = lang.get("case_subject");

                HtmlElement CPortal = webBrowser1.Document.GetElementById("lblCustomerPortal");
                if (CPortal != null) CPortal.InnerText = lang.get("Customer-portal");

                HtmlElement EmailHeader = webBrowser1.Document.GetElementById("lblEheader");
                if (EmailHeader != null) EmailHeader.InnerText = lang.get("add_email_header");

                HtmlElement EmailBody = webBrowser1.Document.GetElementById("lblBEbody");
                if (EmailBody != null) EmailBody.InnerText = lang.get("add_email_body");

                HtmlElement ETimestamp = webBrowser1.Document.GetElementById("lblETimestamp");
                if (ETimestamp != null) ETimestamp.InnerText = lang.get("add_mail_time_stamp");

                HtmlElement InlineImages = webBrowser1.Document.GetElementById("lblEInlineImages");
                if (InlineImages != null) InlineImages.InnerText = lang.get("inline_images");

                HtmlElement Note = webBrowser1.Document.GetElementById("lblNote");
                if (Note != null) Note.InnerText = lang.get("note");

                HtmlElement Attachments = webBrowser1.Document.GetElementById("lblAttachments");
                if (Attachments != null) Attachments.InnerText = lang.get("attachments");

                HtmlElement save = webBrowser1.Document.GetElementById("edit-issue-submit");
                if (save != null) save.InnerText = lang.get("save");

                HtmlElement cancel = webBrowser1.Document.GetElementById("edit-issue-Cancel");
                if (cancel != null) cancel.InnerText = lang.get("cancel");

                HtmlElement IncludeEmail = webBrowser1.Document.GetElementById("include_email_as_attachment");
                if (IncludeEmail != null) IncludeEmail.InnerText = lang.get("include_email_as_attachment");

                HtmlElement EmailsAttachments = webBrowser1.Document.GetElementById("InCludeEmailAttas");
                if (EmailsAttachments != null) EmailsAttachments.InnerText = lang.get("email_attachments");

                HtmlElement btnSaveAnother = webBrowser1.Document.GetElementById("btnSaveAnother");
                // Uses the form's lang field instead of the local one; both come from the same
                // SelectedLanguage setting.
                if (btnSaveAnother != null) btnSaveAnother.InnerText = this.lang.get("btnSaveAnother");

                HtmlElement lblIncludeEmailsAttachments = webBrowser1.Document.GetElementById("lblIncludeEmailsAttachments");
                if (lblIncludeEmailsAttachments != null) lblIncludeEmailsAttachments.InnerText = lang.get("lblIncludeEmailsAttachments");
            }
            catch (Exception) { }
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Disposes the container-owned components together with the form.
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
        /// webBrowser1 is added before panel1, so it sits above the drop panel that covers the same
        /// area; only panel1 allows drops. Script error dialogs are suppressed, and browser
        /// shortcuts start off.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddNoteToCaseWebForm));
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.opf = new System.Windows.Forms.OpenFileDialog();
            this.panel1 = new System.Windows.Forms.Panel();
            this.headerPanel1 = new HeaderPanel("add_email_as_case_note");
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.Location = new System.Drawing.Point(0, 38);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.ScriptErrorsSuppressed = true;
            this.webBrowser1.Size = new System.Drawing.Size(855, 548);
            this.webBrowser1.TabIndex = 1;
            this.webBrowser1.WebBrowserShortcutsEnabled = false;
            this.webBrowser1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
            this.webBrowser1.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.webBrowser1_PreviewKeyDown);
            // 
            // opf
            // 
            this.opf.Multiselect = true;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(855, 586);
            this.panel1.TabIndex = 3;
            this.panel1.AllowDrop = true;
            this.panel1.DragDrop += new System.Windows.Forms.DragEventHandler(this.panel1_DragDrop);
            this.panel1.DragEnter += new System.Windows.Forms.DragEventHandler(this.panel1_DragEnter);
            this.panel1.DragLeave += new System.EventHandler(this.panel1_DragLeave);
            this.panel1.MouseLeave += new System.EventHandler(this.panel1_MouseLeave);
            // 
            // headerPanel1
            // 
            this.headerPanel1.BackColor = System.Drawing.Color.White;
            this.headerPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerPanel1.Location = new System.Drawing.Point(0, 0);
            this.headerPanel1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.headerPanel1.Name = "headerPanel1";
            this.headerPanel1.Size = new System.Drawing.Size(855, 38);
            this.headerPanel1.TabIndex = 2;
            // 
            // AddNoteToCaseWebForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(855, 586);
            this.Controls.Add(this.webBrowser1);
            this.Controls.Add(this.headerPanel1);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AddNoteToCaseWebForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Add Matter Note";
            this.Load += new System.EventHandler(this.AddCaseNoteWebForm_Load);
            this.Shown += new System.EventHandler(this.AddNoteToCaseWebForm_Shown);
            this.ResumeLayout(false);
        }

        #endregion

        #region Scripts Manager
        /// <summary>
        /// Object given to the browser as ObjectForScripting; each public method here can be called
        /// by the page's scripts through window.external.
        /// </summary>
        [ComVisible(true)]
        public class ScriptManager
        {
            private AddNoteToCaseWebForm mForm;

            /// <summary>
            /// Saves the new key to the XML file and updates the in-memory key that SaveData checks
            /// before sending.
            /// </summary>
            public void MethodScriptSetNewApiKey(string newApiKey)
            {
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", newApiKey, true);
                ThisAddIn.userKey = newApiKey;
            }

            /// <summary>
            /// Shows the account dialog modally with the page's data.
            /// </summary>
            public void MethodScriptAddAccount(string jsonString, string category_Id, string type, string contactOrCompanyId)
            {
                AddAccount AddAccount = new AddAccount(jsonString, category_Id, type, contactOrCompanyId);
                AddAccount.ShowDialog();
            }
            /// <summary>
            /// Logs the current user out, with this form passed to the helper.
            /// </summary>
            public void MethodScriptUnAutorizedUser()
            {
                Helpers.logOutFromCurrentUser(mForm);
            }

            public ScriptManager(AddNoteToCaseWebForm form)
            {
                this.mForm = form;
            }

            /// <summary>
            /// Receives the name attribute of an email-attachment list item and removes the
            /// matching entry.
            /// </summary>
            public void DeleteAttacItem(string e)
            {
                mForm.RemoveFileFromEmailAttach(e);
            }

            /// <summary>
            /// Removes every external attachment with the given display name.
            /// </summary>
            public void DeleteExtAttachment(string fname)
            {
                mForm.RemoveExternalAttach(fname);
            }

            /// <summary>
            /// Adds an external attachment on the page's behalf without redrawing the list.
            /// </summary>
            public void AddExtAttach(string fname, string Fpath)
            {
                mForm.SaveNewAttachFiles(fname, Fpath);
            }

            /// <summary>
            /// Hands the page the current user key.
            /// </summary>
            public string MethodScriptGetApi()
            {
                return ThisAddIn.userKey;
            }
            public bool MethodScriptIsNewerVersion()
            {
                // Same version comparison used by the form, but against "7.20.0".
                return Helpers.IsNewerVersion("7.20.0", mForm.app4legalVersion);
            }
            public string MethodScriptGetUrl()
            {
                return XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);
            }

            public void MethodScripFillNote()
            {
                mForm.FillNote();
            }

            public void MethodScripUpdateTransition(string postData)
            {
                // Exceptions from updateStatus are rethrown back to the calling script.
                mForm.updateStatus(postData);
            }

            public string MethodScriptGetAssignedMemberTranslation()
            {
                // Reads the language afresh on each call and returns its "opponent" entry.
                Language lang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
                return lang.get("opponent");
            }

            public void MethodScriptResizeForm()
            {
                mForm.ResizeForm();
            }

            public void MethodScriptSaveData(string CaseSubjecthtml, string Casetexthtml, string notehtml, string CreateAnother = null)
            {
                // CreateAnother defaults to null, so a call from the page without a fourth
                // argument does a plain save.
                mForm.SaveData(CaseSubjecthtml, Casetexthtml, notehtml, CreateAnother);
            }

            public void MethodScriptBrowse()
            {
                mForm.OpenBrowse();
            }

            public void MethodScriptFillEmailAttachments()
            {
                // Re-copies and relists the mail's attachments, replacing EmailAttachList.
                mForm.FillEmailAttach();
            }

            public void MethodScriptMoveWindow()
            {
                // Lets a mouse-down in the page start a move of the form.
                mForm.MoveWindow();
            }
        }
        #endregion
    }
}
