using A4O_MailItem_Class;
using Jacksonsoft;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using MailItem = Microsoft.Office.Interop.Outlook.MailItem;

namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// Common part of the smaller add-record forms: the page (Properties.Resources string named
    /// after the class) is written to WebResourcePath\forms\ and filled through its fill(json)
    /// function with the reply of the form's GET; labels come from the page's data-key attributes.
    /// Save posts on the calling thread when the form has no window (direct calls), else under a
    /// WaitWindow; either way it returns when the save has ended.
    /// </summary>
    public abstract class RecordWebForm : Form
    {
        protected readonly WebBrowser webBrowser1 = new WebBrowser();
        protected MailItem itemGL;
        protected List<MailItem> MailItemsSelected;
        protected bool IsContextMenu;
        protected string reply;
        private readonly string loadApi;
        private string LoadJsonData = string.Empty;

        protected RecordWebForm(string titleKey, string loadApi)
        {
            this.loadApi = loadApi;
            webBrowser1.Dock = DockStyle.Fill;
            webBrowser1.IsWebBrowserContextMenuEnabled = false;
            webBrowser1.ScriptErrorsSuppressed = true;
            webBrowser1.DocumentCompleted += webBrowser1_DocumentCompleted;
            Controls.Add(webBrowser1);
            Controls.Add(new HeaderPanel(titleKey) { Dock = DockStyle.Top, Height = 30, BackColor = System.Drawing.Color.White });
            ClientSize = new System.Drawing.Size(648, 428);
            StartPosition = FormStartPosition.CenterScreen;
            Text = Lan.get(titleKey) ?? string.Empty;
            Load += RecordWebForm_Load;
        }

        protected abstract string PageHtml { get; }

        protected abstract object NewScriptManager();

        protected static Language Lan => new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));

        protected static string Url => XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);

        /// <summary>
        /// Pairs of field name and value as a form body, every value URL-encoded.
        /// </summary>
        protected static string Body(params string[] kv)
        {
            return string.Join("&", Enumerable.Range(0, kv.Length / 2).Select(i => kv[2 * i] + "=" + HttpUtility.UrlEncode(kv[2 * i + 1] ?? string.Empty)));
        }

        private void RecordWebForm_Load(object sender, EventArgs e)
        {
            if (!ThisAddIn.newResourcesFolderExists)
            {
                Helpers.UpdateWebResourceDirectory();
            }
            webBrowser1.ObjectForScripting = NewScriptManager();
            Helpers.checkLicenceRequest(true);
            WaitWindow.Show(WorkerMethodLoad, "Please wait.....");
        }

        private void WorkerMethodLoad(object sender, WaitWindowEventArgs e)
        {
            try
            {
                if (loadApi != null)
                {
                    LoadJsonData = Web.sendRequestToGETtData(Url + loadApi);
                    if (Helpers.checkError(LoadJsonData, this, e)) return;
                }
                string page = ThisAddIn.WebResourcePath + @"\forms\" + GetType().Name + ".html";
                File.WriteAllText(page, PageHtml);
                RunOnUi(() => webBrowser1.Navigate(page));
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, GetType().Name + " - load - Exception:" + ex.Message);
            }
        }

        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            HtmlDocument doc = webBrowser1.Document;
            if (doc == null) return;
            try
            {
                Language lan = Lan;
                foreach (HtmlElement el in doc.All)
                {
                    string text = lan.get(el.GetAttribute("data-key"));
                    if (!string.IsNullOrEmpty(text)) el.InnerText = text;
                }
                HtmlElement submit = doc.GetElementById("edit-issue-submit");
                if (submit != null) submit.Enabled = !ThisAddIn.BlockUserAction;
                HtmlElement cancel = doc.GetElementById("edit-issue-Cancel");
                if (cancel != null) cancel.AttachEventHandler("onclick", (s, a) => Close());
                if (LoadJsonData.Length > 0) doc.InvokeScript("fill", new object[] { LoadJsonData });
                HtmlElement subject = doc.GetElementById("Subject");
                HtmlElement description = doc.GetElementById("description");
                HtmlElement attachName = doc.GetElementById("lblAttachName");
                HtmlElement mailRow = doc.GetElementById("r-email");
                if (itemGL == null)
                {
                    if (mailRow != null) mailRow.Style = "display:none;";
                }
                else
                {
                    if (subject != null) subject.SetAttribute("value", itemGL.Subject?.Trim());
                    if (description != null) description.InnerText = IsContextMenu ? Helpers.GetSelectedTextFromEmailBody(itemGL) : Helpers.ConvertingHtmlBodyView(itemGL, false);
                    if (attachName != null) attachName.InnerText = "(" + Helpers.getValidFileName(itemGL) + ")";
                }
                MailItemHelper.drawMailItemInScreen(MailItemsSelected, webBrowser1);
                FillPage(doc);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, GetType().Name + " - DocumentCompleted - Exception:" + ex.Message);
            }
        }

        protected virtual void FillPage(HtmlDocument doc)
        {
        }

        protected void RunOnUi(Action action)
        {
            if (InvokeRequired) Invoke(action); else action();
        }

        protected void ShowMessage(string msg, MessageTypeEnum type, FormNameEnum? form = null, string recordId = null, string extraMsg = null)
        {
            RunOnUi(() =>
            {
                OTAMessageBoxWebForm f = new OTAMessageBoxWebForm(msg, type, form, recordId, extraMsg);
                f.Show();
                f.TopMost = true;
                f.TopMost = false;
            });
        }

        /// <summary>
        /// Posts the body and, when the reply has no error, passes success.data to created. Errors
        /// (validation fields, text, 401, no reply) are shown and the form stays open.
        /// </summary>
        protected void Save(string api, string body, Action<JObject> created)
        {
            EventHandler<WaitWindowEventArgs> worker = (s, e) =>
            {
                try
                {
                    JObject data = Post(api, body);
                    if (data != null) created(data);
                }
                catch (Exception ex)
                {
                    CLogger.WriteLog(ELogLevel.ERROR, GetType().Name + " - SaveData - Exception:" + ex.Message);
                    ShowMessage(Lan.get("Alert_Something_went_wrong_please_tryagain"), MessageTypeEnum.error);
                }
            };
            if (IsHandleCreated) WaitWindow.Show(worker, "Please wait....."); else worker(this, null);
        }

        private JObject Post(string api, string body)
        {
            reply = Web.sendRequestToPostData(Url + api, body);
            string msg;
            try
            {
                JObject o = JObject.Parse(reply);
                JToken error = o["error"];
                JObject fields = error as JObject;
                msg = fields != null
                    ? string.Join(Environment.NewLine, fields.Properties().Select(p => p.Name + " : " + (p.Value is JArray a ? string.Join(", ", a.Values<string>()) : (string)p.Value)))
                    : (string)error;
                if ((string)o["status"] == "401")
                {
                    RunOnUi(() => Helpers.logOutFromCurrentUser(this));
                }
                else if (string.IsNullOrEmpty(msg))
                {
                    return o["success"]?["data"] as JObject ?? new JObject();
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, GetType().Name + " - " + api + " - Exception:" + ex.Message);
                msg = reply;
            }
            ShowMessage(msg, MessageTypeEnum.error);
            return null;
        }

        private bool Checked(string id)
        {
            HtmlElement box = webBrowser1.Document?.GetElementById(id);
            return box == null || box.GetAttribute("checked").ToLower() == "true";
        }

        /// <summary>
        /// After a create: when opened on mails, uploads the mail files (uploadApi with
        /// uploadFields) and tags the mails with the record; then closes and shows the success box
        /// (with form and recordId, or else the record's link as extra text).
        /// </summary>
        protected void Created(string msgKey, string id, string subject, string link, string tagType, string uploadApi, string uploadFields, FormNameEnum? form = null, string recordId = null)
        {
            string url = Url + link;
            if (tagType != null && (itemGL != null || MailItemsSelected != null))
            {
                RunOnUi(() =>
                {
                    MailItemHelper.DeleteFilesInTempDirectory();
                    if (itemGL != null && Checked("cbTwo")) Helpers.SaveEmailAsAttachmentWeb(itemGL);
                    if (itemGL != null && Checked("cbOne")) Helpers.SaveEmailAttachInTemporaryFileWeb(Helpers.AttachGetListOfDisPlayNameAndFileName(itemGL), itemGL);
                    MailItemHelper.SaveSelectedMailItems(webBrowser1, MailItemsSelected);
                });
                string dir = Helpers.UploadDirectory();
                if (Directory.GetFiles(dir).Length > 0)
                {
                    Web.sentRequestToPostFormDataANDMultipleFiles(Url + uploadApi, dir, uploadFields);
                }
                string encodedSubject = HttpUtility.UrlEncode(subject);
                string json = "{\"id\": \"" + id + "\",\"subject\":\"" + encodedSubject + "\",\"url\":\"" + url + "\",\"name\":\"" + id + ":" + encodedSubject + "\",\"type\":\"" + tagType + "\"}";
                Helpers.SetOTJMailIcon(itemGL);
                Helpers.AddUserProperty(itemGL, "OTACases", json);
                RunOnUi(() =>
                {
                    MailItemHelper.tagSelectedMailItems(MailItemsSelected, webBrowser1);
                    MailItemHelper.AddUserPropertyForSelectedEmails(MailItemsSelected, json, webBrowser1);
                });
            }
            RunOnUi(Close);
            ShowMessage(Lan.get(msgKey), MessageTypeEnum.success, form, recordId, form == null ? url : null);
        }
    }
}
