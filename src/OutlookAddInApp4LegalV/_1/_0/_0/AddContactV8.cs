/*
 * Contact-creation form. Page script calls MethodScriptSaveData, which posts the typed fields to
 * the contact add endpoint through Save and then acts on the reply data. When the reply lists
 * money accounts, this form closes and an account form opens for the chosen category. Otherwise
 * the usual created notice appears, titled with the full name and linking to the contact's edit
 * page.
 */
using Newtonsoft.Json.Linq;
using System.Runtime.InteropServices;

namespace OutlookAddInApp4LegalV._1._0._0
{
    public class AddContactV8 : RecordWebForm
    {
        [ComVisible(true)]
        public class ScriptManager
        {
            private readonly AddContactV8 mForm;

            public ScriptManager(AddContactV8 form)
            {
                mForm = form;
            }

            /// <summary>
            /// Body receives alternating key and value arguments, and each key is the server's
            /// field name for the value that follows it.
            /// </summary>
            public void MethodScriptSaveData(string FirstName, string LastName, string Email, string Phone, string Mobile, string JobTitle, string CategoryId, string CountryId, string CurrencyId)
            {
                mForm.Save("modules/api/contacts/add/",
                    Body("firstName", FirstName, "lastName", LastName, "email", Email, "phone", Phone, "mobile", Mobile, "jobTitle", JobTitle, "contact_category_id", CategoryId, "country_id", CountryId, "currency_id", CurrencyId),
                    data =>
                    {
                        string id = (string)data["contact_id"];
                        // A missing money_accounts field and an empty array both fall through to
                        // Created. Only one or more entries opens the account form, and the return
                        // then skips the created notice.
                        if ((data["money_accounts"] as JArray)?.Count > 0)
                        {
                            mForm.RunOnUi(() =>
                            {
                                mForm.Close();
                                AddAccount addAccount = new AddAccount(mForm.reply, CategoryId, "contact");
                                addAccount.Show();
                                // Setting TopMost on and then off raises the new window above
                                // others without leaving it pinned there.
                                addAccount.TopMost = true;
                                addAccount.TopMost = false;
                            });
                            return;
                        }
                        mForm.Created("Alert_New_Contact_added_successfully", id, FirstName + " " + LastName, "contacts/edit/" + id, null, null, null);
                    });
            }
        }

        public AddContactV8() : base("contact", "modules/api/contacts/add/")
        {
        }

        protected override string PageHtml => Properties.Resources.AddContactV8;

        protected override object NewScriptManager() => new ScriptManager(this);
    }
}
