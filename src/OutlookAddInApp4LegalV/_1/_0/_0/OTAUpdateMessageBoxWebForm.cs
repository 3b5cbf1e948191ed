/*
 * Shows a borderless update prompt whose content is an HTML page written to disk and loaded into
 * an embedded WebBrowser. On load, the page text is written and navigated to inside a wait window,
 * and then the version compatibility result is stored. Once the page finishes loading, the
 * DocumentCompleted handler fills in the message and icons and hooks its buttons. Page script can
 * call back into the form through ScriptManager. Choosing Yes runs UpdateOTA, which either starts
 * a progress form on its own STA thread or shows an information form whose text depends on the
 * stored compatibility result.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using OutlookAddInApp4LegalV._1._0._0.Properties;
using System.Diagnostics;
using System.IO;
using System.Security.Permissions;
using  System.Timers;

namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// ComVisible is needed because the nested ScriptManager is handed to the WebBrowser as its
    /// scripting object.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [PermissionSetAttribute(SecurityAction.Demand, Name = "FullTrust")]
    public class OTAUpdateMessageBoxWebForm : Form
    {
        [DllImportAttribute("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        [DllImportAttribute("user32.dll", EntryPoint = "ReleaseCapture")]
        public static extern bool ReleaseCapture();
        /// <summary>
        /// WM_NCLBUTTONDOWN with HT_CAPTION makes Windows treat a mouse press as a press on the
        /// title bar, which starts a window drag.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;
        private System.ComponentModel.BackgroundWorker worker;
        private System.Timers.Timer timer;
        private System.Windows.Forms.WebBrowser webBrowser1;
        private System.Windows.Forms.Timer timer2;
        private System.ComponentModel.BackgroundWorker backgroundWorker2;
        private System.Windows.Forms.Timer timer3;
        private System.ComponentModel.BackgroundWorker backgroundWorker3;
        private System.Windows.Forms.Timer timer1;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;

        public void UpdateOTA()
        {
            Close();
            // NewerVersionIs is set in the Load handler, so it is filled in before the user can
            // click Yes. "equal" starts the download; "outlook", "webapp" and "error" each pick a
            // message, and any other value leaves the message empty.
            if (NewerVersionIs == "equal")
            {
                // The progress form gets its own thread with its own message loop, so it stays
                // responsive after this form has closed. WinForms requires that thread to be STA.
                Thread messageThread = new Thread(() =>
                {
                    using (httpDownloadingProgressbar progressForm = new httpDownloadingProgressbar())
                    {
                        Application.Run(progressForm);
                    }
                });

                messageThread.SetApartmentState(ApartmentState.STA);
                messageThread.Start();
            }
            else
            {
                string otaMessage = string.Empty;

                if (NewerVersionIs == "outlook")
                {
                    otaMessage = "The latest version of Outlook To App4Legal is not compatible with your current App4Legal application version. Ask your administrator to upgrade App4Legal before proceeding with Outlook To App4Legal upgrade.";
                }
                if (NewerVersionIs == "webapp")
                {
                    otaMessage = "A recent version of Outlook To App4Legal Add-in is launched. Update your Add-in to the latest compatible version.";
                }
                if (NewerVersionIs == "error")
                {
                    otaMessage = "App4Legal application that you are trying to log in to is not compatible with the current version of Outlook To App4Legal. Ask your administrator to upgrade App4Legal before proceeding.";
                }

                OTAInformationMessageBoxWebForm info = new OTAInformationMessageBoxWebForm(otaMessage);
                info.Show();
            }
        }


        public OTAUpdateMessageBoxWebForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Holds the compatibility result returned by Helpers.CheckVersionCompatibility; UpdateOTA
        /// branches on it.
        /// </summary>
        string NewerVersionIs = string.Empty;
        string MessageText = string.Empty;
        string httpversion = string.Empty;
        /// <summary>
        /// When this is non-null, DocumentCompleted makes the page's BlockMsg element visible and
        /// puts this text in it.
        /// </summary>
        private string BlockingMsg = null;
        private System.ComponentModel.IContainer components = null;

        public OTAUpdateMessageBoxWebForm(string msg, string httpver, string BlockMsg = null)
        {
            InitializeComponent();
            MessageText = msg;
            httpversion = httpver;
            BlockingMsg = BlockMsg;
        }

        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The IsBusy check stops a second RunWorkerAsync call while a run is still active,
            // which BackgroundWorker would reject with an exception.
            if (!worker.IsBusy) worker.RunWorkerAsync();
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            Process[] installers = Process.GetProcessesByName("VSTOInstaller");
            if (installers.Length != 0)
            {
                // Only the first matching installer process is waited on. This blocks the worker
                // thread until that installer exits.
                installers[0].WaitForExit();
                string showmessageText = string.Empty;
                showmessageText = "In order to complete Cybedex Connect for Outlook update, you should restart Outlook. Do you like to restart now?";
                DialogResult result = TOpMostMessageBox.Show(showmessageText);
                if (result == DialogResult.Yes)
                {
                    string tempfile = Path.GetTempFileName() + ".bat";
                    if (Directory.Exists(tempfile))
                    {
                        File.Delete(tempfile);
                    }
                    // The restart script comes from an embedded resource and is written to a new
                    // temp path ending in ".bat". It then runs hidden, with no shell window.
                    File.WriteAllText(tempfile, Resources.RestartOutlook);

                    Process restartProcess = new Process();
                    restartProcess.StartInfo.UseShellExecute = false;
                    restartProcess.StartInfo.CreateNoWindow = true;
                    restartProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    restartProcess.StartInfo.FileName = tempfile;
                    restartProcess.Start();
                }
                // The timer is stopped once an installer has been found, whatever the user
                // answered, so the prompt is not shown again.
                timer.Stop();
            }
        }

        private void OTAUpdateMessageBoxWebForm_Load(object sender, EventArgs e)
        {
            // Page script reaches the ScriptManager methods through this object. It has to be set
            // before navigation so it is ready when the page runs.
            webBrowser1.ObjectForScripting = new ScriptManager(this);
            Jacksonsoft.WaitWindow.Show(WorkerMethodLoadPage, "Please wait.....");
            // This runs after the wait window has returned, so the result is ready before any
            // button on the page can be clicked.
            NewerVersionIs = Helpers.CheckVersionCompatibility(httpversion);
        }

        private void MoveWindow()
        {
            try
            {
                // Releasing capture first lets the WM_NCLBUTTONDOWN message start a native drag.
                // The form has no border, so this is how the page can move it.
                ReleaseCapture();
                SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Writes the embedded HTML to a fixed file under the web resource folder and navigates the
        /// browser to it. Errors are logged, not rethrown, so the wait window still closes.
        /// </summary>
        private void WorkerMethodLoadPage(object sender, Jacksonsoft.WaitWindowEventArgs e)
        {

            CLogger.WriteLog(ELogLevel.INFO, "Worker Check for updates - Start");
            try
            {
                string msg = Resources.OTAUpdateMessage;
                System.IO.File.WriteAllText(ThisAddIn.WebResourcePath + "\\forms\\otaCheckForUpdateAlert.html", msg);
                // The WebBrowser must be used on the thread that created it, so Invoke marshals
                // the navigation back to the form's thread.
                this.Invoke(new Action(() => webBrowser1.Navigate(ThisAddIn.WebResourcePath + "\\forms\\otaCheckForUpdateAlert.html")));
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Worker Check for updates - Error: " + ex.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "Worker Check for updates - StackTrace - Error: " + ex.StackTrace.ToString());
            }
        }

        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            HtmlElement BtnYes = webBrowser1.Document.GetElementById("btnYes");
            HtmlElement BtnNo = webBrowser1.Document.GetElementById("btnNo");
            HtmlElement closeimg = webBrowser1.Document.GetElementById("btnExit");
            if (closeimg != null)
            {
                // The Exit image and the No button only close the form. Yes goes through
                // UpdateOTA, which closes the form itself before acting.
                closeimg.AttachEventHandler("onclick", delegate (object se, EventArgs ar)
                {
                    this.Close();
                });
            }

            if (BtnNo != null)
            {
                BtnNo.AttachEventHandler("onclick", delegate (object se, EventArgs ar)
                {
                    this.Close();
                });
            }
            if (BtnYes != null)
            {
                BtnYes.AttachEventHandler("onclick", delegate (object se, EventArgs ar)
                {
                    this.UpdateOTA();
                });
            }

            HtmlElement InfoIcon = webBrowser1.Document.GetElementById("InfoIcon");
            HtmlElement lblMsg = webBrowser1.Document.GetElementById("lblMsg");

            // Backslashes are turned into forward slashes so the image paths below can be used as
            // src URLs.
            var LogoPath = ThisAddIn.WebResourcePath.Replace("\\", "/");

            if (InfoIcon != null) InfoIcon.SetAttribute("src", (LogoPath + "/aui/images/feedback.png"));
            if (lblMsg != null) lblMsg.InnerText = MessageText;
            if (closeimg != null) closeimg.SetAttribute("src", (LogoPath + "/aui/css/icons/messages/icon-close.png"));

            var BlockMsg = webBrowser1.Document.GetElementById("BlockMsg");
            if (BlockingMsg != null)
            {
                BlockMsg.Style = "display:block;";
                BlockMsg.InnerText = BlockingMsg;
            }
        }

        /// <summary>
        /// Sizes the form to the page's scroll area plus 80 pixels each way and centres it in the
        /// primary working area. Example: a 300x200 body gives a 380x280 client size. MaximumSize
        /// then caps the width at 380 and the height at 85% of the working-area height.
        /// </summary>
        private void ResizeForm()
        {
            try
            {
                int height = 0;
                int width = 0;

                //For the Form
                this.StartPosition = FormStartPosition.Manual;

                int screenHeight = Screen.PrimaryScreen.WorkingArea.Height - Convert.ToInt32(Screen.PrimaryScreen.WorkingArea.Height * 0.15);
                int screenWidth = Screen.PrimaryScreen.WorkingArea.Width - Convert.ToInt32(Screen.PrimaryScreen.WorkingArea.Height * 0.30);
                height = webBrowser1.Document.Body.ScrollRectangle.Height + 80;

                width = webBrowser1.Document.Body.ScrollRectangle.Width + 80;

                this.ClientSize = new System.Drawing.Size(width, height);
                this.MaximumSize = new System.Drawing.Size(380, screenHeight);

                // The centring uses the final Height and Width, which already reflect the
                // MaximumSize cap.
                this.Top = (Screen.PrimaryScreen.WorkingArea.Height - this.Height) / 2;
                this.Left = (Screen.PrimaryScreen.WorkingArea.Width - this.Width) / 2;
            }
            catch (Exception ex)
            {

            }
        }

        private void OTAUpdateMessageBoxWebForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
                // SuppressKeyPress stops the Escape key from also reaching the focused control
                // after the form closes.
                e.SuppressKeyPress = true;
            }
        }

        private void OTAUpdateMessageBoxWebForm_Shown(object sender, EventArgs e)
        {
        }

        private void webBrowser1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Shortcuts are turned off only while F5 is pressed, which stops a refresh of the
            // generated page. Every other key turns them back on, so copy and other browser
            // shortcuts keep working.
            if (e.KeyCode == Keys.F5)
            {
                webBrowser1.WebBrowserShortcutsEnabled = false;
            }
            else
            {
                webBrowser1.WebBrowserShortcutsEnabled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls: the browser fills the borderless form, has script errors and the
        /// context menu turned off, and has its DocumentCompleted and PreviewKeyDown handlers
        /// attached. Load and KeyDown are also wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OTAUpdateMessageBoxWebForm));
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.backgroundWorker2 = new System.ComponentModel.BackgroundWorker();
            this.timer3 = new System.Windows.Forms.Timer(this.components);
            this.backgroundWorker3 = new System.ComponentModel.BackgroundWorker();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.ScriptErrorsSuppressed = true;
            this.webBrowser1.Size = new System.Drawing.Size(530, 243);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.WebBrowserShortcutsEnabled = false;
            this.webBrowser1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
            this.webBrowser1.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.webBrowser1_PreviewKeyDown);
            // 
            // OTAUpdateMessageBoxWebForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(530, 243);
            this.Controls.Add(this.webBrowser1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "OTAUpdateMessageBoxWebForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Cybedex Information Message";
            this.Load += new System.EventHandler(this.OTAUpdateMessageBoxWebForm_Load);
            this.Shown += new System.EventHandler(this.OTAUpdateMessageBoxWebForm_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OTAUpdateMessageBoxWebForm_KeyDown);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Page script calls these methods through the ObjectForScripting set in the Load handler.
        /// COM visibility is what exposes them to that script.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
        public class ScriptManager
        {
            OTAUpdateMessageBoxWebForm mForm;
            public void MethodScriptSetNewApiKey(string newApiKey)
            {
                // The new key is written both to the XML settings file and to the in-memory
                // ThisAddIn.userKey, so later calls to MethodScriptGetApi return it.
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", newApiKey, true);
                ThisAddIn.userKey = newApiKey;
            }
            public void MethodScriptUnAutorizedUser()
            {
                Helpers.logOutFromCurrentUser(mForm);
            }
            public ScriptManager(OTAUpdateMessageBoxWebForm form)
            {
                mForm = form;
            }
            public void MethodScriptYes()
            {
                mForm.UpdateOTA();
            }
            public string MethodScriptGetApi()
            {
                return ThisAddIn.userKey;
            }
            public void MethodScriptMoveWindow()
            {
                // Page script calls this on a mouse press so the borderless form can be dragged by
                // its HTML content.
                mForm.MoveWindow();
            }
        }
        public static class TOpMostMessageBox
        {
            /// <summary>
            /// The message box is owned by a 1x1 TopMost form, which makes it appear above other
            /// windows. The owner form is disposed once the user has answered Yes or No.
            /// </summary>
            public static DialogResult Show(string message)
            {
                Form topMostForm = new Form();

                topMostForm.Size = new Size(1, 1);
                topMostForm.StartPosition = FormStartPosition.Manual;

                Rectangle desktopBounds = SystemInformation.VirtualScreen;
                int x = desktopBounds.Bottom + 10;
                int y = desktopBounds.Right + 10;

                topMostForm.Location = new Point(x, y);
                topMostForm.Text = "Upgrade";
                topMostForm.Show();
                topMostForm.Focus();
                topMostForm.BringToFront();
                topMostForm.TopMost = true;

                DialogResult res = MessageBox.Show(topMostForm, message, "Upgrade", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                topMostForm.Dispose();

                return res;
            }
        }
    }
}
