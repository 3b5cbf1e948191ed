/*
 * Shows a borderless What's New page in a WebBrowser control. On Load it registers a ScriptManager
 * for page scripts and, behind a wait window, builds an HTML head that links scripts and styles
 * under the add-in's web resource path, then appends the page body text from resources. When the
 * document finishes loading, it hooks the close and feedback links, points the logo at a local
 * image, writes the add-in version into the page and sizes the form to the content; Shown sizes it
 * again. ScriptManager lets page scripts read or store the API key, log the user out, or reopen
 * the form.
 */
using log4net.Repository.Hierarchy;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using OutlookAddInApp4LegalV._1._0._0.Properties;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using IApplication = Microsoft.Office.Interop.Outlook.Application;
using MessageBox = System.Windows.Forms.MessageBox;
using Process = System.Diagnostics.Process;
using Timer = System.Windows.Forms.Timer;

namespace OutlookAddInApp4LegalV._1._0._0
{
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    [ComVisibleAttribute(true)]
    public partial class OTAWhatsNewWebForm : Form
    {
        /// <summary>
        /// Each constructor overwrites this static field, so when more than one form exists it
        /// holds the browser of the newest one.
        /// </summary>
        public static WebBrowser mywebbrowser;
        public void MultiWebOTA()
        {
            // The form closes itself before the new instance is built, and that instance's
            // constructor then repoints mywebbrowser to its own browser.
            this.Close();
            OTAWhatsNewWebForm whatsNewForm = new OTAWhatsNewWebForm();
            whatsNewForm.Show();
        }

        public OTAWhatsNewWebForm()
        {
            InitializeComponent();
            mywebbrowser = this.webBrowser1;
        }

        public void OTAWhatsNewWebForm_Load(object sender, EventArgs e)
        {
            // This is set before any document is assigned so page scripts can reach
            // window.external, and ScriptManager is ComVisible because WebBrowser accepts only
            // COM-visible scripting objects.
            this.webBrowser1.ObjectForScripting = new ScriptManager(this);
            Jacksonsoft.WaitWindow.Show(this.WorkerMethodLoadPage, "Please wait.....");
        }

        public void WorkerMethodLoadPage(object sender, Jacksonsoft.WaitWindowEventArgs e)
        {
            // The head markup leaves head and html open, so the resource text joined after it must
            // close them and supply the body.
            string firstPart = DrawHtmlFirstPart();
            string secondPart = Resources.OTAWhatsNew;
            // Invoke runs the assignment on the thread that owns the form, so it works even if the
            // wait window runs this worker off the UI thread.
            this.Invoke(new Action(() => webBrowser1.DocumentText = firstPart + secondPart));
        }

        private string DrawHtmlFirstPart()
        {
            //Html Stuf
            string headMarkup = "<!DOCTYPE html>" + Environment.NewLine +
                                "<html>" + Environment.NewLine +
                                "<head>" + Environment.NewLine +
                                "<meta charset=\"UTF-8\">" + Environment.NewLine +
                                "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=11;IE=10;IE=9;IE=Edge\" />" + Environment.NewLine +
                                "<script src=\"" + ThisAddIn.WebResourcePath + "/js/apiRequests.js\"></script >" + Environment.NewLine +
                                "<script src=\"" + ThisAddIn.WebResourcePath + "/js/globalFunc.js\"></script >" + Environment.NewLine +
                                "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/jquery.min.js\"></script>" + Environment.NewLine +
                                "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/aui.min.js\"></script >" + Environment.NewLine +
                                "<link rel=\"stylesheet\" href=\"" + ThisAddIn.WebResourcePath + "/aui/css/aui.min.css\" media=\"all\">" + Environment.NewLine +
                                "<link rel=\"stylesheet\" href=\"" + ThisAddIn.WebResourcePath + "/aui/css/aui-experimental.min.css\" media=\"all\">" + Environment.NewLine +
                                "<link rel=\"stylesheet\" href=\"" + ThisAddIn.WebResourcePath + "/css/WhatsNew.css\" media=\"all\">" + Environment.NewLine +
                                "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/aui-experimental.min.js\"></script >" + Environment.NewLine +
                                "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/aui-datepicker.min.js\"></script>" + Environment.NewLine +
                                "<script src=\"" + ThisAddIn.WebResourcePath + "/aui/js/aui-soy.min.js\"></script>" + Environment.NewLine +
                                "";

            // Turning backslashes into forward slashes makes a Windows folder in WebResourcePath
            // usable as a URL path in the src and href attributes.
            headMarkup = headMarkup.Replace(@"\", @"/");
            return headMarkup;
        }

        private void ResizeForm()
        {
            try
            {
                var height = 0;
                var width = 0;
                StartPosition = FormStartPosition.Manual;
                // For a working area 1000 px high, height_n is 1000 - 150 = 850, which later
                // becomes the height cap.
                var height_n = (Screen.PrimaryScreen.WorkingArea.Height) - Convert.ToInt32(Screen.PrimaryScreen.WorkingArea.Height * 0.15);
                var width_n = (Screen.PrimaryScreen.WorkingArea.Width) - Convert.ToInt32(Screen.PrimaryScreen.WorkingArea.Height * 0.30);
                //Height
                var WebBrwObj = webBrowser1.Document.Body.ScrollRectangle;
                if (WebBrwObj != null)
                {
                    // The content's scroll height plus 80 px becomes the client height, so a 400
                    // px page gives 480.
                    height = webBrowser1.Document.Body.ScrollRectangle.Height + 80;
                }
                else
                {
                    height = height_n;
                }
                //Width
                var WebBrwObj1 = webBrowser1.Document.Body.ScrollRectangle;
                if (WebBrwObj1 != null)
                {
                    width = webBrowser1.Document.Body.ScrollRectangle.Width + 80;
                }
                else
                {
                    width = width_n;
                }
                this.ClientSize = new System.Drawing.Size(width, height);
                // MaximumSize is applied after ClientSize and clamps the outer size, so content
                // 700 px wide (780 with margin) ends up 600 px wide.
                this.MaximumSize = new System.Drawing.Size(600, height_n);
                // Centering uses the outer size left after the cap, so a 600 px form in a 1920 px
                // working area gets Left = 660.
                Top = (Screen.PrimaryScreen.WorkingArea.Height - Height) / 2;
                Left = (Screen.PrimaryScreen.WorkingArea.Width - Width) / 2;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Runs after each document load, so the link handlers are attached afresh for every page
        /// assigned to the browser.
        /// </summary>
        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Start:: OTAWhatsNewWebForm.cs - Function name: checkFormOpen . ");
            try
            {
                HtmlElement myLinkYes = mywebbrowser.Document.GetElementById("btnYes");
                if (myLinkYes != null)
                {
                    // Clicking the element with id btnYes closes the form from the C# side.
                    myLinkYes.AttachEventHandler("onclick", delegate (object se, EventArgs ar)
                    {
                        this.Close();
                    });
                }
                HtmlElement myLinkYesfb = webBrowser1.Document.GetElementById("lnkfeedback");
                if (myLinkYesfb != null)
                {
                    myLinkYesfb.AttachEventHandler("onclick", delegate (object se, EventArgs ar)
                    {
                        this.Close();
                        // The form closes first, and then the feedback page opens in the user's
                        // default browser.
                        Process.Start("https://css.vendor.example/secure/Dashboard.jspa");
                    });
                }
                //app4legal_Img
                string webPath = ThisAddIn.WebResourcePath.Replace(@"\", @"/");
                HtmlElement app4legalImage = webBrowser1.Document.GetElementById("app4legal_Img");
                // The logo src is built from the slash-converted resource path because the page
                // markup itself does not carry the local folder.
                if (app4legalImage != null) app4legalImage.SetAttribute("src", webPath + "/aui/images/logo.png");
                HtmlElement myVersion = webBrowser1.Document.GetElementById("OTAVersion");
                if (myVersion != null) myVersion.InnerText = ThisAddIn.version;
                // Sizing runs here because it depends on the loaded content's scroll rectangle;
                // the call from Shown may run before the document is complete.
                ResizeForm();
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR:: OTAWhatsNewWebForm.cs - Function name: checkFormOpen . " + ex.StackTrace.ToString());
            }
        }

        private void OTAWhatsNewWebForm_Shown(object sender, EventArgs e)
        {
            ResizeForm();
        }

        [ComVisibleAttribute(true)]
        public class ScriptManager
        {
            public OTAWhatsNewWebForm OTAWhatsNewWebForm;
            /// <summary>
            /// Persists the new key to the App4LegalKey node of the add-in's XML settings file and
            /// also updates the in-memory userKey, so MethodScriptGetApi returns it at once.
            /// </summary>
            public void MethodScriptSetNewApiKey(string newApiKey)
            {
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", newApiKey, true);
                ThisAddIn.userKey = newApiKey;
            }

            public void MethodScriptUnAutorizedUser()
            {
                // The owning form is passed so the logout helper can act on the window that made
                // the call.
                Helpers.logOutFromCurrentUser(OTAWhatsNewWebForm);
            }

            public ScriptManager(OTAWhatsNewWebForm form)
            {
                this.OTAWhatsNewWebForm = form;
            }
            public void MethodScriptYes()
            {
                // Reopening goes through MultiWebOTA, so this form closes and a new one loads the
                // page from scratch.
                this.OTAWhatsNewWebForm.MultiWebOTA();
            }

            public string MethodScriptGetApi()
            {
                return ThisAddIn.userKey;
            }
        }
    }
}
