/*
 * Exercises the add-in's account features end to end against the local server that the shared
 * AddIn fixture runs. The features covered are setup-window and cloud sign-in, sign-out, the
 * licence answer, language switching, update checks and download, FTP settings, the support zip,
 * ribbon and Office 2007 menus, and the version, language and config helper rules. Every test
 * class derives from AccountTestBase. Its constructor snapshots the add-in's static sign-in,
 * licence and version state and the selected language, then points the config at the fixture's
 * URL. Its Dispose closes open forms and writes that snapshot back. All classes join the "AddIn"
 * collection, so xUnit runs them one after another and no two tests touch the shared statics or
 * config file at once.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Newtonsoft.Json.Linq;
using OutlookAddInApp4LegalV._1._0._0;
using Xunit;

/// <summary>
/// Field initializers below run when xUnit constructs each test class, before any test body, so the
/// snapshot always holds the state from before that test.
/// </summary>
public abstract class AccountTestBase : IDisposable
{
    protected readonly AddInFixture f;
    protected static string Cfg => ThisAddIn.pathConfigFile;
    /// <summary>
    /// Restored in Dispose so a test that signs in, blocks user actions or fakes a version does not
    /// leak that state into the next test.
    /// </summary>
    private readonly bool stat = ThisAddIn.Stat, licenced = ThisAddIn.isLicenced, block = ThisAddIn.BlockUserAction;
    /// <summary>
    /// The language lives only in the config file, not in a static, so Dispose restores it by
    /// rewriting the SelectedLanguage node.
    /// </summary>
    private readonly string key = ThisAddIn.userKey, id = ThisAddIn.userId, version = ThisAddIn.version, language = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage");

    protected AccountTestBase(AddInFixture f)
    {
        this.f = f;
        // Set again for every test because tests such as the cloud sign-in and
        // VersionCompatibilityHasFourAnswers rewrite App4LegalURL.
        XMLParser.ChangeXmlNode(Cfg, "App4LegalURL", f.Url);
    }

    /// <summary>
    /// Re-reads the selected language on each call, so after a language change the expected text
    /// matches what the add-in now shows.
    /// </summary>
    protected static string T(string key) => new Language(XMLParser.ReadTextNode(Cfg, "SelectedLanguage")).get(key);

    /// <summary>
    /// Read without the cipher flag, so after a sign-in it differs from the plain key, and after a
    /// sign-out or failed sign-in the tests expect it to be empty.
    /// </summary>
    protected static string StoredKey => XMLParser.ReadTextNode(ThisAddIn.pathXMLFile, "App4LegalKey");

    /// <summary>Stores a real login the way a sign-in does: key protected in HashKey.xml, email in Credentails.xml.</summary>
    protected void SignIn()
    {
        // A reply without a success object makes the indexers yield null, and the following line
        // then throws, failing the calling test.
        JToken data = JObject.Parse(Web.sendRequestToPostData(f.Url + "modules/api/users/login/", $"email={AddInFixture.Email}&password={AddInFixture.Password}&lang=english&userLogin={AddInFixture.Email}"))["success"]["data"];
        ThisAddIn.userId = (string)data["userId"];
        ThisAddIn.userKey = (string)data["key"];
        XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalLoginUserID", ThisAddIn.userId);
        // The true flag stores the key ciphered, which the setup-window test checks by comparing
        // the raw and deciphered reads.
        XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", ThisAddIn.userKey, true);
        XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "Email", AddInFixture.Email, true);
        // Stat is set only after all nodes are written, so code reading Stat sees a complete
        // stored sign-in.
        ThisAddIn.Stat = true;
    }

    /// <summary>Runs an action that shows modal boxes, closing each box as it opens.</summary>
    protected static void Modal(Action action)
    {
        // A Windows Forms timer ticks on this thread's message loop, which a modal box keeps
        // pumping, so the tick fires every 100 ms while the action is blocked in the box and
        // closes it.
        using (var timer = new Timer { Interval = 100 })
        {
            // ToList copies the modal forms first, because closing them changes OpenForms during
            // enumeration.
            timer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(w => w.Modal).ToList().ForEach(w => w.Close());
            timer.Start();
            // Leaving the using block disposes the timer, so no tick outlives the action.
            action();
        }
    }

    protected static bool IsOpen<T>() => Application.OpenForms.OfType<T>().Any();

    /// <summary>
    /// Forms owned by another thread, such as the add-in's UI thread, are closed through
    /// BeginInvoke so Dispose does not wait on that thread; forms on this thread close directly.
    /// </summary>
    public void Dispose()
    {
        foreach (Form w in Application.OpenForms.Cast<Form>().ToList())
            if (w.InvokeRequired) w.BeginInvoke((Action)w.Close); else w.Close();
        ThisAddIn.Stat = stat;
        ThisAddIn.isLicenced = licenced;
        ThisAddIn.BlockUserAction = block;
        ThisAddIn.userKey = key;
        ThisAddIn.userId = id;
        ThisAddIn.version = version;
        XMLParser.ChangeXmlNode(Cfg, "SelectedLanguage", language);
        XMLParser.ChangeXmlNode(Cfg, "App4LegalURL", f.Url);
        // Refresh makes the ribbon re-read the restored flags and language, so labels and enabled
        // states match the restored state.
        f.Host.Ribbon.Refresh();
    }
}

[Collection("AddIn")]
public class AccountSignInTests : AccountTestBase
{
    public AccountSignInTests(AddInFixture f) : base(f) { }

    [Fact]
    public void RestoringTheSignInAtStartNeedsACompatibleServer()
    {
        SignIn();
        ThisAddIn.Stat = false;
        XMLParser.ChangeXmlNode(Cfg, "OTAUpdateUrl", "");
        ThisAddIn.CheckLoginStatus();
        Assert.True(ThisAddIn.Stat);
        Assert.Equal(f.Url + "modules/outlook/updates/latest", XMLParser.ReadTextNode(Cfg, "OTAUpdateUrl"));
        ThisAddIn.version = "6.0.0.0";
        ThisAddIn.CheckLoginStatus();
        Assert.False(ThisAddIn.Stat);
    }

    [Fact]
    public void SetupWindowSignsInToSelfHostedServerAndRefusesWrongPassword()
    {
        ThisAddIn.Stat = false;
        var page = new SetupWebForm.ScriptManager(new SetupWebForm());
        Assert.Equal(T("alert_signed_in"), page.MethodScriptSaveData("server", f.Url, AddInFixture.Email, AddInFixture.Password));
        Assert.True(ThisAddIn.Stat);
        Assert.NotEmpty(ThisAddIn.userKey);
        Assert.NotEmpty(XMLParser.ReadTextNode(ThisAddIn.pathXMLFile, "App4LegalLoginUserID"));
        // The stored key must differ from the plain key, yet read back equal with the cipher flag.
        Assert.NotEqual(ThisAddIn.userKey, StoredKey);
        Assert.Equal(ThisAddIn.userKey, XMLParser.ReadTextNode(ThisAddIn.pathXMLFile, "App4LegalKey", true));

        string reply = null;
        // A wrong password shows a modal box, so the call runs under Modal; the returned text and
        // the last box's message must match.
        Modal(() => reply = new SetupWebForm.ScriptManager(new SetupWebForm()).MethodScriptSaveData("server", f.Url, AddInFixture.Email, "wrong"));
        Assert.Equal("Username or password is incorrect!", reply);
        Assert.Equal(reply, OTAMessageBoxWebForm.LastShown.Message);
        Assert.False(ThisAddIn.Stat);
        // A failed sign-in also clears the stored key, so nothing from the earlier sign-in
        // survives.
        Assert.Equal("", StoredKey);
    }

    [Fact]
    public void CloudSignInLooksUpTheInstancesThenSignsIn()
    {
        // Cloud lookups go to the fixture's server, whose instance list comes from its --instances
        // argument.
        XMLParser.ChangeXmlNode(Cfg, "CloudSignInURL", f.Url);
        string reply = null;
        Modal(() => reply = new SetupWebForm.ScriptManager(new SetupWebForm()).MethodScriptSaveData("cloud", "", "nobody@example.com", "x"));
        Assert.Equal("No cloud account uses this e-mail address.", reply);

        ThisAddIn.Stat = false;
        Assert.Equal(T("alert_signed_in"), new SetupWebForm.ScriptManager(new SetupWebForm()).MethodScriptSaveData("cloud", "", AddInFixture.Email, AddInFixture.Password));
        Assert.True(ThisAddIn.Stat);
        // A one-instance sign-in rewrites App4LegalURL to that instance's path under the cloud
        // URL.
        Assert.Equal(f.Url + "cloud/1/", XMLParser.ReadTextNode(Cfg, "App4LegalURL"));

        ThisAddIn.Stat = false;
        var page = new SetupWebForm.ScriptManager(new SetupWebForm());
        // bob has two instances (7 and 8), so the call returns an empty reply and stays signed out
        // until MethodScriptLoginCloud is given the chosen instance.
        Assert.Equal("", page.MethodScriptSaveData("cloud", "", "bob@example.com", "pw"));
        Assert.False(ThisAddIn.Stat);
        page.MethodScriptLoginCloud("8");
        Assert.True(ThisAddIn.Stat);
        Assert.Equal(f.Url + "cloud/8/", XMLParser.ReadTextNode(Cfg, "App4LegalURL"));
    }

    [Fact]
    public void SignOutFromRibbonToggleAndSettingsLastsAfterRestart()
    {
        SignIn();
        // Clicking the toggle while signed in signs out; CheckLoginStatus then checks the sign-out
        // was stored, as a restart would read it.
        f.Host.Ribbon.Click("LoginORLogoutID");
        Assert.Equal("Sign Out Successfully", OTAMessageBoxWebForm.LastShown.Message);
        ThisAddIn.CheckLoginStatus();
        Assert.False(ThisAddIn.Stat);
        Assert.Equal("", StoredKey);

        SignIn();
        // The settings window's LogOut must leave the same stored state as the ribbon toggle.
        new Settings.ScriptManager(new Settings()).LogOut();
        Assert.Equal(T("alert_signed_out"), OTAMessageBoxWebForm.LastShown.Message);
        ThisAddIn.CheckLoginStatus();
        Assert.False(ThisAddIn.Stat);
        Assert.Equal("", StoredKey);
    }

    [Fact]
    public void LicenceAnswerReachesTheRibbon()
    {
        SignIn();
        // The server has no licence for this user, so the check must clear isLicenced and block
        // user actions.
        Helpers.checkLicenceRequest(true);
        Assert.False(ThisAddIn.isLicenced);
        Assert.True(ThisAddIn.BlockUserAction);
        Assert.Equal("No licence is available for this user.", ThisAddIn.A4OLicenseMsg);
        // The ribbon reads isLicenced only on refresh, hence a refresh before each Enabled check.
        f.Host.Ribbon.Refresh();
        Assert.False(f.Host.Ribbon["MenuID"].Enabled);
        ThisAddIn.isLicenced = true;
        f.Host.Ribbon.Refresh();
        Assert.True(f.Host.Ribbon["MenuID"].Enabled);
    }
}

[Collection("AddIn")]
public class AccountSettingsTests : AccountTestBase
{
    public AccountSettingsTests(AddInFixture f) : base(f) { }

    [Fact]
    public void ChangingTheLanguageRelabelsTheRibbon()
    {
        new SetupWebForm.ScriptManager(new SetupWebForm()).MethodScriptChangeLanguage("French");
        Assert.Equal("French", XMLParser.ReadTextNode(Cfg, "SelectedLanguage"));
        f.Host.Ribbon.Refresh();
        // Refresh re-reads the language, so the settings button takes its French label.
        Assert.Equal("Paramètres", f.Host.Ribbon["btnSettings"].Label);
    }

    [Fact]
    public void SupportZipHoldsTheLogsAndXmlFiles()
    {
        string zip = new DomManipulationDotnetInterop().zipLoggersFile("client log");
        using (var archive = Ionic.Zip.ZipFile.Read(zip))
        {
            Assert.Contains(archive.EntryFileNames, n => n.EndsWith(".log"));
            Assert.Contains("HashKey.xml", archive.EntryFileNames);
            Assert.Contains("Versions.xml", archive.EntryFileNames);
        }
    }

    [Fact]
    public void UpdateCheckFindsTheNewerVersionOrNone()
    {
        XMLParser.ChangeXmlNode(Cfg, "OTAUpdateUrl", Helpers.GetHttpUrl());
        Assert.Equal(T("Alert_New_OTA_version_detected_updatenow"), new Settings.ScriptManager(new Settings()).MethodScriptUpdates());
        Assert.True(ThisAddIn.IsUpdateFound);
        Assert.Equal("5.9.0.0", ThisAddIn.newVersion);
        Assert.Equal(f.Url + "modules/outlook/updates/download", ThisAddIn.HttpUrl);

        // With the current version equal to the reported one, the ribbon check finds nothing; it
        // answers in the background, so the test waits for a box other than the one captured
        // before.
        ThisAddIn.version = "5.9.0.0";
        OTAMessageBoxWebForm before = OTAMessageBoxWebForm.LastShown;
        f.Host.Ribbon.Click("updates");
        AddInFixture.Wait(() => OTAMessageBoxWebForm.LastShown != before);
        Assert.Equal(T("Alert_No_updates_found"), OTAMessageBoxWebForm.LastShown.Message);
    }

    [Fact]
    public void AutomaticUpdateCheckPromptsOnTheStartupThread()
    {
        HttpUpdate.UiThread.Invoke((Action)(() => { })); // prompts that earlier checks posted are open by now
        var earlier = Application.OpenForms.OfType<OTAUpdateMessageBoxWebForm>().ToList();
        SignIn();
        // Start-up with a stored sign-in runs the automatic update check, which posts its prompt
        // to the UI thread.
        f.Host.AddIn.ThisAddInStartup();
        // Mono marks the handle created before it records the creating thread; until then Invoke runs inline.
        Func<Form> prompt = () => Application.OpenForms.OfType<OTAUpdateMessageBoxWebForm>().Except(earlier).FirstOrDefault(p => p.IsHandleCreated && p.InvokeRequired);
        AddInFixture.Wait(() => prompt() != null, 30);
        // Invoke runs the delegate on the thread that owns the prompt's handle, so the returned
        // thread must be the fixture's UI thread.
        Assert.Same(f.UiThread, prompt().Invoke((Func<System.Threading.Thread>)(() => System.Threading.Thread.CurrentThread)));
    }

    [Fact]
    public void UpdateDownloadLandsInTheTemporaryFolder()
    {
        ThisAddIn.HttpUrl = f.Url + "modules/outlook/updates/download";
        string file = ThisAddIn.temporary + "\\App4LegalOutlookSetup.zip";
        // Deleting first ensures the file found afterwards comes from this download.
        File.Delete(file);
        new DomManipulationDotnetInterop().startDownloadingNewVersion();
        AddInFixture.Wait(() => File.Exists(file) && new FileInfo(file).Length > 0);
    }

    [Fact]
    public void FtpSettingsAreTestedThenSaved()
    {
        // Binding to port 0 lets the OS pick a free port, which is read and released for the FTP
        // server.
        var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        int port = ((IPEndPoint)socket.LocalEndpoint).Port;
        socket.Stop();
        string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "a4l-ftp-" + port)).FullName;
        string url = "ftp://127.0.0.1:" + port + "/";
        // The FTP server accepts user u with password p and serves the per-port folder.
        using (Process ftp = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-m pyftpdlib -p {port} -u u -P p -d \"{dir}\"") { UseShellExecute = false, RedirectStandardError = true }))
            try
            {
                // Reading stderr asynchronously keeps the redirected pipe drained so the server
                // does not stall on a full buffer.
                ftp.BeginErrorReadLine();
                // Waits up to 10 seconds until a TCP connect succeeds, i.e. the server is
                // listening.
                AddInFixture.Wait(() => { try { new TcpClient("127.0.0.1", port).Close(); return true; } catch (SocketException) { return false; } }, 10);
                var form = new FTP();
                form.Show();
                // Searches nested controls too; indexing [0] throws if the name is absent.
                Control Find(string name) => form.Controls.Find(name, true)[0];
                Find("txtFTP").Text = url;
                Find("txtUFTP").Text = "u";
                Find("txtPFTP").Text = "p";
                // The test button shows a result box, so it runs under Modal.
                Modal(((Button)Find("btnTest")).PerformClick);
                Assert.True(form.cState);
                ((Button)Find("btnSave")).PerformClick();
                // Saving writes the URL, user, password and a True state to the config.
                Assert.Equal(new[] { url, "u", "p", "True" }, new[] { "FTP", "FTPU", "FTPP", "FTPState" }.Select(n => XMLParser.ReadTextNode(Cfg, n)));
                Assert.False(Web.isValidConnection(url, "u", "wrong"));
            }
            finally { ftp.Kill(); }
    }
}

[Collection("AddIn")]
public class AccountWindowTests : AccountTestBase
{
    public AccountWindowTests(AddInFixture f) : base(f) { }

    [Fact]
    public void WhatsNewAndAboutWindowsOpenFromTheRibbon()
    {
        f.Host.Ribbon.Click("test");
        Assert.True(IsOpen<OTAWhatsNewWebForm>());
        f.Host.Ribbon.Click("Outlook_App4Legal_AboutID");
        Assert.Equal(T("about_OTA"), Application.OpenForms.OfType<AboutWebForm>().Single().Text);
    }

    [Fact]
    public void Office2007MenuBarRunsTheRibbonHandlers()
    {
        string officeVersion = f.Host.Application.Version;
        // Version 12 makes the add-in behave as under Office 2007; the finally block restores it.
        f.Host.Application.Version = "12.0.0.0";
        try
        {
            Assert.Equal("2007", new Helpers().GetOfficeVersion());
            // The classic menu is found by the add-in's menu tag, searched recursively.
            var menu = (CommandBarPopup)f.Host.Application.ActiveExplorer().CommandBars.ActiveMenuBar.FindControl(MsoControlType.msoControlPopup, null, ThisAddIn.menuTag, true, true);
            Assert.Equal(new[] { "Add New", "Log E-mail as", "Quick Links", "Setup", "Check for Updates", "About OTA" }, menu.Controls.Cast<CommandBarControl>().Select(c => c.Caption));
            ((CommandBarButton)menu.Controls[4]).Execute();
            // The button executed above must open the setup window.
            Assert.True(IsOpen<SetupWebForm>());

            SignIn();
            f.Host.Application.ActiveExplorer().Select(f.Mail("Context menu mail"));
            var contextMenu = new CommandBar("Context Menu");
            // Showing the context menu may open modal boxes, so it runs under Modal.
            Modal(() => f.Host.Application.ShowContextMenu(contextMenu));
            // Counting first makes the check hold even if earlier tests left note windows open.
            int notes = Application.OpenForms.OfType<AddNoteToCaseWebForm>().Count();
            ((CommandBarButton)contextMenu.Controls[1]).Execute();
            Assert.Equal(notes + 1, Application.OpenForms.OfType<AddNoteToCaseWebForm>().Count());
        }
        finally
        {
            f.Host.Application.Version = officeVersion;
        }
    }
}

[Collection("AddIn")]
public class AccountRuleTests : AccountTestBase
{
    public AccountRuleTests(AddInFixture f) : base(f) { }

    [Fact]
    public void IsNewerVersionComparesNumbersPartByPart()
    {
        // Parts compare as numbers, so 5.10 is newer than 5.9.
        Assert.True(Helpers.IsNewerVersion("5.8.6.0", "5.9.0.0"));
        Assert.True(Helpers.IsNewerVersion("5.9", "5.10"));
        Assert.False(Helpers.IsNewerVersion("5.9", "5.9.0.0"));
        Assert.False(Helpers.IsNewerVersion("5.9.0.0", "5.8.9"));
        Assert.False(Helpers.IsNewerVersion("5.8", "x"));
    }

    [Fact]
    public void VersionCompatibilityHasFourAnswers()
    {
        Assert.Equal("equal", Helpers.CheckVersionCompatibility("5.8.6.0"));
        Assert.Equal("outlook", Helpers.CheckVersionCompatibility("5.9.0.0"));
        Assert.Equal("webapp", Helpers.CheckVersionCompatibility("5.7.9.0"));
        XMLParser.ChangeXmlNode(Cfg, "App4LegalURL", "http://127.0.0.1:1/");
        // Port 1 on loopback is expected to refuse connections, so the check must answer "error".
        Assert.Equal("error", Helpers.CheckVersionCompatibility("5.8.6.0"));
    }

    [Fact]
    public void LanguageFallsBackToEnglishAndNullForMissingKeys()
    {
        Assert.Null(new Language("English").get("no_such_key"));
        // An empty language name must fall back to English text.
        Assert.Equal("Settings", new Language("").get("settings"));
    }

    [Fact]
    public void CipheredNodesAreStoredProtectedAndReadBack()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "<r><Secret/></r>");
        XMLParser.ChangeXmlNode(file, "Secret", "plain value", true);
        Assert.NotEqual("plain value", XMLParser.ReadTextNode(file, "Secret"));
        Assert.Equal("plain value", XMLParser.ReadTextNode(file, "Secret", true));
    }

    [Fact]
    public void FtpUpdateKeepsTheSettingsAndConfigRepairAddsMissingNodes()
    {
        // The real config is saved and written back in finally, since this test overwrites it.
        string saved = File.ReadAllText(Cfg);
        try
        {
            XMLParser.ChangeXmlNode(Cfg, "SelectedLanguage", "French");
            // The update must keep the language and URL and set OTAStatus to 1.
            XMLParser.UpdateXMLConfig();
            Assert.Equal(new[] { "1", "French", f.Url }, new[] { "OTAStatus", "SelectedLanguage", "App4LegalURL" }.Select(n => XMLParser.ReadTextNode(Cfg, n)));
            File.WriteAllText(Cfg, "<App4LegalSetup><App4LegalURL>" + f.Url + "</App4LegalURL></App4LegalSetup>");
            // Repair must add the missing nodes with defaults: OTAStatus 0 and empty text for the
            // others.
            Helpers.UpdateXMlpathConfigFile();
            Assert.Equal("0", XMLParser.ReadTextNode(Cfg, "OTAStatus"));
            Assert.Equal("", XMLParser.ReadTextNode(Cfg, "SelectedLanguage"));
            Assert.Equal("", XMLParser.ReadTextNode(Cfg, "CloudSignInURL"));
        }
        finally { File.WriteAllText(Cfg, saved); }
    }
}
