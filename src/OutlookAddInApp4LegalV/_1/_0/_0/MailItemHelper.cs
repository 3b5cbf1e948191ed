/*
 * Gathers the mail items selected in Outlook's active explorer, shows them in a WebBrowser page as
 * a checklist whose boxes start checked, and then acts only on the mails whose box is still
 * checked. Each action saves, posts a mail to a case as a note, tags it, or stores a user property
 * on it. Checkbox "selectedEmail"+i stands for mails[i], so the same list in the same order must
 * be passed to the drawing method and to every later action. The upload directory is emptied
 * before each mail is posted and after the loop, so each request carries only that mail's files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using App4legal.Model.Classes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OutlookAddInApp4LegalV._1._0._0;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace A4O_MailItem_Class
{
    static class MailItemHelper
    {
        /// <summary>
        /// The container is looked up by this id on every draw, so redrawing replaces the old list
        /// instead of adding a second one.
        /// </summary>
        private const string ListId = "selectedEmailsList";

        public static List<Outlook.MailItem> GetSelectedEmails()
        {
            List<Outlook.MailItem> mails = new List<Outlook.MailItem>();
            try
            {
                Outlook.Explorer explorer = Globals.ThisAddIn.Application.ActiveExplorer();
                // Items in the selection that are not MailItem are skipped, so the list may be
                // shorter than the selection.
                if (explorer?.Selection != null)
                    foreach (object item in explorer.Selection)
                        if (item is Outlook.MailItem mail) mails.Add(mail);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "MailItemHelper - GetSelectedEmails - Error: " + ex.Message);
            }
            return mails;
        }

        public static void drawMailItemInScreen(List<Outlook.MailItem> mails, WebBrowser wb)
        {
            // Nothing is drawn until the page has a body.
            if (mails == null || wb?.Document?.Body == null)
                return;
            HtmlElement list = wb.Document.GetElementById(ListId);
            if (list == null)
            {
                list = wb.Document.CreateElement("div");
                list.Id = ListId;
                wb.Document.Body.AppendChild(list);
            }
            string html = "<ul style=\"padding-top:5px;list-style:none;\">";
            for (int i = 0; i < mails.Count; i++)
                html += "<li><label><input type=\"checkbox\" id=\"selectedEmail" + i + "\" checked=\"checked\"> " + HttpUtility.HtmlEncode(mails[i].Subject) + "</label></li>";
            list.InnerHtml = html + "</ul>";
        }

        private static bool IsChecked(WebBrowser wb, int index)
        {
            if (wb == null)
                return true;
            // The page is read on the browser's own thread; Invoke blocks until that thread
            // returns the result.
            if (wb.InvokeRequired)
                return (bool)wb.Invoke((Func<bool>)(() => IsChecked(wb, index)));
            HtmlElement box = wb.Document?.GetElementById("selectedEmail" + index);
            // A missing checkbox counts as checked, so mails are still processed when no list was
            // drawn. Otherwise the checked attribute is compared with "true" ignoring case.
            return box == null || box.GetAttribute("checked").ToLower() == "true";
        }

        private static List<Outlook.MailItem> CheckedMails(List<Outlook.MailItem> mails, WebBrowser wb)
        {
            // The index is the position in mails: with three mails and boxes 0 and 2 checked, the
            // result is mails[0] and mails[2]. With no browser, every mail is kept.
            return mails == null ? new List<Outlook.MailItem>() : mails.Where((m, i) => IsChecked(wb, i)).ToList();
        }

        public static void DeleteFilesInTempDirectory()
        {
            try
            {
                // Only files directly in the upload directory are removed; the first failure stops
                // the remaining deletions and is logged.
                foreach (string file in Directory.GetFiles(Helpers.UploadDirectory()))
                    File.Delete(file);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "MailItemHelper - DeleteFilesInTempDirectory - Error: " + ex.Message);
            }
        }

        public static void SaveSelectedMailItems(WebBrowser wb, List<Outlook.MailItem> mails)
        {
            // A failing mail is logged and the loop goes on with the next one.
            foreach (Outlook.MailItem mail in CheckedMails(mails, wb))
            {
                try
                {
                    Helpers.SaveEmailAsAttachmentWeb(mail);
                }
                catch (Exception ex)
                {
                    CLogger.WriteLog(ELogLevel.ERROR, "MailItemHelper - SaveSelectedMailItems - Error: " + ex.Message);
                }
            }
        }

        public static Tuple<bool, List<requestResponseObj>> addMailItemSelected(List<Outlook.MailItem> mails, string customerPortalParam, string note, string caseId, List<VA> externalAttachments, WebBrowser wb)
        {
            bool allOk = true;
            List<requestResponseObj> responses = new List<requestResponseObj>();
            Helpers helpers = new Helpers();
            string baseUrl = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);
            // Comparing the configured App4legal version with 7.6 chooses between the email-note
            // API with sender, recipient and date fields and the older cases note_add endpoint.
            bool emailNote = Helpers.IsNewerVersion("7.6", XMLParser.ReadTextNode(ThisAddIn.Versions, "App4legalVersion", false));
            foreach (Outlook.MailItem mail in CheckedMails(mails, wb))
            {
                string error;
                try
                {
                    DeleteFilesInTempDirectory();
                    Helpers.SaveEmailAsAttachmentWeb(mail);
                    // The external attachments are saved again for every mail, so each posted note
                    // carries them alongside that mail's file.
                    Helpers.SaveExternalAttachmentsWeb(externalAttachments);
                    // The note is URL-encoded; customerPortalParam is inserted unchanged between
                    // the fixed text and case_id.
                    string fields = "&comment=" + Environment.NewLine + HttpUtility.UrlEncode(note) + Environment.NewLine + Environment.NewLine + "Added By App4Legal for Outlook." + customerPortalParam + "&case_id=" + caseId;
                    string data;
                    if (emailNote)
                    {
                        fields += "&email_to=" + (string.IsNullOrEmpty(mail.To) ? "Unknown" : HttpUtility.UrlEncode(mail.To));
                        fields += "&email_from=" + HttpUtility.UrlEncode(helpers.GetSenderSMTPAddress(mail));
                        fields += "&email_from_name=" + HttpUtility.UrlEncode(mail.SenderName);
                        fields += "&email_date=" + mail.ReceivedTime.ToString("yyyy-MM-dd HH:mm:ss");
                        fields += "&email_subject=" + HttpUtility.UrlEncode(Helpers.getValidSubjectName(mail));
                        data = Web.sendRequestToPostFormDataAddEmailAsNote(baseUrl + App4Legal_API_Reference.NewAddNoteApi, Helpers.UploadDirectory(), fields);
                    }
                    else
                    {
                        data = Web.sentRequestToPostFormDataANDMultipleFiles(baseUrl + "modules/api/cases/note_add", Helpers.UploadDirectory(), fields);
                    }
                    try
                    {
                        // An absent or JSON-null error counts as success. A string error is used
                        // as text; any other token becomes compact JSON, e.g. {"error":{"code":1}}
                        // gives {"code":1}. A reply that is not JSON becomes the error text
                        // itself.
                        JToken err = JObject.Parse(data)["error"];
                        error = err == null || err.Type == JTokenType.Null ? string.Empty : err.Type == JTokenType.String ? (string)err : err.ToString(Formatting.None);
                    }
                    catch (Exception)
                    {
                        error = data;
                    }
                }
                catch (Exception ex)
                {
                    CLogger.WriteLog(ELogLevel.ERROR, "MailItemHelper - addMailItemSelected - Error: " + ex.Message);
                    error = ex.Message;
                }
                if (error == string.Empty)
                {
                    responses.Add(new requestResponseObj { message = mail.Subject + ": OK" });
                }
                else
                {
                    allOk = false;
                    // Failures go to the front: OK A, failed B, OK C gives [B, A, C], and several
                    // failures end up in reverse order.
                    responses.Insert(0, new requestResponseObj { message = mail.Subject + ": " + error });
                }
            }
            // Runs after the loop in every case, because errors inside the loop are caught per
            // mail.
            DeleteFilesInTempDirectory();
            return Tuple.Create(allOk, responses);
        }

        public static void tagSelectedMailItems(List<Outlook.MailItem> mails, WebBrowser wb)
        {
            foreach (Outlook.MailItem mail in CheckedMails(mails, wb))
                Helpers.SetOTJMailIcon(mail);
        }

        public static void AddUserPropertyForSelectedEmails(List<Outlook.MailItem> mails, string json, WebBrowser wb)
        {
            foreach (Outlook.MailItem mail in CheckedMails(mails, wb))
                Helpers.AddUserProperty(mail, "OTACases", json);
        }
    }
}
