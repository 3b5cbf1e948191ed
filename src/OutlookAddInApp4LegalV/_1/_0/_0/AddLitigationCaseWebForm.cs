/*
 * Litigation-case form. Page script submits the case fields, Save posts them to the litigation add
 * endpoint, and the reply's case_id drives the created notice, the edit link and the attachment
 * upload target. The extra constructors store either one mail or a list of selected mails, plus
 * whether a context menu opened the form, in fields the base form holds.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MailItem = Microsoft.Office.Interop.Outlook.MailItem;

namespace OutlookAddInApp4LegalV._1._0._0
{
    public class AddLitigationCaseWebForm : RecordWebForm
    {
        [ComVisible(true)]
        public class ScriptManager
        {
            private readonly AddLitigationCaseWebForm mForm;

            public ScriptManager(AddLitigationCaseWebForm form)
            {
                mForm = form;
            }

            public void MethodScriptSaveData(string Subject, string Description, string CaseType, string AssignedTeam, string CasePriority, string ArrivalDate, string DueDate)
            {
                // Priority is lowercased before sending, and a null priority stays null through
                // the ?. operator.
                mForm.Save("modules/api/cases/add_litigation",
                    Body("subject", Subject, "description", Description, "case_type_id", CaseType, "provider_group_id", AssignedTeam, "priority", CasePriority?.ToLower(), "caseArrivalDate", ArrivalDate, "dueDate", DueDate),
                    data =>
                    {
                        string caseId = (string)data["case_id"];
                        // The first character of case_id is dropped for the id used in the link,
                        // the upload field and the notice, so "X42" gives "42". The untouched
                        // value is still passed as the last argument.
                        string id = caseId.Substring(1);
                        mForm.Created("Alert_New_Case_added_successfully_Litigation", id, Subject, "cases/edit/" + id, "Litigation", "modules/api/cases/attachment_add", "legal_case_id=" + id, FormNameEnum.legal, caseId);
                    });
            }
        }

        public AddLitigationCaseWebForm() : base("add_New_litigation_case", "modules/api/cases/add_litigation")
        {
        }

        public AddLitigationCaseWebForm(MailItem mailItem, bool IsAContextMenu) : this()
        {
            itemGL = mailItem;
            IsContextMenu = IsAContextMenu;
        }

        public AddLitigationCaseWebForm(List<MailItem> mailItems, bool IsAContextMenu) : this()
        {
            MailItemsSelected = mailItems;
            IsContextMenu = IsAContextMenu;
        }

        protected override string PageHtml => Properties.Resources.AddLitigationCaseWebForm;

        protected override object NewScriptManager() => new ScriptManager(this);
    }
}
