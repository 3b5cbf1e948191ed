// Stand-in for Outlook itself: loads the add-in as VSTO does and shows the mailbox, the ribbon and the task panes.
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
            Office.IRibbonExtensibility ribbon = entry.CreateRibbonExtensibilityObject();
            entry.FinishInitialization();
            Ribbon = new Ribbon(ribbon, Application.ActiveExplorer());
            return AddIn;
        }

        public void Shutdown() => ((IEntryPoint)AddIn).OnShutdown();

        [STAThread]
        public static void Main(string[] args)
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var host = new OutlookHost(args.FirstOrDefault());
            host.Load();
            var form = new MainForm(host);
            form.FormClosed += (s, e) => host.Shutdown();
            System.Windows.Forms.Application.Run(form);
        }
    }

    public class MainForm : Form
    {
        private readonly OutlookHost host;
        private readonly MenuStrip ribbonBar = new MenuStrip { Dock = DockStyle.Top };
        private readonly ListView mails = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };
        private readonly Dictionary<CustomTaskPane, Panel> shownPanes = new Dictionary<CustomTaskPane, Panel>();

        public MainForm(OutlookHost host)
        {
            this.host = host;
            Text = "Outlook (stand-in)";
            Size = new Size(1200, 750);
            mails.Columns.Add("Folder", 90);
            mails.Columns.Add("From", 200);
            mails.Columns.Add("Subject", 400);
            mails.Columns.Add("Received", 150);
            mails.SelectedIndexChanged += (s, e) => host.Application.ActiveExplorer().Select(mails.SelectedItems.Cast<ListViewItem>().Select(i => i.Tag).ToArray());
            mails.DoubleClick += (s, e) => (mails.SelectedItems.Cast<ListViewItem>().FirstOrDefault()?.Tag as Outlook.MailItem)?.Display();
            mails.ContextMenuStrip = new ContextMenuStrip();
            mails.ContextMenuStrip.Opening += (s, e) => FillContextMenu(mails.ContextMenuStrip);
            Controls.Add(mails);
            Controls.Add(ribbonBar);
            host.Inbox.Items.ItemAdd += item => BeginInvoke((Action)ListMails);
            host.SentItems.Items.ItemAdd += item => BeginInvoke((Action)ListMails);
            host.Ribbon.Changed += () => BeginInvoke((Action)BuildRibbon);
            var timer = new System.Windows.Forms.Timer { Interval = 300, Enabled = true };
            timer.Tick += (s, e) => ShowTaskPanes();
            Load += (s, e) => { ListMails(); BuildRibbon(); };
        }

        private void ListMails()
        {
            mails.Items.Clear();
            foreach (Outlook.MAPIFolder folder in new[] { host.Inbox, host.SentItems })
                foreach (Outlook.MailItem m in folder.Items.OfType<Outlook.MailItem>())
                    mails.Items.Add(new ListViewItem(new[] { folder.Name, m.SenderName, m.Subject, m.ReceivedTime.ToString("yyyy-MM-dd HH:mm") }) { Tag = m });
        }

        private void BuildRibbon()
        {
            ribbonBar.Items.Clear();
            foreach (XElement tab in host.Ribbon.Document.Descendants().Where(e => e.Name.LocalName == "tab"))
                AddControls(ribbonBar.Items, tab.Descendants().Where(e => e.Name.LocalName == "group").SelectMany(g => g.Elements()));
            ribbonBar.Items.Add("Send…", null, (s, e) => Compose());
            ribbonBar.Items.Add("Deliver…", null, (s, e) => Deliver());
        }

        private void AddControls(ToolStripItemCollection target, IEnumerable<XElement> elements)
        {
            foreach (XElement e in elements)
            {
                RibbonItem item = host.Ribbon.For(e);
                if (item == null || !item.Visible)
                    continue;
                var menuItem = new ToolStripMenuItem(item.Label, item.Image) { Enabled = item.Enabled, Checked = item.Pressed, ToolTipText = item.Id };
                if (item.Kind == "menu")
                    AddControls(menuItem.DropDownItems, e.Elements());
                else
                    menuItem.Click += (s, a) => Run(() => host.Ribbon.Click(item.Id));
                target.Add(menuItem);
            }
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
            foreach (Office.CommandBarButton b in bar.Controls.OfType<Office.CommandBarButton>().Where(b => b.Visible))
                menu.Items.Add(new ToolStripMenuItem(b.Caption, null, (s, a) => Run(b.Execute)) { Enabled = b.Enabled });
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

        private void Compose()
        {
            var form = new Form { Text = "New mail", Size = new Size(500, 400) };
            var to = new TextBox { Dock = DockStyle.Top };
            var subject = new TextBox { Dock = DockStyle.Top };
            var body = new TextBox { Dock = DockStyle.Fill, Multiline = true };
            var send = new Button { Text = "Send", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            form.Controls.AddRange(new Control[] { body, subject, new Label { Text = "Subject", Dock = DockStyle.Top }, to, new Label { Text = "To", Dock = DockStyle.Top }, send });
            if (form.ShowDialog(this) != DialogResult.OK)
                return;
            var mail = new Outlook.MailItem { To = to.Text, Subject = subject.Text, Body = body.Text, SenderName = host.Application.Session.CurrentUser.Name, SenderEmailAddress = host.Application.Session.CurrentUser.Address };
            Run(() => host.Application.Send(mail));
        }

        private void Deliver()
        {
            using (var dialog = new OpenFileDialog { Filter = "Mail (*.eml)|*.eml" })
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    Run(() => host.Application.Deliver(OutlookHost.ReadEml(dialog.FileName)));
        }

        private static void Run(Action action)
        {
            try { action(); }
            catch (Exception ex) { Console.Error.WriteLine(ex); }
        }
    }
}
