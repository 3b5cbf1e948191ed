/*
 * Bridge between the task pane's web page and Outlook. The class is COM-visible with a dual
 * interface, so page script can call its public instance methods, many of which return JSON text
 * and log failures instead of throwing. CurrentMail maps an emailType of openEmail, compose or
 * anything else to the stored open mail, the active inspector's item or the first selected mail,
 * and most mail methods go through it. A mail's linked records live as a JSON array in its
 * OTACases user property, and settings, rules and credentials are written to XML files through
 * XMLParser. Static fields hold state shared with the rest of the add-in.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using A4O_MailItem_Class;
using App4legal.Model.Classes;
using Automation;
using Ionic.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OutlookAddInApp4LegalV._1._0._0.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookAddInApp4LegalV._1._0._0
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class DomManipulationDotnetInterop
    {
        /// <summary>
        /// These are the emailType values that CurrentMail and MailsToTag recognize; any other
        /// value, including null, means the current selection.
        /// </summary>
        private const string OpenEmail = "openEmail";
        private const string ComposeEmail = "compose";
        private const string CasesProperty = "OTACases";

        /// <summary>
        /// Read for the openEmail type. While it is null, getOpenEmailContent returns "{}" and the
        /// open-email activity reader finds no mail.
        /// </summary>
        public static Outlook.MailItem openEmailItemThread;
        /// <summary>
        /// Progress of AccessContacts, set only through SyncStep: 1 while reading, 2 while sending,
        /// and 3 with "done" or "error".
        /// </summary>
        public static int stepSyncNumber;
        public static string syncContactsRunningStateMsg = string.Empty;
        /// <summary>
        /// Cleared when a sync starts, then holds the server reply, or the exception message when
        /// the sync fails.
        /// </summary>
        public static string syncContactsUpdateResponse = string.Empty;

        public static string GetParams(string page)
        {
            return string.Empty;
        }

        /// <summary>
        /// Chooses "&amp;" when the page already has a query string and "?" otherwise. So
        /// "home?x=1" gets "&amp;emailType=openEmail" and "home" gets "?emailType=openEmail".
        /// </summary>
        public static string GetParamsOpenEmailThread(string page, Outlook.MailItem mail)
        {
            return (page.Contains("?") ? "&" : "?") + "emailType=" + OpenEmail;
        }

        /// <summary>
        /// Adds the email flag only when at least one mail is selected.
        /// </summary>
        public static string checkEmailItemSelected()
        {
            return MailItemHelper.GetSelectedEmails().Count > 0 ? "?email=text" : string.Empty;
        }

        /// <summary>
        /// Returns the first non-empty value among the given keys, so callers can accept alternate
        /// key spellings. A null message or no match gives null.
        /// </summary>
        private static string Field(JObject msg, params string[] names)
        {
            foreach (string name in names)
            {
                string value = (string)msg?[name];
                if (!string.IsNullOrEmpty(value))
                    return value;
            }
            return null;
        }

        /// <summary>
        /// A message that is not a JObject makes every Field call return null. The URL, email and
        /// instance type then stay unchanged, while userId and userKey are stored as empty and Stat
        /// turns false.
        /// </summary>
        public static void setLoginDataForBackEnd(dynamic msg)
        {
            try
            {
                JObject data = msg as JObject;
                string url = Field(data, "url", "App4LegalURL");
                if (url != null)
                    XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "App4LegalURL", url.EndsWith("/") ? url : url + "/", false);
                string email = Field(data, "username", "email");
                if (email != null)
                    XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "Email", email, true);
                string instanceType = Field(data, "serverSelected", "instanceType");
                if (instanceType != null)
                    XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "InstanceType", instanceType, false);
                ThisAddIn.userId = Field(data, "userId") ?? string.Empty;
                ThisAddIn.userKey = Field(data, "userKey", "key") ?? string.Empty;
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalLoginUserID", ThisAddIn.userId, false);
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", ThisAddIn.userKey, true);
                // Stat is true only when both the user id and the key are non-empty after this
                // call.
                ThisAddIn.Stat = ThisAddIn.userId != string.Empty && ThisAddIn.userKey != string.Empty;
                ThisAddIn.r?.Invalidate();
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop - setLoginDataForBackEnd - Error: " + ex.Message);
            }
        }

        public static void setNewUserApiKey(dynamic msg)
        {
            try
            {
                // Accepts userKey, key or token. A message with none of them leaves the stored key
                // untouched.
                string key = Field(msg as JObject, "userKey", "key", "token");
                if (key == null)
                    return;
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", key, true);
                ThisAddIn.userKey = key;
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop - setNewUserApiKey - Error: " + ex.Message);
            }
        }

        /// <summary>
        /// For the compose type, a missing inspector or a non-mail item gives null. For any other
        /// type, no selection gives null through FirstOrDefault.
        /// </summary>
        private static Outlook.MailItem CurrentMail(string emailType)
        {
            if (emailType == OpenEmail)
                return openEmailItemThread;
            if (emailType == ComposeEmail)
                return Globals.ThisAddIn.Application.ActiveInspector()?.CurrentItem as Outlook.MailItem;
            return MailItemHelper.GetSelectedEmails().FirstOrDefault();
        }

        /// <summary>
        /// Open and compose types yield a one-item list, which holds null when no such mail exists.
        /// Otherwise every selected mail is returned.
        /// </summary>
        private static List<Outlook.MailItem> MailsToTag(string emailType)
        {
            if (emailType == OpenEmail || emailType == ComposeEmail)
                return new List<Outlook.MailItem> { CurrentMail(emailType) };
            return MailItemHelper.GetSelectedEmails();
        }

        /// <summary>
        /// The received time uses a 24-hour clock, and From is the sender's SMTP address from
        /// Helpers rather than the display address.
        /// </summary>
        private static JObject MailContent(Outlook.MailItem mail)
        {
            return new JObject
            {
                ["Subject"] = mail.Subject,
                ["Body"] = mail.Body,
                ["To"] = mail.To,
                ["CC"] = mail.CC,
                ["From"] = new Helpers().GetSenderSMTPAddress(mail),
                ["FromName"] = mail.SenderName,
                ["ReceivedTime"] = mail.ReceivedTime.ToString("yyyy-MM-dd HH:mm:ss")
            };
        }

        /// <summary>
        /// Exactly one selected mail returns a JSON object, while any other count returns an array:
        /// three mails give three objects, and none gives "[]". Callers must handle both shapes.
        /// </summary>
        public string getEmailContent()
        {
            try
            {
                List<Outlook.MailItem> mails = MailItemHelper.GetSelectedEmails();
                if (mails.Count == 1)
                    return MailContent(mails[0]).ToString(Formatting.None);
                return new JArray(mails.Select(MailContent)).ToString(Formatting.None);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop - getEmailContent - Error: " + ex.Message);
                return "{}";
            }
        }

        public string getOpenEmailContent()
        {
            try
            {
                return openEmailItemThread == null ? "{}" : MailContent(openEmailItemThread).ToString(Formatting.None);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop - getOpenEmailContent - Error: " + ex.Message);
                return "{}";
            }
        }

        /// <summary>
        /// Copies the first selected mail's attachments to the temp directory and lists them as
        /// id/name pairs from val and attach. It has no catch, so errors reach the caller.
        /// </summary>
        public string getEmailAttachmentsFromDirectory()
        {
            Outlook.MailItem mail = CurrentMail(null);
            Helpers.AddEmailAttachToTempDir(mail);
            return new JArray(Helpers.AttachGetListOfDisPlayNameAndFileName(mail).Select(a => new JObject { ["id"] = a.val, ["name"] = a.attach })).ToString(Formatting.None);
        }

        /// <summary>
        /// Saves the mail as a .msg file under a file-system-safe name in selectedEmailsTempPath,
        /// then reads it back as base64.
        /// </summary>
        private static JObject MsgFile(Outlook.MailItem mail)
        {
            string path = Path.Combine(ThisAddIn.selectedEmailsTempPath, Helpers.getValidFileName(mail));
            mail.SaveAs(path, Outlook.OlSaveAsType.olMSG);
            return new JObject { ["name"] = Path.GetFileName(path), ["content"] = Convert.ToBase64String(File.ReadAllBytes(path)) };
        }

        /// <summary>
        /// The folder is wiped and recreated on every call, so it holds only this call's files.
        /// Multi mode returns at most the first ten mails. A failure returns "{}" or "[]", matching
        /// the shape the caller expects.
        /// </summary>
        private static string MsgFiles(List<Outlook.MailItem> mails, bool single)
        {
            try
            {
                if (Directory.Exists(ThisAddIn.selectedEmailsTempPath))
                    Directory.Delete(ThisAddIn.selectedEmailsTempPath, true);
                Directory.CreateDirectory(ThisAddIn.selectedEmailsTempPath);
                if (single)
                    return mails[0] == null ? "{}" : MsgFile(mails[0]).ToString(Formatting.None);
                return new JArray(mails.Take(10).Select(MsgFile)).ToString(Formatting.None);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop - MsgFiles - Error: " + ex.Message);
                return single ? "{}" : "[]";
            }
        }

        /// <summary>
        /// Returns "{}" when the resolved mail is null.
        /// </summary>
        public string getEmailAsAttachmentFromDirectory(string emailType = null)
        {
            return MsgFiles(new List<Outlook.MailItem> { CurrentMail(emailType) }, true);
        }

        public string getSelectedEmailsFromDirectory(string emailType = null)
        {
            return MsgFiles(MailItemHelper.GetSelectedEmails(), false);
        }

        /// <summary>
        /// True only when the active inspector holds a mail that has not been sent, as in a new
        /// message or an open reply.
        /// </summary>
        public bool isReplyOrComposeEmail()
        {
            try
            {
                return CurrentMail(ComposeEmail) is Outlook.MailItem mail && !mail.Sent;
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop - isReplyOrComposeEmail - Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The SMTP address comes from the PR_SMTP_ADDRESS property, and a non-string result falls
        /// back to Address. Any exception gives "{}".
        /// </summary>
        public string GetCurrentUserInfo()
        {
            try
            {
                Outlook.Recipient user = Globals.ThisAddIn.Application.Session.CurrentUser;
                string email = user.PropertyAccessor.GetProperty(Helpers.PR_SMTP_ADDRESS) as string;
                return new JObject { ["name"] = user.Name, ["email"] = email ?? user.Address }.ToString(Formatting.None);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop - GetCurrentUserInfo - Error: " + ex.Message);
                return "{}";
            }
        }

        public string getSelectedTextFromEmail()
        {
            // Prefers the mail being composed and falls back to the first selected mail.
            return Helpers.GetSelectedTextFromEmailBody(CurrentMail(ComposeEmail) ?? CurrentMail(null));
        }

        /// <summary>
        /// Everything through the first comma is stripped, so "data:...;base64,QUJD" decodes
        /// "QUJD". With no comma, IndexOf gives -1 and the whole string is decoded.
        /// Path.GetFileName drops any directory part of the name, and a file of the same name is
        /// overwritten. With no compose window, the call reports failure.
        /// </summary>
        public string AddAttachmentFromFile(string fileName, string fileBase64)
        {
            try
            {
                Directory.CreateDirectory(ThisAddIn.temporary);
                string path = Path.Combine(ThisAddIn.temporary, Path.GetFileName(fileName));
                File.WriteAllBytes(path, Convert.FromBase64String(fileBase64.Substring(fileBase64.IndexOf(',') + 1)));
                CurrentMail(ComposeEmail).Attachments.Add(path);
                return Status(true);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop - AddAttachmentFromFile - Error: " + ex.Message);
                return Status(false);
            }
        }

        /// <summary>
        /// Expects JSON with emailType, attachments (an array of attachment values to keep),
        /// includeEmail, api and fields. The server reply is returned unchanged, and a failure
        /// returns {"error": message}.
        /// </summary>
        public string uploadEmailAttachments(string data)
        {
            try
            {
                JObject request = JObject.Parse(data);
                Outlook.MailItem mail = CurrentMail((string)request["emailType"]);
                // Stays null when the request has no attachments field.
                List<VA> keep = request["attachments"]?.Select(t => new VA { val = (string)t }).ToList();
                MailItemHelper.DeleteFilesInTempDirectory();
                Helpers.SaveEmailAttachInTemporaryFileWeb(keep, mail);
                if ((bool?)request["includeEmail"] == true)
                    Helpers.SaveEmailAsAttachmentWeb(mail);
                string reply = Web.sentRequestToPostFormDataANDMultipleFiles(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + (string)request["api"], Helpers.UploadDirectory(), (string)request["fields"]);
                MailItemHelper.DeleteFilesInTempDirectory();
                return reply;
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop - uploadEmailAttachments - Error: " + ex.Message);
                return new JObject { ["error"] = ex.Message }.ToString(Formatting.None);
            }
        }

        /// <summary>
        /// Writes the same data to every mail chosen by MailsToTag and marks each with the tag
        /// icon.
        /// </summary>
        public void TagEmail(string data, string emailType = null)
        {
            foreach (Outlook.MailItem mail in MailsToTag(emailType))
            {
                Helpers.AddUserProperty(mail, CasesProperty, data);
                Helpers.SetOTJMailIcon(mail);
            }
        }

        public void TagOpenEmailInThread(string data)
        {
            TagEmail(data, OpenEmail);
        }

        /// <summary>
        /// An empty or whitespace property gives an empty array. Any other stored text must parse
        /// as a JSON array or this throws to the caller.
        /// </summary>
        private static JArray Activities(Outlook.MailItem mail)
        {
            string stored = Helpers.GetUserProperty(mail, CasesProperty);
            return string.IsNullOrWhiteSpace(stored) ? new JArray() : JArray.Parse(stored);
        }

        /// <summary>
        /// Any failure returns "[]", so the page always receives an array.
        /// </summary>
        private static string ActivitiesJson(Outlook.MailItem mail)
        {
            try
            {
                return Activities(mail).ToString(Formatting.None);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop - Activities - Error: " + ex.Message);
                return "[]";
            }
        }

        public string getActivities(string emailType = null)
        {
            return ActivitiesJson(CurrentMail(emailType));
        }

        /// <summary>
        /// Returns the last stored entry, or the literal "null" when the list is empty or reading
        /// fails.
        /// </summary>
        public string getLatestActivity(string emailType = null)
        {
            try
            {
                return Activities(CurrentMail(emailType)).LastOrDefault()?.ToString(Formatting.None) ?? "null";
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop - getLatestActivity - Error: " + ex.Message);
                return "null";
            }
        }

        public string getActivitiesFromOpenEmail()
        {
            return ActivitiesJson(openEmailItemThread);
        }

        public string getActivitiesComposeEmail()
        {
            return ActivitiesJson(CurrentMail(ComposeEmail));
        }

        private static string Status(bool ok)
        {
            // Produces {"status":"success"} or {"status":"failed"}.
            return "{\"status\":\"" + (ok ? "success" : "failed") + "\"}";
        }

        /// <summary>
        /// Rewrites the list only when the mail already has the custom OTACases property. Without
        /// it nothing changes, yet success is still reported. An emptied list is stored as empty
        /// text, which Activities reads back as an empty array, and mail.Save keeps the change.
        /// </summary>
        private static string StoreActivities(Outlook.MailItem mail, Func<JArray, JArray> change)
        {
            try
            {
                Outlook.UserProperty property = mail.UserProperties.Find(CasesProperty, true);
                if (property != null)
                {
                    JArray list = change(Activities(mail));
                    property.Value = list.Count == 0 ? string.Empty : list.ToString(Formatting.None);
                    mail.Save();
                }
                return Status(true);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop - StoreActivities - Error: " + ex.Message);
                return Status(false);
            }
        }

        public string deleteActivity(string activityId, string emailType = null)
        {
            // Removes every entry whose id matches. An unknown id rewrites the list unchanged.
            return StoreActivities(CurrentMail(emailType), list => new JArray(list.Where(a => (string)a["id"] != activityId)));
        }

        public string deleteAllActivities(string emailType = null)
        {
            return StoreActivities(CurrentMail(emailType), list => new JArray());
        }

        /// <summary>
        /// The shared fields are updated before MyUserControl is notified, so its handler reads the
        /// new step.
        /// </summary>
        private static void SyncStep(int step, string state)
        {
            stepSyncNumber = step;
            syncContactsRunningStateMsg = state;
            MyUserControl.handleSyncContactStepOverBackEndTrigger();
        }

        /// <summary>
        /// Reads the default Contacts folder, skipping items that are not contacts and contacts
        /// with an empty full name. All contacts are then posted as one URL-encoded JSON array in
        /// the contacts field to bulk_add. Failure ends at step 3 with "error" and the message in
        /// syncContactsUpdateResponse.
        /// </summary>
        public void AccessContacts()
        {
            try
            {
                syncContactsUpdateResponse = string.Empty;
                SyncStep(1, "reading");
                JArray contacts = new JArray();
                Outlook.MAPIFolder folder = Globals.ThisAddIn.Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderContacts);
                foreach (object item in folder.Items)
                {
                    Outlook.ContactItem contact = item as Outlook.ContactItem;
                    if (contact == null || string.IsNullOrEmpty(contact.FullName))
                        continue;
                    contacts.Add(new JObject
                    {
                        ["firstName"] = contact.FirstName,
                        ["lastName"] = contact.LastName,
                        ["father"] = contact.MiddleName,
                        ["dateOfBirth"] = contact.Birthday.Year < 4000 ? contact.Birthday.ToString("yyyy-MM-dd") : string.Empty,
                        ["phone"] = contact.BusinessTelephoneNumber,
                        ["jobTitle"] = contact.JobTitle,
                        ["email"] = contact.Email1Address,
                        ["mobile"] = contact.MobileTelephoneNumber,
                        ["website"] = contact.WebPage,
                        ["address1"] = contact.BusinessAddressStreet,
                        ["city"] = contact.BusinessAddressCity,
                        ["zip"] = contact.BusinessAddressPostalCode,
                        ["comments"] = contact.Body,
                        ["fax"] = contact.BusinessFaxNumber,
                        ["state"] = contact.BusinessAddressState
                    });
                }
                SyncStep(2, "sending");
                syncContactsUpdateResponse = Web.sendRequestToPostData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/contacts/bulk_add", "contacts=" + HttpUtility.UrlEncode(contacts.ToString(Formatting.None)));
                SyncStep(3, "done");
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop - AccessContacts - Error: " + ex.Message);
                syncContactsUpdateResponse = ex.Message;
                SyncStep(3, "error");
            }
        }

        /// <summary>
        /// A missing or empty node yields the fallback, so theme reads give "light" and language
        /// reads give "English" by default.
        /// </summary>
        private static string ConfigValue(string node, string fallback)
        {
            string value = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, node, false);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        public string getOutlookTheme()
        {
            return ConfigValue("outlookTheme", "light");
        }

        public void setOutlookTheme(string newTheme)
        {
            XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "outlookTheme", newTheme, false);
        }

        public void setThemeVersion(string themeVersion)
        {
            XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "themeVersion", themeVersion, false);
        }

        public void setThemeObject(string themeObj)
        {
            XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "themeObj", themeObj, false);
        }

        public void setSavedTimer(string timerValue)
        {
            XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "saved-timer", timerValue, false);
        }

        public string getLanguageSelected()
        {
            return ConfigValue("SelectedLanguage", "English");
        }

        public void setLanguageSelected(string lang)
        {
            XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "SelectedLanguage", lang, false);
            ThisAddIn.r?.Invalidate();
        }

        /// <summary>
        /// The only preference keys read or written. A missing value reads as "no".
        /// setAppPreferences writes only keys that are present and ignores every other key.
        /// </summary>
        private static readonly string[] Preferences = { "includeEmailHeaderAndTimeStamp", "includeEmailAttachmentInAutomatedRules" };

        public string getAppPreferences()
        {
            JObject preferences = new JObject();
            foreach (string name in Preferences)
                preferences[name] = ConfigValue(name, "no");
            return preferences.ToString(Formatting.None);
        }

        public void setAppPreferences(string data)
        {
            try
            {
                JObject preferences = JObject.Parse(data);
                foreach (string name in Preferences)
                    if (preferences[name] != null)
                        XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, name, preferences[name].ToString(), false);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop - setAppPreferences - Error: " + ex.Message);
            }
        }

        public void setUploadEmailAttachmentInAutoMatedRulesData(string data)
        {
            XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "includeEmailAttachmentInAutomatedRules", data, false);
        }

        /// <summary>
        /// Rules are kept as one JSON array in the rules node of the settings file. An empty node
        /// gives an empty array.
        /// </summary>
        private static JArray Rules()
        {
            string rules = XMLParser.ReadTextNode(ThisAddIn.pathXMLSettingsApp, "rules", false);
            return string.IsNullOrWhiteSpace(rules) ? new JArray() : JArray.Parse(rules);
        }

        private static void SaveRules(JArray rules)
        {
            // Creates the settings file first when it is absent, so the node write has a file to
            // change.
            if (!File.Exists(ThisAddIn.pathXMLSettingsApp))
                XMLParser.CreateXMLSettingsApp(ThisAddIn.pathXMLSettingsApp);
            XMLParser.ChangeXmlNode(ThisAddIn.pathXMLSettingsApp, "rules", rules.ToString(Formatting.None), false);
        }

        public string getRulesData()
        {
            try
            {
                return Rules().ToString(Formatting.None);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop - getRulesData - Error: " + ex.Message);
                return "[]";
            }
        }

        public bool setRulesData(string rule)
        {
            try
            {
                JObject newRule = JObject.Parse(rule);
                // Converting to AutomationRule throws when a value cannot fit its member type,
                // which ends in a false return.
                newRule.ToObject<AutomationRule>();
                if (string.IsNullOrEmpty((string)newRule["guid"]))
                    newRule["guid"] = Guid.NewGuid().ToString();
                JArray rules = Rules();
                // An existing rule with the same guid is replaced in place and keeps its position;
                // otherwise the rule is appended. When guids repeat, only the first match is
                // replaced.
                JToken existing = rules.FirstOrDefault(r => (string)r["guid"] == (string)newRule["guid"]);
                if (existing != null)
                    existing.Replace(newRule);
                else
                    rules.Add(newRule);
                SaveRules(rules);
                return true;
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop - setRulesData - Error: " + ex.Message);
                return false;
            }
        }

        public void removeRulesData(string guid)
        {
            try
            {
                // Drops every rule with this guid. Failures are only logged.
                SaveRules(new JArray(Rules().Where(r => (string)r["guid"] != guid)));
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop - removeRulesData - Error: " + ex.Message);
            }
        }

        public string getAppVersion()
        {
            return ThisAddIn.version;
        }

        public string getAppNewVersion()
        {
            return ThisAddIn.newVersion;
        }

        public string checkForUpdate()
        {
            return new HttpUpdate().SettingCheckForUpdates(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "OTAUpdateUrl", false));
        }

        public bool isSystemUpdateAvailable()
        {
            return ThisAddIn.IsUpdateFound;
        }

        /// <summary>
        /// Runs the download form on its own STA thread with its own message loop, as Windows Forms
        /// requires. The call returns at once, and the form is disposed when its loop ends.
        /// </summary>
        public void startDownloadingNewVersion()
        {
            Thread thread = new Thread(() =>
            {
                using (httpDownloadingProgressbar downloader = new httpDownloadingProgressbar())
                {
                    System.Windows.Forms.Application.Run(downloader);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Bundles the five most recently written log files, those of the listed config files that
        /// exist, and the page's logs as clientLogs.txt, all at the zip root. The name carries the
        /// time to the minute, so calls within one minute share a name.
        /// </summary>
        private static string CreateLogsZip(string clientLogs)
        {
            Directory.CreateDirectory(ThisAddIn.DebuggerFolderPath);
            string zipName = Path.Combine(ThisAddIn.DebuggerFolderPath, "OTA-Loggers-" + DateTime.Now.ToString("dd-MM-yyyy-HH-mm") + ".zip");
            using (ZipFile zip = new ZipFile())
            {
                if (Directory.Exists(ThisAddIn.logFolderpath))
                    foreach (string log in Directory.GetFiles(ThisAddIn.logFolderpath).OrderByDescending(File.GetLastWriteTime).Take(5))
                        zip.AddFile(log, string.Empty);
                foreach (string file in new[] { ThisAddIn.pathXMLCredentals, ThisAddIn.Versions, ThisAddIn.OutlookVerPath, ThisAddIn.pathXMLFile })
                    if (File.Exists(file))
                        zip.AddFile(file, string.Empty);
                zip.AddEntry("clientLogs.txt", clientLogs ?? string.Empty);
                zip.Save(zipName);
            }
            return zipName;
        }

        /// <summary>
        /// Opens the new zip in Explorer and returns its path, or returns an empty string on
        /// failure.
        /// </summary>
        public string zipLoggersFile(string clientLogs)
        {
            try
            {
                string zipName = CreateLogsZip(clientLogs);
                Helpers.openInExplorer(zipName);
                return zipName;
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop - zipLoggersFile - Error: " + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the zip's bytes as base64 for the page to download, or an empty string on
        /// failure.
        /// </summary>
        public string zipLoggersFileToBlob(string clientLogs)
        {
            try
            {
                return Convert.ToBase64String(File.ReadAllBytes(CreateLogsZip(clientLogs)));
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop - zipLoggersFileToBlob - Error: " + ex.Message);
                return string.Empty;
            }
        }

        public void closeTaskPane()
        {
            if (ManagementRibbon.myCustomTaskPane != null)
            {
                Globals.ThisAddIn.CustomTaskPanes.Remove(ManagementRibbon.myCustomTaskPane);
                // Cleared after removal, so later null checks on the pane see none.
                ManagementRibbon.myCustomTaskPane = null;
            }
        }

        public void getParamsFromReactJs(string page)
        {
            // Shifts the last page into previousPageVisited before recording the new one, keeping
            // a two-step history.
            ThisAddIn.previousPageVisited = ThisAddIn.lastPageVisited;
            ThisAddIn.lastPageVisited = page;
        }

        public void openSSoLoginScreen(string url)
        {
            LoginSSOAD form = new LoginSSOAD();
            // After the SSO window closes, and only if login succeeded (Stat true) and the pane
            // hosts a MyUserControl, the pane receives its current login data.
            form.FormClosed += (sender, e) =>
            {
                if (ThisAddIn.Stat && ManagementRibbon.myCustomTaskPane?.Control is MyUserControl pane)
                    pane.ssoLoginSucces(pane.getLoginData());
            };
            Helpers.OpenForm(form);
        }

        public bool openUrlInDefaultBrowser(string url)
        {
            try
            {
                // Process.Start hands the string to the shell, which opens it with the default
                // handler. A launch failure returns false.
                Process.Start(url);
                return true;
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop - openUrlInDefaultBrowser - Error: " + ex.Message);
                return false;
            }
        }
    }
}
