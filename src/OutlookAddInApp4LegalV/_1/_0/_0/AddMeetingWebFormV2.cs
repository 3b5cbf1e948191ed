/*
 * Meeting form. Page script sends the title, dates, location, attendees and description, and Save
 * posts them to the meetings add endpoint. The id from the reply data then feeds the created
 * notice and the edit link for the new meeting.
 */
using System.Runtime.InteropServices;

namespace OutlookAddInApp4LegalV._1._0._0
{
    public class AddMeetingWebFormV2 : RecordWebForm
    {
        [ComVisible(true)]
        public class ScriptManager
        {
            private readonly AddMeetingWebFormV2 mForm;

            public ScriptManager(AddMeetingWebFormV2 form)
            {
                mForm = form;
            }

            /// <summary>
            /// Dates and attendees are forwarded exactly as the page supplies them; nothing is
            /// parsed or checked here.
            /// </summary>
            public void MethodScriptSaveData(string Title, string StartDate, string EndDate, string Location, string Attendees, string Description)
            {
                mForm.Save("modules/api/meetings/add",
                    Body("title", Title, "start_date", StartDate, "end_date", EndDate, "location", Location, "attendees", Attendees, "description", Description),
                    data =>
                    {
                        string id = (string)data["id"];
                        // The link path is meetings/edit/ followed by the id, so an id of 15 gives
                        // meetings/edit/15.
                        mForm.Created("Alert_New_Meeting_added_successfully", id, Title, "meetings/edit/" + id, null, null, null);
                    });
            }
        }

        public AddMeetingWebFormV2() : base("meeting", "modules/api/meetings/add")
        {
        }

        protected override string PageHtml => Properties.Resources.AddMeetingWebFormV2;

        protected override object NewScriptManager() => new ScriptManager(this);
    }
}
