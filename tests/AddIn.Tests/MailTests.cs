/*
 * Runs xUnit tests that sign in to the fixture's server and then file Outlook mail as notes,
 * matters, litigation cases, contracts, tasks and IP cases. They also cover the task pane, the
 * page-facing interop object and the filing rules. Each test drives a form's ScriptManager, a
 * ribbon click or an interop method, then reads back what the server stored through
 * f.Records(kind) and checks the mail's "OTACases" user property. The static MailSignIn helper
 * sets shared static ThisAddIn state (key, user id, Stat) when each test class is constructed, and
 * Restore resets it on Dispose, so every test starts from the same signed-in baseline.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using OutlookAddInApp4LegalV._1._0._0;
using OutlookAddInApp4LegalV._1._0._0.Forms;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

/// <summary>
/// Classes in the "AddIn" collection share one AddInFixture, and xUnit does not run them in
/// parallel, which matters because every test rewrites static ThisAddIn fields.
/// </summary>
[Collection("AddIn")]
public class MailRecordTests : IDisposable
{
    private readonly AddInFixture f;

    /// <summary>
    /// xUnit builds a new instance for each test, so this sign-in runs before every test;
    /// isReactSupported stays false until Restore sets it back to true.
    /// </summary>
    public MailRecordTests(AddInFixture f)
    {
        this.f = f;
        MailSignIn.As(f);
        ThisAddIn.isReactSupported = false;
    }

    /// <summary>
    /// Runs after each test to undo the flags, the pane and the page state that the test left
    /// behind.
    /// </summary>
    public void Dispose() => MailSignIn.Restore();

    /// <summary>
    /// Gives the newest record the fixture holds for the kind, such as "cases"; the cast throws if
    /// that entry is not a JSON object.
    /// </summary>
    private JObject Last(string kind) => (JObject)f.Records(kind).Last;

    /// <summary>
    /// Rewrites every "\":\"" to "\": \"" first, so both spacing styles match: a stored {"id":"12"}
    /// becomes {"id": "12"} and then contains the searched "id": "12".
    /// </summary>
    private static void AssertTagged(Outlook.MailItem mail, string id) => Assert.Contains("\"id\": \"" + id + "\"", Helpers.GetUserProperty(mail, "OTACases").Replace("\":\"", "\": \""));

    /// <summary>
    /// Each name must end at least one entry's "name" in the record's files, so ".msg" matches
    /// whatever the saved message file is called.
    /// </summary>
    private static void AssertUploaded(JObject record, params string[] names)
    {
        foreach (string name in names)
            Assert.Contains(record["files"], x => ((string)x["name"]).EndsWith(name));
    }

    [Fact]
    public void MailLoggedAsCaseNoteOneNotePerMail()
    {
        string caseId = MailSignIn.NewCase(f, "Note target");
        // Counts the existing notes so that Skip(before) below keeps only the notes this call
        // adds.
        int before = f.Records("notes").Count;
        var mails = new List<Outlook.MailItem> { f.Mail("Multi one", "dan@client.example", "note.pdf"), f.Mail("Multi two") };
        // Files both mails in one call against the case; Item1 of the returned tuple must be true.
        Assert.True(A4O_MailItem_Class.MailItemHelper.addMailItemSelected(mails, "", "multi", caseId, new List<App4legal.Model.Classes.VA>(), null).Item1);
        var added = f.Records("notes").Skip(before).ToList();
        // Exactly one note per mail is expected, in list order; subjects are compared after
        // trimming.
        Assert.Equal(new[] { "Multi one", "Multi two" }, added.Select(n => ((string)n["email_subject"]).Trim()));
        Assert.All(added, n => Assert.Equal(caseId, (string)n["case_id"]));
        Assert.Equal("dan@client.example", (string)added[0]["email_from"]);
        // Here each file entry is a plain string, unlike the objects with a "name" that
        // AssertUploaded reads.
        Assert.Contains(added[0]["files"], x => ((string)x).EndsWith(".msg"));
    }

    [Fact]
    public void MailLoggedAsCaseNoteFromTheNoteForm()
    {
        string caseId = MailSignIn.NewCase(f, "Single note target");
        var mail = f.Mail("Single note", "erin@client.example");
        var form = new AddNoteToCaseWebForm(mail);
        form.Show();
        // The title rebuilds the case's display name by putting "M" back in front of the id,
        // because NewCase strips the first character of the id.
        new AddNoteToCaseWebForm.ScriptManager(form).MethodScriptSaveData(caseId, "M" + caseId + ": Single note target", "The note + 1");
        var note = f.Records("notes").Last();
        Assert.Equal(caseId, (string)note["case_id"]);
        // Contains rather than Equal, so the stored comment may carry more text around the typed
        // note.
        Assert.Contains("The note + 1", (string)note["comment"]);
        AssertTagged(mail, caseId);
    }

    [Fact]
    public void MailOpenedInItsReadWindowLoggedFromTheReadRibbon()
    {
        string caseId = MailSignIn.NewCase(f, "Read window target");
        var mail = f.Mail("Read window mail");
        // The using block disposes the read window after the save, and the assertions run only
        // after that.
        using (var window = new Host.MailWindow(f.Host, mail))
        {
            window.Show();
            window.Ribbon.Click("UploadToApp4LegalMailReadID");
            // The ribbon click opened the note form; Last picks the newest one in case earlier
            // forms are still open.
            var form = Application.OpenForms.OfType<AddNoteToCaseWebForm>().Last();
            new AddNoteToCaseWebForm.ScriptManager(form).MethodScriptSaveData(caseId, "M" + caseId + ": Read window target", "Read window note");
        }
        Assert.Equal(caseId, (string)f.Records("notes").Last()["case_id"]);
        AssertTagged(mail, caseId);
    }

    [Fact]
    public void MailLoggedAsCorporateMatter()
    {
        var mail = f.Mail("Corporate mail", "carol@client.example", "deal.docx");
        var form = new AddLegalMatterWeb(mail);
        form.Show();
        // Positional arguments: the subject, the "REF-9" reference, the priority and two dates are
        // the ones checked; the nulls leave the other fields empty.
        new AddLegalMatterWeb.ScriptManager(form).MethodScriptSaveData("1", "Corporate mail", "desc", "1", "1", "1", "REF-9", null, null, null, null, null, null, "High", "2024-05-01", null, "2024-06-01", null, null, null, null, null);
        JObject matter = Last("cases");
        Assert.Equal("Corporate mail", (string)matter["subject"]);
        Assert.Equal("REF-9", (string)matter["internalReference"]);
        AssertTagged(mail, (string)matter["id"]);
    }

    [Fact]
    public void MailLoggedAsLitigationContractAndTask()
    {
        var mail = f.Mail("Lit mail", "carol@client.example", "claim.pdf");
        new AddLitigationCaseWebForm.ScriptManager(new AddLitigationCaseWebForm(mail, false)).MethodScriptSaveData("Lit mail", "d", "1", "1", "High", "2024-05-01", "2024-07-01");
        JObject lit = Last("cases");
        // "High" goes in and "high" is stored, so priority is expected in lower case.
        Assert.Equal(new[] { "Lit mail", "high", "2024-07-01" }, new[] { (string)lit["subject"], (string)lit["priority"], (string)lit["dueDate"] });
        AssertUploaded(lit, ".msg", "claim.pdf");
        AssertTagged(mail, (string)lit["id"]);

        var mail2 = f.Mail("Contract mail", "carol@client.example", "draft.docx");
        new AddContract.ScriptManager(new AddContract(mail2, false)).MethodScriptSaveData("Contract mail", "2", "cd", "medium", "1", "1", "1");
        JObject contract = Last("contracts");
        Assert.Equal(new[] { "Contract mail", "2" }, new[] { (string)contract["name"], (string)contract["type_id"] });
        AssertUploaded(contract, ".msg", "draft.docx");
        AssertTagged(mail2, (string)contract["id"]);

        var mail3 = f.Mail("Task mail", "carol@client.example", "todo.txt");
        new AddNewTaskWebForm.ScriptManager(new AddNewTaskWebForm(mail3, false)).MethodScriptSaveData("Task mail", "td", "1", "low", "1", "2024-08-01", "1", "");
        JObject task = Last("tasks");
        Assert.Equal(new[] { "Task mail", "2024-08-01" }, new[] { (string)task["title"], (string)task["due_date"] });
        AssertUploaded(task, ".msg", "todo.txt");
        AssertTagged(mail3, (string)task["id"]);
        // The confirmation box must start with the English text for a new task.
        Assert.StartsWith(new Language("English").get("Alert_New_Task_added_successfully"), OTAMessageBoxWebForm.LastShown.Message);
    }

    [Fact]
    public void MailLoggedAsIPCaseWithExpiryDate()
    {
        var mail = f.Mail("IP mail", "carol@client.example", "mark.png");
        var form = new AddIntellectualPropertyCaseWebFormv2(mail);
        form.Show();
        new AddIntellectualPropertyCaseWebFormv2.ScriptManager(form).MethodScriptSaveData("1", "1", "1", "1", "1", "IP mail", "ipd", "company", "1", "1", "1", "1", "2024-01-01", "FN-1", "2024-02-01", "RR-1", "2034-02-01", "", "", null);
        JObject ip = Last("cases");
        Assert.Equal("IP mail", (string)ip["subject"]);
        // The last date argument passed to the form is expected back as expiryDate.
        Assert.Equal("2034-02-01", (string)ip["expiryDate"]);
        AssertTagged(mail, (string)ip["id"]);
    }

    [Fact]
    public void MailContextMenuOpensLegacyContractForm()
    {
        var mail = f.Mail("Ribbon contract");
        // The ribbon command acts on the explorer's selection, so the mail is selected before the
        // click.
        f.Host.Application.ActiveExplorer().Select(mail);
        f.Host.Ribbon.Click("RC_ContractID");
        AddContract form = Application.OpenForms.OfType<AddContract>().Last();
        new AddContract.ScriptManager(form).MethodScriptSaveData("Ribbon contract", "1", "", "", "", "", "");
        AssertTagged(mail, (string)Last("contracts")["id"]);
    }

    [Fact]
    public void MailLinkedRecordsFetchedFromServer()
    {
        string caseId = MailSignIn.NewCase(f, "Linked one");
        var mail = f.Mail("Linked mail");
        // Tags the mail by hand with one entry pointing at the new case, so the list form has a
        // link to fetch; "+" in the subject stands for a space.
        Helpers.AddUserProperty(mail, "OTACases", "{\"id\": \"" + caseId + "\",\"subject\":\"Linked+one\",\"url\":\"" + f.Url + "cases/edit/" + caseId + "\",\"name\":\"" + caseId + ":Linked one\",\"type\":\"LegalMatter\"}");
        f.Host.Application.ActiveExplorer().Select(mail);
        // Reads the selected mail's links and opens LinkedCasesListWeb with the fetched records.
        ManagementRibbon.GoToCase();
        LinkedCasesListWeb form = Application.OpenForms.OfType<LinkedCasesListWeb>().Last();
        // ListOfCases is not public, so it is read through reflection: first as a field and, when
        // no field exists (?. gives null), as a property.
        string list = (string)typeof(LinkedCasesListWeb).GetField("ListOfCases", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public)?.GetValue(form)
            ?? (string)typeof(LinkedCasesListWeb).GetProperty("ListOfCases", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(form);
        // The rendered HTML must show the case id as the link text, followed by the subject
        // fetched from the server.
        Assert.Contains(">" + caseId + "</a><p class=\"card-text\">Linked one", list);
        // Only checks that a value starting with "2" follows the "Modified On" label.
        Assert.Contains("Modified On: <a>2", list);
        form.Close();
    }
}

[Collection("AddIn")]
public class MailPaneTests : IDisposable
{
    private readonly AddInFixture f;
    /// <summary>
    /// Each test instance gets its own interop object, the one the pane's page calls into.
    /// </summary>
    private readonly DomManipulationDotnetInterop page = new DomManipulationDotnetInterop();

    public MailPaneTests(AddInFixture f)
    {
        this.f = f;
        MailSignIn.As(f);
    }

    public void Dispose() => MailSignIn.Restore();


    [Fact]
    public void MailUploadOpensNotePaneAndSelectionChangeDropsIt()
    {
        // The upload command needs a licensed add-in; Restore sets the flag back to false.
        ThisAddIn.isLicenced = true;
        var first = f.Mail("Pane mail");
        f.Host.Application.ActiveExplorer().Select(first);
        // Polls for up to 5 until the add-in has recorded this selection, so the upload click acts
        // on this mail.
        AddInFixture.Wait(() => ThisAddIn.selectedEmailEntryId == first.EntryID, 5);
        f.Host.Ribbon.Click("upload");
        var pane = ManagementRibbon.myCustomTaskPane;
        Assert.Contains(pane, f.Host.Factory.CustomTaskPanes);
        // navigateTaskPaneUrl is private, so it is read through reflection to check that the pane
        // opened the note page.
        Assert.EndsWith("note?email=text", (string)typeof(MyUserControl).GetField("navigateTaskPaneUrl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pane.Control));
        // Changing the selection must close the pane: the static field is cleared and the pane
        // leaves CustomTaskPanes.
        f.Host.Application.ActiveExplorer().Select(f.Mail("Other mail"));
        AddInFixture.Wait(() => ManagementRibbon.myCustomTaskPane == null, 5);
        Assert.DoesNotContain(pane, f.Host.Factory.CustomTaskPanes);
    }

    [Fact]
    public void MailHostObjectGivesContentAttachmentsAndActivities()
    {
        var mail = f.Mail("Host mail", "erin@client.example", "a1.txt", "a2.txt");
        f.Host.Application.ActiveExplorer().Select(mail);
        // getEmailContent describes the selected mail as JSON; the body text is whatever the
        // fixture's Mail helper built.
        JObject content = JObject.Parse(page.getEmailContent());
        Assert.Equal(new[] { "Host mail", "Body of Host mail", "erin@client.example" }, new[] { (string)content["Subject"], (string)content["Body"], (string)content["From"] });
        // The attachment names come back in the order in which they were added to the mail.
        Assert.Equal(new[] { "a1.txt", "a2.txt" }, JArray.Parse(page.getEmailAttachmentsFromDirectory()).Select(a => (string)a["name"]));

        // Each TagEmail appends an activity, so getActivities lists the ids in tagging order: 7,
        // then 8.
        page.TagEmail("{\"id\":\"7\",\"type\":\"task\"}");
        page.TagEmail("{\"id\":\"8\",\"type\":\"contract\"}");
        Assert.Equal(new[] { "7", "8" }, JArray.Parse(page.getActivities()).Select(a => (string)a["id"]));
        // Deletes only the entry whose id is "7"; deleteAllActivities then leaves the empty array
        // "[]".
        page.deleteActivity("7");
        Assert.Equal(new[] { "8" }, JArray.Parse(page.getActivities()).Select(a => (string)a["id"]));
        page.deleteAllActivities();
        Assert.Equal("[]", page.getActivities());
    }

    [Fact]
    public void MailHostObjectWritesSettingsToConfig()
    {
        // Saves the configured language so the finally block can write it back.
        string lang = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false);
        try
        {
            page.setLanguageSelected("French");
            page.setOutlookTheme("dark");
            page.setAppPreferences("{\"includeEmailHeaderAndTimeStamp\":\"yes\",\"includeEmailAttachmentInAutomatedRules\":\"no\"}");
            // Each setter must have written its config node; the preferences JSON sets
            // includeEmailHeaderAndTimeStamp to "yes".
            Assert.Equal(new[] { "French", "dark", "yes" }, new[] { "SelectedLanguage", "outlookTheme", "includeEmailHeaderAndTimeStamp" }.Select(n => XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, n, false)));
            Assert.Equal("yes", (string)JObject.Parse(page.getAppPreferences())["includeEmailHeaderAndTimeStamp"]);
        }
        finally
        {
            page.setLanguageSelected(lang);
        }
    }

    [Fact]
    public void MailHostObjectSignsInFromPage()
    {
        // Login returns a valid key without storing it; Stat is then set false so the call below
        // has to switch it on.
        string key = MailSignIn.Login(f);
        ThisAddIn.Stat = false;
        DomManipulationDotnetInterop.setLoginDataForBackEnd(new JObject { ["url"] = f.Url, ["username"] = AddInFixture.Email, ["userId"] = "1", ["userKey"] = key });
        Assert.True(ThisAddIn.Stat);
        Assert.Equal(key, ThisAddIn.userKey);
        // The key must not appear as plain text in the XML file, yet reading the node with the
        // last argument true gives it back.
        Assert.DoesNotContain(key, File.ReadAllText(ThisAddIn.pathXMLFile));
        Assert.Equal(key, XMLParser.ReadTextNode(ThisAddIn.pathXMLFile, "App4LegalKey", true));
    }
}

[Collection("AddIn")]
public class MailRuleTests : IDisposable
{
    private readonly AddInFixture f;
    private readonly DomManipulationDotnetInterop page = new DomManipulationDotnetInterop();

    public MailRuleTests(AddInFixture f)
    {
        this.f = f;
        MailSignIn.As(f);
    }

    public void Dispose()
    {
        // Removes every stored rule by guid, so rules do not carry over into later tests.
        foreach (JToken r in JArray.Parse(page.getRulesData()))
            page.removeRulesData((string)r["guid"]);
        MailSignIn.Restore();
    }

    [Fact]
    public void MailFilingRulesOnSendAndReceive()
    {
        // g1 needs both the sender and a subject containing "[file]" and files a contract; g2
        // needs only the sender and files a litigation case.
        Assert.True(page.setRulesData("{\"guid\":\"g1\",\"moduleType\":\"contract\",\"sender\":[\"rules@client.example\"],\"showSender\":true,\"subject\":[\"[file]\"],\"showSubject\":true}"));
        Assert.True(page.setRulesData("{\"guid\":\"g2\",\"moduleType\":\"litigation\",\"sender\":[\"court@client.example\"],\"showSender\":true}"));
        Assert.Equal(new[] { "g1", "g2" }, JArray.Parse(page.getRulesData()).Select(r => (string)r["guid"]));
        // Counts before sending, so the checks below can prove that exactly one record of each
        // kind was added.
        int contracts = f.Records("contracts").Count, cases = f.Records("cases").Count;

        var sent = new Outlook.MailItem { Subject = "[file] Supply deal", Body = "terms", SenderEmailAddress = "rules@client.example", To = "x@y.example" };
        // Sending a mail runs the rules, and g1 matches here.
        f.Host.Application.Send(sent);
        Assert.Equal("[file] Supply deal", (string)f.Records("contracts").Last["name"]);
        f.Host.Application.Deliver(new Outlook.MailItem { Subject = "Hearing notice", Body = "b", SenderEmailAddress = "court@client.example" });
        Assert.Equal("Hearing notice", (string)f.Records("cases").Last["subject"]);
        // The case filed by the g2 rule is expected to have provider_group_id "1".
        Assert.Equal("1", (string)f.Records("cases").Last["provider_group_id"]);
        // A rule-filed mail is tagged with an OTACases entry just like a mail filed by hand.
        Assert.Contains("\"type\":\"contract\"", Helpers.GetUserProperty(sent, "OTACases"));

        // This subject lacks "[file]", so g1 must not match; the contact item and the plain object
        // in the Inbox must be skipped without failing.
        f.Host.Application.Send(new Outlook.MailItem { Subject = "Supply deal", SenderEmailAddress = "rules@client.example" });
        f.Host.Inbox.Items.Add(new Outlook.ContactItem());
        f.Host.Inbox.Items.Add(new object());
        // For example, 5 contracts before means exactly 6 now, from the first send only.
        Assert.Equal(contracts + 1, f.Records("contracts").Count);
        Assert.Equal(cases + 1, f.Records("cases").Count);

        page.removeRulesData("g1");
        Assert.Equal(new[] { "g2" }, JArray.Parse(page.getRulesData()).Select(r => (string)r["guid"]));
    }

    [Fact]
    public void MailOTACasesRoundTripsIntoCases()
    {
        var mail = f.Mail("Round trip");
        // A second AddUserProperty on the same name adds to the stored value rather than replacing
        // it.
        Helpers.AddUserProperty(mail, "OTACases", "{\"id\": \"1\",\"subject\":\"a\",\"url\":\"u1\",\"name\":\"1:a\",\"type\":\"task\"}");
        Helpers.AddUserProperty(mail, "OTACases", "{\"id\": \"2\",\"subject\":\"b\",\"url\":\"u2\",\"name\":\"2:b\",\"type\":\"contract\"}");
        // serializeJson turns the stored property into JSON for Cases, whose data keeps both
        // entries in the order they were added.
        var cases = Newtonsoft.Json.JsonConvert.DeserializeObject<App4legal.Model.Classes.Cases>(Helpers.serializeJson(Helpers.GetUserProperty(mail, "OTACases")));
        Assert.Equal(new[] { "1:task", "2:contract" }, cases.data.Select(c => c.id + ":" + c.type));
    }

    [Fact]
    public void MailMultipartBodyCarriesFolderFilesAndFields()
    {
        string caseId = MailSignIn.NewCase(f, "Multipart");
        // A unique temp folder holds the files; the name with a space checks how file names are
        // encoded.
        string dir = Path.Combine(Path.GetTempPath(), "mp-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "one.txt"), "1");
        File.WriteAllText(Path.Combine(dir, "two words.txt"), "22");
        // The field string starts with "&" and contains "&&"; the empty pairs must be skipped, and
        // "x=y=z" must split only at its first "=".
        Web.sentRequestToPostFormDataANDMultipleFiles(f.Url + "modules/api/cases/note_add", dir, "&comment=a b&case_id=" + caseId + "&&x=y=z");
        JObject note = (JObject)f.Records("notes").Last;
        // For example, x arrives as "y=z" and "a b" keeps its space.
        Assert.Equal(new[] { "a b", caseId, "y=z" }, new[] { (string)note["comment"], (string)note["case_id"], (string)note["x"] });
        // Sorted before comparing, because the files may be sent in any order.
        Assert.Equal(new[] { "one.txt", "two words.txt" }, note["files"].Select(x => (string)x).OrderBy(x => x));
        Directory.Delete(dir, true);
    }
}

/// <summary>
/// Sign-in and cleanup helpers shared by the mail test classes.
/// </summary>
internal static class MailSignIn
{
    public static string Login(AddInFixture f)
    {
        // Points the config's App4LegalURL at the fixture server before the login request.
        XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "App4LegalURL", f.Url, false);
        ThisAddIn.userKey = "";
        string reply = Web.sendRequestToPostData(f.Url + "modules/api/users/login/", "email=" + AddInFixture.Email + "&password=" + AddInFixture.Password + "&lang=english&userLogin=alice");
        // The key is read from success.data.key in the server's reply.
        return (string)JObject.Parse(reply)["success"]["data"]["key"];
    }

    public static void As(AddInFixture f)
    {
        // Stores the fresh key, a fixed user id of "1" and Stat true, then runs
        // CheckWebIsNewerVersion against the signed-in server.
        ThisAddIn.userKey = Login(f);
        ThisAddIn.userId = "1";
        ThisAddIn.Stat = true;
        Helpers.CheckWebIsNewerVersion();
    }

    /// <summary>
    /// The subject is sent unescaped, and the first character of the returned case_id is dropped;
    /// callers that need the display name add "M" back in front.
    /// </summary>
    public static string NewCase(AddInFixture f, string subject) =>
        ((string)JObject.Parse(Web.sendRequestToPostData(f.Url + "modules/api/cases/add_legal_matter", "subject=" + subject))["success"]["data"]["case_id"]).Substring(1);

    public static void Restore()
    {
        ThisAddIn.isReactSupported = true;
        ThisAddIn.isLicenced = false;
        ThisAddIn.Stat = false;
        // The pane is removed from the add-in's collection only when one is open; the field is
        // then cleared either way.
        if (ManagementRibbon.myCustomTaskPane != null)
            Globals.ThisAddIn.CustomTaskPanes.Remove(ManagementRibbon.myCustomTaskPane);
        ManagementRibbon.myCustomTaskPane = null;
        ThisAddIn.lastPageVisited = null;
    }
}
