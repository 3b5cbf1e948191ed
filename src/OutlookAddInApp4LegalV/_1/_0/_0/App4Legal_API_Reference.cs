/*
 * Holds relative App4Legal API endpoint paths, with no leading slash, as static strings grouped by
 * module.
 */
namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// API endpoint paths used by the add-in.
    /// </summary>
    public class App4Legal_API_Reference
    {
        /// <summary>
        /// These are public static fields that are not readonly, so any code can reassign them at
        /// runtime, and every later reader sees the new value.
        /// </summary>
        public static string NewAddNoteApi = "modules/api/cases/email_note_add";
        public static string userInfoApi = "modules/api/users/user_info";
        public static string contractUploadFile = "modules/api/documents/contract_upload_file";
        public static string caseAttachmentAdd = "modules/api/cases/attachment_add";
        public static string addContactApi = "modules/api/contacts/add";
        public static string bulkContactsAddApi = "modules/api/contacts/bulk_add";
        public static string addEmailContractNoteApi = "modules/api/contracts/email_note_add";
    }
}
