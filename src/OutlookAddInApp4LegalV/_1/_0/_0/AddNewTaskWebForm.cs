/*
 * Task form. Page script submits the task fields, Save posts them to the tasks add endpoint, and
 * the reply's id feeds the created notice, the edit link and the attachment endpoint with task_id
 * as its form field. The extra constructors store one mail or a list of selected mails, plus
 * whether a context menu opened the form.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MailItem = Microsoft.Office.Interop.Outlook.MailItem;

namespace OutlookAddInApp4LegalV._1._0._0
{
    public class AddNewTaskWebForm : RecordWebForm
    {
        [ComVisible(true)]
        public class ScriptManager
        {
            private readonly AddNewTaskWebForm mForm;

            public ScriptManager(AddNewTaskWebForm form)
            {
                mForm = form;
            }

            /// <summary>
            /// CaseId goes out as legal_case_id. Priority is sent as typed, unlike the litigation
            /// form, which lowercases it.
            /// </summary>
            public void MethodScriptSaveData(string Title, string Description, string TaskType, string Priority, string Status, string DueDate, string AssignedTo, string CaseId)
            {
                mForm.Save("modules/api/tasks/add",
                    Body("title", Title, "description", Description, "task_type_id", TaskType, "priority", Priority, "task_status_id", Status, "due_date", DueDate, "assigned_to", AssignedTo, "legal_case_id", CaseId),
                    data =>
                    {
                        string id = (string)data["id"];
                        // The id is used whole here, with no prefix stripped as on the case forms,
                        // so an id of 9 yields tasks/edit/9 and task_id=9.
                        mForm.Created("Alert_New_Task_added_successfully", id, Title, "tasks/edit/" + id, "task", "modules/api/tasks/attachment_add", "task_id=" + id);
                    });
            }
        }

        public AddNewTaskWebForm() : base("task", "modules/api/tasks/add")
        {
        }

        public AddNewTaskWebForm(MailItem mailItem, bool IsAContextMenu) : this()
        {
            itemGL = mailItem;
            IsContextMenu = IsAContextMenu;
        }

        public AddNewTaskWebForm(List<MailItem> mailItems, bool IsAContextMenu) : this()
        {
            MailItemsSelected = mailItems;
            IsContextMenu = IsAContextMenu;
        }

        protected override string PageHtml => Properties.Resources.AddNewTaskWebForm;

        protected override object NewScriptManager() => new ScriptManager(this);
    }
}
