/*
 * Adds a contract from Outlook through a record web form. The form shows the AddContract page
 * resource and gives the page a COM-visible ScriptManager. Its MethodScriptSaveData posts the
 * page's fields to the contract add endpoint through the base form's Save. On success it passes
 * the new record to Created, with a view link and the upload endpoint. The mail constructors first
 * run the base set-up, then store either one mail or a selection, plus whether a context menu
 * opened the form.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MailItem = Microsoft.Office.Interop.Outlook.MailItem;

namespace OutlookAddInApp4LegalV._1._0._0.Forms
{
    public class AddContract : RecordWebForm
    {
        [ComVisible(true)]
        public class ScriptManager
        {
            private readonly AddContract mForm;

            public ScriptManager(AddContract form)
            {
                mForm = form;
            }

            public void MethodScriptSaveData(string Name, string TypeId, string Description, string Priority, string StatusId, string AssignedTeamId, string AssigneeId)
            {
                mForm.Save("modules/api/contracts/add",
                    Body("name", Name, "type_id", TypeId, "description", Description, "priority", Priority, "status_id", StatusId, "assigned_team_id", AssignedTeamId, "assignee_id", AssigneeId),
                    data =>
                    {
                        // The reply's id is used three times: as Created's id, in the view link
                        // and in the upload query.
                        string id = (string)data["id"];
                        mForm.Created("Alert_New_Contract_added_successfully", id, Name, "contracts/view/" + id, "contract", "modules/api/documents/contract_upload_file", "contract_id=" + id);
                    });
            }
        }

        public AddContract() : base("contract", "modules/api/contracts/add")
        {
        }

        public AddContract(MailItem mailItem, bool IsAContextMenu) : this()
        {
            itemGL = mailItem;
            IsContextMenu = IsAContextMenu;
        }

        public AddContract(List<MailItem> mailItems, bool IsAContextMenu) : this()
        {
            MailItemsSelected = mailItems;
            IsContextMenu = IsAContextMenu;
        }

        protected override string PageHtml => Properties.Resources.AddContract;

        protected override object NewScriptManager() => new ScriptManager(this);
    }
}
