// Stand-in for Outlook itself: loads the add-in as VSTO does and shows the mailbox, the ribbons, the read and compose windows and the task panes.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Tools;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using MimeKit;
using OutlookAddInApp4LegalV._1._0._0;
using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Host
{
    /// <summary>What Outlook and the VSTO loader do, usable without the window (tests).</summary>
    public class OutlookHost : IServiceProvider
    {
        public OutlookHost(string emlFolder = null)
        {
            if (emlFolder != null)
                foreach (string file in Directory.GetFiles(emlFolder, "*.eml").OrderBy(f => f))
                    Inbox.Items.Add(ReadEml(file));
        }

        public Outlook.Application Application { get; } = new Outlook.Application();
        public Outlook.MAPIFolder Inbox => Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox);
        public Outlook.MAPIFolder SentItems => Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSentMail);
        public Microsoft.Office.Tools.Outlook.Factory Factory { get; } = new Microsoft.Office.Tools.Outlook.Factory();
        public ThisAddIn AddIn { get; private set; }
        public Office.IRibbonExtensibility Extensibility { get; private set; }
        public Ribbon Ribbon { get; private set; }

        public static Outlook.MailItem ReadEml(string path) => new Outlook.MailItem(MimeMessage.Load(path));

        public object GetService(Type serviceType) => serviceType.IsInstanceOfType(Application) ? Application : null;

        /// <summary>VSTO's order: construct, Initialize, data bindings, ribbon, Startup; then Office reads the explorer ribbon and calls its onLoad.</summary>
        public ThisAddIn Load()
        {
            AddIn = new ThisAddIn(Factory, this);
            IEntryPoint entry = AddIn;
            entry.Initialize();
            entry.InitializeDataBindings();
            Extensibility = entry.CreateRibbonExtensibilityObject();
            entry.FinishInitialization();
            Ribbon = new Ribbon(Extensibility, Application.ActiveExplorer());
            return AddIn;
        }

        public void Shutdown() => ((IEntryPoint)AddIn).OnShutdown();

        [STAThread]
        public static void Main(string[] args)
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var host = new OutlookHost(args.FirstOrDefault());
            int version = Array.IndexOf(args, "--version");
            if (version >= 0)
                host.Application.Version = args[version + 1];
            host.Load();
            var form = new MainForm(host);
            form.FormClosed += (s, e) => host.Shutdown();
            System.Windows.Forms.Application.Run(form);
        }
    }

    /// <summary>A window under one of the add-in's ribbons: its bar wraps so that every control is on screen, and is rebuilt whenever the ribbon changes.</summary>
    public class RibbonWindow : Form
    {
        protected readonly MenuStrip ribbonBar = new MenuStrip { Dock = DockStyle.Top, LayoutStyle = ToolStripLayoutStyle.Flow };

        public RibbonWindow(Ribbon ribbon)
        {
            Ribbon = ribbon;
            ribbon.Changed += () => { if (IsHandleCreated) BeginInvoke((Action)BuildRibbon); };
            Load += (s, e) => { Controls.Add(ribbonBar); BuildRibbon(); };
            Disposed += (s, e) => ribbon.Dispose();
        }

        public Ribbon Ribbon { get; }

        protected virtual void BuildRibbon()
        {
            ribbonBar.Items.Clear();
            foreach (XElement tab in Ribbon.Document.Descendants().Where(e => e.Name.LocalName == "tab"))
                AddControls(ribbonBar.Items, tab.Descendants().Where(e => e.Name.LocalName == "group").SelectMany(g => g.Elements()));
        }

        protected void AddControls(ToolStripItemCollection target, IEnumerable<XElement> elements)
        {
            foreach (XElement e in elements)
            {
                RibbonItem item = Ribbon.For(e);
                if (item == null || !item.Visible)
                    continue;
                var menuItem = new ToolStripMenuItem(item.Label, item.Image) { Enabled = item.Enabled, Checked = item.Pressed, ToolTipText = item.Id };
                if (item.Kind == "menu")
                    AddControls(menuItem.DropDownItems, e.Elements());
                else
                    menuItem.Click += (s, a) => Run(() => Ribbon.Click(item.Id));
                target.Add(menuItem);
            }
        }

        /// <summary>Office command bar controls (the classic menu bar, the item context menu): a popup becomes a sub-menu, a button runs Execute.</summary>
        protected static void AddCommands(ToolStripItemCollection target, Office.CommandBarControls controls)
        {
            foreach (Office.CommandBarControl c in controls.Cast<Office.CommandBarControl>().Where(c => c.Visible))
            {
                var menuItem = new ToolStripMenuItem(c.Caption) { Enabled = c.Enabled };
                if (c is Office.CommandBarPopup popup)
                    AddCommands(menuItem.DropDownItems, popup.Controls);
                else
                    menuItem.Click += (s, a) => Run(((Office.CommandBarButton)c).Execute);
                target.Add(menuItem);
            }
        }

        protected static void Run(Action action)
        {
            try { action(); }
            catch (Exception ex) { Console.Error.WriteLine(ex); }
        }
    }

    /// <summary>An inspector: a mail's read window (sender, subject, body) or a new mail's compose window, under the add-in's ribbon for it with the mail's Inspector as context; the window in front holds the active inspector.</summary>
    public class MailWindow : RibbonWindow
    {
        public MailWindow(OutlookHost host, Outlook.MailItem mail, bool compose = false)
            : base(new Ribbon(host.Extensibility, mail.GetInspector, compose ? "Microsoft.Outlook.Mail.Compose" : "Microsoft.Outlook.Mail.Read"))
        {
            Text = compose ? "New mail" : mail.Subject;
            Size = new Size(700, 500);
            var to = new TextBox { Dock = DockStyle.Top, ReadOnly = !compose, Text = compose ? "" : mail.SenderName + " <" + mail.SenderEmailAddress + ">" };
            var subject = new TextBox { Dock = DockStyle.Top, ReadOnly = !compose, Text = mail.Subject };
            var body = new TextBox { Dock = DockStyle.Fill, ReadOnly = !compose, Multiline = true, ScrollBars = ScrollBars.Vertical, Text = mail.Body };
            Controls.AddRange(new Control[] { body, subject, new Label { Text = "Subject", Dock = DockStyle.Top }, to, new Label { Text = compose ? "To" : "From", Dock = DockStyle.Top } });
            if (compose)
            {
                var send = new Button { Text = "Send", Dock = DockStyle.Bottom };
                send.Click += (s, e) => { mail.To = to.Text; mail.Subject = subject.Text; mail.Body = body.Text; Run(() => host.Application.Send(mail)); Close(); };
                Controls.Add(send);
            }
            host.Application.inspector = mail.GetInspector;
            Activated += (s, e) => host.Application.inspector = mail.GetInspector;
            Disposed += (s, e) => { if (host.Application.inspector == mail.GetInspector) host.Application.inspector = null; };
        }
    }

    public class MainForm : RibbonWindow
    {
        private readonly OutlookHost host;
        private readonly ListView mails = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };
        private readonly Dictionary<CustomTaskPane, Panel> shownPanes = new Dictionary<CustomTaskPane, Panel>();

        public MainForm(OutlookHost host) : base(host.Ribbon)
        {
            this.host = host;
            Text = "Outlook (stand-in)";
            Size = new Size(1200, 750);
            mails.Columns.Add("Folder", 90);
            mails.Columns.Add("From", 200);
            mails.Columns.Add("Subject", 400);
            mails.Columns.Add("Received", 150);
            mails.SelectedIndexChanged += (s, e) => host.Application.ActiveExplorer().Select(mails.SelectedItems.Cast<ListViewItem>().Select(i => i.Tag).ToArray());
            mails.DoubleClick += (s, e) => { if (mails.SelectedItems.Cast<ListViewItem>().FirstOrDefault()?.Tag is Outlook.MailItem mail) new MailWindow(host, mail).Show(this); };
            mails.ContextMenuStrip = new ContextMenuStrip();
            mails.ContextMenuStrip.Opening += (s, e) => FillContextMenu(mails.ContextMenuStrip);
            Controls.Add(mails);
            host.Inbox.Items.ItemAdd += item => BeginInvoke((Action)ListMails);
            host.SentItems.Items.ItemAdd += item => BeginInvoke((Action)ListMails);
            var timer = new System.Windows.Forms.Timer { Interval = 300, Enabled = true };
            timer.Tick += (s, e) => ShowTaskPanes();
            Load += (s, e) => ListMails();
        }

        private void ListMails()
        {
            mails.Items.Clear();
            foreach (Outlook.MAPIFolder folder in new[] { host.Inbox, host.SentItems })
                foreach (Outlook.MailItem m in folder.Items.OfType<Outlook.MailItem>())
                    mails.Items.Add(new ListViewItem(new[] { folder.Name, m.SenderName, m.Subject, m.ReceivedTime.ToString("yyyy-MM-dd HH:mm") }) { Tag = m });
        }

        /// <summary>The explorer ribbon, then the classic menu bar's controls that the add-in adds (Outlook 2007), then the host's own commands.</summary>
        protected override void BuildRibbon()
        {
            base.BuildRibbon();
            AddCommands(ribbonBar.Items, host.Application.ActiveExplorer().CommandBars.ActiveMenuBar.Controls);
            ribbonBar.Items.Add("Send…", null, (s, e) => new MailWindow(host, new Outlook.MailItem { SenderName = host.Application.Session.CurrentUser.Name, SenderEmailAddress = host.Application.Session.CurrentUser.Address }, true).Show(this));
            ribbonBar.Items.Add("Deliver…", null, (s, e) => Deliver());
        }

        /// <summary>The XML's context menu for the selection, then the CommandBar items the add-in adds in ItemContextMenuDisplay.</summary>
        private void FillContextMenu(ContextMenuStrip menu)
        {
            menu.Items.Clear();
            int count = host.Application.ActiveExplorer().Selection.Count;
            string idMso = count > 1 ? "ContextMenuMultipleItems" : "ContextMenuMailItem";
            if (count > 0)
                foreach (XElement cm in host.Ribbon.Document.Descendants().Where(e => e.Name.LocalName == "contextMenu" && (string)e.Attribute("idMso") == idMso))
                    AddControls(menu.Items, cm.Elements());
            var bar = new Office.CommandBar("Context Menu");
            Run(() => host.Application.ShowContextMenu(bar));
            AddCommands(menu.Items, bar.Controls);
        }

        private void ShowTaskPanes()
        {
            List<CustomTaskPane> visible = host.Factory.CustomTaskPanes?.Where(p => p.Visible).ToList() ?? new List<CustomTaskPane>();
            foreach (CustomTaskPane gone in shownPanes.Keys.Except(visible).ToList())
            {
                Controls.Remove(shownPanes[gone]);
                shownPanes.Remove(gone);
            }
            foreach (CustomTaskPane pane in visible.Where(p => !shownPanes.ContainsKey(p)))
            {
                var panel = new Panel { Dock = DockStyle.Right, Width = pane.Width };
                pane.Control.Dock = DockStyle.Fill;
                panel.Controls.Add(pane.Control);
                panel.Controls.Add(new Label { Text = pane.Title, Dock = DockStyle.Top });
                Controls.Add(panel);
                panel.BringToFront();
                mails.BringToFront();
                shownPanes[pane] = panel;
            }
        }

        private void Deliver()
        {
            using (var dialog = new OpenFileDialog { Filter = "Mail (*.eml)|*.eml" })
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    Run(() => host.Application.Deliver(OutlookHost.ReadEml(dialog.FileName)));
        }
    }
}
