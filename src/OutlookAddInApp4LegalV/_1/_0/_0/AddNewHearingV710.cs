/*
 * Hearing form. Page script submits the case id, start date and time, summary and assignees, and
 * Save posts them to the hearings add endpoint. The new hearing's id from the reply then feeds the
 * created notice, titled with the summary, and the edit link.
 */
using System.Runtime.InteropServices;

namespace OutlookAddInApp4LegalV._1._0._0
{
    public class AddNewHearingV710 : RecordWebForm
    {
        [ComVisible(true)]
        public class ScriptManager
        {
            private readonly AddNewHearingV710 mForm;

            public ScriptManager(AddNewHearingV710 form)
            {
                mForm = form;
            }

            /// <summary>
            /// CaseId is sent as legal_case_id, which ties the hearing to an existing case. All
            /// values pass through unchanged.
            /// </summary>
            public void MethodScriptSaveData(string CaseId, string StartDate, string StartTime, string Summary, string Assignees)
            {
                mForm.Save("modules/api/hearings/add",
                    Body("legal_case_id", CaseId, "startDate", StartDate, "startTime", StartTime, "summary", Summary, "assignees", Assignees),
                    data =>
                    {
                        string id = (string)data["id"];
                        mForm.Created("Alert_New_Hearing_added_successfully", id, Summary, "hearings/edit/" + id, null, null, null);
                    });
            }
        }

        public AddNewHearingV710() : base("hearing", "modules/api/hearings/add")
        {
        }

        protected override string PageHtml => Properties.Resources.AddNewHearingV710;

        protected override object NewScriptManager() => new ScriptManager(this);
    }
}
