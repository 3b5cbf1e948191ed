/*
 * Creates contract and matter records from an email. Each creator builds a URL-encoded form body,
 * posts it to the App4LegalURL read from the config file, and reads the new record's id from the
 * JSON reply. It then uploads the mail and its attachments when the config allows, and tags the
 * mail with a link to the record. AutomationRecord holds these shared steps, while AutomatedMatter
 * fixes the matter flow and its two subclasses supply the endpoint, the legacy flag and the tag
 * type. CreateNewContract and CreateNewMatter catch and log every exception.
 */
using System;
using System.Web;
using A4O_MailItem_Class;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OutlookAddInApp4LegalV._1._0._0;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Automation
{
    /// <summary>
    /// Shape of one stored automation rule. setRulesData converts incoming JSON to this type so
    /// that values that cannot fit these member types are rejected. The three JToken members accept
    /// either an object or a plain value.
    /// </summary>
    public class AutomationRule
    {
        public string guid { get; set; }
        public string moduleType { get; set; }
        public string ruleNumber { get; set; }
        public string body { get; set; }
        public string practiceArea { get; set; }
        public string contractType { get; set; }
        public string[] sender { get; set; }
        public string[] recipients { get; set; }
        public string[] subject { get; set; }
        public bool showSender { get; set; }
        public bool showRecipients { get; set; }
        public bool showSubject { get; set; }
        public JToken assignedTeam { get; set; }
        public JToken assignee { get; set; }
        public JToken requester { get; set; }
    }

    /// <summary>
    /// The requester member may hold an object with an id, which CreateNewContract prefers over
    /// requester_id.
    /// </summary>
    public class ContractClass
    {
        public string assigned_team_id { get; set; }
        public string name { get; set; }
        public string type_id { get; set; }
        public string description { get; set; }
        public string requester_id { get; set; }
        public string priority { get; set; }
        public string status { get; set; }
        public string status_id { get; set; }
        public string assignee_id { get; set; }
        public JToken requester { get; set; }
    }

    public class MatterClass
    {
        public string subject { get; set; }
        public string description { get; set; }
        public string case_type_id { get; set; }
        public string caseArrivalDate { get; set; }
        public string externalizeLawyers { get; set; }
        public string assignedTo { get; set; }
        public string provider_group_id { get; set; }
    }

    static class AutomationRecord
    {
        /// <summary>
        /// Returns an empty string for a null or empty value, which leaves the field out of the
        /// body. Otherwise it returns an ampersand-led pair with the value URL-encoded, so
        /// ("description", "a b") gives "&amp;description=a+b".
        /// </summary>
        public static string Part(string key, string value)
        {
            return string.IsNullOrEmpty(value) ? string.Empty : "&" + key + "=" + HttpUtility.UrlEncode(value);
        }

        /// <summary>
        /// Returns success.data[key] as text, or null when any level is absent. A reply counts as
        /// successful only when error is present and renders as empty text. A missing error field,
        /// like a non-empty one, is logged and gives null. Invalid JSON throws to the caller's
        /// catch.
        /// </summary>
        public static string DataId(string response, string key)
        {
            JObject reply = JObject.Parse(response);
            if (reply["error"]?.ToString() != string.Empty)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Automation - record not created: " + response);
                return null;
            }
            return (string)reply["success"]?["data"]?[key];
        }

        /// <summary>
        /// Clears the temp files, saves the chosen attachments and the mail itself, posts them in
        /// one multipart request with the given fields, then clears again so the next upload starts
        /// empty.
        /// </summary>
        public static void UploadMail(Outlook.MailItem mail, string api, string fields)
        {
            // ToLower makes the switch case-insensitive, so "Yes" or "TRUE" enable it. Anything
            // else, including a missing node, returns before any file is touched.
            string include = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "includeEmailAttachmentInAutomatedRules", false)?.ToLower();
            if (include != "true" && include != "yes")
                return;
            MailItemHelper.DeleteFilesInTempDirectory();
            Helpers.SaveEmailAttachInTemporaryFileWeb(Helpers.AttachGetListOfDisPlayNameAndFileName(mail), mail);
            Helpers.SaveEmailAsAttachmentWeb(mail);
            Web.sentRequestToPostFormDataANDMultipleFiles(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + api, Helpers.UploadDirectory(), fields);
            MailItemHelper.DeleteFilesInTempDirectory();
        }

        /// <summary>
        /// The subject is URL-encoded once and used for both subject and name. Id 7 with subject
        /// "Re: x" gives the name "7:Re%3a+x", and the url is the server URL plus path plus id.
        /// </summary>
        public static void Tag(Outlook.MailItem mail, string id, string subject, string path, string type)
        {
            string encoded = HttpUtility.UrlEncode(subject ?? string.Empty);
            JObject tag = new JObject
            {
                ["id"] = id,
                ["subject"] = encoded,
                ["url"] = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + path + id,
                ["name"] = id + ":" + encoded,
                ["type"] = type
            };
            // This is the same OTACases user property that the task pane's activity methods read
            // and edit.
            Helpers.AddUserProperty(mail, "OTACases", tag.ToString(Formatting.None));
            Helpers.SetOTJMailIcon(mail);
        }
    }

    public class NewContract
    {
        private readonly ContractClass contract;
        private readonly Outlook.MailItem mail;

        public NewContract(ContractClass contract, Outlook.MailItem mail)
        {
            this.contract = contract;
            this.mail = mail;
        }

        public void CreateNewContract()
        {
            try
            {
                // An object requester supplies its id. Any other form, including null, falls back
                // to the flat requester_id.
                string requester = contract.requester is JObject r ? (string)r["id"] : contract.requester_id;
                // name always leads the body without an ampersand, so each Part can start with
                // one. Empty optional fields are left out entirely.
                string body = "name=" + HttpUtility.UrlEncode(contract.name ?? string.Empty)
                    + AutomationRecord.Part("type_id", contract.type_id)
                    + AutomationRecord.Part("description", contract.description)
                    + AutomationRecord.Part("priority", contract.priority)
                    + AutomationRecord.Part("status_id", contract.status_id)
                    + AutomationRecord.Part("assigned_team_id", contract.assigned_team_id)
                    + AutomationRecord.Part("assignee_id", contract.assignee_id)
                    + AutomationRecord.Part("requester_id", requester);
                string response = Web.sendRequestToPostData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/contracts/add", body);
                string id = AutomationRecord.DataId(response, "id");
                // No id means creation failed, so the mail is neither uploaded nor tagged.
                if (string.IsNullOrEmpty(id))
                    return;
                AutomationRecord.UploadMail(mail, "modules/api/documents/contract_upload_file", "contract_id=" + id);
                AutomationRecord.Tag(mail, id, contract.name, "contracts/view/", "contract");
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Automation - CreateNewContract - Error: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Template for matter creation. CreateNewMatter fixes the body, the post, the id handling, the
    /// upload and the tag, while subclasses supply only the new-app endpoint, the legacy
    /// litigationFlag value and the tag type.
    /// </summary>
    public abstract class AutomatedMatter
    {
        private readonly MatterClass matter;
        private readonly Outlook.MailItem mail;

        protected AutomatedMatter(MatterClass matter, Outlook.MailItem mail)
        {
            this.matter = matter;
            this.mail = mail;
        }

        protected abstract string NewAppApi { get; }
        protected abstract string LitigationFlag { get; }
        protected abstract string TagType { get; }

        public void CreateNewMatter()
        {
            try
            {
                // The new web app receives no channel or litigationFlag. The older endpoint gets
                // them ahead of subject, which is why that prefix ends in an ampersand.
                string body = ThisAddIn.IsNewWebApp ? string.Empty : "channel=outlook&litigationFlag=" + LitigationFlag + "&";
                // lawSuit and archived are always "no", and externalizeLawyers defaults to "no"
                // and is sent as given. A legacy corporate matter with subject "A B" and nothing
                // else set gives
                // channel=outlook&litigationFlag=corporate&subject=A+B&lawSuit=no&externalizeLawyers=no&archived=no.
                body += "subject=" + HttpUtility.UrlEncode(matter.subject ?? string.Empty)
                    + AutomationRecord.Part("description", matter.description)
                    + AutomationRecord.Part("case_type_id", matter.case_type_id)
                    + AutomationRecord.Part("provider_group_id", matter.provider_group_id)
                    + "&lawSuit=no&externalizeLawyers=" + (matter.externalizeLawyers ?? "no") + "&archived=no"
                    + AutomationRecord.Part("assignedTo", matter.assignedTo)
                    + AutomationRecord.Part("caseArrivalDate", matter.caseArrivalDate);
                string api = ThisAddIn.IsNewWebApp ? NewAppApi : "modules/api/cases/add";
                string response = Web.sendRequestToPostData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + api, body);
                string caseId = AutomationRecord.DataId(response, "case_id");
                if (string.IsNullOrEmpty(caseId))
                    return;
                // Drops case_id's first character, so "X42" becomes 42 for the upload field and
                // the cases/edit/ link.
                string id = caseId.Substring(1);
                AutomationRecord.UploadMail(mail, "modules/api/cases/attachment_add", "legal_case_id=" + id);
                AutomationRecord.Tag(mail, id, matter.subject, "cases/edit/", TagType);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Automation - CreateNewMatter - Error: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Litigation matters post to add_litigation on the new app and are tagged "Litigation".
    /// CorporateMatter below differs only in these three values.
    /// </summary>
    public class LitigationMatter : AutomatedMatter
    {
        public LitigationMatter(MatterClass matter, Outlook.MailItem mail) : base(matter, mail) { }
        protected override string NewAppApi => "modules/api/cases/add_litigation";
        protected override string LitigationFlag => "litigation";
        protected override string TagType => "Litigation";
    }

    public class CorporateMatter : AutomatedMatter
    {
        public CorporateMatter(MatterClass matter, Outlook.MailItem mail) : base(matter, mail) { }
        protected override string NewAppApi => "modules/api/cases/add_legal_matter";
        protected override string LitigationFlag => "corporate";
        protected override string TagType => "LegalMatter";
    }
}
