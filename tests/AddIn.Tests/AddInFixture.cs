// Test harness: the server stand-in on 127.0.0.1 and the add-in started once in the stand-in host.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Host;
using Newtonsoft.Json.Linq;
using OutlookAddInApp4LegalV._1._0._0;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

[CollectionDefinition("AddIn")]
public class AddInCollection : ICollectionFixture<AddInFixture> { }

public class AddInFixture : IDisposable
{
    public const string Email = "alice@example.com", Password = "secret";
    public static string Bin = Path.GetDirectoryName(typeof(AddInFixture).Assembly.Location);
    public readonly string Url, Data = Path.Combine(Path.GetTempPath(), "a4l-test-" + Guid.NewGuid().ToString("N"));
    public readonly OutlookHost Host = new OutlookHost();
    /// <summary>The thread the add-in starts on; it runs a message loop, as Outlook's main thread does.</summary>
    public readonly Thread UiThread;
    private readonly Process server;

    public AddInFixture()
    {
        var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        int port = ((IPEndPoint)socket.LocalEndpoint).Port;
        socket.Stop();
        Url = "http://127.0.0.1:" + port + "/";
        server = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(Bin, "Server.exe")}\" --port {port} --data \"{Data}\" --user {Email}:{Password}:Alice_Smith --user bob@example.com:pw:Bob_Jones --instances bob@example.com:7,8")
        { UseShellExecute = false, RedirectStandardOutput = true });
        server.StandardOutput.ReadLine();
        string work = Path.Combine(Bin, "Outlook_To_App4Legal");
        if (Directory.Exists(work))
            Directory.Delete(work, true);
        // The add-in starts as under Outlook 2007, so its own start-up builds and wires the classic menu
        // (AccountWindowTests); the other tests then see the stand-in's current version.
        string version = Host.Application.Version;
        Host.Application.Version = "12.0.0.0";
        var loaded = new ManualResetEventSlim();
        UiThread = new Thread(() => { Host.Load(); loaded.Set(); System.Windows.Forms.Application.Run(); }) { IsBackground = true };
        UiThread.SetApartmentState(ApartmentState.STA);
        UiThread.Start();
        loaded.Wait();
        Host.Application.Version = version;
        Wait(() => XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "OTAStatus", false) == "1", 60);
        XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "App4LegalURL", Url, false);
    }

    public static void Wait(Func<bool> done, int seconds = 20)
    {
        for (int i = 0; i < seconds * 10 && !done(); i++)
            Thread.Sleep(100);
        Assert.True(done());
    }

    /// <summary>The records the server stand-in holds, from its own inspection route.</summary>
    public JArray Records(string kind) => JArray.Parse(new WebClient().DownloadString(Url + "__records/" + kind));

    public Outlook.MailItem Mail(string subject, string from = "carol@client.example", params string[] attachments)
    {
        var mail = new Outlook.MailItem { Subject = subject, Body = "Body of " + subject, SenderEmailAddress = from, SenderName = "Carol", To = "alice@example.com" };
        foreach (string name in attachments)
        {
            string file = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(file, "content of " + name);
            mail.Attachments.Add(file);
        }
        Host.Inbox.Items.Add(mail);
        return mail;
    }

    public void Dispose()
    {
        // While the test domain unloads, the add-in's start-up update check finds no update URL, and the UI
        // thread is idle: a call it runs finds no modal form (a wait box of a window posted to it) under way.
        XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "OTAUpdateUrl", "", false);
        Wait(() => (bool)HttpUpdate.UiThread.Invoke((Func<bool>)(() => !System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Any(w => w.Modal))));
        try { server.Kill(); } catch { }
        try { Directory.Delete(Data, true); } catch { }
    }
}
