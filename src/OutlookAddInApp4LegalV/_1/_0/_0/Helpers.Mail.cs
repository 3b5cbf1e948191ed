/*
 * Mail helpers of Helpers for the Outlook item a form works on. They read the sender address,
 * subject, body, Word selection and custom properties, tag the mail with a category, and save the
 * mail and its attachments into the upload directory. Attachments are split into inline images and
 * file attachments by whether the HTML body refers to the attachment's content id. File
 * attachments reach the page under an index-and-name key, and SaveEmailAttachInTemporaryFileWeb
 * saves only those whose key comes back. Most reading helpers log failures and return empty or
 * null. AddInlineImageToTempDir, SaveEmailAsAttachmentWeb and SaveEmailAttachInTemporaryFileWeb
 * let errors reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using App4legal.Model.Classes;
using HtmlAgilityPack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Outlook = Microsoft.Office.Interop.Outlook;
using Word = Microsoft.Office.Interop.Word;

namespace OutlookAddInApp4LegalV._1._0._0
{
    public partial class Helpers
    {
        /// <summary>
        /// Schema name read through PropertyAccessor.GetProperty to get an Exchange sender's SMTP
        /// address.
        /// </summary>
        internal const string PR_SMTP_ADDRESS = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";
        /// <summary>
        /// Schema name read from an attachment to get the content id that the HTML body references
        /// as cid:.
        /// </summary>
        private const string PR_ATTACH_CONTENT_ID = "http://schemas.microsoft.com/mapi/proptag/0x3712001F";
        /// <summary>
        /// Category that SetOTJMailIcon adds to a mail's Categories list.
        /// </summary>
        private const string MailCategory = "App4Legal";

        public string GetSenderSMTPAddress(Outlook.MailItem mail)
        {
            try
            {
                if (mail == null)
                    return null;
                // For an Exchange sender the address is read from the sender's property; every
                // other sender type returns SenderEmailAddress as it is.
                if (mail.SenderEmailType == "EX" && mail.Sender != null)
                    return mail.Sender.PropertyAccessor.GetProperty(PR_SMTP_ADDRESS) as string;
                return mail.SenderEmailAddress;
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Helpers - GetSenderSMTPAddress - Error: " + ex.Message);
                return null;
            }
        }

        internal static string UploadDirectory()
        {
            // A configured path wins, and an empty one falls back to the add-in's temporary
            // directory. CreateDirectory makes either exist and does nothing when it already does.
            string dir = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "AttachmentsTemporaryDirectoryPath", false);
            if (string.IsNullOrEmpty(dir))
                dir = ThisAddIn.pathTemporaryDirectory;
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string GetUserProperty(Outlook.MailItem mail, string name)
        {
            try
            {
                // Find with true searches the custom fields. A missing mail, property or value all
                // give an empty string.
                Outlook.UserProperty property = mail?.UserProperties.Find(name, true);
                return property?.Value?.ToString() ?? string.Empty;
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Helpers - GetUserProperty - Error: " + ex.Message);
                return string.Empty;
            }
        }

        public static void AddUserProperty(Outlook.MailItem mail, string name, string json)
        {
            if (mail == null)
                return;
            try
            {
                string stored = GetUserProperty(mail, name);
                // The property holds a JSON array, and new entries are appended to it. A blank
                // stored value starts a new array, while stored text that is not an array makes
                // Parse throw, so the mail is left unchanged and the error is logged.
                JArray list = stored.Trim() == string.Empty ? new JArray() : JArray.Parse(stored);
                JToken added = JToken.Parse(json);
                // An array argument is flattened into the list, so [a,b] added to a stored [x]
                // gives [x,a,b]. Any other token is added as one entry.
                if (added is JArray)
                    foreach (JToken item in added) list.Add(item);
                else
                    list.Add(added);
                // The text property is created only on first use, and false keeps it out of the
                // folder's fields.
                Outlook.UserProperty property = mail.UserProperties.Find(name, true) ?? mail.UserProperties.Add(name, Outlook.OlUserPropertyType.olText, false);
                // The list is stored compact, then the mail is saved so the property persists.
                property.Value = list.ToString(Formatting.None);
                mail.Save();
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Helpers - AddUserProperty - Error: " + ex.Message);
            }
        }

        public static string serializeJson(string stored)
        {
            // Wraps stored array text as the data member of an object, e.g. "[1]" gives
            // {"data":[1]} and blank text gives {"data":[]}.
            return "{\"data\":" + (string.IsNullOrWhiteSpace(stored) ? "[]" : stored) + "}";
        }

        public static void SetOTJMailIcon(Outlook.MailItem mail)
        {
            if (mail == null)
                return;
            try
            {
                string categories = mail.Categories ?? string.Empty;
                // Entries are split on commas and semicolons and trimmed, so an existing tag is
                // found wherever it sits. The mail is saved only when the category is really
                // added.
                if (!categories.Split(',', ';').Any(c => c.Trim() == MailCategory))
                {
                    // An empty list becomes just the category; otherwise the category is appended
                    // after ", ".
                    mail.Categories = categories.Trim() == string.Empty ? MailCategory : categories + ", " + MailCategory;
                    mail.Save();
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Helpers - SetOTJMailIcon - Error: " + ex.Message);
            }
        }

        public static string getValidFileName(Outlook.MailItem mail)
        {
            // Characters not allowed in file names, and control characters, become underscores,
            // e.g. "Re: A/B?" gives "Re_ A_B_". The name is then cut to 100 characters, and a
            // blank subject becomes "email" before ".msg" is added.
            string name = Regex.Replace(mail?.Subject ?? string.Empty, "[\\\\/:*?\"<>|\\x00-\\x1F]", "_").Trim();
            if (name.Length > 100)
                name = name.Substring(0, 100);
            return (name == string.Empty ? "email" : name) + ".msg";
        }

        public static string getValidSubjectName(Outlook.MailItem mail)
        {
            // Ampersands become " and ", e.g. "R&D" gives "R and D", and a blank subject becomes
            // "No Subject".
            string subject = (mail?.Subject ?? string.Empty).Replace("&", " and ").Trim();
            return subject == string.Empty ? "No Subject" : subject;
        }

        public static string GetSelectedTextFromEmailBody(Outlook.MailItem mail)
        {
            try
            {
                // The selection comes from the Word editor of the mail's inspector. Without a Word
                // document the result is empty.
                Word.Document document = mail?.GetInspector?.WordEditor as Word.Document;
                return document?.Application?.Selection?.Text ?? string.Empty;
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Helpers - GetSelectedTextFromEmailBody - Error: " + ex.Message);
                return string.Empty;
            }
        }

        public static string ConvertingHtmlBodyView(Outlook.MailItem mail, bool asHtml)
        {
            string body = mail?.Body ?? string.Empty;
            // The plain text is HTML-encoded before line breaks become <br>, so markup in it shows
            // literally. CRLF is replaced before a lone LF, so each break yields exactly one <br>.
            return asHtml ? HttpUtility.HtmlEncode(body).Replace("\r\n", "<br>").Replace("\n", "<br>") : body;
        }

        public static string RemoveUnwantedTags(Outlook.MailItem mail, bool removeImages)
        {
            try
            {
                // A mail without an HTML body falls back to the encoded plain text, and so does
                // any failure while parsing below.
                if (string.IsNullOrEmpty(mail?.HTMLBody))
                    return ConvertingHtmlBodyView(mail, true);
                HtmlDocument document = new HtmlDocument();
                document.LoadHtml(mail.HTMLBody);
                // An XPath union of elements that are dropped with their content, plus comments.
                // Images join the list only when removeImages is set.
                string unwanted = "//script|//style|//head|//meta|//link|//title|//comment()" + (removeImages ? "|//img" : string.Empty);
                HtmlNodeCollection nodes = document.DocumentNode.SelectNodes(unwanted);
                if (nodes != null)
                    foreach (HtmlNode node in nodes) node.Remove();
                // Only the body's inner HTML is returned. HTML without a body element returns
                // everything that is left of the document.
                HtmlNode body = document.DocumentNode.SelectSingleNode("//body") ?? document.DocumentNode;
                return body.InnerHtml.Trim();
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Helpers - RemoveUnwantedTags - Error: " + ex.Message);
                return ConvertingHtmlBodyView(mail, true);
            }
        }

        public static string RemoveSpecialCharacters(string text)
        {
            // Double quotes, backslashes, CR, LF and tab each become one space, and null gives an
            // empty string.
            return Regex.Replace(text ?? string.Empty, "[\"\\\\\\r\\n\\t]", " ");
        }

        private static string AttachmentKey(Outlook.Attachment attachment)
        {
            // Pairs the attachment's index with its file name, so two attachments with the same
            // name get different keys.
            return attachment.Index + "_" + attachment.FileName;
        }

        private static bool IsInlineImage(Outlook.Attachment attachment, string htmlBody)
        {
            try
            {
                string contentId = attachment.PropertyAccessor.GetProperty(PR_ATTACH_CONTENT_ID) as string;
                // An attachment counts as inline only when it has a content id and the HTML body
                // contains cid: with that id. A failed property read counts as a file attachment.
                return !string.IsNullOrEmpty(contentId) && htmlBody.Contains("cid:" + contentId);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static List<Outlook.Attachment> FileAttachments(Outlook.MailItem mail, bool inline)
        {
            List<Outlook.Attachment> result = new List<Outlook.Attachment>();
            if (mail == null)
                return result;
            string html = mail.HTMLBody ?? string.Empty;
            foreach (Outlook.Attachment attachment in mail.Attachments)
            {
                // inline picks which side of the split is returned: true gives referenced images,
                // false gives every other attachment.
                if (IsInlineImage(attachment, html) == inline)
                    result.Add(attachment);
            }
            return result;
        }

        public static void AddEmailAttachToTempDir(Outlook.MailItem mail)
        {
            try
            {
                // The folder is emptied by deleting and recreating it, so no file of an earlier
                // mail remains. Attachments are saved under their key, not their file name.
                if (Directory.Exists(ThisAddIn.temporary))
                    Directory.Delete(ThisAddIn.temporary, true);
                Directory.CreateDirectory(ThisAddIn.temporary);
                foreach (Outlook.Attachment attachment in FileAttachments(mail, false))
                    attachment.SaveAsFile(Path.Combine(ThisAddIn.temporary, AttachmentKey(attachment)));
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Helpers - AddEmailAttachToTempDir - Error: " + ex.Message);
            }
        }

        public static List<VA> AttachGetListOfDisPlayNameAndFileName(Outlook.MailItem mail)
        {
            // val carries the key that the page sends back and attach carries the name it shows.
            // SaveEmailAttachInTemporaryFileWeb matches on val.
            return FileAttachments(mail, false).Select(a => new VA { val = AttachmentKey(a), attach = a.DisplayName }).ToList();
        }

        public static void AddInlineImageToTempDir(Outlook.MailItem mail)
        {
            string dir = UploadDirectory();
            foreach (Outlook.Attachment attachment in FileAttachments(mail, true))
                attachment.SaveAsFile(Path.Combine(dir, attachment.FileName));
        }

        public static void SaveEmailAsAttachmentWeb(Outlook.MailItem mail)
        {
            // Saved in the upload directory as an .msg file named from the subject.
            mail?.SaveAs(Path.Combine(UploadDirectory(), getValidFileName(mail)), Outlook.OlSaveAsType.olMSG);
        }

        public static void SaveEmailAttachInTemporaryFileWeb(List<VA> keep, Outlook.MailItem mail)
        {
            if (keep == null)
                return;
            string dir = UploadDirectory();
            foreach (Outlook.Attachment attachment in FileAttachments(mail, false))
            {
                // Only attachments whose key the page returned are saved, and they are saved under
                // their file name rather than the key.
                if (keep.Any(k => k.val == AttachmentKey(attachment)))
                    attachment.SaveAsFile(Path.Combine(dir, attachment.FileName));
            }
        }

        public static void SaveExternalAttachmentsWeb(List<VA> external)
        {
            if (external == null)
                return;
            string dir = UploadDirectory();
            foreach (VA file in external)
            {
                try
                {
                    // Each external path is copied under its own file name, overwriting an earlier
                    // copy. A failing file is logged and the remaining files are still copied.
                    File.Copy(file.attach, Path.Combine(dir, Path.GetFileName(file.attach)), true);
                }
                catch (Exception ex)
                {
                    CLogger.WriteLog(ELogLevel.ERROR, "Helpers - SaveExternalAttachmentsWeb - Error: " + ex.Message);
                }
            }
        }
    }
}
