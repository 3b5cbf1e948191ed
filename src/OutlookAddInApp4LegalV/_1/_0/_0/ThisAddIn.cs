/*
 * Runs the Outlook side of the add-in. At startup it hooks the explorer's selection, outgoing
 * mail, new Inbox mail and item context menus, then hands the rest of startup to a background
 * worker. ThisAddInStartup rebuilds every static file path under a folder derived from the
 * assembly location, creates any missing local config, credential, settings, language and resource
 * files, restores a saved sign-in into Stat, and arms a one-shot update check. Stat and those
 * paths are shared by the handlers: each "Add New" and "Log E-mail as" click goes to
 * ManagementRibbon when Stat is set and opens SetupWebForm otherwise. New and sent mails are
 * matched against JSON automation rules, and a matching rule creates a contract, litigation case
 * or corporate matter from the mail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using OutlookAddInApp4LegalV._1._0._0;
using Outlook = Microsoft.Office.Interop.Outlook;
using Word = Microsoft.Office.Interop.Word;
using Office = Microsoft.Office.Core;
using Microsoft.Office.Core;
using System.Windows.Forms;
using stdole;
using System.Runtime.InteropServices;
using System.Text;
using System.Net.Http;
using System.Web;
using System.Security.Cryptography;
using Microsoft.CSharp.RuntimeBinder;
using System.Timers;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Outlook;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Diagnostics;
using Automation;


namespace OutlookAddInApp4LegalV._1._0._0
{
    public partial class ThisAddIn
    {
        /// <summary>
        /// Subclassing AxHost is what gives access to its protected static
        /// GetIPictureDispFromPicture, which turns a System.Drawing image into the COM IPictureDisp
        /// that command-bar buttons accept as Picture. The private constructor means no instance is
        /// ever made, and only the static Convert is called.
        /// </summary>
        public sealed class ConvertImage : AxHost
        {
            private ConvertImage() : base(null) { }
            public static IPictureDisp Convert(System.Drawing.Image image)
            {
                // GetIPictureDispFromPicture returns object, so the cast is needed before the
                // result can be assigned to a CommandBarButton's Picture.
                return (IPictureDisp)GetIPictureDispFromPicture(image);
            }
        }
        /// <summary>
        /// These are default locations under a fixed folder on C:. ThisAddInStartup overwrites each
        /// of them with the same relative name under the derived userPath. Only temporary is
        /// explicitly reset to its default when that derivation throws; the others then keep
        /// whatever they held.
        /// </summary>
        public static string pathConfigFile = @"C:\Outlook_To_App4Legal\Config.xml";
        public static string pathTemporaryDirectory = @"C:\Outlook_To_App4Legal\AttachmentsTemporaryDirectory";
        public static string pathXMLFile = @"C:\Outlook_To_App4Legal\HashKey.xml";
        public static string pathXMLCredentals = @"C:\Outlook_To_App4Legal\Credentails.xml";
        public static string pathXMLSettingsApp = @"C:\Outlook_To_App4Legal\app4legal_settings_app.xml";
        public static string inline = @"C:\Outlook_To_App4Legal\inline\";
        public static string OutlookVerPath = @"C:\Outlook_To_App4Legal\OutlookVersion.xml";
        public static string Versions = @"C:\Outlook_To_App4Legal\Versions.xml";
        public static string langpath = @"C:\Outlook_To_App4Legal\languages\";
        public static string temporary = @"C:\Outlook_To_App4Legal\temp";
        public static string WebResourcePath = @"C:\Outlook_To_App4Legal\webresources";
        public static string pathLogFile = @"C:\Outlook_To_App4Legal\Logger\loger.log";
        public static string logFolderpath = @"C:\Outlook_To_App4Legal\Logger\";
        public static string selectedEmailsTempPath = @"C:\Outlook_To_App4Legal\selectedEmailsTemp\";
        public static string DebuggerFolderPath = @"C:\Outlook_To_App4Legal\debugger\";
        /// <summary>
        /// Filled by ThisAddInStartup with the leading part of the assembly path. Stays empty until
        /// then.
        /// </summary>
        public static string userPath = string.Empty;
        /// <summary>
        /// size is written into a newly created config file as "500KB". update is reset to "no" on
        /// every startup.
        /// </summary>
        public static string size = string.Empty;
        public static string update = "no";

        /// <summary>
        /// The selection handler shifts these on each tracked mail selection, and comparing them
        /// decides whether the task pane is removed. Both start null, so the first tracked
        /// selection never removes the pane.
        /// </summary>
        public static string selectedEmailEntryId = null;
        public static string priorEmailEntryId = null;
        /// <summary>
        /// Set at startup from the config's reactApp node: "1" makes it false, and any other value
        /// leaves it true.
        /// </summary>
        public static Boolean isReactSupported = true;
        /// <summary>
        /// While this is null or empty, a selection change never removes the task pane. This file
        /// only reads it.
        /// </summary>
        public static string lastPageVisited = null;
        public static string previousPageVisited = null;

        public static Boolean isLicenced = false;
        public static Boolean BlockUserAction = false;
        public static string A4OLicenseMsg = string.Empty, A4OBlockMsg = string.Empty;

        public static string HttpUrl = string.Empty;
        /// <summary>
        /// Passed to Helpers.CheckVersionCompatibility by CheckLoginStatus. Any result other than
        /// "equal" keeps the user signed out and starts an update check.
        /// </summary>
        public static string version = "5.8.6.0";
        public static string newVersion = string.Empty;
        public static string ApiVersion = "6.1";
        public static Boolean IsApiVersionAbove2 = false;
        public static Boolean IsApiVersionAbove3 = false;
        /// <summary>
        /// Loaded from the HashKey file by CheckLoginStatus and cleared by btnLogin_Click. Sign-out
        /// only goes ahead while userKey is non-empty.
        /// </summary>
        public static string userId = string.Empty;
        public static string userKey = string.Empty;
        public static Boolean IsUpdateFound = false;
        public static Boolean IsNewWebApp = false;
        public static Boolean IsNewApiVersion = false;
        public static Boolean newResourcesFolderExists = false;
        /// <summary>
        /// AddMenuBar writes this tag onto the legacy popup menu, and RemoveMenubar searches for
        /// it. A menu saved under a different tag would not be found and removed.
        /// </summary>
        public static string menuTag = "App4LegalAddIn";

        /// <summary>
        /// Signed-in flag. CheckLoginStatus sets it true only when a key is stored and the server
        /// version check returns "equal", and btnLogin_Click sets it false on sign-out. It selects
        /// the Sign In/Sign Out label and decides whether menu clicks reach ManagementRibbon or
        /// open SetupWebForm.
        /// </summary>
        public static Boolean Stat = false;
        /// <summary>
        /// Calling Invalidate on this handle makes Office query every ribbon callback again. lp
        /// guards the call with ?. because the handle may still be null.
        /// </summary>
        public static IRibbonUI r;
        /// <summary>
        /// Set to this.Application at the start of ThisAddInStartup, so static code can reach the
        /// Outlook application.
        /// </summary>
        public static Outlook.Application m_Application;
        /// <summary>
        /// Reassigned every time a context menu opens on a mail, so it refers only to the most
        /// recently added button.
        /// </summary>
        Office.CommandBarButton RCbuttonOne;
        /// <summary>
        /// Kept in a field rather than a local because the ItemAdd handler hangs on this COM
        /// wrapper, which must stay referenced for its events to keep arriving. Only the default
        /// Inbox is watched.
        /// </summary>
        Outlook.Items inboxItems;

        Helpers helpers = new Helpers();
        /// <summary>
        /// Only the explorer that was active at startup is hooked. Selection changes in explorer
        /// windows opened later do not reach this add-in.
        /// </summary>
        Outlook.Explorer currentExplorer = null;
        public static Office.CommandBar menuBar;
        public static Office.CommandBarPopup newMenuBar;
        public static Office.CommandBarPopup btnAddNew;
        public static Office.CommandBarButton btnCompanyForm, btnContactForm, btnAddNewLegal;
        public static Office.CommandBarButton btnContractForm, btnAddIP, btnAddNewLitigation, btnAddNewHearing, btnAddNewTask, btnAddNewMeeting;
        public static Office.CommandBarPopup btnLogAsEmail;

        public static Office.CommandBarButton btnLogEmailCaseNote, btnLogAsEmailLitigationCase;
        public static Office.CommandBarButton btnLogAsEmailLegalMatter, btnLogAsEmailContract;
        public static Office.CommandBarButton btnLogAsEmailIntellectualProperty;
        public static Office.CommandBarButton btnSetup, btncheckupdates, btnAboutOTA;

        public static Office.CommandBarPopup btnLinks;
        public static Office.CommandBarButton btnApp4LegalHomePage, btnCompnay, btnContact;
        public static Office.CommandBarButton btnLitigationCaseLink, btnLegalMatterLink;
        public static Office.CommandBarButton btnIPLink, btnTaskLink, btnReminder;
        /// <summary>
        /// Type.Missing, passed wherever an optional COM parameter is left out in the command-bar
        /// calls.
        /// </summary>
        public object missing = Type.Missing;
        /// <summary>
        /// worker and timer together run the update check once, about 20 seconds after
        /// ThisAddInStartup arms them; worker_DoWork stops the timer.
        /// </summary>
        BackgroundWorker worker;
        private static System.Timers.Timer timer;

        /// <summary>
        /// VSTO calls this override to get the IRibbonExtensibility object that supplies the ribbon
        /// XML and its callbacks. Here that object is a new ManagementRibbon.
        /// </summary>
        protected override Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return new ManagementRibbon();
        }
        /// <summary>
        /// Removes a legacy "App4Legal" popup left on the active explorer's menu bar. AddMenuBar
        /// adds that popup as non-temporary, so it can survive a restart and would otherwise show
        /// up twice.
        /// </summary>
        public static void RemoveMenubar()
        {
            try
            {
                // The FindControl arguments are Type, Id, Tag, Visible and Recursive. The search
                // matches only visible popups carrying menuTag, anywhere in the menu bar's tree,
                // and returns null when none exists.
                Office.CommandBarPopup newCommandbar = (Office.CommandBarPopup)Globals.ThisAddIn.Application.ActiveExplorer().CommandBars.ActiveMenuBar.FindControl(Office.MsoControlType.msoControlPopup, Globals.ThisAddIn.missing, menuTag, true, true);
                if (newCommandbar != null)
                {
                    // Deleting the popup removes its submenus and buttons with it. The true
                    // argument is the Temporary flag of Delete.
                    newCommandbar.Delete(true);
                }
            }
            catch (Exception ex)
            {
                // Any COM failure, including ActiveExplorer returning null when no explorer window
                // is open, ends here as a message box instead of being thrown.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Maps a control id to a 16-by-16 IPictureDisp for command-bar or ribbon use. An id that
        /// is not listed returns null, and so does a failure, which also shows a message box.
        /// </summary>
        public static IPictureDisp getImage(string btn)
        {
            IPictureDisp img = null;
            try
            {
                // Some ids share a picture: "ContactForm" and "ContactID" both use Contact, and
                // both help and about use About.
                switch (btn)
                {
                    case "UploadToApp4LegalTabMailID":
                        System.Drawing.Bitmap completeCaseImage = OutlookAddInApp4LegalV._1._0._0.Properties.Resources.Note;
                        // The bitmap goes through an ImageList because an image read back from it
                        // comes out at the list's ImageSize, which is 16 by 16 by default. Every
                        // returned picture is therefore scaled to that size, whatever the size of
                        // the resource.
                        ImageList imgList = new ImageList();
                        imgList.Images.Add(completeCaseImage);
                        img = ConvertImage.Convert(imgList.Images[0]);
                        break;

                    case "LitigationCaseID":
                        System.Drawing.Bitmap LitigationCaseImage = OutlookAddInApp4LegalV._1._0._0.Properties.Resources.Litigation;
                        ImageList imgList2 = new ImageList();
                        imgList2.Images.Add(LitigationCaseImage);
                        img = ConvertImage.Convert(imgList2.Images[0]);
                        break;

                    case "LegalMatterID":
                        System.Drawing.Bitmap LegalMatterImage = OutlookAddInApp4LegalV._1._0._0.Properties.Resources.Legal;
                        ImageList imgList3 = new ImageList();
                        imgList3.Images.Add(LegalMatterImage);
                        img = ConvertImage.Convert(imgList3.Images[0]);
                        break;

                    case "HearingID":
                        System.Drawing.Bitmap HearingImage = OutlookAddInApp4LegalV._1._0._0.Properties.Resources.Hearing;
                        ImageList imgList4 = new ImageList();
                        imgList4.Images.Add(HearingImage);
                        img = ConvertImage.Convert(imgList4.Images[0]);
                        break;

                    case "TaskID":
                        System.Drawing.Bitmap TaskImage = OutlookAddInApp4LegalV._1._0._0.Properties.Resources.Task;
                        ImageList imgList5 = new ImageList();
                        imgList5.Images.Add(TaskImage);
                        img = ConvertImage.Convert(imgList5.Images[0]);
                        break;

                    case "ContactForm":
                        System.Drawing.Bitmap ContactImage = OutlookAddInApp4LegalV._1._0._0.Properties.Resources.Contact;
                        ImageList imgList6 = new ImageList();
                        imgList6.Images.Add(ContactImage);
                        img = ConvertImage.Convert(imgList6.Images[0]);
                        break;

                    case "App4LegalHomePageID":
                        System.Drawing.Bitmap app4legalHomepage = OutlookAddInApp4LegalV._1._0._0.Properties.Resources.Home;
                        ImageList imgList7 = new ImageList();
                        imgList7.Images.Add(app4legalHomepage);
                        img = ConvertImage.Convert(imgList7.Images[0]);
                        break;

                    case "CompanyID":
                        System.Drawing.Bitmap companyHomepage = OutlookAddInApp4LegalV._1._0._0.Properties.Resources.Companies;
                        ImageList imgList8 = new ImageList();
                        imgList8.Images.Add(companyHomepage);
                        img = ConvertImage.Convert(imgList8.Images[0]);
                        break;

                    case "ContactID":
                        System.Drawing.Bitmap contactHomepage = OutlookAddInApp4LegalV._1._0._0.Properties.Resources.Contact;
                        ImageList imgList9 = new ImageList();
                        imgList9.Images.Add(contactHomepage);
                        img = ConvertImage.Convert(imgList9.Images[0]);
                        break;

                    case "ReminderID":
                        System.Drawing.Bitmap reminderHomepage = OutlookAddInApp4LegalV._1._0._0.Properties.Resources.Reminder;
                        ImageList imgList10 = new ImageList();
                        imgList10.Images.Add(reminderHomepage);
                        img = ConvertImage.Convert(imgList10.Images[0]);
                        break;

                    case "TimeLogID":
                        System.Drawing.Bitmap timeLogHomepage = OutlookAddInApp4LegalV._1._0._0.Properties.Resources.TimeLog;
                        ImageList imgList11 = new ImageList();
                        imgList11.Images.Add(timeLogHomepage);
                        img = ConvertImage.Convert(imgList11.Images[0]);
                        break;

                    case "SetupID":
                        System.Drawing.Bitmap settingHomepage = OutlookAddInApp4LegalV._1._0._0.Properties.Resources.Settings1;
                        ImageList imgList12 = new ImageList();
                        imgList12.Images.Add(settingHomepage);
                        img = ConvertImage.Convert(imgList12.Images[0]);
                        break;

                    case "updates":
                        System.Drawing.Bitmap updates = OutlookAddInApp4LegalV._1._0._0.Properties.Resources.CheckForUpdates;
                        ImageList imgList13 = new ImageList();
                        imgList13.Images.Add(updates);
                        img = ConvertImage.Convert(imgList13.Images[0]);
                        break;

                    case "LoginORLogoutID":
                        System.Drawing.Bitmap loginlogout = OutlookAddInApp4LegalV._1._0._0.Properties.Resources.lock_blue;
                        ImageList imgList14 = new ImageList();
                        imgList14.Images.Add(loginlogout);
                        img = ConvertImage.Convert(imgList14.Images[0]);
                        break;

                    case "Outlook_App4Legal_HelpID":
                        System.Drawing.Bitmap help = OutlookAddInApp4LegalV._1._0._0.Properties.Resources.About;
                        ImageList imgList15 = new ImageList();
                        imgList15.Images.Add(help);
                        img = ConvertImage.Convert(imgList15.Images[0]);
                        break;

                    case "Outlook_App4Legal_AboutID":
                        System.Drawing.Bitmap About = OutlookAddInApp4LegalV._1._0._0.Properties.Resources.About;
                        ImageList imgList16 = new ImageList();
                        imgList16.Images.Add(About);
                        img = ConvertImage.Convert(imgList16.Images[0]);
                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            return img;
        }

        /// <summary>
        /// Both branches return true, so every button built with GetEnabled is enabled whatever
        /// Stat holds.
        /// </summary>
        public static bool GetEnabled()
        {
            if (Stat == true)
            {
                return true;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Returns the sign-in button's caption from Stat alone: "Sign Out" when signed in, "Sign
        /// In" otherwise.
        /// </summary>
        public static string getLabel() //label:Connect/DisConnect button
        {
            CLogger.WriteLog(ELogLevel.INFO, "getLabel (ManagementRibbon class) - Begin");
            try
            {
                if (Stat == true)
                {
                    return "Sign Out";
                }
                return "Sign In";
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, $"getLabel (ManagementRibbon class) - Exception:{ex.Message}");
                // On failure the exception message itself becomes the caption.
                return ex.Message;
            }
        }
        /// <summary>
        /// Builds the legacy command-bar menu used on Office 2007: a top-level popup holding "Add
        /// New", "Log E-mail as" and "Quick Links" submenus plus Setup, update and About buttons.
        /// It fills the static button fields that ThisAddIn_Startup then attaches Click handlers
        /// to.
        /// </summary>
        public static void AddMenuBar()
        {
            try
            {
                // ActiveExplorer is used here, so this must run while an explorer window exists. A
                // null result surfaces as an exception in the catch below.
                menuBar = Globals.ThisAddIn.Application.ActiveExplorer().CommandBars.ActiveMenuBar;

                // Controls.Add takes Type, Id, Parameter, Before and Temporary. The top popup
                // passes Temporary false, so it persists between sessions. That is why startup
                // calls RemoveMenubar first, while the child controls pass true and are discarded
                // when Outlook closes.
                newMenuBar = (Office.CommandBarPopup)menuBar.Controls.Add(Office.MsoControlType.msoControlPopup, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, false);
                if (newMenuBar != null)
                {
                    newMenuBar.Caption = "App4Legal";
                    newMenuBar.Tag = menuTag;

                    //Add New Drop Down Menu
                    btnAddNew = (Office.CommandBarPopup)newMenuBar.Controls.Add(Office.MsoControlType.msoControlPopup, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 1, true);
                    // Before is 1, so "Add New" becomes the first entry of the popup.
                    btnAddNew.Caption = "Add New";
                    btnAddNew.Tag = "main2";

                    //Add New -> Company
                    btnCompanyForm = (Office.CommandBarButton)btnAddNew.Controls.Add(Office.MsoControlType.msoControlButton, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 1, true);
                    // Before is a 1-based position, and each later Add with a smaller or equal
                    // position pushes existing entries down.
                    btnCompanyForm.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
                    btnCompanyForm.Caption = "Company";
                    btnCompanyForm.Tag = "CompanyForm"; //A similar tag for click
                    btnCompanyForm.Enabled = GetEnabled();

                    //Add New -> Contact
                    btnContactForm = (Office.CommandBarButton)btnAddNew.Controls.Add(Office.MsoControlType.msoControlButton, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 2, true);
                    btnContactForm.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
                    btnContactForm.Caption = "Contact";
                    btnContactForm.Tag = "ContactForm"; //A similar tag for click
                    btnContactForm.Enabled = GetEnabled();

                    //Add New -> LegalMatter
                    btnAddNewLegal = (Office.CommandBarButton)btnAddNew.Controls.Add(Office.MsoControlType.msoControlButton, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 3, true);
                    btnAddNewLegal.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
                    btnAddNewLegal.Caption = "Legal Matter";
                    btnAddNewLegal.Tag = "addnew2"; //A similar tag for click
                    btnAddNewLegal.TooltipText = "Add Legal Matter";
                    btnAddNewLegal.Enabled = GetEnabled();

                    //Add New -> Contract
                    btnContractForm = (Office.CommandBarButton)btnAddNew.Controls.Add(Office.MsoControlType.msoControlButton, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 1, true);
                    // Contract is inserted at position 1 after Company (1), Contact (2) and Legal
                    // Matter (3) were added. The later inserts at 4 to 8 then land in front of
                    // Legal Matter. The final order is Contract, Company, Contact, Intellectual
                    // Property, Litigation Case, Hearing, Task, Meeting, Legal Matter.
                    btnContractForm.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
                    btnContractForm.Caption = "Contract";
                    btnContractForm.Tag = "ContractForm"; //A similar tag for click
                    btnContractForm.Enabled = GetEnabled();

                    //Add New -> Intellectual Property
                    btnAddIP = (Office.CommandBarButton)btnAddNew.Controls.Add(Office.MsoControlType.msoControlButton, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 4, true);
                    // This button and Meeting get no Tag. Their clicks are wired through the
                    // fields directly, not found by tag.
                    btnAddIP.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
                    btnAddIP.Caption = "Intellectual Property";
                    btnAddIP.TooltipText = "Add Intellectual Property";
                    btnAddIP.Enabled = GetEnabled();

                    //Add New -> Litigation Case
                    btnAddNewLitigation = (Office.CommandBarButton)btnAddNew.Controls.Add(Office.MsoControlType.msoControlButton, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 5, true);
                    btnAddNewLitigation.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
                    btnAddNewLitigation.Caption = "Litigation Case";
                    btnAddNewLitigation.Tag = "addnew1"; //A similar tag for click
                    btnAddNewLitigation.TooltipText = "Add Litigation Case";
                    btnAddNewLitigation.Enabled = GetEnabled();

                    //Add New -> Hearing
                    btnAddNewHearing = (Office.CommandBarButton)btnAddNew.Controls.Add(Office.MsoControlType.msoControlButton, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 6, true);
                    btnAddNewHearing.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
                    btnAddNewHearing.Caption = "Hearing";
                    btnAddNewHearing.Tag = "addnew3"; //A similar tag for click
                    btnAddNewHearing.TooltipText = "Add Hearing";
                    btnAddNewHearing.Enabled = GetEnabled();

                    //Add New -> Task
                    btnAddNewTask = (Office.CommandBarButton)btnAddNew.Controls.Add(Office.MsoControlType.msoControlButton, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 7, true);
                    btnAddNewTask.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
                    btnAddNewTask.Caption = "Task";
                    btnAddNewTask.Tag = "addnew4"; //A similar tag for click
                    btnAddNewTask.TooltipText = "Add Task";
                    btnAddNewTask.Enabled = GetEnabled();

                    //Add New -> Meeting
                    btnAddNewMeeting = (Office.CommandBarButton)btnAddNew.Controls.Add(Office.MsoControlType.msoControlButton, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 8, true);
                    btnAddNewMeeting.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
                    btnAddNewMeeting.Caption = "Meeting";
                    btnAddNewMeeting.TooltipText = "Add Meeting";
                    btnAddNewMeeting.Enabled = GetEnabled();

                    //Log Email As
                    btnLogAsEmail = (Office.CommandBarPopup)(newMenuBar.Controls.Add(Office.MsoControlType.msoControlPopup, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 2, true));
                    // "Log E-mail as" is inserted at position 2, after "Add New".
                    btnLogAsEmail.Caption = "Log E-mail as";
                    btnLogAsEmail.Tag = "LogAsEmail";

                    //Add E-mail As Case Note
                    btnLogEmailCaseNote = (Office.CommandBarButton)(btnLogAsEmail.Controls.Add(Office.MsoControlType.msoControlButton, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 1, true));
                    btnLogEmailCaseNote.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
                    btnLogEmailCaseNote.Caption = "Case Note";
                    btnLogEmailCaseNote.Tag = "main1"; //A similar tag for click
                    btnLogEmailCaseNote.Enabled = GetEnabled();

                    //Add Email As Case Note -> Litigation Case
                    btnLogAsEmailLitigationCase = (Office.CommandBarButton)(btnLogAsEmail.Controls.Add(Office.MsoControlType.msoControlButton, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 2, true));
                    btnLogAsEmailLitigationCase.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
                    btnLogAsEmailLitigationCase.Caption = "Litigation Case";
                    btnLogAsEmailLitigationCase.Tag = "LitigationCase"; //A similar tag for click
                    btnLogAsEmailLitigationCase.Enabled = GetEnabled();

                    //Add Email As Case Note -> Legal Matter
                    btnLogAsEmailLegalMatter = (Office.CommandBarButton)(btnLogAsEmail.Controls.Add(Office.MsoControlType.msoControlButton, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 3, true));
                    btnLogAsEmailLegalMatter.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
                    btnLogAsEmailLegalMatter.Caption = "Legal Matter";
                    btnLogAsEmailLegalMatter.Tag = "LegalMatter"; //A similar tag for click
                    btnLogAsEmailLegalMatter.Enabled = GetEnabled();

                    //Add Email As Case Note -> Contract
                    btnLogAsEmailContract = (Office.CommandBarButton)(btnLogAsEmail.Controls.Add(Office.MsoControlType.msoControlButton, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 3, true));
                    // Contract is also inserted at position 3, in front of Legal Matter, and
                    // Intellectual Property then goes to 4. The submenu ends up as Case Note,
                    // Litigation Case, Contract, Intellectual Property, Legal Matter.
                    btnLogAsEmailContract.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
                    btnLogAsEmailContract.Caption = "Contract";
                    btnLogAsEmailContract.Tag = "Contract"; //A similar tag for click
                    btnLogAsEmailContract.Enabled = GetEnabled();

                    //Add Email As Case Note -> Intellectual Property
                    btnLogAsEmailIntellectualProperty = (Office.CommandBarButton)(btnLogAsEmail.Controls.Add(Office.MsoControlType.msoControlButton, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 4, true));
                    btnLogAsEmailIntellectualProperty.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
                    btnLogAsEmailIntellectualProperty.Caption = "Intellectual Property";
                    btnLogAsEmailIntellectualProperty.Tag = "IntellectualProperty"; //A similar tag for click
                    btnLogAsEmailIntellectualProperty.Enabled = GetEnabled();

                    //Add Drop Down Quick Links
                    btnLinks = (Office.CommandBarPopup)(newMenuBar.Controls.Add(Office.MsoControlType.msoControlPopup, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 3, true));
                    // Quick Links sits at position 3. Its buttons never set Enabled, so they stay
                    // enabled by default, and their handlers do not check Stat.
                    btnLinks.Caption = "Quick Links";
                    btnLinks.Tag = "main3";

                    //btnLinks -> Dashboard
                    btnApp4LegalHomePage = (Office.CommandBarButton)(btnLinks.Controls.Add(Office.MsoControlType.msoControlButton, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 1, true));
                    btnApp4LegalHomePage.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
                    btnApp4LegalHomePage.Caption = "Dashboard";
                    btnApp4LegalHomePage.Tag = "links1";
                    btnApp4LegalHomePage.TooltipText = "Dashboard";

                    //btnLinks -> Companies
                    btnCompnay = (Office.CommandBarButton)(btnLinks.Controls.Add(Office.MsoControlType.msoControlButton, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 2, true));
                    btnCompnay.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
                    btnCompnay.Caption = "Companies";
                    btnCompnay.Tag = "links2";
                    btnCompnay.TooltipText = "Companies";

                    //btnLinks -> Contacts
                    btnContact = (Office.CommandBarButton)(btnLinks.Controls.Add(Office.MsoControlType.msoControlButton, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 3, true));
                    btnContact.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
                    btnContact.Caption = "Contacts";
                    btnContact.Tag = "links3";
                    btnContact.TooltipText = "Contacts";

                    //btnLinks -> Litigation Case
                    btnLitigationCaseLink = (Office.CommandBarButton)(btnLinks.Controls.Add(Office.MsoControlType.msoControlButton, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 4, true));
                    btnLitigationCaseLink.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
                    btnLitigationCaseLink.Caption = "Litigation Cases";
                    btnLitigationCaseLink.Tag = "links4";
                    btnLitigationCaseLink.TooltipText = "Litigation Cases";

                    //btnLinks -> Legal Matter
                    btnLegalMatterLink = (Office.CommandBarButton)(btnLinks.Controls.Add(Office.MsoControlType.msoControlButton, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 5, true));
                    btnLegalMatterLink.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
                    btnLegalMatterLink.Caption = "Legal Matters";
                    btnLegalMatterLink.Tag = "links5";
                    btnLegalMatterLink.TooltipText = "Legal Matters";

                    //btnLinks -> Intellectual Property
                    btnIPLink = (Office.CommandBarButton)(btnLinks.Controls.Add(Office.MsoControlType.msoControlButton, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 6, true));
                    btnIPLink.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
                    btnIPLink.Caption = "Intellectual Property";
                    btnIPLink.Tag = "links6";
                    btnIPLink.TooltipText = "Intellectual Property";

                    //btnLinks -> Task
                    btnTaskLink = (Office.CommandBarButton)(btnLinks.Controls.Add(Office.MsoControlType.msoControlButton, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 7, true));
                    btnTaskLink.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
                    btnTaskLink.Caption = "My Tasks";
                    btnTaskLink.Tag = "links7";
                    btnTaskLink.TooltipText = "My Tasks";

                    //btnLinks -> Reminder
                    btnReminder = (Office.CommandBarButton)(btnLinks.Controls.Add(Office.MsoControlType.msoControlButton, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 8, true));
                    btnReminder.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
                    btnReminder.Caption = "Reminder";
                    btnReminder.Tag = "links8";
                    btnReminder.TooltipText = "Reminder";

                    //Setup Form
                    btnSetup = (Office.CommandBarButton)(newMenuBar.Controls.Add(Office.MsoControlType.msoControlButton, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 4, true));
                    // Setup, Check for Updates and About OTA take positions 4, 5 and 6 of the top
                    // popup.
                    btnSetup.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
                    btnSetup.Caption = "Setup";
                    btnSetup.Tag = "main4";

                    //Check for Updates
                    btncheckupdates = (Office.CommandBarButton)(newMenuBar.Controls.Add(Office.MsoControlType.msoControlButton, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 5, true));
                    btncheckupdates.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
                    btncheckupdates.Caption = "Check for Updates";
                    btncheckupdates.Tag = "updates";

                    //About
                    btnAboutOTA = (Office.CommandBarButton)(newMenuBar.Controls.Add(Office.MsoControlType.msoControlButton, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, 6, true));
                    btnAboutOTA.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
                    btnAboutOTA.Caption = "About OTA";
                    btnAboutOTA.TooltipText = "About OTA";

                    // Only after every child exists is the finished popup made visible.
                    newMenuBar.Visible = true;
                }
            }
            catch (Exception ex)
            {
                // A failure part way leaves the buttons created so far in place. Fields for later
                // buttons stay null.
                MessageBox.Show("Error: " + ex.Message.ToString(), "Error Message Box", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

        }

        /// <summary>
        /// Runs on Outlook's UI thread when VSTO raises Startup. It attaches the event handlers,
        /// builds the 2007 menu when needed, and moves file and network work to a BackgroundWorker
        /// so that Outlook is not blocked.
        /// </summary>
        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            try
            {
                // Creating the handle here binds the control to the startup thread, which is
                // Outlook's UI thread. Invoke or BeginInvoke calls made through
                // HttpUpdate.UiThread from worker threads then run on that thread.
                HttpUpdate.UiThread = new Control();
                HttpUpdate.UiThread.CreateControl();
                currentExplorer = this.Application.ActiveExplorer();
                // Each selection change starts the one-second debounced work in
                // ThisApplication_SelectionChange.
                currentExplorer.SelectionChange += ThisApplication_SelectionChange;
                // Outgoing mails are checked against the automation rules just before they are
                // sent.
                this.Application.ItemSend += Application_ItemSend;
                // Mails arriving in the default Inbox are checked against the same rules.
                inboxItems = this.Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox).Items;
                inboxItems.ItemAdd += items_ItemAdd;
                this.Application.ItemContextMenuDisplay += Application_ItemContextMenuDisplay;
                // Office 2007 gets the command-bar menu. Other versions rely only on the ribbon
                // from CreateRibbonExtensibilityObject.
                if (helpers.GetOfficeVersion() == "2007")
                {
                    // The leftover popup is removed first so that AddMenuBar adds exactly one.
                    // Handlers can be attached only after AddMenuBar has filled the button fields.
                    RemoveMenubar();
                    AddMenuBar();
                    btnCompanyForm.Click += btnCompanyForm_Click;
                    btnContactForm.Click += btnContactForm_Click;
                    btnAddNewLegal.Click += btnAddNewLegal_Click;
                    btnContractForm.Click += btnContractForm_Click;
                    btnAddIP.Click += btnAddIP_Click;
                    btnAddNewLitigation.Click += btnAddNewLitigation_Click;
                    btnAddNewHearing.Click += btnAddNewHearing_Click;
                    btnAddNewTask.Click += btnAddNewTask_Click;
                    btnAddNewMeeting.Click += btnAddNewMeeting_Click;
                    btnLogEmailCaseNote.Click += btnEamilAsCaseNote_Click;
                    btnLogAsEmailLitigationCase.Click += btnLogAsEmailLitigationCase_Click;
                    btnLogAsEmailLegalMatter.Click += btnLogAsEmailLegalMatter_Click;
                    btnLogAsEmailContract.Click += btnLogAsEmailContract_Click;
                    btnLogAsEmailIntellectualProperty.Click += btnLogAsEmailIntellectualProperty_Click;
                    btnApp4LegalHomePage.Click += btnApp4LegalHomePage_Click;
                    btnCompnay.Click += btnCompnay_Click;
                    btnContact.Click += btnContact_Click;
                    btnLitigationCaseLink.Click += btnLitigationCaseLink_Click;
                    btnLegalMatterLink.Click += btnLegalMatterLink_Click;
                    btnIPLink.Click += btnIPLink_Click;
                    btnTaskLink.Click += btnTaskLink_Click;
                    btnReminder.Click += btnReminder_Click;
                    btnSetup.Click += btnSetup_Click;
                    btncheckupdates.Click += btnUpdates_Click;
                    btnAboutOTA.Click += btnAboutOTA_Click;
                }
                // Any exception earlier in this block falls into the empty catch below, and this
                // worker is then never started.
                BackgroundWorker startupWorker = new BackgroundWorker();
                startupWorker.DoWork += lp;
                if (!startupWorker.IsBusy)
                    startupWorker.RunWorkerAsync();
            }
            catch(Exception ex)
            {
            }

        }

        /// <summary>
        /// Startup work off the UI thread; a restored sign-in then gets the licence and server
        /// version checks that a fresh sign-in gets.
        /// </summary>
        private void lp(object sender, DoWorkEventArgs e)
        {
            // ThisAddInStartup has to run first because it is what sets Stat through
            // CheckLoginStatus.
            ThisAddInStartup();
            if (Stat)
            {
                Helpers.checkLicenceRequest(true);
                Helpers.CheckWebIsNewerVersion();
            }
            // Makes Office query the ribbon callbacks again, so labels and states such as getLabel
            // reflect the Stat value found at startup.
            r?.Invalidate();
        }

        /// <summary>
        /// Runs before the item leaves the Outbox. Cancel is never set, so rule processing never
        /// stops a send.
        /// </summary>
        private void Application_ItemSend(Object Item, ref bool Cancel)
        {
            validateAutomatedRules(Item, true);
        }

        /// <summary>
        /// Also raised for items that are not mails. validateAutomatedRules ignores those.
        /// </summary>
        private void items_ItemAdd(object Item)
        {
            validateAutomatedRules(Item, false);
        }

        /// <summary>
        /// Checks one item against every rule stored as JSON in the settings file's "rules" node.
        /// For each rule that matches, it creates a record from the mail's subject and body.
        /// Several matching rules create several records, and a rule with an unknown moduleType
        /// does nothing.
        /// </summary>
        private void validateAutomatedRules(Object Item, Boolean isReply = false)
        {
            Helpers helpers = new Helpers();
            // A null result or the JSON literal null deserialises to a null list.
            // temporaryRule?.Count is then null, the comparison i < null is false, and no rule
            // runs.
            string rules = XMLParser.ReadTextNode(pathXMLSettingsApp, "rules", false);
            List<AutomationRule> temporaryRule = Newtonsoft.Json.JsonConvert.DeserializeObject<List<AutomationRule>>(rules);
            List<AutomationRule> AppliedRules = new List<AutomationRule>();
            for (int i = 0; i < temporaryRule?.Count; i++)
            {
                AppliedRules.Add(new AutomationRule()
                {
                    guid = temporaryRule[i].guid,
                    moduleType = temporaryRule[i].moduleType,
                    ruleNumber = "1",
                    sender = temporaryRule[i].sender,
                    recipients = temporaryRule[i].recipients,
                    subject = temporaryRule[i].subject,
                    body = temporaryRule[i].body,
                    showSender = temporaryRule[i].showSender,
                    showRecipients = temporaryRule[i].showRecipients,
                    showSubject = temporaryRule[i].showSubject,
                    practiceArea = temporaryRule[i].practiceArea,
                    assignedTeam = temporaryRule[i].assignedTeam,
                    assignee = temporaryRule[i].assignee,
                });

                // Items that are not mails (meeting requests, reports) come through as null and
                // are skipped below.
                Outlook.MailItem mailItem = Item as Outlook.MailItem;
                if (mailItem != null)
                {
                    var chkSenderNameFlag = false;
                    var chkReceipientsFlag = false;
                    var chkSubjectFlag = false;

                    var chkCheckSenderNameShow = false;
                    var chkCheckRecipientsShow = false;
                    var chkCheckSubjectShow = false;

                    // The Recipients collection is read once per rule, but only walked when the
                    // rule's recipient check is active.
                    Outlook.Recipients mailRecipients = mailItem.Recipients;
                    string itemRecipients = string.Empty;

                    // The ternary turns "at least one sender entry" into a non-empty string, so
                    // the check is active only for a non-empty sender list with showSender true.
                    // For example, sender ["team"] with showSender true turns the check on.
                    if (!string.IsNullOrEmpty(temporaryRule[i]?.sender?.Length > 0 ? temporaryRule[i]?.sender.ToString() : null) && temporaryRule[i]?.showSender == true)
                    {
                        chkCheckSenderNameShow = true;
                        for (int k = 0; k < temporaryRule[i]?.sender.Length; k++)
                        {
                            // Matching is a case-insensitive substring test on the sender's SMTP
                            // address, and any one entry is enough. The entry "team" matches any
                            // address containing "Team" or "team". A null address makes ?. yield
                            // null, and the comparison with true is false.
                            if (!string.IsNullOrEmpty(temporaryRule[i].sender[k]) && helpers.GetSenderSMTPAddress(mailItem)?.ToLower().Contains(temporaryRule[i].sender[k].ToLower()) == true)
                            {
                                chkSenderNameFlag = true;
                            }
                        }
                    }
                    // Every recipient is compared with every entry. One hit on any recipient sets
                    // the flag.
                    if (!string.IsNullOrEmpty(temporaryRule[i]?.recipients?.Length > 0 ? temporaryRule[i]?.recipients.ToString() : null) && temporaryRule[i]?.showRecipients == true)
                    {
                        chkCheckRecipientsShow = true;

                        foreach (Outlook.Recipient recipient in mailRecipients)
                        {
                            Outlook.PropertyAccessor accesor = recipient.PropertyAccessor;
                            // The SMTP address is read through PropertyAccessor using the
                            // Helpers.PR_SMTP_ADDRESS tag rather than recipient.Address.
                            string recipientAddress = accesor.GetProperty(Helpers.PR_SMTP_ADDRESS).ToString();
                            for (int k = 0; k < temporaryRule[i]?.recipients.Length; k++)
                            {
                                if (!string.IsNullOrEmpty(temporaryRule[i].recipients[k]) && recipientAddress.ToLower().Contains(temporaryRule[i].recipients[k].ToLower()))
                                {
                                    chkReceipientsFlag = true;
                                }
                            }
                        }
                    }


                    // Subject entries match as case-insensitive substrings of the mail subject, in
                    // the same way as the sender entries.
                    if (!string.IsNullOrEmpty(temporaryRule[i]?.subject?.Length > 0 ? temporaryRule[i]?.subject.ToString() : null) && temporaryRule[i]?.showSubject == true)
                    {
                        chkCheckSubjectShow = true;
                        for (int l = 0; l < temporaryRule[i].subject.Length; l++)
                        {
                            if (!string.IsNullOrEmpty(temporaryRule[i].subject[l]) && mailItem.Subject.ToLower().Contains(temporaryRule[i].subject[l].ToLower()))
                            {
                                chkSubjectFlag = true;
                            }
                        }
                    }

                    // A sender match is required. Recipients and subject constrain only when their
                    // checks are active. With showSender matching, showRecipients off and
                    // showSubject on but unmatched, no record is made, and a rule with showSender
                    // false never fires.
                    if ((chkCheckSenderNameShow && chkSenderNameFlag) && ((chkCheckRecipientsShow && chkReceipientsFlag) || (!chkCheckRecipientsShow)) && ((chkCheckSubjectShow && chkSubjectFlag) || (!chkCheckSubjectShow)))
                    {
                        // Only "contract", "litigation" and "corporate" produce records. Any other
                        // moduleType is matched and then ignored.
                        switch (temporaryRule[i].moduleType)
                        {
                            case "contract":
                                var contractClass = new ContractClass();
                                // assignedTeam is JSON whose "value" object carries the team "id".
                                // A missing team gives an empty id rather than null.
                                contractClass.assigned_team_id = temporaryRule[i].assignedTeam != null ? (string)temporaryRule[i].assignedTeam["value"]?["id"] : "";
                                contractClass.name = mailItem.Subject;
                                contractClass.type_id = temporaryRule[i].contractType;
                                contractClass.description = mailItem.Body;
                                contractClass.requester_id = "";
                                // Priority, status and status id are fixed for contracts made by
                                // rules, while type and requester come from the rule.
                                contractClass.priority = "medium";
                                contractClass.status = "Active";
                                contractClass.status_id = "1";
                                contractClass.assignee_id = temporaryRule[i].assignee != null ? (string)temporaryRule[i].assignee?["id"] : "";
                                contractClass.requester = temporaryRule[i].requester;
                                // The mail is passed along with the contract data, so NewContract
                                // has the mail item as well as its fields.
                                NewContract Contract = new NewContract(contractClass, mailItem);
                                Contract.CreateNewContract();
                                break;
                            case "litigation":
                                // Fetches the server's default values for a new litigation case.
                                // The path is appended straight onto the stored base URL, so that
                                // URL is expected to end with a slash.
                                var case_details1 = Web.sendRequestToGETtData((XMLParser.ReadTextNode(pathConfigFile, "App4LegalURL", false)) + "modules/api/cases/add_litigation");
                                JObject parsedText1 = Newtonsoft.Json.Linq.JObject.Parse(case_details1);
                                // Used when the server returns no provider_group_id. For example,
                                // an empty default leaves "1".
                                string provider_group_id1 = "1";
                                if (!string.IsNullOrEmpty((string)parsedText1["success"]?["data"]?["default_values"]?["provider_group_id"]))
                                {
                                    provider_group_id1 = (string)parsedText1["success"]?["data"]?["default_values"]?["provider_group_id"];
                                }

                                MatterClass matter = new MatterClass();
                                matter.subject = mailItem.Subject;
                                matter.description = mailItem.Body;
                                // A rule's practiceArea takes precedence. Only when it is null
                                // does the server's default case_type_id apply.
                                matter.case_type_id = temporaryRule[i].practiceArea ?? (string)parsedText1["success"]?["data"]?["default_values"]?["case_type_id"];
                                // The arrival date is today in local time, written as
                                // year-month-day, such as 2024-03-07.
                                matter.caseArrivalDate = DateTime.Now.ToString("yyyy-MM-dd");
                                matter.externalizeLawyers = "no";
                                matter.assignedTo = temporaryRule[i].assignee != null ? (string)temporaryRule[i].assignee?["id"] : "";
                                // A rule's team id overrides the server's provider group. Without
                                // a team, the server default or "1" is used.
                                matter.provider_group_id = temporaryRule[i].assignedTeam != null ? (string)temporaryRule[i].assignedTeam["value"]?["id"] : provider_group_id1;
                                LitigationMatter litigationmatter = new LitigationMatter(matter, mailItem);
                                litigationmatter.CreateNewMatter();
                                break;
                            case "corporate":
                                // Same flow as the litigation case, but it reads the defaults of
                                // the legal-matter form and hands off to CorporateMatter.
                                var case_details2 = Web.sendRequestToGETtData((XMLParser.ReadTextNode(pathConfigFile, "App4LegalURL", false)) + "modules/api/cases/add_legal_matter");
                                JObject parsedText2 = Newtonsoft.Json.Linq.JObject.Parse(case_details2);
                                string provider_group_id2 = "1";
                                if (!string.IsNullOrEmpty((string)parsedText2["success"]?["data"]?["default_values"]?["provider_group_id"]))
                                {
                                    provider_group_id2 = (string)parsedText2["success"]?["data"]?["default_values"]?["provider_group_id"];
                                }

                                MatterClass matter2 = new MatterClass();
                                matter2.subject = mailItem.Subject;
                                matter2.description = mailItem.Body;
                                matter2.case_type_id = temporaryRule[i].practiceArea ?? (string)parsedText2["success"]?["data"]?["default_values"]?["case_type_id"];
                                matter2.caseArrivalDate = DateTime.Now.ToString("yyyy-MM-dd");
                                matter2.externalizeLawyers = "no";
                                matter2.assignedTo = temporaryRule[i].assignee != null ? (string)temporaryRule[i].assignee?["id"] : "";
                                matter2.provider_group_id = temporaryRule[i].assignedTeam != null ? (string)temporaryRule[i].assignedTeam["value"]?["id"] : provider_group_id2;
                                CorporateMatter corporatematter = new CorporateMatter(matter2, mailItem);
                                corporatematter.CreateNewMatter();
                                break;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Debounces selection changes. Each event creates its own worker and a one-second timer,
        /// and when the timer fires the worker updates the selected and prior entry IDs. It may
        /// remove the task pane and then tell a pane that is still open about the new selection.
        /// </summary>
        private void ThisApplication_SelectionChange()
        {
            try
            {
                CLogger.WriteLog(ELogLevel.INFO, $"Start - ThisApplication_SelectionChange . ");
                // t is captured by the lambda as a variable, not a value. The reassignment below
                // is therefore what t.Stop() stops, and this first Timer is never started.
                BackgroundWorker BkWorker = new BackgroundWorker();
                System.Timers.Timer t = new System.Timers.Timer();
                BkWorker.DoWork += new DoWorkEventHandler(delegate (object s, DoWorkEventArgs o)
                {
                    // Stopping the timer first makes it fire once. Otherwise its default AutoReset
                    // would run the worker again every second.
                    t.Stop();
                    int selectionCount = 0;
                    // A selection of more than ten items, or of none, leaves selectionCount at 0
                    // and both IDs unchanged, so neither pane removal by ID change nor a pane
                    // update follows.
                    if (currentExplorer != null && currentExplorer?.Selection != null)
                    {
                        if (currentExplorer.Selection.Count > 0)
                        {
                            if (currentExplorer.Selection.Count <= 10)
                            {
                                if (currentExplorer.Selection.Count == 1)
                                {
                                    // Outlook Selection is 1-based, so index 1 is the only
                                    // selected item. A single item that is not a mail leaves the
                                    // IDs and selectionCount untouched.
                                    object SelObject = currentExplorer.Selection[1];
                                    if (SelObject is Outlook.MailItem)
                                    {
                                        selectionCount = currentExplorer.Selection.Count;
                                        Outlook.MailItem selectedMailItem = SelObject as Outlook.MailItem;
                                        // The IDs shift by one. After this, selectedEmailEntryId
                                        // holds the newly selected mail and priorEmailEntryId
                                        // holds the one selected before it.
                                        priorEmailEntryId = selectedEmailEntryId;
                                        selectedEmailEntryId = selectedMailItem?.EntryID;
                                    }
                                }
                                else
                                {
                                    // With 2 to 10 items, the last one tracks the selection. For
                                    // example, with three mails selected, Selection[3] supplies
                                    // the new ID.
                                    object SelObject = currentExplorer.Selection[currentExplorer.Selection.Count];
                                    selectionCount = currentExplorer.Selection.Count;
                                    // If that last item is not a mail, as is taken null, so
                                    // selectedEmailEntryId becomes null while selectionCount stays
                                    // above zero.
                                    Outlook.MailItem selectedMailItem = SelObject as Outlook.MailItem;
                                    priorEmailEntryId = selectedEmailEntryId;
                                    selectedEmailEntryId = selectedMailItem?.EntryID;
                                }
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(lastPageVisited))
                    {
                        // The task pane is dropped only after some page has been visited and the
                        // selection moved to a different item. The very first tracked selection
                        // leaves priorEmailEntryId null, so the pane stays.
                        if (selectedEmailEntryId != priorEmailEntryId && priorEmailEntryId != null)
                        {
                            //Remove the Flyout on every email change irespective of the page
                            if (ManagementRibbon.myCustomTaskPane != null)
                            {
                                // Removing the pane from the add-in's collection and clearing the
                                // static reference lets ManagementRibbon create a fresh pane next
                                // time.
                                Globals.ThisAddIn.CustomTaskPanes.Remove(ManagementRibbon.myCustomTaskPane);
                                ManagementRibbon.myCustomTaskPane = null;
                            }
                            else
                            {
                            }
                        }
                        else
                        {
                        }
                    }

                    // The pane that stays is told about the new selection on its own thread.
                    if (ManagementRibbon.myCustomTaskPane != null && selectionCount > 0)
                    {
                        ManagementRibbon.myCustomTaskPane.Control.BeginInvoke((Action)(() =>
                        {
                            // A count of one goes to the single-mail trigger and a count of two to
                            // ten goes to the multi-mail trigger, after the loader is started.
                            Forms.MyUserControl.startLoaderBackEnd();
                            if (selectionCount == 1)
                                Forms.MyUserControl.handleEmailItemSelectionChangeBackEndTrigger();
                            else
                                Forms.MyUserControl.handleMultiEmailItemSelectionChangeBackEndTrigger();
                        }));
                    }
                });

                // This one-second timer is the one that actually runs. Its Elapsed event is raised
                // on a thread-pool thread, not the UI thread.
                t = new System.Timers.Timer(1000);

                // The IsBusy guard keeps a second Elapsed from starting this worker again while it
                // runs.
                t.Elapsed += new System.Timers.ElapsedEventHandler(delegate (object s, System.Timers.ElapsedEventArgs o)
                {
                    if (!BkWorker.IsBusy)
                        BkWorker.RunWorkerAsync();
                });
                // Rapid changes each start their own timer, so every change is handled once, about
                // a second after it happens.
                t.Start();

            }
            catch (Exception ex)
            {
                // Only failures while setting up the timer reach this log. Exceptions inside
                // DoWork are caught by BackgroundWorker itself.
                CLogger.WriteLog(ELogLevel.ERROR, $"ERROR - ThisApplication_SelectionChange . {ex.Message.ToString()}");
            }
        }

        /// <summary>
        /// Writes the first selected mail's conversation to debug output: the row count of the
        /// conversation table, then a depth-first walk from each root item. Any failure, including
        /// an empty selection, is swallowed.
        /// </summary>
        private void DemoConversation()
        {
            try
            {
                object obj = Application.ActiveExplorer().Selection[1];
                if (obj is Outlook.MailItem)
                {
                    Outlook.MailItem mail = obj as Outlook.MailItem;
                    Outlook.Folder parentFolder = mail.Parent as Outlook.Folder;
                    Outlook.Store objStore = parentFolder.Store;
                    // Conversation APIs are used only when the mail's store has conversations
                    // enabled. Otherwise nothing is written.
                    if (objStore.IsConversationEnabled)
                    {
                        Outlook.Conversation conv = mail.GetConversation();

                        if (conv != null)
                        {
                            Outlook.Table conversationTable = conv.GetTable();
                            System.Diagnostics.Debug.WriteLine("Conversation Items Count: " + conversationTable.GetRowCount().ToString());
                            System.Diagnostics.Debug.WriteLine("Conversation Items from Table:");
                            // GetNextRow advances the table until EndOfTable, so the table is read
                            // once, from start to end.
                            while (!conversationTable.EndOfTable)
                            {
                                Outlook.Row convRow = conversationTable.GetNextRow();
                                string rowText = convRow["Subject"] + " Modified: " + convRow["LastModificationTime"];
                            }
                            // Root items are the heads of the conversation tree.
                            // EnumerateConversation then walks the children under each one.
                            Outlook.SimpleItems sItems = conv.GetRootItems();
                            foreach (object item in sItems)
                            {
                                if (item is Outlook.MailItem)
                                {
                                    Outlook.MailItem mailItem = item as Outlook.MailItem;
                                    Outlook.Folder folder = mailItem.Parent as Outlook.Folder;
                                    string temp = mailItem.Subject + " in folder " + folder.Name;

                                    System.Diagnostics.Debug.WriteLine(mailItem.Body);
                                }
                                EnumerateConversation(item, conv);
                            }
                        }
                    }
                }
            }
            catch { }

        }
        /// <summary>
        /// Recursive depth-first walk. For each child that is a mail, it writes the RTF body,
        /// subject, folder and body to debug output, then descends into that child's own children.
        /// Deep conversations give equally deep recursion.
        /// </summary>
        private void EnumerateConversation(object item, Outlook.Conversation conversation)
        {
            Outlook.SimpleItems Items = conversation.GetChildren(item);
            if (Items.Count > 0)
            {
                System.Diagnostics.Debug.WriteLine("-------------" + Items.Count.ToString() + "-----------");

                foreach (object childItem in Items)
                {
                    System.Diagnostics.Debug.WriteLine("-------------Body-----------");
                    System.Diagnostics.Debug.WriteLine("-------------Body-----------");
                    System.Diagnostics.Debug.WriteLine("-------------foreach-----------");
                    if (childItem is Outlook.MailItem)
                    {
                        Outlook.MailItem mailitem = childItem as Outlook.MailItem;
                        // RTFBody comes back as a byte array. Decoding it as ASCII turns any byte
                        // above 127 into '?'.
                        byte[] stuff = mailitem.RTFBody as byte[];
                        System.Text.Encoding enc = new System.Text.ASCIIEncoding();
                        string converted = enc.GetString(stuff);
                        System.Diagnostics.Debug.WriteLine(converted);
                        string entryId = mailitem.EntryID;
                        // Entry IDs are hex strings, which is the format GetMessageFromHexId
                        // expects.
                        GetMessageFromHexId(entryId);
                        string messageId = getMessageIdnew(mailitem);
                        Outlook.Folder folder = mailitem.Parent as Outlook.Folder;
                        string temp = mailitem.Subject + " in folder " + folder.Name;
                        System.Diagnostics.Debug.WriteLine(temp);

                        // Taking WordEditor from the inspector gives the Word document behind the
                        // mail body, where bookmarks can be checked.
                        Outlook.Inspector insp = mailitem.GetInspector;

                        Word.Document wordDoc = (Word.Document)insp.WordEditor;

                        if (wordDoc.Bookmarks.Exists("_MailOriginal"))
                        {

                            System.Diagnostics.Debug.WriteLine(mailitem.Body);
                        }
                        System.Diagnostics.Debug.WriteLine(mailitem.Body);

                    }
                    EnumerateConversation(childItem, conversation);

                }
            }
        }
        /// <summary>
        /// Converts a hex entry ID to bytes, then encodes them as base64url, as an ASP.NET URL
        /// token and as standard base64. An odd-length ID throws from HexToByteArray.
        /// </summary>
        public static void GetMessageFromHexId(string hexId)
        {
            string encodedId = Microsoft.IdentityModel.Tokens.Base64UrlEncoder.Encode(HexToByteArray(hexId));
            byte[] b = HexToByteArray(hexId);
            string urltoken = HttpServerUtility.UrlTokenEncode(b);
            string base64 = Convert.ToBase64String(b, 0, b.Length);

        }
        /// <summary>
        /// Turns each pair of hex digits into one byte, high digit first. For example, "1F" gives 1
        /// × 16 + 15 = 31. An odd length throws before any work is done, and an empty string gives
        /// an empty array.
        /// </summary>
        public static byte[] HexToByteArray(string hex)
        {
            if (hex.Length % 2 == 1)
                throw new Exception("The binary key cannot have an odd number of digits");

            byte[] arr = new byte[hex.Length >> 1];

            for (int i = 0; i < hex.Length >> 1; ++i)
            {
                // i << 1 is 2i, the index of the pair's first digit. Byte 0 uses characters 0 and
                // 1, and byte 1 uses characters 2 and 3.
                arr[i] = (byte)((GetHexVal(hex[i << 1]) << 4) + (GetHexVal(hex[(i << 1) + 1])));
            }

            return arr;
        }
        /// <summary>
        /// Works on character codes. Digits (below 58) subtract 48, upper case (below 97) subtracts
        /// 55, and lower case subtracts 87. So '7' → 7, 'A' → 10 and 'a' → 10. Other characters are
        /// not rejected; 'g' gives 16.
        /// </summary>
        public static int GetHexVal(char hex)
        {
            int val = (int)hex;
            return val - (val < 58 ? 48 : (val < 97 ? 55 : 87));
        }

        /// <summary>
        /// Reads a MAPI property by its proptag URL through PropertyAccessor and casts it to
        /// string.
        /// </summary>
        public static string getMessageIdnew(Outlook.MailItem mailItem)
        {
            // get messageID value

            Outlook.PropertyAccessor pa = mailItem.PropertyAccessor;
            return (string)pa.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x1035001F");
        }
        /// <summary>
        /// Starts an Outlook application object from a CLSID and looks in its default Inbox for a
        /// mail whose property, the same one getMessageIdnew reads, equals the given ID. The
        /// subject, or a not-found message, goes to the console.
        /// </summary>
        private static void GetItemfromMessageId(string _messageId)
        {
            Outlook.Application appOutlook = (Outlook.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
            Outlook.NameSpace mApiNameSpace = appOutlook.GetNamespace("MAPI");
            Outlook.MAPIFolder mFolder = mApiNameSpace.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox);
            Console.Write(mFolder.Name);
            Outlook.Items mItems = mFolder.Items;
            string filter1 = AddDoubleQuotes("http://schemas.microsoft.com/mapi/proptag/0x1035001F");
            // Single quotes are doubled before wrapping, and then angle brackets are stripped. For
            // example, <id'1> becomes 'id''1'.
            string filter2 = AddSingleQuote(_messageId?.Replace("'", "''"));
            filter2 = filter2.Replace("<", "").Replace(">", "");
            // The @SQL= prefix makes Find treat the string as a DASL query. Find returns the first
            // match, or null when nothing matches.
            string filter = "@SQL=" + filter1 + "=" + filter2;
            Outlook.MailItem mail = (Outlook.MailItem)mItems.Find(filter);
            if (mail != null)
            {
                Console.WriteLine(mail.Subject);

            }
            else
                Console.Write("Didn't find the email");
            Console.ReadKey();
        }
        private static string AddDoubleQuotes(string queryString)
        {
            StringBuilder _sb = new StringBuilder();
            _sb.Append("\"");
            _sb.Append(queryString);
            _sb.Append("\"");
            return _sb.ToString();
        }
        private static string AddSingleQuote(string queryString)
        {
            StringBuilder _sb = new StringBuilder();
            _sb.Append("'");
            _sb.Append(queryString);
            _sb.Append("'");
            return _sb.ToString();
        }
        // Its own method, so that a runtime without ClickOnce fails inside the caller's try.
        private static bool IsFirstDeploymentRun()
        {
            // IsFirstRun is true only on the first run after this deployment was installed or
            // updated. CurrentDeployment throws when the add-in was not deployed by ClickOnce.
            return System.Deployment.Application.ApplicationDeployment.CurrentDeployment.IsFirstRun;
        }

        /// <summary>
        /// Runs on the startup BackgroundWorker. It derives userPath, rebuilds every static path
        /// under it, creates missing folders and XML files in an order where the config exists
        /// before the logger and the login check, restores the sign-in, and arms the update timer.
        /// OTAStatus in the config reads "0" until the whole sequence completes.
        /// </summary>
        public void ThisAddInStartup()
        {
            try
            {
                // For a newly created config file, this protocol is written in through
                // CreateXMLConfig.
                string protocol = "http://";
                m_Application = this.Application;

                try
                {
                    String AssemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    String[] segments = AssemblyPath.Split('\\', '/');

                    userPath = segments[0];

                    for (int i = 1; i < segments.Length - 1; i++)
                    {
                        userPath = userPath + "\\" + segments[i];
                        if (segments[i].Equals("assembly"))
                        {
                            break;
                        }
                    }

                    // From here on, every file and folder lives under userPath.
                    pathConfigFile = userPath + "\\Outlook_To_App4Legal\\Config.xml";
                    pathTemporaryDirectory = userPath + "\\Outlook_To_App4Legal\\AttachmentsTemporaryDirectory";
                    pathXMLFile = userPath + "\\Outlook_To_App4Legal\\HashKey.xml";
                    pathXMLCredentals = userPath + "\\Outlook_To_App4Legal\\Credentails.xml";
                    pathXMLSettingsApp = userPath + "\\Outlook_To_App4Legal\\app4legal_settings_app.xml";
                    inline = userPath + "\\Outlook_To_App4Legal\\inline\\";
                    OutlookVerPath = userPath + "\\Outlook_To_App4Legal\\OutlookVersion.xml";
                    Versions = userPath + "\\Outlook_To_App4Legal\\Versions.xml";
                    langpath = userPath + "\\Outlook_To_App4Legal\\languages\\";
                    temporary = userPath + "\\Outlook_To_App4Legal\\temp";
                    WebResourcePath = userPath + "\\Outlook_To_App4Legal\\webresources";
                    pathLogFile = userPath + "\\Outlook_To_App4Legal\\Logger\\loger.log";
                    logFolderpath = userPath + "\\Outlook_To_App4Legal\\Logger\\";
                    selectedEmailsTempPath = userPath + "\\Outlook_To_App4Legal\\selectedEmailsTemporaryDirectory\\";
                    DebuggerFolderPath = userPath + "\\Outlook_To_App4Legal\\debugger\\";

                    update = "no";
                    size = "500KB";
                   
                }
                catch (Exception exc)
                {
                    // If the path derivation throws, only temporary is reset. The other paths keep
                    // their earlier values.
                    update = "no";
                    size = "500KB";
                    temporary = @"C:\Outlook_To_App4Legal\temp";
                }

                try
                {
                    // On the first run of an installed or updated deployment, web resources and
                    // language files are refreshed. Any failure here, including a non-ClickOnce
                    // runtime, is ignored and startup continues.
                    if (IsFirstDeploymentRun())
                    {
                        Helpers.UpdateWebResourceDirectory();
                        Helpers.UpdateLangResourcesAtFirstRun();
                    }
                }
                catch (Exception exc)
                {
                }

                // create outlook version.xml
                if (!File.Exists(OutlookVerPath))
                {
                    // A missing OutlookVersion file is created, and the web resource folder is
                    // refreshed with it.
                    XMLParser.CreateXMLOutlookVersion();
                    Helpers.UpdateWebResourceDirectory();
                }

                // create Versions.xml
                if (!File.Exists(Versions))
                {
                    XMLParser.CreateXMLVersions();
                }

                // Create Languages folder
                if (!Directory.Exists(langpath))
                {
                    // The four language files are written from embedded resources only when the
                    // folder is missing. An existing folder is left as it is here.
                    Directory.CreateDirectory(langpath);
                    File.WriteAllText(langpath + "English.resx", OutlookAddInApp4LegalV._1._0._0.Properties.Resources.English);
                    File.WriteAllText(langpath + "Arabic.resx", OutlookAddInApp4LegalV._1._0._0.Properties.Resources.Arabic);
                    File.WriteAllText(langpath + "French.resx", OutlookAddInApp4LegalV._1._0._0.Properties.Resources.French);
                    File.WriteAllText(langpath + "Spanish.resx", OutlookAddInApp4LegalV._1._0._0.Properties.Resources.Spanish);
                }

                /*add folder webresource if first time*/
                if (!Directory.Exists(WebResourcePath))
                {
                    Helpers.CopyAndExtractWebResourseFolder();
                }

                if (!Directory.Exists(temporary))
                {
                    // Created whether or not the rest of the configuration exists.
                    Directory.CreateDirectory(temporary);
                }

                if (!File.Exists(pathConfigFile))
                {
                    // A fresh config records the temporary attachment folder, log file path and
                    // size limit, and the attachment folder is created alongside it.
                    XMLParser.CreateXMLConfig(pathConfigFile, protocol, pathTemporaryDirectory, pathLogFile, size);
                    if (!Directory.Exists(pathTemporaryDirectory))
                    {
                        Directory.CreateDirectory(pathTemporaryDirectory);
                    }
                }
                else
                {
                    Helpers.UpdateXMlpathConfigFile();
                    XMLParser.ChangeXmlNode(pathConfigFile, "OTAStatus", "0", false);
                }

                // Runs only after the config file is sure to exist.
                Logger.setup();

                isReactSupported = XMLParser.ReadTextNode(pathConfigFile, "reactApp", false) == "1" ? false : true;

                if (!File.Exists(pathXMLFile))
                {
                    XMLParser.CreateXMLFile(pathXMLFile);
                }

                if (!Directory.Exists(inline))
                {
                    Directory.CreateDirectory(inline);
                }

                if (!Directory.Exists(logFolderpath))
                {
                    // The log path in the XML is updated before the log folder is created.
                    Helpers.UpdateXMLogesPath();
                    Directory.CreateDirectory(logFolderpath);
                }

                if (!Directory.Exists(selectedEmailsTempPath))
                {
                    Directory.CreateDirectory(selectedEmailsTempPath);
                }

                if (!Directory.Exists(DebuggerFolderPath))
                {
                    Directory.CreateDirectory(DebuggerFolderPath);
                }

                if (!File.Exists(pathXMLCredentals))
                {
                    XMLParser.CreateXMLCredentails(pathXMLCredentals);
                }

                if (!File.Exists(pathXMLSettingsApp))
                {
                    XMLParser.CreateXMLSettingsApp(pathXMLSettingsApp);
                }

                Helpers.forApp4LegalPrivateInstance();
                Helpers.updatedHostedaAppURL();

                // Runs after the HashKey and config files exist, because it reads the stored key
                // and writes the update URL into the config.
                CheckLoginStatus();
                
                worker = new BackgroundWorker();
                worker.DoWork += new DoWorkEventHandler(worker_DoWork);
                // 20 000 ms. worker_DoWork stops this timer, so the update check normally runs
                // once.
                timer = new System.Timers.Timer(20000); // 20 seconds
                timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
                timer.Start();
                // Reached only when every step above succeeded. After a failure, OTAStatus stays
                // "0".
                XMLParser.ChangeXmlNode(pathConfigFile, "OTAStatus", "1", false);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, $"ERROR on Addin startup");
                CLogger.WriteLog(ELogLevel.ERROR, ex.StackTrace.ToString());
            }

            // Outside the try, so the browser emulation setting is applied even when startup
            // failed.
            OutlookAddInApp4LegalV._1._0._0.InternetExplorerBrowserEmulation.SetBrowserEmulationVersion(OutlookAddInApp4LegalV._1._0._0.BrowserEmulationVersion.Version11Edge);
        }

        /// <summary>
        /// Raised on a thread-pool thread. IsBusy keeps a second tick from starting the same worker
        /// while it is still running.
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (!worker.IsBusy)
                worker.RunWorkerAsync();
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Stopping the timer at once turns the repeating timer into a single check.
            timer.Stop();
            HttpUpdate http = new HttpUpdate();
            string httpurl = string.Empty;
            // The URL is written by CheckLoginStatus only when a sign-in is stored. With no URL,
            // no check happens.
            httpurl = XMLParser.ReadTextNode(pathConfigFile, "OTAUpdateUrl", false);
            if (!String.IsNullOrEmpty(httpurl))
            {
                http.CheckForUpdates(httpurl, true);
            }
        }

        /// <summary>
        /// Like the other "Log E-mail as" handlers, this goes to a ManagementRibbon routine when
        /// Stat is set and opens SetupWebForm otherwise. This one alone also calls r.Invalidate on
        /// versions other than 2007, where the ribbon exists.
        /// </summary>
        public static void btnLogAsEmailIntellectualProperty_Click(CommandBarButton ctrl, ref bool cancel)
        {
            if (Stat == true)
            {
                ManagementRibbon.IP_ID_click(false);
            }
            else
            {
                Helpers helpers = new Helpers();

                if (helpers.GetOfficeVersion() == "2007")
                {
                }
                else
                {
                    r.Invalidate();
                }
                SetupWebForm setupForm = new SetupWebForm();
                setupForm.Show();
            }
        }

        /// <summary>
        /// Signed in: logs the mail against a legal matter through ManagementRibbon. Otherwise the
        /// setup form opens; the version branch does nothing.
        /// </summary>
        public static void btnLogAsEmailLegalMatter_Click(CommandBarButton ctrl, ref bool cancel)
        {
            if (Stat == true)
            {
                ManagementRibbon.LegalMatterWeb_Rightclick(false);
            }
            else
            {
                Helpers helpers = new Helpers();

                if (helpers.GetOfficeVersion() == "2007")
                {
                }
                else
                {
                }

                SetupWebForm setupForm = new SetupWebForm();
                setupForm.Show();
            }
        }
        /// <summary>
        /// Signed in: ManagementRibbon.ContractForm_RightClick. Otherwise the setup form opens.
        /// </summary>
        public static void btnLogAsEmailContract_Click(CommandBarButton ctrl, ref bool cancel)
        {
            if (Stat == true)
            {
                ManagementRibbon.ContractForm_RightClick(false);
            }
            else
            {
                Helpers helpers = new Helpers();

                if (helpers.GetOfficeVersion() == "2007")
                {
                }
                else
                {
                }

                SetupWebForm setupForm = new SetupWebForm();
                setupForm.Show();
            }
        }
        /// <summary>
        /// Signed in: ManagementRibbon.LitigationCase_Rightclick. Otherwise the setup form opens.
        /// </summary>
        public static void btnLogAsEmailLitigationCase_Click(CommandBarButton ctrl, ref bool cancel)
        {
            if (Stat == true)
            {
                ManagementRibbon.LitigationCase_Rightclick(false);
            }
            else
            {
                Helpers helpers = new Helpers();

                if (helpers.GetOfficeVersion() == "2007")
                {
                }
                else
                {
                }
                SetupWebForm setupForm = new SetupWebForm();
                setupForm.Show();
            }
        }
        /// <summary>
        /// Signed in: ManagementRibbon.UploadToApp4LegalTabMailID_click. Otherwise the setup form
        /// opens.
        /// </summary>
        public static void btnEamilAsCaseNote_Click(CommandBarButton ctrl, ref bool cancel)
        {
            if (Stat == true)
            {
                ManagementRibbon.UploadToApp4LegalTabMailID_click(false);
            }
            else
            {
                Helpers helpers = new Helpers();

                if (helpers.GetOfficeVersion() == "2007")
                {
                }
                else
                {
                }

                SetupWebForm setupForm = new SetupWebForm();
                setupForm.Show();
            }
        }
        /// <summary>
        /// Each "Add New" handler follows the same rule: its ManagementRibbon form when Stat is
        /// true, SetupWebForm when signed out.
        /// </summary>
        public static void btnContractForm_Click(CommandBarButton ctrl, ref bool cancel)
        {
            if (Stat == true)
            {
                ManagementRibbon.ContractForm_click();
            }
            else
            {
                SetupWebForm setupForm = new SetupWebForm();
                setupForm.Show();
            }
        }
        public static void btnAddNewLitigation_Click(CommandBarButton ctrl, ref bool cancel)
        {
            if (Stat == true)
            {
                ManagementRibbon.LitigationCase_click();
            }
            else
            {
                Helpers helpers = new Helpers();

                if (helpers.GetOfficeVersion() == "2007")
                {
                }
                else
                {
                }

                SetupWebForm setupForm = new SetupWebForm();
                setupForm.Show();
            }
        }
        public static void btnAddNewLegal_Click(CommandBarButton ctrl, ref bool cancel)
        {
            if (Stat == true)
            {
                ManagementRibbon.LegalMatter_click();
            }
            else
            {
                SetupWebForm setupForm = new SetupWebForm();
                setupForm.Show();
            }
        }
        public static void btnAddIP_Click(CommandBarButton ctrl, ref bool cancel)
        {
            if (Stat == true)
            {
                ManagementRibbon.IPID_click();
            }
            else
            {
                SetupWebForm setupForm = new SetupWebForm();
                setupForm.Show();
            }
        }
        public static void btnAddNewHearing_Click(CommandBarButton ctrl, ref bool cancel)
        {
            if (Stat == true)
            {
                ManagementRibbon.HearingID_click();
            }
            else
            {
                SetupWebForm setupForm = new SetupWebForm();
                setupForm.Show();
            }
        }
        public static void btnAddNewTask_Click(CommandBarButton ctrl, ref bool cancel)
        {
            if (Stat == true)
            {
                ManagementRibbon.TaskID_click();
            }
            else
            {
                SetupWebForm setupForm = new SetupWebForm();
                setupForm.Show();
            }
        }
        public static void btnAddNewMeeting_Click(CommandBarButton ctrl, ref bool cancel)
        {
            if (Stat == true)
            {
                ManagementRibbon.MeetingID_click();
            }
            else
            {
                SetupWebForm setupForm = new SetupWebForm();
                setupForm.Show();
            }
        }

        public static void btnCompanyForm_Click(CommandBarButton ctrl, ref bool cancel)
        {
            if (Stat == true)
            {
                ManagementRibbon.CompanyForm_click();
            }
            else
            {
                SetupWebForm setupForm = new SetupWebForm();
                setupForm.Show();
            }
        }
        public static void btnContactForm_Click(CommandBarButton ctrl, ref bool cancel)
        {
            if (Stat == true)
            {
                ManagementRibbon.ContactForm_click();
            }
            else
            {
                SetupWebForm setupForm = new SetupWebForm();
                setupForm.Show();
            }
        }

        /// <summary>
        /// The Quick Links handlers forward to ManagementRibbon without checking Stat.
        /// </summary>
        public static void btnApp4LegalHomePage_Click(CommandBarButton ctrl, ref bool cancel)
        {
            ManagementRibbon.App4LegalHomePage_click();
        }
        public static void btnCompnay_Click(CommandBarButton ctrl, ref bool cancel)
        {
            ManagementRibbon.Company_click();
        }
        public static void btnContact_Click(CommandBarButton ctrl, ref bool cancel)
        {
            ManagementRibbon.Contact_click();
        }

        public static void btnLitigationCaseLink_Click(CommandBarButton ctrl, ref bool cancel)
        {
            ManagementRibbon.LitigationCaseLinkID_Click();

        }

        public static void btnLegalMatterLink_Click(CommandBarButton ctrl, ref bool cancel)
        {
            ManagementRibbon.LegalMatterLinkID_Click();
        }

        public static void btnIPLink_Click(CommandBarButton ctrl, ref bool cancel)
        {
            ManagementRibbon.IPCaseID_Click();
        }

        public static void btnTaskLink_Click(CommandBarButton ctrl, ref bool cancel)
        {
            ManagementRibbon.TaskLinkID_Click();
        }

        public static void btnReminder_Click(CommandBarButton ctrl, ref bool cancel)
        {
            ManagementRibbon.ReminderID_click();
        }

        /// <summary>
        /// Setup opens through ManagementRibbon whatever the sign-in state.
        /// </summary>
        public static void btnSetup_Click(CommandBarButton ctrl, ref bool cancel)
        {
            ManagementRibbon.Setup_click();
        }
        /// <summary>
        /// Signs out when signed in. It clears the stored user ID and key in the HashKey file and
        /// in memory, then sets Stat false. When signed out it opens SetupWebForm. A signed-in
        /// state with an empty key or a missing file changes nothing.
        /// </summary>
        public static void btnLogin_Click(CommandBarButton ctrl, ref bool cancel)
        {
            CLogger.WriteLog(ELogLevel.INFO, "getClicked (ManagementRibbon class) - Begin");

            try
            {
                if (Stat == true)
                {
                    if (!userKey.Equals(""))
                    {
                        if (File.Exists(pathXMLFile))
                        {
                            // The file and the in-memory copies are cleared together, so a restart
                            // restores no sign-in.
                            XMLParser.ChangeXmlNode(pathXMLFile, "App4LegalLoginUserID", string.Empty, false);
                            userId = string.Empty;
                            
                            XMLParser.ChangeXmlNode(pathXMLFile, "App4LegalKey", string.Empty, false);
                            userKey = string.Empty;
                           
                            MessageBox.Show("Sign Out Successfully", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            // Stat is cleared only after the confirmation box is dismissed.
                            Stat = false;
                            Helpers helpers = new Helpers();

                            if (helpers.GetOfficeVersion() == "2007")
                            {
                            }
                            else
                            {
                                
                            }
                        }
                    }
                }
                else
                { 
                    SetupWebForm setupForm = new SetupWebForm();
                    setupForm.Show();
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, $"getClicked (ManagementRibbon class) - Exception:{ex.Message}");
            }
            CLogger.WriteLog(ELogLevel.INFO, "getClicked (ManagementRibbon class) - End");
        }

        public static void btnApp4LegalHelp_Click(CommandBarButton ctrl, ref bool cancel)
        {
            ManagementRibbon.Outlook_App4Legal_Help_click();
        }
        public static void btnAboutOTA_Click(CommandBarButton ctrl, ref bool cancel)
        {
            ManagementRibbon.Outlook_App4Legal_About_click();
        }

        /// <summary>
        /// Runs an update check right away, passing false where the timer passes true. Without a
        /// stored update URL, which means no saved sign-in at startup, the setup form opens
        /// instead.
        /// </summary>
        public static void btnUpdates_Click(CommandBarButton ctrl, ref bool cancel)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Updates_click (ManagementRibbon class) - Begin");
            try
            {
                HttpUpdate http = new HttpUpdate();
                string httpurl = string.Empty;
                httpurl = XMLParser.ReadTextNode(pathConfigFile, "OTAUpdateUrl", false);
                if (!String.IsNullOrEmpty(httpurl))
                {
                    http.CheckForUpdates(httpurl, false);
                }
                else
                {
                    SetupWebForm setupForm = new SetupWebForm();
                    setupForm.Show();
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, $"Updates_click (ManagementRibbon class) - Exception:{ex.Message}");
            }
            CLogger.WriteLog(ELogLevel.INFO, "Updates_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Restores a saved sign-in. An empty stored key means signed out. Otherwise it loads the
        /// ID and key, stores the update URL in the config, and asks Helpers whether the server
        /// matches version. Only "equal" sets Stat; any other answer keeps the user signed out and
        /// starts an update check.
        /// </summary>
        public static void CheckLoginStatus()
        {
            if (!XMLParser.ReadTextNode(pathXMLFile, "App4LegalKey", false).Equals("")) // check login here
            {
                userId = XMLParser.ReadTextNode(pathXMLFile, "App4LegalLoginUserID", false);
                userKey = XMLParser.ReadTextNode(pathXMLFile, "App4LegalKey", true);
                string httpURLVERSION = Helpers.GetHttpUrl();

                // The timer check and the menu button both read this OTAUpdateUrl later.
                XMLParser.ChangeXmlNode(pathConfigFile, "OTAUpdateUrl", httpURLVERSION, false);
                String apiVerStatus = Helpers.CheckVersionCompatibility(version);
                if (apiVerStatus == "equal")
                {
                    Stat = true;
                }
                else
                {
                    Stat = false;

                    HttpUpdate http = new HttpUpdate();
                    // Passes true, as the timer path does.
                    http.CheckForUpdates(httpURLVERSION, true);
                }
            }
            else
            {
                Stat = false;
            }
        }

        /// <summary>
        /// Adds a temporary button to the item context menu each time it opens. Outlook discards it
        /// when the menu closes.
        /// </summary>
        private void Application_ItemContextMenuDisplay(Office.CommandBar CommandBar, Outlook.Selection Selection)
        {
            // Only the first selected item is tested, so a mixed selection that starts with a mail
            // still gets the button.
            if (Selection[1] is Outlook.MailItem)
            {
                // Temporary is true, so the button lasts only for this menu.
                RCbuttonOne = (CommandBarButton) CommandBar.Controls.Add(Office.MsoControlType.msoControlButton, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, Globals.ThisAddIn.missing, true);
                RCbuttonOne.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
                RCbuttonOne.Caption = "Add Eamil as Case Note";
                RCbuttonOne.Picture = getImage("UploadToApp4LegalTabMailID");
                RCbuttonOne.Tag = "main1";
                RCbuttonOne.Enabled = GetEnabled();
                RCbuttonOne.Visible = true;
            }
        }
       /// <summary>
       /// Ribbon visibility callback that shows its control in every case.
       /// </summary>
       public bool GetVisible(IRibbonControl control)
        {
            return true;
        }
       
        private void customContextMenuTag_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            System.Windows.Forms.MessageBox.Show("Hello !!! Happy Programming. ");
        }
        /// <summary>
        /// Nothing is released here. The designer's OnShutdown disposes CustomTaskPanes.
        /// </summary>
        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
        }
       

        #region VSTO generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        /// 
        private void InternalStartup()
        {
            // FinishInitialization in the designer calls InternalStartup before OnStartup, so
            // these handlers are attached before Startup fires.
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        #endregion
    }
}
