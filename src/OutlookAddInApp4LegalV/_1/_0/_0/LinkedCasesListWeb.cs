/*
 * Shows a window that lists the matters and tasks related to a mail item as HTML cards in a
 * WebBrowser control. On load, a wait window runs WorkerMethodGetRelatedIssues, which fetches each
 * linked item's edit data from the configured App4LegalURL API and builds the card markup into
 * ListOfCases. It then writes the page template from the resources to disk and navigates to it.
 * When that document finishes loading, the handler injects ListOfCases into the page, wires card
 * clicks to open the item's URL, calls the page's AfterOptionInjection script and makes the header
 * drag the window. Page script calls back into the form through ScriptManager.
 */
namespace OutlookAddInApp4LegalV._1._0._0
{
    using App4legal.Model.Classes;
    using Jacksonsoft;
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using System.Web;
    using System.Windows.Forms;
    using Microsoft.Web.WebView2.Core;
    using Newtonsoft.Json.Linq;
    using System.ComponentModel;

    
    [ComVisibleAttribute(true),
    PermissionSetAttribute(SecurityAction.Demand, Name = "FullTrust")]
    public class LinkedCasesListWeb : Form
    {
        #region Scripting Code

        /// <summary>
        /// Set as the browser's ObjectForScripting, so page JavaScript can call these public
        /// methods; COM visibility is what makes them reachable from script.
        /// </summary>
        [ComVisibleAttribute(true)]
        public class ScriptManager
        {
            LinkedCasesListWeb mForm;

            /// <summary>
            /// Persists the key to the XML settings file and also updates the in-memory
            /// ThisAddIn.userKey, so later requests use it without re-reading the file.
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
            public ScriptManager(LinkedCasesListWeb form) { 
                mForm = form;
            }
            /// <summary>
            /// Delegates to the form, so a script-initiated navigation also closes this window.
            /// </summary>
            public void MethodScriptGoNavigate(string URL)
            {
                mForm.GoNavigateUrl(URL);
            }
        }

        #endregion
        /// <summary>
        /// Together with ReleaseCapture, this lets MoveWindow fake a title-bar press on a
        /// borderless page header.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        [DllImportAttribute("user32.dll")]
        public static extern bool ReleaseCapture();
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;

        /// <summary>
        /// Closes the window first, then opens the URL only if it is an absolute http or https URI.
        /// Anything else, such as a relative path, an empty string or a javascript: link, is
        /// silently dropped after the window has already closed.
        /// </summary>
        public void GoNavigateUrl(string url)
        {
            this.Close();
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                // Starting a process with a web address opens it in the user's default handler
                // rather than in this embedded browser.
                Process.Start(uri.AbsoluteUri);
            }
        }

        #region Global Needed var declarations
        /// <summary>
        /// Null selects the "no related matter" card; it is set only by the constructor that takes
        /// cases.
        /// </summary>
        private App4legal.Model.Classes.Cases linkedCases;
        /// <summary>
        /// Built on the wait-window worker and read in DocumentCompleted, so it must be complete
        /// before navigation starts, which the worker ensures by navigating last.
        /// </summary>
        private String ListOfCases;
        private Language lang;
        private string dataToPostAddCaseGL, DueDate, CasePriority;
        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.WebBrowser webBrowser1;
        private System.Windows.Forms.Timer timer2;
        private System.ComponentModel.BackgroundWorker backgroundWorker2;
        private System.Windows.Forms.Timer timer3;
        private System.ComponentModel.BackgroundWorker backgroundWorker3;
        private System.Windows.Forms.Timer timer1;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;

        /// <summary>
        /// Leaves linkedCases null, so the window shows the "no related matter" card.
        /// </summary>
        public LinkedCasesListWeb()
        {
            this.ListOfCases = string.Empty;
            lang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
            dataToPostAddCaseGL = string.Empty;
            InitializeComponent();
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one replaces the designer title with the
        /// localized "label_activity" text when a translation exists.
        /// </summary>
        public LinkedCasesListWeb(App4legal.Model.Classes.Cases linkedCases)
        {         
            this.ListOfCases = string.Empty;
            lang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
            dataToPostAddCaseGL = string.Empty;
            InitializeComponent();
            if (string.IsNullOrEmpty(lang.get("label_activity")) == false)
            { this.Text = lang.get("label_activity"); }
            this.linkedCases = linkedCases;           
        }

        /// <summary>
        /// The scripting object is attached before any navigation, so the page can reach
        /// ScriptManager as soon as it loads.
        /// </summary>
        private void LinkedCasesListWeb_Load(object sender, EventArgs e)
        {
            webBrowser1.ObjectForScripting = new ScriptManager(this);
            Jacksonsoft.WaitWindow.Show(WorkerMethodGetRelatedIssues, "Please wait.....");
        }

        private void WorkerMethodGetRelatedIssues(object sender, WaitWindowEventArgs e)
        {
            // Hard-coded English texts are fallbacks used when the language file has no entry for
            // the key.
            string noLinkedMatter = "No related matter found!";
            if (string.IsNullOrEmpty(lang.get("txtNoRelatedMattersFound")) == false) noLinkedMatter = lang.get("txtNoRelatedMattersFound");
            string searchingError = "Something went wrong!";
            if (string.IsNullOrEmpty(lang.get("txtSomeThingWentWrong")) == false) searchingError = lang.get("txtSomeThingWentWrong");

            try
            {

                // A null linkedCases shows the "no related matter" card. An empty list adds no cards
                // at all.
                if (this.linkedCases != null)
                {

                    if (this.linkedCases.data.Count > 0)
                    {
                        // Reverses the list in place, so cards are shown in the opposite order to
                        // the one received.
                        this.linkedCases.data.Reverse();
                        int i = 1;
                        foreach (var linkedCase in this.linkedCases.data)
                        {
                            // The item type picks the icon file: type "task" gives
                            // ".../aui/images/task.png", with backslashes turned into forward
                            // slashes so the path works as an HTML src.
                            string imgHref = (ThisAddIn.WebResourcePath + "/aui/images/" + linkedCase.type + ".png")
                        .Replace("\\", "/");
                            string caseName = linkedCase.id;
                            // Without an id, the part of the name before the first colon is used,
                            // so a name "M12: Lease" gives "M12".
                            if (string.IsNullOrEmpty(caseName)) caseName = linkedCase.name.Split(':')[0];

                            string case_data = string.Empty;

                            string FormModified = string.Empty;
                            string TaskDueDate = string.Empty;
                            string Priority = string.Empty;
                            string ArrivalDate = string.Empty;
                            string ModifiedOn = string.Empty;
                            string CreatedOn = string.Empty;

                            // Tasks and cases come from different API endpoints, and their values
                            // sit under taskValues or caseValues; a response without success.data
                            // throws, which the catch below turns into the error card.
                            if (linkedCase.type.ToLower().Trim() == "task")
                            {
                                case_data = Web.sendRequestToGETtData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL") + "modules/api/tasks/edit/" + caseName);
                                dynamic item = JToken.Parse(case_data);
                                dynamic data = item.success.data;
                                dynamic formData = data.formData;
                                dynamic priorities = formData.priorities;
                                dynamic values = data.taskValues;

                                FormModified = string.Empty;
                                TaskDueDate = values.dueDate;
                                Priority = values.priority;
                                ArrivalDate = values.caseArrivalDate;
                                ModifiedOn = values.modifiedOn;
                                CreatedOn = values.createdOn;
                            }
                            else
                            {
                                case_data = Web.sendRequestToGETtData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL") + "modules/api/cases/edit/" + caseName);
                                dynamic item = JToken.Parse(case_data);
                                dynamic data = item.success.data;
                                dynamic formData = data.formData;
                                dynamic priorities = formData.priorities;
                                dynamic values = data.caseValues;

                                FormModified = string.Empty;
                                TaskDueDate = values.dueDate;
                                Priority = values.priority;
                                ArrivalDate = values.caseArrivalDate;
                                ModifiedOn = values.modifiedOn;
                                CreatedOn = values.createdOn;
                            }
                            // The date shown under "Modified On" is the first non-empty value in
                            // the order modifiedOn, caseArrivalDate, dueDate, createdOn. For
                            // example, with modifiedOn empty and an arrival date set, the arrival
                            // date is shown.
                            if (string.IsNullOrEmpty(ModifiedOn) == false)
                            {
                                FormModified = ModifiedOn;
                            }
                            else if (string.IsNullOrEmpty(ArrivalDate) == false)
                            {
                                FormModified = ArrivalDate;
                            }
                            else if (string.IsNullOrEmpty(TaskDueDate) == false)
                            {
                                FormModified = TaskDueDate;
                            }
                            else if (string.IsNullOrEmpty(CreatedOn) == false)
                            {
                                FormModified = CreatedOn;
                            }
                            string caseUrl = linkedCase.url;
                           
                            // A URL that starts with one fixed site prefix is rewritten to the
                            // equivalent host form before it is stored in the card.
                            if (caseUrl != null && caseUrl.Contains("https://www.jalretec.com/site"))
                            {
                                caseUrl = caseUrl.Replace("https://www.jalretec.com/site", "https://site.jalretec.com");
                            }
                            
                            string imgPriority = string.Empty;
                            // The priority value names the icon file the same way the type does.
                            // This path keeps its backslashes.
                            imgPriority = ThisAddIn.WebResourcePath + "/aui/images/" + Priority + ".png";

                            // The subject arrives URL-encoded; it is decoded first and then
                            // HTML-encoded below, so the card displays readable text.
                            string casesubject = HttpUtility.UrlDecode(linkedCase.subject);

                            // The URL is kept in the anchor's name attribute because
                            // addLinksEventHandler reads it from there. tabindex counts up from 1
                            // per card, in display order.
                            ListOfCases += "<div class=\"card\"><div class=\"card-body\"> <div class=\"row\" style=\"padding:0.3rem;\"><div class=\"col-sm-1\" style=\"text-align:right;\"><img style=\"width: 24px;height: 25px;\" src=\"" + HttpUtility.HtmlEncode(imgPriority) + "\" /></div><div class=\"col-sm-11\"><img style=\"max-width:24px;max-height:24px;padding: top;position: absolute;\" src=\"" + HttpUtility.HtmlEncode(imgHref) + "\" />&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<a href=\"javascript:void(0)\" tabindex=\"" + i + "\" name=\"" + HttpUtility.HtmlEncode(caseUrl) + "\" class=\"CaseItem\">" + HttpUtility.HtmlEncode(caseName) + "</a><p class=\"card-text\">" + HttpUtility.HtmlEncode(casesubject) + "</a></p>Modified On: <a>" +
                                HttpUtility.HtmlEncode(FormModified) + "</a></div></div></div></div><br>";
                            i++;
                        }

                    }

                }
                else
                { ListOfCases = "<div class=\"card\"><div class=\"card-body\">   <div class=\"row\" style=\"padding:0.3rem;\"><div class=\"col-sm-12\" >" + noLinkedMatter + " </div></div></div></div><br>"; }
            }
            catch (Exception ex)
            {
                // The error card is appended after any cards already built, so a failure partway
                // through still shows the earlier items above the red message.
                CLogger.WriteLog(ELogLevel.ERROR, "Getting related Cases Error: " + ex.Message.ToString());
              ListOfCases += "<div class=\"card\"><div class=\"card-body\">   <div class=\"row\" style=\"padding:0.3rem;\"><div class=\"col-sm-12\" style=\"color: red;\">" +searchingError+ " </div></div></div></div><br>";
            }
            string pageHtml = OutlookAddInApp4LegalV._1._0._0.Properties.Resources.LinkedCases;
            // The template is rewritten on every load, replacing whatever file was there. The
            // cards are not in this file; they are injected after the document loads.
            System.IO.File.WriteAllText(ThisAddIn.WebResourcePath + "\\forms\\Linked Cases.html", pageHtml);
            // Invoke moves the navigation onto the form's UI thread, which owns the WebBrowser
            // control.
            this.Invoke(new Action(() => webBrowser1.Navigate(ThisAddIn.WebResourcePath + "\\forms\\Linked Cases.html")));
        }

        private void MoveWindow()
        {
            try
            {

                ReleaseCapture();
                // Releasing the mouse capture and sending a non-client button-down with HT_CAPTION
                // makes Windows treat the press as a title-bar drag, so the form moves with the
                // mouse.
                SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
            catch (Exception ex) { 
            
            }
        }

        /// <summary>
        /// Runs the post-load steps in order: header image, card injection, link wiring, page
        /// script, then drag support. The link handlers need the cards already in the DOM.
        /// </summary>
        private void webBrowser1_DocumentCompleted(object sender,
WebBrowserDocumentCompletedEventArgs e)
        {
            string imagePath = ThisAddIn.WebResourcePath
            .Replace("\\", "/");

            HtmlElement imgHeader = webBrowser1.Document
                .GetElementById("ImgHeader");
            if (imgHeader != null)
            {

                // The header image is set here with an absolute forward-slash path, so the page
                // does not depend on relative resolution from the forms folder.
                imgHeader.SetAttribute("src", imagePath + "/aui/images/CompaniesHeader.png");
            }

            FillNewData(this.ListOfCases);
            AddEventListenerToMoveWindow();
        }

        private void FillNewData(String InnerHtml)
        {
            HtmlElement casesDiv =
                   webBrowser1.Document.GetElementById("results-list");
            if (casesDiv != null)
            {
                // Replaces the container's contents entirely; if the page has no "results-list"
                // element, nothing is shown, but links are still wired below.
                casesDiv.InnerHtml = InnerHtml;
            }
            addLinksEventHandler();
            RunScriptAfterOptionInjection();
        }
        private void addLinksEventHandler()
        {
            try
            {
                HtmlElementCollection links = webBrowser1.Document.GetElementsByTagName("a");
                foreach (HtmlElement item in links)
                {


                    // For HTML elements, the WebBrowser control exposes the class attribute as
                    // "className". This check matches only anchors whose class is exactly
                    // "CaseItem".
                    string attrib = item.GetAttribute("className");
                    if (attrib == "CaseItem")
                    {

                        item.AttachEventHandler("onclick", (se, ar) =>
                        {
                            // Reads the URL from the element when the click happens, so this
                            // handler follows whatever the name attribute holds at that time.
                            string href = item.GetAttribute("name");
                            this.GoNavigateUrl(href);
                        });
                    }
                }
            }
            catch(Exception ex) { 
            
            }
        }

        private void RunScriptAfterOptionInjection()
        {

            if (webBrowser1.Document != null)
            {
                HtmlDocument doc = webBrowser1.Document;
                // Gives the page script a chance to act on the injected cards. InvokeScript is
                // called only when a document is loaded.
                doc.InvokeScript("AfterOptionInjection");
            }
        }

        private void webBrowser1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Browser shortcuts stay enabled for other keys but are turned off when F5 is pressed,
            // which keeps the page from being refreshed.
            if (e.KeyCode == Keys.F5)
            {
                webBrowser1.WebBrowserShortcutsEnabled = false;
            }
            else
            {
                webBrowser1.WebBrowserShortcutsEnabled = true;
            }
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
        }

        private void AddEventListenerToMoveWindow()
        {
            try
            {
                HtmlElement headerWrap = webBrowser1.Document.GetElementById("header-wrap");
                if (headerWrap != null)
                {

                    // Every mouse press on the header starts a window drag through MoveWindow.
                    headerWrap.AttachEventHandler("onmousedown", (se, ar) =>
                    {

                        this.MoveWindow();

                    });
                }
            }
            catch (Exception ex) { 
            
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
        /// Of the components created here, only the browser is shown and wired to handlers. Its
        /// context menu is off, and script errors are suppressed so they do not show dialogs.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LinkedCasesListWeb));
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.backgroundWorker2 = new System.ComponentModel.BackgroundWorker();
            this.timer3 = new System.Windows.Forms.Timer(this.components);
            this.backgroundWorker3 = new System.ComponentModel.BackgroundWorker();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.ScriptErrorsSuppressed = true;
            this.webBrowser1.Size = new System.Drawing.Size(657, 428);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.WebBrowserShortcutsEnabled = false;
            this.webBrowser1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
            this.webBrowser1.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.webBrowser1_PreviewKeyDown);
            // 
            // LinkedCasesListWeb
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(657, 428);
            this.Controls.Add(this.webBrowser1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "LinkedCasesListWeb";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Related";
            this.Load += new System.EventHandler(this.LinkedCasesListWeb_Load);
            this.ResumeLayout(false);
        }
    }
}
