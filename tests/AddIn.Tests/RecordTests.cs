/*
 * Runs xUnit tests that create companies, contacts, tasks, contracts, cases, hearings and meetings
 * through the add-in's forms, ribbon buttons and helpers, then check what the fixture server
 * stored. RecordTestBase signs in within each test's constructor and remembers the forms already
 * open. Its Dispose closes only the forms the test opened, resets the static flags and points
 * App4LegalURL back at the fixture. Form tests call a ScriptManager save method with positional
 * values, read the newest record through Last, and check the message box through Shown and
 * AssertSuccess. The contact and link tests add Outlook contacts, use a local folder as the site
 * and type into AutoCompleter boxes, pumping Windows messages while they wait.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OutlookAddInApp4LegalV._1._0._0;
using OutlookAddInApp4LegalV._1._0._0.Forms;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

public abstract class RecordTestBase : IDisposable
{
    protected readonly AddInFixture f;
    /// <summary>
    /// Captured when the field is initialised, before the constructor body runs, so it is a
    /// per-test snapshot of the forms already open.
    /// </summary>
    private readonly List<Form> openBefore = Application.OpenForms.Cast<Form>().ToList();

    protected RecordTestBase(AddInFixture f)
    {
        this.f = f;
        XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "App4LegalURL", f.Url, false);
        // Unlike MailSignIn, this takes both the key and the userId from the login reply.
        JToken login = JObject.Parse(Web.sendRequestToPostData(f.Url + "modules/api/users/login/", "email=" + AddInFixture.Email + "&password=" + AddInFixture.Password + "&lang=english"))["success"]["data"];
        ThisAddIn.userKey = (string)login["key"];
        ThisAddIn.userId = (string)login["userId"];
        ThisAddIn.Stat = true;
        Helpers.CheckWebIsNewerVersion();
    }

    public void Dispose()
    {
        // ToList copies the set first, because closing a form changes Application.OpenForms while
        // it is being enumerated.
        foreach (Form form in Application.OpenForms.Cast<Form>().Except(openBefore).ToList())
            form.Close();
        ThisAddIn.isReactSupported = true;
        ThisAddIn.isLicenced = false;
        ThisAddIn.Stat = false;
        // Points the config back at the fixture, because a test may have changed the URL, and
        // reruns the version check against it.
        XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "App4LegalURL", f.Url, false);
        Helpers.CheckWebIsNewerVersion();
    }

    protected JObject Last(string kind) => (JObject)f.Records(kind).Last;

    /// <summary>
    /// Gives the most recently opened form of type T; Last throws when none is open.
    /// </summary>
    protected static T Opened<T>() where T : Form => Application.OpenForms.OfType<T>().Last();

    /// <summary>
    /// kv holds name and value pairs: ("name", "ACME") checks that record["name"] equals "ACME"; an
    /// odd count makes the last kv[i + 1] go out of range.
    /// </summary>
    protected static void AssertFields(JObject record, params string[] kv)
    {
        for (int i = 0; i < kv.Length; i += 2)
            Assert.Equal(kv[i + 1], (string)record[kv[i]]);
    }

    /// <summary>Runs the action and returns the message box it showed (a new one, not an earlier test's).</summary>
    protected static OTAMessageBoxWebForm Shown(Action act)
    {
        OTAMessageBoxWebForm old = OTAMessageBoxWebForm.LastShown;
        act();
        // Reference comparison, so the assertion fails if the action showed no new box and a box
        // from an earlier test is still the last one shown.
        Assert.NotSame(old, OTAMessageBoxWebForm.LastShown);
        return OTAMessageBoxWebForm.LastShown;
    }

    protected static void AssertSuccess(OTAMessageBoxWebForm box, string msgKey, string recordPath)
    {
        // The box's message is passed as the failure text, so a failed save shows the server's
        // error.
        Assert.True(box.MessageType == MessageTypeEnum.success, box.Message);
        // The expected text is looked up in whichever language the config currently names, so
        // changing the language does not break the check.
        Assert.StartsWith(new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false)).get(msgKey), box.Message);
        // Uses the link when the box has one and the message otherwise, and either must end with a
        // path such as "contracts/view/" + id.
        Assert.EndsWith(recordPath, box.Link ?? box.Message);
    }
}

[Collection("AddIn")]
public class RecordFormTests : RecordTestBase
{
    public RecordFormTests(AddInFixture f) : base(f) { }

    /// <summary>
    /// Same id handling as MailSignIn.NewCase, but creates a litigation case.
    /// </summary>
    private string NewCase(string subject) =>
        ((string)JObject.Parse(Web.sendRequestToPostData(f.Url + "modules/api/cases/add_litigation", "subject=" + subject))["success"]["data"]["case_id"]).Substring(1);

    [Fact]
    public void CompanyFromTheRibbonIsCreatedWithTheEnteredValues()
    {
        ThisAddIn.isReactSupported = false;
        f.Host.Ribbon.Click("CompanyForm");
        var form = Opened<AddCompanyV8>();
        // The name and the comments are escaped so that "&" and spaces arrive intact; the
        // "&address1=...&city=..." argument is appended as extra form fields, which is why city
        // appears in the record.
        var box = Shown(() => new AddCompanyV8.ScriptManager(form).MethodScriptSaveData(Uri.EscapeDataString("Haddad & Partners"), "ACME", "2", "", "1", null, "1", "&address1=Main&city=Beirut", null,
            "1000", null, "REF-7", "Trading", "2024-01-15", "CR-42", "false", "", Uri.EscapeDataString("Key client")));
        JObject company = Last("companies");
        AssertFields(company, "name", "Haddad & Partners", "shortName", "ACME", "company_category_id", "2", "company_legal_type_id", "1", "nationality_id", "1", "city", "Beirut",
            "capital", "1000", "internalReference", "REF-7", "object", "Trading", "crReleasedOn", "2024-01-15", "registrationNb", "CR-42", "comments", "Key client");
        // Without the value that the next test passes in the money position, the company is stored
        // with no money accounts.
        Assert.Empty(company["money_accounts"]);
        AssertSuccess(box, "Alert_New_Company_added_successfully", "companies/tab_company/" + company["id"]);
    }

    [Fact]
    public void CompanyWithMoneyAccountsOpensAddAccountWhichLinksThem()
    {
        var form = new AddCompanyV8();
        form.Show();
        new AddCompanyV8.ScriptManager(form).MethodScriptSaveData(Uri.EscapeDataString("Bank Client"), null, "2", null, null, null, null, "", null, "500", "1", null, null, null, null, "false", "", "");
        JObject company = Last("companies");
        Assert.Equal("Bank Client", (string)company["name"]);
        // Saving a company with money accounts opens AddAccount, which must appear among the open
        // forms.
        var accounts = Opened<AddAccount>();
        // Rebuilds each stored account with only the four fields that AddAccount sends back.
        JArray chosen = new JArray(company["money_accounts"].Select(a => new JObject { ["organization_id"] = a["organization_id"], ["currency_id"] = a["currency_id"], ["model_id"] = a["model_id"], ["account_name"] = a["account_name"] }));
        // The accounts JSON is URL-escaped, because it travels inside a form-encoded string.
        new AddAccount.ScriptManager(accounts).MethodScriptSaveAccounts("model=company&member_id=" + company["id"] + "&category_id=2&accounts=" + Uri.EscapeDataString(chosen.ToString(Formatting.None)));
        JObject link = (JObject)Last("money_accounts")["fields"];
        AssertFields(link, "model", "company", "member_id", (string)company["id"], "category_id", "2");
        // The link's "accounts" field is itself a JSON string, parsed here; it must hold exactly
        // one account named from the company and its currency.
        Assert.Equal("Bank Client - USD", (string)JArray.Parse((string)link["accounts"]).Single()["account_name"]);
        Assert.True(accounts.IsDisposed);
    }

    [Fact]
    public void CompanyRibbonButtonOpensTheOlderFormForApiVersion6()
    {
        // The name's quotes are escaped so that they survive into the companies list checked
        // below.
        Web.sendRequestToPostData(f.Url + "modules/api/companies/add/", "name=" + Uri.EscapeDataString("Acme \"Best\" Ltd"));
        ThisAddIn.isReactSupported = false;
        // With apiVersion 6.0 in the versions file, the same ribbon button opens
        // AddCompanySupportMultiAddress instead of AddCompanyV8.
        XMLParser.ChangeXmlNode(ThisAddIn.Versions, "apiVersion", "6.0", false);
        f.Host.Ribbon.Click("CompanyForm");
        var form = Assert.IsType<AddCompanySupportMultiAddress>(Application.OpenForms.Cast<Form>().Last());
        JObject lists = JObject.Parse(new AddCompanySupportMultiAddress.ScriptManager(form).MethodScriptGetJsonData());
        // The JSON built for the page must keep the quotes in the company name.
        Assert.Contains("Acme \"Best\" Ltd", lists["Companies"].Select(c => (string)c["text"]));
    }

    [Fact]
    public void ContactFromTheRibbonIsCreated()
    {
        ThisAddIn.isReactSupported = false;
        f.Host.Ribbon.Click("ContactForm");
        var box = Shown(() => new AddContactV8.ScriptManager(Opened<AddContactV8>()).MethodScriptSaveData("Dana", "Nassar", "dana@client.example", "01-222", "03-444", "Counsel", "2", "1", ""));
        JObject contact = Last("contacts");
        AssertFields(contact, "firstName", "Dana", "lastName", "Nassar", "email", "dana@client.example", "phone", "01-222", "mobile", "03-444", "jobTitle", "Counsel", "contact_category_id", "2", "country_id", "1");
        AssertSuccess(box, "Alert_New_Contact_added_successfully", "contacts/edit/" + contact["id"]);
    }

    [Fact]
    public void TaskFromTheRibbonIsCreated()
    {
        ThisAddIn.isReactSupported = false;
        // The task is linked to a case created beforehand, whose id is checked as legal_case_id.
        string caseId = NewCase("Task case");
        f.Host.Ribbon.Click("TaskID");
        var box = Shown(() => new AddNewTaskWebForm.ScriptManager(Opened<AddNewTaskWebForm>()).MethodScriptSaveData("Call client", "About the renewal", "1", "high", "1", "2024-05-01", ThisAddIn.userId, caseId));
        JObject task = Last("tasks");
        AssertFields(task, "title", "Call client", "description", "About the renewal", "task_type_id", "1", "priority", "high", "task_status_id", "1", "due_date", "2024-05-01", "assigned_to", ThisAddIn.userId, "legal_case_id", caseId);
        AssertSuccess(box, "Alert_New_Task_added_successfully", "tasks/edit/" + task["id"]);
    }

    [Fact]
    public void TaskWithoutTitleShowsTheServersErrorAndCreatesNothing()
    {
        int before = f.Records("tasks").Count;
        var form = new AddNewTaskWebForm();
        // An empty title is sent, so the server rejects the task.
        var box = Shown(() => new AddNewTaskWebForm.ScriptManager(form).MethodScriptSaveData("", "No title", "1", "high", "1", "", "", ""));
        Assert.Equal(MessageTypeEnum.error, box.MessageType);
        // The server's field error is shown as the message, word for word.
        Assert.Equal("title : The title field is required.", box.Message);
        Assert.Equal(before, f.Records("tasks").Count);
        // A failed save leaves the form open rather than disposing it.
        Assert.False(form.IsDisposed);
    }

    [Fact]
    public void ContractIsCreated()
    {
        var box = Shown(() => new AddContract.ScriptManager(new AddContract()).MethodScriptSaveData("NDA Acme", "1", "Mutual NDA", "high", "1", "2", ThisAddIn.userId));
        JObject contract = Last("contracts");
        AssertFields(contract, "name", "NDA Acme", "type_id", "1", "description", "Mutual NDA", "priority", "high", "status_id", "1", "assigned_team_id", "2", "assignee_id", ThisAddIn.userId);
        AssertSuccess(box, "Alert_New_Contract_added_successfully", "contracts/view/" + contract["id"]);
    }

    [Fact]
    public void LitigationCaseIsCreated()
    {
        // "High" is sent and "high" is expected back, as in the other forms.
        var box = Shown(() => new AddLitigationCaseWebForm.ScriptManager(new AddLitigationCaseWebForm()).MethodScriptSaveData("Acme v. Beta", "Breach of contract", "1", "2", "High", "2024-02-01", "2024-06-30"));
        JObject lawsuit = Last("cases");
        AssertFields(lawsuit, "caseKind", "litigation", "subject", "Acme v. Beta", "description", "Breach of contract", "case_type_id", "1", "provider_group_id", "2", "priority", "high", "caseArrivalDate", "2024-02-01", "dueDate", "2024-06-30");
        AssertSuccess(box, "Alert_New_Case_added_successfully_Litigation", "cases/edit/" + lawsuit["id"]);
    }

    [Fact]
    public void CorporateMatterIsCreated()
    {
        var form = new AddLegalMatterWeb();
        form.Show();
        // Positional arguments; the first is read back as both case_status_id and case_type_id,
        // and "5000" is stored as caseValue.
        var box = Shown(() => new AddLegalMatterWeb.ScriptManager(form).MethodScriptSaveData("1", "Merger review", "Due diligence", "1", "3", ThisAddIn.userId, "FR-1", null, null, null, null, null, null,
            "High", "2024-02-01", null, "2024-03-01", null, "5000", null, "false", ""));
        JObject matter = Last("cases");
        AssertFields(matter, "caseKind", "corporate", "subject", "Merger review", "description", "Due diligence", "case_status_id", "1", "case_type_id", "1", "provider_group_id", "3",
            "assignedTo", ThisAddIn.userId, "internalReference", "FR-1", "priority", "high", "caseArrivalDate", "2024-02-01", "dueDate", "2024-03-01", "caseValue", "5000");
        AssertSuccess(box, "Alert_New_Case_added_successfully_LegalMatter", "cases/edit/" + matter["id"]);
    }

    [Fact]
    public void IntellectualPropertyCaseIsCreated()
    {
        var form = new AddIntellectualPropertyCaseWebFormv2();
        form.Show();
        // The first five arguments are ids; "company" and the empty strings fill fields that are
        // not checked.
        var box = Shown(() => new AddIntellectualPropertyCaseWebFormv2.ScriptManager(form).MethodScriptSaveData("1", "2", "1", "1", "1", "Acme mark", "Word mark filing", "company", "", "1", "1", ThisAddIn.userId,
            "2024-01-10", "FN-5", "", "RR-9", "2034-01-10", "", ""));
        JObject ip = Last("cases");
        AssertFields(ip, "caseKind", "ip", "subject", "Acme mark", "description", "Word mark filing", "intellectual_property_right_id", "1", "ip_class_id", "2", "country_id", "1",
            "user_id", ThisAddIn.userId, "arrivalDate", "2024-01-10", "filingNumber", "FN-5", "registrationReference", "RR-9", "expiryDate", "2034-01-10");
        AssertSuccess(box, "Alert_New_Case_added_successfully_IP", "intellectual_properties/edit/" + ip["id"]);
    }

    [Fact]
    public void HearingIsCreated()
    {
        string caseId = NewCase("Hearing case");
        // The date and the time go in as separate strings and are stored as startDate and
        // startTime.
        var box = Shown(() => new AddNewHearingV710.ScriptManager(new AddNewHearingV710()).MethodScriptSaveData(caseId, "2024-04-02", "10:30", "First session", ThisAddIn.userId));
        JObject hearing = Last("hearings");
        AssertFields(hearing, "legal_case_id", caseId, "startDate", "2024-04-02", "startTime", "10:30", "summary", "First session", "assignees", ThisAddIn.userId);
        AssertSuccess(box, "Alert_New_Hearing_added_successfully", "hearings/edit/" + hearing["id"]);
    }

    [Fact]
    public void MeetingIsCreated()
    {
        var box = Shown(() => new AddMeetingWebFormV2.ScriptManager(new AddMeetingWebFormV2()).MethodScriptSaveData("Kick-off", "2024-04-03 09:00", "2024-04-03 10:00", "Room 2", ThisAddIn.userId, "Agenda"));
        JObject meeting = Last("meetings");
        AssertFields(meeting, "title", "Kick-off", "start_date", "2024-04-03 09:00", "end_date", "2024-04-03 10:00", "location", "Room 2", "attendees", ThisAddIn.userId, "description", "Agenda");
        AssertSuccess(box, "Alert_New_Meeting_added_successfully", "meetings/edit/" + meeting["id"]);
    }
}

[Collection("AddIn")]
public class RecordContactAndLinkTests : RecordTestBase
{
    public RecordContactAndLinkTests(AddInFixture f) : base(f) { }

    /// <summary>
    /// The default Contacts folder of the fake Outlook session.
    /// </summary>
    private Outlook.Items Contacts => f.Host.Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderContacts).Items;

    /// <summary>
    /// Calls DoEvents on every poll, so work posted to the UI thread can run while the test waits.
    /// </summary>
    private static void Pump(Func<bool> done) => AddInFixture.Wait(() => { Application.DoEvents(); return done(); });

    [Fact]
    public void SyncWindowListsOutlookContactsAndCreatesTheChosenOnes()
    {
        Contacts.Add(new Outlook.ContactItem { FirstName = "Rita", LastName = "Haddad", Email1Address = "rita@client.example", JobTitle = "CFO", MobileTelephoneNumber = "+961 71 222 333" });
        // A mail item in the Contacts folder must not stop the contact listing.
        Contacts.Add(new Outlook.MailItem { Subject = "Distribution list" });
        Contacts.Add(new Outlook.ContactItem { FirstName = "Omar", LastName = "Khoury", BusinessAddressCity = "Tyre" });
        // A second contact with the same full name: the first one is synced, and the batch goes on.
        Contacts.Add(new Outlook.ContactItem { FirstName = "Rita", LastName = "Haddad", Email1Address = "rita@home.example" });
        ThisAddIn.isReactSupported = false;
        f.Host.Ribbon.Click("contactMenu");
        var page = new syncContacts.ScriptManager(Opened<syncContacts>());
        // Subset only requires these two names, so other contacts may be listed as well.
        Assert.Subset(new HashSet<string>(JObject.Parse(page.MethodScriptGetContacts())["result"].Select(c => (string)c["text"])), new HashSet<string> { "Rita Haddad", "Omar Khoury" });
        // The chosen contacts are passed as one comma-separated string of full names.
        page.MethodScriptSyncContacts("Rita Haddad,Omar Khoury");
        // The sync finishes after this call returns, so the test pumps messages until Omar has
        // been created exactly once.
        Pump(() => f.Records("contacts").Count(c => (string)c["fullName"] == "Omar Khoury") == 1);
        AssertFields(f.Records("contacts").OfType<JObject>().Single(c => (string)c["fullName"] == "Rita Haddad"), "email", "rita@client.example", "jobTitle", "CFO", "mobile", "+961 71 222 333");
        // Omar has Outlook's "no birthday" date, whatever the culture's short date shows.
        AssertFields(Last("contacts"), "firstName", "Omar", "city", "Tyre", "dateOfBirth", "");
    }

    [Fact]
    public void PaneContactSyncBulkAddsOutlookContacts()
    {
        Contacts.Add(new Outlook.ContactItem { FirstName = "Nour", LastName = "Saad", MobileTelephoneNumber = "+961 3 000" });
        new DomManipulationDotnetInterop().AccessContacts();
        // AccessContacts stores the server's reply in a static field, and its success.data.created
        // list must name the new contact.
        Assert.Contains("Nour Saad", JObject.Parse(DomManipulationDotnetInterop.syncContactsUpdateResponse)["success"]["data"]["created"].Values<string>());
        AssertFields(f.Records("contacts").OfType<JObject>().Single(c => (string)c["fullName"] == "Nour Saad"), "mobile", "+961 3 000");
    }

    [Fact]
    public void QuickLinkOpensTheServerPageOrWarnsWithoutServer()
    {
        // A temp folder stands in as the site: page is where the ribbon's reminders URL points,
        // and opened is the file the script writes.
        string site = Path.Combine(Path.GetTempPath(), "a4l-site-" + Guid.NewGuid().ToString("N")) + "/", page = site + "reminders/show_my_reminders", opened = site + "opened";
        Directory.CreateDirectory(site + "reminders");
        // The shell script writes its own path ($0) to the opened file; chmod makes it runnable,
        // which needs a Unix-like host.
        File.WriteAllText(page, "#!/bin/sh\necho \"$0\" > " + opened + "\n");
        Process.Start("chmod", "+x " + page).WaitForExit();
        ThisAddIn.isReactSupported = false;
        // The URL is set to the folder path itself, so opening site +
        // "reminders/show_my_reminders" runs the script.
        XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "App4LegalURL", site, false);
        f.Host.Ribbon.Click("ReminderID");
        // Succeeds only once the script has run with exactly the page path, which proves that the
        // button launched that address.
        AddInFixture.Wait(() => File.Exists(opened) && File.ReadAllText(opened).Trim() == page);
        XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "App4LegalURL", "http://", false);
        Assert.Equal(MessageTypeEnum.warning, Shown(() => f.Host.Ribbon.Click("CompanyID")).MessageType);
        Directory.Delete(site, true);
    }

    [Fact]
    public void TypeAheadBoxListsTheServersMatches()
    {
        var host = new Form();
        host.Show();
        ComboBox Search(string term)
        {
            // Each call builds a new AutoCompleter for the user search endpoint and places it on
            // the visible host form.
            var box = new AutoCompleter("modules/api/auth_users/autocomplete");
            host.Controls.Add(box);
            var combo = (ComboBox)box.Controls[0];
            combo.Text = term;
            // OnTextUpdate is protected, so it is invoked through reflection to start the search
            // as typing would.
            typeof(ComboBox).GetMethod("OnTextUpdate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(combo, new object[] { EventArgs.Empty });
            return combo;
        }
        // Two boxes search at once; the typed text reaches the server whole ("&" included).
        ComboBox smith = Search("smith"), other = Search("Smith&Co");
        // Both searches run at once; the test pumps messages until each box has items.
        Pump(() => smith.Items.Count > 0 && other.Items.Count > 0);
        object only = Assert.Single(smith.Items.Cast<object>());
        // The single match's id property must equal the signed-in user's id.
        Assert.Equal(ThisAddIn.userId, only.GetType().GetProperty("id").GetValue(only));
        Assert.Equal("Alice Smith", smith.GetItemText(only));
        // A search with no matches shows a single placeholder item with this text.
        Assert.Equal("no matching results", other.GetItemText(Assert.Single(other.Items.Cast<object>())));
    }
}
