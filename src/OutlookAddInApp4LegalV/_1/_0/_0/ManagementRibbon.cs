/*
 * Runs the Outlook ribbon for the add-in. Office loads the ribbon XML through GetCustomUI and then
 * calls the public callbacks here for labels, images, tips, enabled state and clicks. Click
 * handlers route on the control's Id or Tag. When ThisAddIn.Stat is true they open a page in the
 * embedded task pane through navigateToTaskPane if ThisAddIn.isReactSupported, or an older
 * WinForms entry form if not; when Stat is false they open the login page or SetupWebForm.
 * Selection handlers take one mail, or up to ten items, from the active Explorer, and the task
 * pane, last opened mail and base web URL are static state shared by all handlers.
 */
using App4legal.Model.Classes;
using A4O_MailItem_Class;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using HtmlAgilityPack;
using Jacksonsoft;
using log4net;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json;
using OutlookAddInApp4LegalV._1._0._0.Forms;
using Exception = System.Exception;

namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// COM visibility lets Office reach the IRibbonExtensibility member and call the ribbon
    /// callbacks by name. Instance members keep the ribbon reference. Most handlers are static and
    /// share the static fields at the end of the class, so every instance sees the same pane and
    /// mail.
    /// </summary>
    [ComVisible(true)]
    public class ManagementRibbon : IRibbonExtensibility
    {
        /// <summary>
        /// Assigned only in Ribbon_Load. getClicked and Logout_click call Invalidate on it, so
        /// Office calls the label, image and enabled callbacks again and they read the current
        /// ThisAddIn.Stat.
        /// </summary>
        public IRibbonUI ribbon;
        /// <summary>
        /// Read only by updatesClick, which asks it for the version of the file on the FTP server.
        /// </summary>
        private Helpers hl;

        /// <summary>
        /// Runs when the add-in creates the ribbon object, before Office asks for any XML or
        /// callbacks.
        /// </summary>
        public ManagementRibbon()
        {
            this.hl = new Helpers();
            // Seeds the shared static base URL once. Each link handler reads the config node again
            // before use, so a URL saved later in the setup form still takes effect without a
            // restart.
            pathApp4Legal = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL");
        }

        /// <summary>
        /// Click handler for context-menu controls, routed on control.Tag rather than Id. It does
        /// not check the OTAStatus node first, unlike GetAction and OnAction. The task pane routes
        /// add an email=text query part, and the WinForms fallbacks get IsContextMenu true, so the
        /// forms can tell where they were opened from. A tag with no case does nothing.
        /// </summary>
        public void GetContextMenuAction(IRibbonControl control)
        {
            switch (control.Tag)
            {
                // When signed out, this tag always opens SetupWebForm, even with task pane
                // support. The matter, contract, IP and time entry tags below open the login page
                // in that case instead.
                case "upload":
                    if (ThisAddIn.Stat == true)
                    {
                        if (ThisAddIn.isReactSupported)
                        {
                            // The note route carries email=text, while the ribbon note buttons in
                            // GetAction append the suffix from checkEmailItemSelected instead.
                            navigateToTaskPane("note?email=text");
                        }
                        else
                        {
                            // The fallback applies the selection rules of AddCaseNoteWebver: one
                            // mail, or two to ten items, and a warning otherwise.
                            AddCaseNoteWebver(IsContextMenu: true);
                        }
                    }
                    else
                    {
                        SetupWebForm oper = new SetupWebForm();
                        oper.Show();
                    }

                    break;
                // Litigation from the context menu. The pane route names the matter type in its
                // query, and the fallback uses the selection rules of LitigationCase_Rightclick.
                case "RC_LitigationCaseID":
                    if (ThisAddIn.Stat == true)
                    {
                        if (ThisAddIn.isReactSupported)
                        {
                            navigateToTaskPane("matter?matterType=litigationCase&email=text");
                        }
                        else
                        {
                            LitigationCase_Rightclick(IsContextMenu: true);
                        }
                    }
                    else
                    {
                        SetupWebForm oper = new SetupWebForm();
                        oper.Show();
                    }

                    break;
                // Task from the context menu. The pane route has no query at all here. When signed
                // out it behaves like upload and opens SetupWebForm whatever the pane support.
                case "log_email_as_task":
                    if (ThisAddIn.Stat == true)
                    {
                        if (ThisAddIn.isReactSupported)
                        {
                            navigateToTaskPane("task");
                        }
                        else
                        {
                            logEmailAsTask_click(IsContextMenu: true);
                        }
                    }
                    else
                    {
                        SetupWebForm oper = new SetupWebForm();
                        oper.Show();
                    }

                    break;
                // Time entry exists only as a pane page. Signed in without task pane support, the
                // click does nothing.
                case "time_entry_tag":
                    if (ThisAddIn.Stat == true)
                    {
                        if (ThisAddIn.isReactSupported)
                        {
                            navigateToTaskPane("logTime?email=text");
                        }
                    }
                    else
                    {
                        if (ThisAddIn.isReactSupported)
                        {
                            navigateToTaskPane("login");
                        }
                        else
                        {
                            SetupWebForm oper = new SetupWebForm();
                            oper.Show();
                        }
                    }

                    break;
                // Legal matter from the context menu. The fallback is LegalMatter_Rightclick,
                // which reads only the first selected item. The GetAction ribbon IDs use
                // LegalMatterWeb_Rightclick, which accepts up to ten.
                case "RC_LegalMatterID":
                    if (ThisAddIn.Stat == true)
                    {
                        if (ThisAddIn.isReactSupported)
                        {
                            navigateToTaskPane("matter?matterType=corporateMatter&email=text");
                        }
                        else
                        {
                            LegalMatter_Rightclick(IsContextMenu: true);
                        }
                    }
                    else
                    {
                        if (ThisAddIn.isReactSupported)
                        {
                            navigateToTaskPane("login");
                        }
                        else
                        {
                            SetupWebForm oper = new SetupWebForm();
                            oper.Show();
                        }
                    }

                    break;
                // Contract from the context menu. The fallback passes IsContextMenu true to the
                // AddContract form through ContractForm_RightClick.
                case "RC_ContractID":
                    if (ThisAddIn.Stat == true)
                    {
                        if (ThisAddIn.isReactSupported)
                        {
                            navigateToTaskPane("contract?email=text");
                        }
                        else
                        {
                            ContractForm_RightClick(IsContextMenu: true);
                        }
                    }
                    else
                    {
                        if (ThisAddIn.isReactSupported)
                        {
                            navigateToTaskPane("login");
                        }
                        else
                        {
                            SetupWebForm oper = new SetupWebForm();
                            oper.Show();
                        }
                    }

                    break;
                // Intellectual property from the context menu. The pane route carries email=text
                // but not isNew=yes, which the ribbon IPID route adds.
                case "RC_IP_ID":
                    if (ThisAddIn.Stat == true)
                    {
                        if (ThisAddIn.isReactSupported)
                        {
                            navigateToTaskPane("intellectualProperty?email=text");
                        }
                        else
                        {
                            IP_ID_click(IsContextMenu: true);
                        }
                    }
                    else
                    {
                        if (ThisAddIn.isReactSupported)
                        {
                            navigateToTaskPane("login");
                        }
                        else
                        {
                            SetupWebForm oper = new SetupWebForm();
                            oper.Show();
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Office calls this once for each ribbon ID it loads. Three IDs map to embedded XML
        /// resources: the main explorer window, the mail read window and the mail compose window.
        /// Any other ID gets an empty string, so that ribbon gets no custom markup from this
        /// add-in.
        /// </summary>
        public string GetCustomUI(string ribbonID)
        {
            switch (ribbonID)
            {
                case ("Microsoft.Outlook.Explorer"):
                    // The name must match an embedded resource. GetResourceText compares names
                    // without regard to case and returns null if none match.
                    return GetResourceText("OutlookAddInApp4LegalV._1._0._0.MainRibbon.xml");
                case ("Microsoft.Outlook.Mail.Read"):
                    return GetResourceText("OutlookAddInApp4LegalV._1._0._0.RibbonReadMail.xml");
                case ("Microsoft.Outlook.Mail.Compose"):
                    return GetResourceText("OutlookAddInApp4LegalV._1._0._0.RibbonMailCompose.xml");
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Office passes the IRibbonUI object here when the custom ribbon loads. Keeping it on both
        /// the instance and ThisAddIn.r lets code outside this object invalidate the ribbon, and
        /// getClicked refreshes through both.
        /// </summary>
        public void Ribbon_Load(IRibbonUI ribbonUI)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Ribbon_Load - Begin");
            try
            {
                this.ribbon = ribbonUI;
                // If this assignment never ran, for example because Office had not yet loaded the
                // ribbon, ribbon stays null. The Invalidate calls in getClicked and Logout_click
                // then throw into their catch blocks.
                ThisAddIn.r = ribbon;
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Ribbon_Load - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "Ribbon_Load - End");
        }

        /// <summary>
        /// Returns the same resource image whatever the control. Any error while loading the
        /// resource is logged and gives null.
        /// </summary>
        public Bitmap GetCustomImage(IRibbonControl control)
        {
            CLogger.WriteLog(ELogLevel.INFO,"GetCustomImage (ManagementRibbon class) - begin");
            try
            {
                return Properties.Resources.favicon;
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR,"(ManagementRibbon class) - Exception:" + ex.Message);
                return null;
            }
        }

 

        /// <summary>
        /// The label flips between sign-in and sign-out text by ThisAddIn.Stat. Office only asks
        /// again after an invalidate, so the label can lag behind Stat until getClicked or
        /// Logout_click refreshes the ribbon. On an exception, the exception message itself becomes
        /// the label.
        /// </summary>
        public string getLabel(IRibbonControl control)
        {
            CLogger.WriteLog(ELogLevel.INFO,"getLabel (ManagementRibbon class) - Begin");
            try
            {
                if (ThisAddIn.Stat == true)
                    return "Sign Out";
                return "Sign In";
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR,"getLabel (ManagementRibbon class) - Exception:" + ex.Message);
                return ex.Message;
            }
        }


        /// <summary>
        /// Toggle handler for the sign-in button. Signed in means sign out through Logout_click,
        /// which clears the stored user ID and key. Signed out means show the setup form through
        /// Login_Click. The state argument is not used in the decision; only ThisAddIn.Stat is.
        /// </summary>
        public void getClicked(IRibbonControl control, bool state)
        {
            CLogger.WriteLog(ELogLevel.INFO,"getClicked (ManagementRibbon class) - Begin");
            try
            {
                if (ThisAddIn.Stat == true)
                    Logout_click("Sign Out Successfully");
                else
                    Login_Click();
                // Login_Click only opens the form without waiting. So right after a sign-in click
                // Stat has not changed yet, and this refresh still shows the signed-out label
                // until a later invalidate.
                ribbon.InvalidateControl("LoginORLogoutID");
                ribbon.Invalidate();
                // Refreshes whatever ribbon object ThisAddIn.r holds too. Ribbon_Load stores the
                // same object there.
                ThisAddIn.r.Invalidate();
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR,"getClicked (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO,"getClicked (ManagementRibbon class) - End");
        }


        /// <summary>
        /// FTP-based update check, separate from the HTTP check in openAC. If the FTPState node
        /// reads false or is empty, it warns the user to fill in the FTP settings and stops.
        /// Otherwise it reads the server, user and password nodes, fetches the remote version of
        /// the deployment manifest, compares it with ThisAddIn.version, and offers to update. Only
        /// the Yes answer of the Yes/No/Cancel prompt runs FRMProgress; No and Cancel both end
        /// silently.
        /// </summary>
        public void updatesClick()
        {
            // The language is rebuilt from SelectedLanguage on every call, so a language change
            // shows in the next message without a restart.
            Language language =
                new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));

            string ftpstate = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "FTPState");
            // Only the two exact values false and empty count as off. Any other text, such as
            // true, goes on to the version check.
            if (ftpstate == "false" || ftpstate == "")
            {
                OTAMessageBoxWebForm oform = new OTAMessageBoxWebForm(
                    language.get("Alert_Please_goto_Advanced_Configuration_toFill_FTPSettings"),
                    MessageTypeEnum.warning);
                oform.Show();
            }
            else
            {
                string server = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "FTP");
                string username = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "FTPU");
                string password = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "FTPP");
                // The remote file whose version is read is always this fixed deployment manifest
                // name.
                string filename = "OutlookAddInApp4LegalV.1.0.0.vsto";
                // The local path handed to FRMProgress is built from the FTP server node with
                // NEW.zip appended, not from a folder setting.
                string localfile = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "FTP") + "NEW.zip";
                string ver = hl.readRemoteVersion(server, filename, username, password);
                // Argument order is installed version first, remote version second. A true result
                // leads to the update prompt; false shows the no-updates warning.
                bool isNew = Helpers.IsNewerVersion(ThisAddIn.version, ver);
                if (isNew)
                {
                    DialogResult res =
                        MessageBox.Show(
                            language.get("Alert_new_version_detected_you_wishto_update"),
                            "",
                            MessageBoxButtons.YesNoCancel,
                            MessageBoxIcon.Asterisk);
                    if (res == DialogResult.Yes)
                    {
                        FRMProgress f = new FRMProgress(username, password, localfile);
                        // ShowDialog blocks the ribbon callback until the progress form closes.
                        f.ShowDialog();
                    }
                }
                else
                {
                    OTAMessageBoxWebForm oform = new OTAMessageBoxWebForm(
                        language.get("Alert_No_updates_found"),
                        MessageTypeEnum.warning);
                    oform.Show();
                }
            }
        }

        /// <summary>
        /// Returns a new Bitmap copied from the Note resource on each call. It takes no control
        /// argument, and any error is logged and gives null.
        /// </summary>
        public Bitmap GetImage1()
        {
            CLogger.WriteLog(ELogLevel.INFO,"GetImage1 (ManagementRibbon class) - Begin");
            try
            {
                return new Bitmap(Properties.Resources.Note);
                
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR,"GetImage1 (ManagementRibbon class) - Exception:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Image callback keyed by control.Tag. Tags that share an icon are stacked as case labels,
        /// so "contract", "ContractForm", "ContractForm_mailID", "RC_ContractID" and
        /// "LogAsContract" all get contract32. A tag with no case returns null. Each call builds a
        /// new Bitmap copied from the resource image, so two controls never share one Bitmap
        /// object.
        /// </summary>
        public Bitmap GetImage(IRibbonControl control)
        {
            Bitmap image = null;
            try
            {
                switch (control.Tag)
                {
                    // The ribbon tag, the right-click tag and the log-as tag share one task icon.
                    case "task":
                    case "RC_log_email_as_task":
                    case "log_email_as_task":
                        image = new Bitmap(Properties.Resources.task32);
                        break;
                    case "CompanyForm":
                        image = new Bitmap(Properties.Resources.company32);
                        break;
                    case "time_entry_tag":
                        image = new Bitmap(Properties.Resources.logtime32);
                        break;
                    case "contract":
                    case "ContractForm":
                    case "ContractForm_mailID":
                    case "RC_ContractID":
                    case "LogAsContract":
                        image = new Bitmap(Properties.Resources.contract32);
                        break;
                    // attachDocs and menu share the 64-pixel icon, which MainMenuID below also
                    // uses.
                    case "attachDocs":
                    case "menu":
                        image = new Bitmap(Properties.Resources.lexzur_icon_64);
                        break;
                    case "addonName":
                        image = new Bitmap(Properties.Resources.lexzur_icon_32x32);
                        break;
                    case "upload_mail":
                        image = new Bitmap(Properties.Resources.note32);
                        break;
                   
                    case "LitigationCase_mailID":
                        image = new Bitmap(Properties.Resources.litigation32);
                        break;
                  
                    case "LegalMatter_mailID":
                        image = new Bitmap(Properties.Resources.legalMatter32);
                        break;
                    
                    case "MainMenuID":
                        image = new Bitmap(Properties.Resources.lexzur_icon_64);
                        break;
                    case "contactMenu":
                        image = new Bitmap(Properties.Resources.lexzur_icon_32x32);
                        break;
                    case "UploadToApp4LegalTabMailID":
                        image = new Bitmap(Properties.Resources.Note);
                        break;
                    case "LogAsCaseNote":
                        image = new Bitmap(Properties.Resources.Note);
                        break;
                    case "Outlook_App4Legal_HelpID":
                        image = new Bitmap(Properties.Resources.About);
                        break;
                    case "LitigationCaseID":
                        image = new Bitmap(Properties.Resources.Litigation);
                        break;
                    case "LogAsLitigationCase":
                        image = new Bitmap(Properties.Resources.Litigation);
                        break;
                    case "LegalMatterID":
                        image = new Bitmap(Properties.Resources.Legal);
                        break;
                    case "LogAsLegalMatter":
                        image = new Bitmap(Properties.Resources.Legal);
                        break;
                    case "TaskID":
                        image = new Bitmap(Properties.Resources.Task);
                        break;
                    case "HearingID":
                        image = new Bitmap(Properties.Resources.hearing32);
                        break;
                    case "IPID":
                        image = new Bitmap(Properties.Resources.IPCase);
                        break;
                    case "IP_ID":
                        image = new Bitmap(Properties.Resources.ipCase32);
                        break;
                    case "logAsExpenseItem":
                        image = new Bitmap(Properties.Resources.expense32);
                        break;
                    case "intellectualProperty":
                    case "RC_IP_ID":
                        
                        image = new Bitmap(Properties.Resources.IPCase);
                        break;

                    case "IPCaseID":
                        image = new Bitmap(Properties.Resources.IPCase);
                        break;
                    case "CompanyID":
                        image = new Bitmap(Properties.Resources.Companies);
                        break;
                    case "LitigationCaseLinkID":
                        image = new Bitmap(Properties.Resources.Litigation);
                        break;
                    case "MeetingID":
                        image = new Bitmap(Properties.Resources.meeting32);
                        break;
                    case "LegalMatterLinkID":
                        image = new Bitmap(Properties.Resources.Legal);
                        break;
                    case "Tasks":
                        image = new Bitmap(Properties.Resources.Task);
                        break;
                    case "MyTasks":
                        image = new Bitmap(Properties.Resources.Task);
                        break;
                    case "AllTasks":
                        image = new Bitmap(Properties.Resources.Alltasks);
                        break;
                    case "ReminderID":
                        image = new Bitmap(Properties.Resources.Reminder);
                        break;
                    case "App4LegalHomePageID":
                        image = new Bitmap(Properties.Resources.Home);
                        break;
                    case "MenuHelpID":
                        image = new Bitmap(Properties.Resources.About);
                        break;
                   
                    case "SetupID":
                    case "btnSettings":
                        image = new Bitmap(Properties.Resources.setup32);
                        break;
                    case "updates":
                        image = new Bitmap(Properties.Resources.update);
                        break;
                    // The sign-in toggle keeps the same lock icon whether signed in or out; only
                    // getLabel changes with Stat.
                    case "LoginORLogoutID":
                        image = new Bitmap(Properties.Resources.lock_blue);
                        break;
                    case "MenuID":
                        image = new Bitmap(Properties.Resources.addNew32);
                        break;
                    case "Related":
                        image = new Bitmap(Properties.Resources.activities32);
                        break;
                    case "ContactID":
                        image = new Bitmap(Properties.Resources.Contact);
                        break;
                    case "Outlook_App4Legal_AboutID":
                        image = new Bitmap(Properties.Resources.About);
                        break;
                    case "app4legal":
                        image = new Bitmap(Properties.Resources.lexzur_icon_32x32);
                        break;
                    case "logEmailAsNote":
                    case "upload":
                        image = new Bitmap(Properties.Resources.Note);
                        break;
                    case "litigationCase":
                    case "RC_LitigationCaseID":
                        image = new Bitmap(Properties.Resources.Litigation);
                        break;
                    case "corporateMatter":
                    case "RC_LegalMatterID":
                        image = new Bitmap(Properties.Resources.Legal);
                        break;
                   
                    case "ContactForm":
                        image = new Bitmap(Properties.Resources.contact32);
                        break;
                    case "openCase":
                        image = new Bitmap(Properties.Resources.OTAViewCase);
                        break;
                }
            }
            catch (SystemException ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR,"GetImage (ManagementRibbon class) - Exception:" + ex.Message);
            }

            return image;
        }

        /// <summary>
        /// Every control is visible: the switch holds only a default case, so the control Id never
        /// changes the result.
        /// </summary>
        public bool GetVisible(IRibbonControl control)
        {
            switch (control.Id)
            {
                
                default:
                    return true;
            }
        }

        /// <summary>
        /// Super tips for the menu-style controls come from the language file named by
        /// SelectedLanguage, which is read again on each call. A tag with no case gets a fixed
        /// product name string instead of an empty tip.
        /// </summary>
        public string GetSuperTip(IRibbonControl control)
        {
            Language language =
                new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
            switch (control.Tag)
            {
                case "MenuID":
                    return language.get("txtTipMenuAddNew");
                // menu and MainMenuID resolve to the same language key.
                case "menu":
                    return language.get("txtTipLogEmailAs");
                case "MainMenuID":
                    return language.get("txtTipLogEmailAs");
                case "Related":
                    return language.get("txtTipRelated");
                case "addonName":
                    return language.get("addonNameTip");
                case "contactMenu":
                    return language.get("contactMenuToolTip");
                default:
                    return "Lexzur";
            }
        }

        /// <summary>
        /// Label callback keyed by control.Tag, with the language file read again on each call.
        /// Some keys fall back to an English literal when the lookup is null or empty; the contract
        /// and add keys fall back only when it is null; the rest return whatever Language.get
        /// gives. A tag with no case gets an empty label.
        /// </summary>
        public string labels(IRibbonControl control)
        {
            Language language =
                new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
            switch (control.Tag)
            {
                case "task":
                case "RC_log_email_as_task":
                case "log_email_as_task":
                    return language.get("task");
                case "time_entry_tag":
                    // IsNullOrEmpty guard: if the language file has no time_entry text, or empty
                    // text, the label reads Time Entry.
                    return (!string.IsNullOrEmpty(language.get("time_entry")))? language.get("time_entry"):"Time Entry";
                case "SetupID":
                    // The setup button reads as setup when signed in and as login when signed out.
                    // Like every label, it changes only after the ribbon is invalidated.
                    if (ThisAddIn.Stat == true)
                        return language.get("setup");
                    return language.get("login");
                case "contactMenu":
                    return (!string.IsNullOrEmpty(language.get("labelSyncContact"))) ? language.get("labelSyncContact") : "Sync Contacts";
                case "MenuID":
                    return language.get("Add_New");
                case "Related":
                    return language.get("label_activity");
                case "btnSettings":
                    return language.get("settings");
                case "CompanyForm":
                    return language.get("company");
                case "ContactForm":
                    return language.get("contact");
                case "attachDocs":
                    return (!string.IsNullOrEmpty(language.get("browseFiles"))) ? language.get("browseFiles") : "Browse files";
                case "contract":
                case "ContractForm":
                case "ContractForm_mailID":
                case "RC_ContractID":
                case "LogAsContract":
                    // Only null triggers the fallback here, so an empty string from the lookup
                    // gives an empty label rather than Contract.
                    return (language.get("contract") != null) ? language.get("contract") : "Contract";
                case "LitigationCaseID":
                    return language.get("litigation_case");
                case "LegalMatterID":
                    return language.get("legal_matter");
                case "IPID":
                    return language.get("IP");
                case "HearingID":
                    return language.get("hearing");
                case "TaskID":
                    return language.get("task");
                case "MeetingID":
                    return language.get("meeting");
                case "MainMenuID":
                case "menu":
                    // The menu buttons share the add key with the app4legal tag further down; each
                    // falls back to Add only on null.
                    return (language.get("add") != null) ? language.get("add") : "Add";
                case "upload_mail":
                    return language.get("note");
               
                case "LitigationCase_mailID":
                    return language.get("add_New_litigation_case");
              
                // Four tags, from the pane tag to the mail-window tag, share the new legal matter
                // label.
                case "corporateMatter":
                case "LogAsLegalMatter":
                case "RC_LegalMatterID":
                case "LegalMatter_mailID":
                    return language.get("New_legal_matter");
                case "IP_ID":
                    return language.get("New_IP");
                case "logAsExpenseItem":
                    return (!string.IsNullOrEmpty(language.get("expense"))) ? language.get("expense") : "Expense";
                case "Mlinks":
                    return language.get("quick_links");
                case "App4LegalHomePageID":
                    return language.get("dashboard");
                case "CompanyID":
                    return language.get("companies");
                case "ContactID":
                    return language.get("contacts");
                case "LitigationCaseLinkID":
                    return language.get("litigation_case_in_menu");
                case "LegalMatterLinkID":
                    return language.get("legal_matter_in_menu");
                case "IPCaseID":
                    return language.get("IP");
                case "Tasks":
                    return language.get("task_in_menu");
                case "MyTasks":
                    return language.get("my_tasks");
                case "TasksReportedbyme":
                    return language.get("tasks_reported_by_me");
                case "AllTasks":
                    return language.get("all_tasks");
                case "ReminderID":
                    return language.get("my_reminders");
                case "ftp":
                    return language.get("FTP_Connection");
                case "updates":
                    return language.get("Check_for_Updates");
                case "app4legal":
                    return (language.get("add") != null) ? language.get("add") : "Add";
                case "logEmailAsNote":
                case "LogAsCaseNote":
                case "upload":
                    return language.get("note");
                case "litigationCase":
                case "RC_LitigationCaseID":
                    return language.get("add_New_litigation_case");
                case "intellectualProperty":
                case "RC_IP_ID":
                    return language.get("New_IP");
                case "LogAsLitigationCase":
                    return language.get("litigation_case");
                
                case "Outlook_App4Legal_AboutID":
                    return language.get("about_OTA");
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Shows page in the add-in's single custom task pane. With a mail, that mail is stored on
        /// DomManipulationDotnetInterop and the thread parameters are built from it. Without one,
        /// GetParams builds them from the page alone. A null query string aborts the call.
        /// Otherwise the page history is updated, any existing pane is removed, and a new
        /// MyUserControl is docked with the full route. So each call replaces the pane rather than
        /// reusing it.
        /// </summary>
        public static void navigateToTaskPane(string page, MailItem openEmailItemThread = null)
        {
            string queryString = string.Empty;
            if (openEmailItemThread != null)
            {
                // The mail is stored before the parameters are built. If the parameters come back
                // null below, this stored mail still remains.
                DomManipulationDotnetInterop.openEmailItemThread = openEmailItemThread;
                queryString = DomManipulationDotnetInterop.GetParamsOpenEmailThread(page, openEmailItemThread);
            }
            else
            {
                queryString = DomManipulationDotnetInterop.GetParams(page);
            }

            // A null result stops the call before the history and pane change: lastPageVisited,
            // previousPageVisited and the open pane stay as they were.
            if (queryString == null)
            {
                return;
            }

            // Shifts the history by one. For example, opening note and then task leaves note as
            // previousPageVisited and task as lastPageVisited.
            ThisAddIn.previousPageVisited = ThisAddIn.lastPageVisited;
            ThisAddIn.lastPageVisited = page;

            // Only one pane is kept. The old pane is removed from CustomTaskPanes before the new
            // one is added, so repeated clicks don't stack up panes, and the old control's page
            // state is dropped.
            if (myCustomTaskPane != null)
            {
                Globals.ThisAddIn.CustomTaskPanes.Remove(myCustomTaskPane);
            }

            // The control gets page and query joined directly. Page may already hold its own query
            // part, as in matter?matterType=litigationCase, so the parameters appended after it
            // must fit that form.
            Forms.MyUserControl myUserControl1 = new Forms.MyUserControl(page + queryString);
            myCustomTaskPane =
                Globals.ThisAddIn.CustomTaskPanes.Add(myUserControl1, "Lexzur Connect for Outlook");
            // The pane is set to 400 pixels wide on every navigation, so a width the user dragged
            // is reset each time.
            myCustomTaskPane.Width = 400;
            // Handles pending window messages, such as the new pane's creation, before the control
            // is focused and made visible.
            System.Windows.Forms.Application.DoEvents();
            if(myCustomTaskPane != null)
            { 
                myCustomTaskPane.Control.Focus();
                myCustomTaskPane.Visible = true;
            }
        }

        /// <summary>
        /// Main ribbon button handler, routed on control.Id. It first requires the OTAStatus config
        /// node to be exactly "1"; any other value, including empty, shows the not-loaded warning
        /// and nothing else runs. Most cases follow three branches: signed in with pane support
        /// opens a pane page, signed in without it opens the older form, and signed out opens the
        /// login page or SetupWebForm. Any exception inside the switch is logged and swallowed.
        /// </summary>
        public void GetAction(IRibbonControl control)
        {
            Language language =
                new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
            if (XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "OTAStatus") != "1")
            {
                OTAMessageBoxWebForm oform =
                    new OTAMessageBoxWebForm(
                        language.get("Alert_OTA_is_not_loaded_yet"),
                        MessageTypeEnum.warning);
                oform.Show();
            }
            else
            {
                CLogger.WriteLog(ELogLevel.INFO,
                     "GetAction (Office.IRibbonControl control) (ManagementRibbon class) - Begin");
                try
                {
                    switch (control.Id)
                    {
                        // When signed out, this ID always opens SetupWebForm. The mail-based
                        // contract IDs below open the login page instead if the pane is supported.
                        case "ContractForm":
                            if (ThisAddIn.Stat == true)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    // Both contract routes open the same pane page with no mail
                                    // parameters. The difference shows only in the fallback:
                                    // ContractForm_click opens a blank form, while
                                    // ContractForm_RightClick uses the selection.
                                    navigateToTaskPane("contract");
                                }
                                else
                                {
                                    ContractForm_click();
                                }
                            }
                            else
                            {
                                SetupWebForm oper = new SetupWebForm();
                                oper.Show();
                            }

                            break;
                        // Three IDs share the mail-based contract path. Its fallback applies the
                        // one-to-ten selection rules of ContractForm_RightClick.
                        case "ContractForm_mailID":
                        case "RC_ContractID":
                        case "LogAsContract":
                            if (ThisAddIn.Stat == true)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("contract");
                                }
                                else
                                {
                                    ContractForm_RightClick();
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm oper = new SetupWebForm();
                                    oper.Show();
                                }
                            }

                            break;
                        // The company fallback picks the form by the API version; see
                        // CompanyForm_click.
                        case "CompanyForm":
                            if (ThisAddIn.Stat == true)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("company");
                                }
                                else
                                {
                                    CompanyForm_click();
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm oper = new SetupWebForm();
                                    oper.Show();
                                }
                            }

                            break;
                        // Note from the ribbon. The suffix from checkEmailItemSelected is appended
                        // straight to note, and navigateToTaskPane then passes the joined string
                        // to GetParams as the page.
                        case "upload":
                            if (ThisAddIn.Stat == true)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    CLogger.WriteLog(ELogLevel.INFO,"GetAction (Office.IRibbonControl control) (ManagementRibbon class) - Upload - navigateToTaskPane- Note -  Start 2");
                                    string params1 = DomManipulationDotnetInterop.checkEmailItemSelected();
                                    navigateToTaskPane("note" + params1);
                                    CLogger.WriteLog(ELogLevel.INFO,"GetAction (Office.IRibbonControl control) (ManagementRibbon class) - Upload - navigateToTaskPane- Note -  END");
                                }
                                else
                                {
                                    AddCaseNoteWebver();
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm oper = new SetupWebForm();
                                    oper.Show();
                                }
                            }

                            break;
                        // When signed out, this ID always opens the login page, even without pane
                        // support. The fallback here is the WinForms sync form.
                        case "contactMenu":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("syncContacts");
                                }
                                else
                                {
                                openSyncContactForm();
                                }
                            }
                            else
                            {
                                navigateToTaskPane("login");
                            }

                            break;
                        // Attaching documents exists only as a pane page. Signed in without pane
                        // support, the click does nothing; signed out, it opens the login page.
                        case "attachDocs":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("attachDocs");
                                }
                            }
                            else
                            {
                                navigateToTaskPane("login");
                            }

                            break;

                        // Opens the what's-new form without the sign-in check; only the OTAStatus
                        // check above applies.
                        case "test":
                            OTAWhatsNewWebForm whatsNewForm = new OTAWhatsNewWebForm();
                            whatsNewForm.Show();
                            break;

                        // Same route as upload: the note page with the selection suffix, or
                        // AddCaseNoteWebver.
                        case "upload_mail":
                            if (ThisAddIn.Stat == true)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    string params1 = DomManipulationDotnetInterop.checkEmailItemSelected();
                                    navigateToTaskPane("note"+params1);
                                    CLogger.WriteLog(ELogLevel.INFO,"GetAction (Office.IRibbonControl control) (ManagementRibbon class) - upload_mail - navigateToTaskPane- Note -  END");

                                }
                                else
                                {
                                    AddCaseNoteWebver();
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm oper = new SetupWebForm();
                                    oper.Show();
                                }
                            }
                            break;
                        // The litigation fallback opens a blank form not tied to any selected
                        // mail, unlike RC_LitigationCaseID.
                        case "LitigationCaseID":
                            if (ThisAddIn.Stat == true)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("matter?matterType=litigationCase");
                                }
                                else
                                {
                                    LitigationCase_click();
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm oper = new SetupWebForm();
                                    oper.Show();
                                }
                            }

                            break;
                      
                        // Two IDs share the task-from-email path and the ten-item limit of
                        // logEmailAsTask_click.
                        case "log_email_as_task":
                        case "RC_log_email_as_task":
                            if (ThisAddIn.Stat == true)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("task");
                                }
                                else
                                {
                                    logEmailAsTask_click();
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm oper = new SetupWebForm();
                                    oper.Show();
                                }
                            }

                            break;
                        // Time entry exists only as a pane page, so a signed-in user without pane
                        // support gets no response.
                        case "time_entry_tag":
                            if (ThisAddIn.Stat == true)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("logTime");
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm oper = new SetupWebForm();
                                    oper.Show();
                                }
                            }

                            break;
                        // The right-click litigation ID and the mail-window litigation ID behave
                        // the same way. Each uses the selection rules of
                        // LitigationCase_Rightclick.
                        case "RC_LitigationCaseID":
                            if (ThisAddIn.Stat == true)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                       navigateToTaskPane("matter?matterType=litigationCase");
                                }
                                else
                                {
                                    LitigationCase_Rightclick();
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm oper = new SetupWebForm();
                                    oper.Show();
                                }
                            }

                            break;
                        case "LitigationCase_mailID":
                            if (ThisAddIn.Stat == true)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("matter?matterType=litigationCase");
                                }
                                else
                                {
                                    LitigationCase_Rightclick();
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm oper = new SetupWebForm();
                                    oper.Show();
                                }
                            }

                            break;
                        // The legal matter fallback opens a blank form through
                        // LegalMatterWeb_click, with no mail attached.
                        case "LegalMatterID":
                            if (ThisAddIn.Stat == true)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("matter?matterType=corporateMatter");
                                }
                                else
                                {
                                    LegalMatterWeb_click();
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm oper = new SetupWebForm();
                                    oper.Show();
                                }
                            }

                            break;
                        // Uses LegalMatterWeb_Rightclick, which accepts up to ten items. The same
                        // tag routed through GetContextMenuAction ends in LegalMatter_Rightclick,
                        // which reads only the first item.
                        case "RC_LegalMatterID":
                            if (ThisAddIn.Stat == true)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("matter?matterType=corporateMatter");
                                }
                                else
                                {
                                    LegalMatterWeb_Rightclick();
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm oper = new SetupWebForm();
                                    oper.Show();
                                }
                            }

                            break;
                        case "LegalMatter_mailID":
                            if (ThisAddIn.Stat == true)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("matter?matterType=corporateMatter");
                                }
                                else
                                {
                                    LegalMatterWeb_Rightclick();
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm oper = new SetupWebForm();
                                    oper.Show();
                                }
                            }
                            break;
                        // Without pane support, the company ID opens the companies page of the web
                        // app in the browser instead of a form.
                        case "CompanyID":
                            if (ThisAddIn.Stat == true)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("company");
                                }
                                else
                                {
                                   Company_click();

                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm oper = new SetupWebForm();
                                    oper.Show();
                                }
                            }

                            break;
                        // Like CompanyID, the contact fallback is a browser page, not a form.
                        case "ContactID":
                            if (ThisAddIn.Stat == true)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("contact");
                                }
                                else
                                {
                                    Contact_click();
                                    
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm oper = new SetupWebForm();
                                    oper.Show();
                                }
                            }

                            break;
                     
                        // The task fallback opens a blank task form with no mail attached, unlike
                        // log_email_as_task.
                        case "TaskID":
                            if (ThisAddIn.Stat == true)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("task");
                                }
                                else
                                {
                                    TaskID_click();

                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm oper = new SetupWebForm();
                                    oper.Show();
                                }
                            }

                            break;
                        case "MeetingID":
                            if (ThisAddIn.Stat == true)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("meeting");
                                }
                                else
                                {
                                MeetingID_click();
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm oper = new SetupWebForm();
                                    oper.Show();
                                }
                            }

                            break;
                        case "HearingID":
                            if (ThisAddIn.Stat == true)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("hearing");
                                }
                                else
                                {
                                    HearingID_click();
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm oper = new SetupWebForm();
                                    oper.Show();
                                }
                            }

                            break;
                        // The pane route adds isNew=yes, which the mail-based IP IDs below leave
                        // out.
                        case "IPID":
                            if (ThisAddIn.Stat == true)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("intellectualProperty?isNew=yes");
                                }
                                else
                                {
                                    IPID_click();
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm oper = new SetupWebForm();
                                    oper.Show();
                                }
                            }

                            break;
                        // The right-click IP ID and the IP_ID below share IP_ID_click and its
                        // one-to-ten selection rules.
                        case "RC_IP_ID":
                            if (ThisAddIn.Stat == true)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("intellectualProperty");
                                }
                                else
                                {
                                    IP_ID_click();
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm oper = new SetupWebForm();
                                    oper.Show();
                                }
                            }

                            break;
                        case "IP_ID":
                            if (ThisAddIn.Stat == true)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("intellectualProperty");
                                }
                                else
                                {
                                    IP_ID_click();
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm oper = new SetupWebForm();
                                    oper.Show();
                                }
                            }

                            break;
                        // Expense exists only as a pane page. Without pane support, a fixed
                        // English message box shows instead of a form.
                        case "logAsExpenseItem":
                            if (ThisAddIn.Stat == true)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    // The same selection suffix as the note buttons, appended to
                                    // the expense page.
                                    string params1 = DomManipulationDotnetInterop.checkEmailItemSelected();
                                    navigateToTaskPane("expense" + params1);
                                }
                                else
                                {
                                    MessageBox.Show("Add Expense is not supported in old version");
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm oper = new SetupWebForm();
                                    oper.Show();
                                }
                            }

                            break;
                        // The link IDs from here ignore isReactSupported. Signed in, they always
                        // open a browser page under the configured base URL; signed out, they open
                        // SetupWebForm.
                        case "ReminderID":
                            if (ThisAddIn.Stat == true)
                            {
                                ReminderID_click();
                            }
                            else
                            {
                                SetupWebForm oper = new SetupWebForm();
                                oper.Show();
                            }

                            break;
                        case "App4LegalHomePageID":
                            if (ThisAddIn.Stat == true)
                            {
                                App4LegalHomePage_click();
                            }
                            else
                            {
                                SetupWebForm oper = new SetupWebForm();
                                oper.Show();
                            }

                            break;
                        // Unlike the other link IDs, this one checks pane support. With it, a new
                        // litigation matter page opens with isNew=yes; without it, the litigation
                        // list opens in the browser.
                        case "LitigationCaseLinkID":
                            if (ThisAddIn.Stat == true)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("matter?matterType=litigationCase&isNew=yes");
                                }
                                else
                                {
                                    LitigationCaseLinkID_Click();
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm oper = new SetupWebForm();
                                    oper.Show();
                                }
                            }

                            break;
                        case "LegalMatterLinkID":
                            if (ThisAddIn.Stat == true)
                            {
                                LegalMatterLinkID_Click();
                            }
                            else
                            {
                                SetupWebForm oper = new SetupWebForm();
                                oper.Show();
                            }

                            break;
                        case "IPCaseID":
                            if (ThisAddIn.Stat == true)
                            {
                                IPCaseID_Click();
                            }
                            else
                            {
                                SetupWebForm oper = new SetupWebForm();
                                oper.Show();
                            }

                            break;
                        case "AllTasks":
                            if (ThisAddIn.Stat == true)
                            {
                                AllTasks_Click();
                            }
                            else
                            {
                                SetupWebForm oper = new SetupWebForm();
                                oper.Show();
                            }

                            break;
                        case "MyTasks":
                            if (ThisAddIn.Stat == true)
                            {
                                MyTasks_Click();
                            }
                            else
                            {
                                SetupWebForm oper = new SetupWebForm();
                                oper.Show();
                            }

                            break;
                        // Related and openCase both open the activities page, or fall back to
                        // GoToCase, which lists the cases linked to the selected mail.
                        case "Related":
                            if (ThisAddIn.Stat == true)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("activities");
                                }
                                else
                                {
                                    GoToCase();
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm oper = new SetupWebForm();
                                    oper.Show();
                                }
                            }

                            break;
                        // With pane support, settings open as a pane page; without it, as the
                        // WinForms Settings form.
                        case "btnSettings":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("settings");
                                }
                                else
                                {
                                    Settings oper = new Settings();
                                    oper.Show();
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm oper = new SetupWebForm();
                                    oper.Show();
                                }
                            }

                            break;
                        case "TasksReportedbyme":
                            if (ThisAddIn.Stat == true)
                            {
                                tasksreportedbyme_Click();
                            }
                            else
                            {
                                SetupWebForm oper = new SetupWebForm();
                                oper.Show();
                            }

                            break;
                        // The updates ID runs the HTTP check in openAC, not the FTP check in
                        // updatesClick.
                        case "updates":
                            openAC();
                            break;
                        // The setup, FTP, help, about and logout IDs run without the sign-in
                        // check.
                        case "SetupID":
                            Setup_click();
                            break;
                        case "ftp":
                            FTP_click();
                            break;
                        case "Outlook_App4Legal_HelpID":
                            Outlook_App4Legal_Help_click();
                            break;
                        case "Outlook_App4Legal_AboutID":
                            Outlook_App4Legal_About_click();
                            break;
                        case "LogoutID":
                            // The fixed text passed here is the message Logout_click shows once
                            // the stored key is cleared.
                            Logout_click("Sign Out Successfully");
                            break;
                        // Same target as ContactID when the pane is supported, but the fallback is
                        // the contact form instead of the browser list.
                        case "ContactForm":
                            if (ThisAddIn.Stat == true)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("contact");
                                }
                                else
                                {
                                    ContactForm_click();
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm oper = new SetupWebForm();
                                    oper.Show();
                                }
                            }

                            break;
                        // No pane route: signed in always opens the older litigation form from the
                        // selection, and signed out opens SetupWebForm.
                        case "LogAsLitigationCase":
                            if (ThisAddIn.Stat)
                            {
                                LitigationCase_Rightclick();
                            }
                            else
                            {
                                SetupWebForm oper = new SetupWebForm();
                                oper.Show();
                            }

                            break;
                     
                        // Uses LegalMatter_Rightclick, which takes only the first selected item
                        // and has no ten-item limit.
                        case "LogAsLegalMatter":
                            if (ThisAddIn.Stat)
                            {
                                LegalMatter_Rightclick();
                            }
                            else
                            {
                                SetupWebForm oper = new SetupWebForm();
                                oper.Show();
                            }

                            break;
                        case "openCase":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("activities");
                                }
                                else
                                {
                                GoToCase();
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm oper = new SetupWebForm();
                                    oper.Show();
                                }
                            }

                            break;
                    }
                }
                catch (Exception ex)
                {
                    CLogger.WriteLog(ELogLevel.ERROR,
                        "GetAction (ManagementRibbon class) - Exception:" + ex.Message);
                }

                CLogger.WriteLog(ELogLevel.INFO, "GetAction (ManagementRibbon class) - End");
            }
        }

        /// <summary>
        /// Opens the IP form from the active Explorer's selection. An empty selection, or a single
        /// item that is not a mail, shows the select-an-email warning. More than ten items shows
        /// the too-many warning. Exactly one mail opens the form with that mail, and two to ten
        /// items are passed to MailItemHelper.GetSelectedEmails. Signed out opens SetupWebForm, and
        /// errors are logged by the inner or outer catch.
        /// </summary>
        public static void IP_ID_click(bool IsContextMenu = false)
        {
            // The language is read first, so the warnings below use the current SelectedLanguage.
            Language language =
                new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
            CLogger.WriteLog(ELogLevel.INFO, "IP_ID_click (ManagementRibbon class) - Begin");

            Explorer curExplorer = Globals.ThisAddIn.Application.ActiveExplorer();
            MAPIFolder curFolder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
            try
            {
                if (ThisAddIn.Stat == true)
                {
                    try
                    {
                        // Null checks come before Count, so a missing explorer or selection gives
                        // the warning rather than an exception.
                        if (curExplorer != null && curExplorer.Selection != null &&
                            curExplorer.Selection.Count > 0)
                        {
                            // Ten is the inclusive limit: with 10 items the form opens, and with
                            // 11 the too-many warning shows and no form opens.
                            if (curExplorer.Selection.Count <= 10)
                            {
                                if (curExplorer.Selection.Count == 1)
                                {
                                    // Outlook selection collections start at 1, so index 1 is the
                                    // first selected item.
                                    object selectedObj = curExplorer.Selection[1];
                                    if (selectedObj is MailItem)
                                    {
                                        MailItem mail = selectedObj as MailItem;

                                        // Both IsNewWebApp branches open the v2 form, as several mails do.
                                        if (ThisAddIn.IsNewWebApp)
                                        {
                                            AddIntellectualPropertyCaseWebFormv2 addF =
                                                new AddIntellectualPropertyCaseWebFormv2(mail, IsContextMenu);
                                            Helpers.OpenForm(addF);
                                        }
                                        else
                                        {
                                            AddIntellectualPropertyCaseWebFormv2 addF =
                                                new AddIntellectualPropertyCaseWebFormv2(mail, IsContextMenu);
                                            Helpers.OpenForm(addF);
                                        }
                                    }
                                    else
                                    {
                                        OTAMessageBoxWebForm oform =
                                            new OTAMessageBoxWebForm(language.get("PleaseSelectAnEmail"),
                                                MessageTypeEnum.warning);
                                        oform.Show();
                                    }
                                }
                                else
                                {
                                    // Two to ten items are not type-checked here; the helper
                                    // builds the list of mails the form receives.
                                    List<MailItem> mails = MailItemHelper.GetSelectedEmails();
                                    AddIntellectualPropertyCaseWebFormv2 addF =
                                        new AddIntellectualPropertyCaseWebFormv2(mails, IsContextMenu);
                                    Helpers.OpenForm(addF);
                                }
                            }
                            else
                            {
                                OTAMessageBoxWebForm mf =
                                    new OTAMessageBoxWebForm(language.get("msg_CantUploadMoreThanTenEmails"),
                                        MessageTypeEnum.warning);
                                mf.Show();
                            }
                        }
                        else
                        {
                            OTAMessageBoxWebForm oform = new OTAMessageBoxWebForm(language.get("PleaseSelectAnEmail"),
                                MessageTypeEnum.warning);
                            oform.Show();
                        }
                    }
                    catch (Exception ex)
                    {
                        CLogger.WriteLog(ELogLevel.ERROR, ex.Message);
                    }
                }
                else
                {
                    SetupWebForm oper = new SetupWebForm();
                    oper.Show();
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "IP_ID_click(ManagementRibbon class) Exception" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "IP_ID_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Opens the note form for the first selected item only. There is no ten-item limit and no
        /// sign-in check. If that item is a mail, the form opens with it; any other item type, or
        /// an empty selection, shows the select-an-email warning.
        /// </summary>
        public static void UploadToApp4LegalTabMailID_click(bool IsContextMenu = false)
        {
            Language language =
                new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
            CLogger.WriteLog(ELogLevel.INFO, "UploadToApp4Legal_click (ManagementRibbon class) - Begin");
            Explorer curExplorer = Globals.ThisAddIn.Application.ActiveExplorer();
            MAPIFolder curFolder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
            try
            {
                if (curExplorer != null && curExplorer.Selection != null && curExplorer.Selection.Count > 0)
                {
                    object selectedObj = curExplorer.Selection[1];
                    if (selectedObj is MailItem)
                    {
                        MailItem mail = selectedObj as MailItem;

                        AddNoteToCaseWebForm addCN = new AddNoteToCaseWebForm(mail, IsContextMenu);
                        Helpers.OpenForm(addCN);
                    }
                    else
                    {
                        OTAMessageBoxWebForm oform = new OTAMessageBoxWebForm(language.get("PleaseSelectAnEmail"),
                            MessageTypeEnum.warning);
                        oform.Show();
                    }
                }
                else
                {
                    OTAMessageBoxWebForm oform = new OTAMessageBoxWebForm(language.get("PleaseSelectAnEmail"),
                        MessageTypeEnum.warning);
                    oform.Show();
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR,
                    "UploadToApp4Legal_click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "UploadToApp4Legal_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Opens a blank litigation form, not tied to any mail, when signed in; otherwise it opens
        /// SetupWebForm. Form errors are logged by the inner catch.
        /// </summary>
        public static void LitigationCase_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "LitigationCase_click (ManagementRibbon class) - Begin");
            try
            {
                if (ThisAddIn.Stat)
                {
                    try
                    {
                        AddLitigationCaseWebForm addLC = new AddLitigationCaseWebForm();
                        Helpers.OpenForm(addLC);
                    }
                    catch (Exception e)
                    {
                        CLogger.WriteLog(ELogLevel.ERROR,e.Message);
                    }
                    
                }
                else
                {
                    SetupWebForm oper = new SetupWebForm();
                    oper.Show();
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR,
                    "LitigationCase_click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "LitigationCase_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Same selection rules as IP_ID_click, ending in the task form. Exactly one mail opens it
        /// with that mail; two to ten items go through GetSelectedEmails. IsContextMenu is passed
        /// on so the form knows whether the context menu opened it.
        /// </summary>
        public static void logEmailAsTask_click(bool IsContextMenu = false)
        {
            Language language =
                new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
            CLogger.WriteLog(ELogLevel.INFO, "logEmailAsTask_click (ManagementRibbon class) - Begin");
            Explorer curExplorer = Globals.ThisAddIn.Application.ActiveExplorer();
            MAPIFolder curFolder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
            try
            {
                if (ThisAddIn.Stat == true)
                {
                    try
                    {
                        if (curExplorer != null && curExplorer.Selection != null &&
                            curExplorer.Selection.Count > 0)
                        {
                            // With eleven or more items no task form opens; the too-many warning
                            // shows instead.
                            if (curExplorer.Selection.Count <= 10)
                            {
                                if (curExplorer.Selection.Count == 1)
                                {
                                    object selectedObj = curExplorer.Selection[1];
                                    if (selectedObj is MailItem)
                                    {
                                        MailItem mail = selectedObj as MailItem;
                                        AddNewTaskWebForm addT = new AddNewTaskWebForm(mail, IsContextMenu);
                                        Helpers.OpenForm(addT);
                                    }
                                    else
                                    {
                                        OTAMessageBoxWebForm oform =
                                            new OTAMessageBoxWebForm(language.get("PleaseSelectAnEmail"),
                                                MessageTypeEnum.warning);
                                        oform.Show();
                                    }
                                }
                                else
                                {
                                    List<MailItem> mails = MailItemHelper.GetSelectedEmails();
                                    AddNewTaskWebForm addT = new AddNewTaskWebForm(mails, IsContextMenu);
                                    Helpers.OpenForm(addT);
                                }
                            }
                            else
                            {
                                OTAMessageBoxWebForm mf =
                                    new OTAMessageBoxWebForm(language.get("msg_CantUploadMoreThanTenEmails"),
                                        MessageTypeEnum.warning);
                                mf.Show();
                            }
                        }
                        else
                        {
                            OTAMessageBoxWebForm oform = new OTAMessageBoxWebForm(language.get("PleaseSelectAnEmail"),
                                MessageTypeEnum.warning);
                            oform.Show();
                        }
                    }
                    catch (Exception ex)
                    {
                        CLogger.WriteLog(ELogLevel.ERROR, ex.Message);
                    }
                }
                else
                {
                    SetupWebForm oper = new SetupWebForm();
                    oper.Show();
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR,
                    "logEmailAsTask_click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "logEmailAsTask_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Same selection rules as logEmailAsTask_click, ending in the litigation form with one
        /// mail or a list of mails. Its log lines carry the LitigationCase_click name.
        /// </summary>
        public static void LitigationCase_Rightclick(bool IsContextMenu = false)
        {
            Language language =
                new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
            CLogger.WriteLog(ELogLevel.INFO, "LitigationCase_click (ManagementRibbon class) - Begin");

            Explorer curExplorer = Globals.ThisAddIn.Application.ActiveExplorer();
            MAPIFolder curFolder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
            try
            {
                if (ThisAddIn.Stat == true)
                {
                    try
                    {
                        if (curExplorer != null && curExplorer.Selection != null &&
                            curExplorer.Selection.Count > 0)
                        {
                            if (curExplorer.Selection.Count <= 10)
                            {
                                if (curExplorer.Selection.Count == 1)
                                {
                                    object selectedObj = curExplorer.Selection[1];
                                    if (selectedObj is MailItem)
                                    {
                                        MailItem mail = selectedObj as MailItem;

                                        AddLitigationCaseWebForm addLC = new AddLitigationCaseWebForm(mail, IsContextMenu);
                                        Helpers.OpenForm(addLC);
                                    }
                                    else
                                    {
                                        OTAMessageBoxWebForm oform =
                                            new OTAMessageBoxWebForm(language.get("PleaseSelectAnEmail"),
                                                MessageTypeEnum.warning);
                                        oform.Show();
                                    }
                                }
                                else
                                {
                                    List<MailItem> mails = MailItemHelper.GetSelectedEmails();
                                    AddLitigationCaseWebForm addLC = new AddLitigationCaseWebForm(mails, IsContextMenu);
                                    Helpers.OpenForm(addLC);
                                }
                            }
                            else
                            {
                                OTAMessageBoxWebForm mf =
                                    new OTAMessageBoxWebForm(language.get("msg_CantUploadMoreThanTenEmails"),
                                        MessageTypeEnum.warning);
                                mf.Show();
                            }
                        }
                        else
                        {
                            OTAMessageBoxWebForm oform = new OTAMessageBoxWebForm(language.get("PleaseSelectAnEmail"),
                                MessageTypeEnum.warning);
                            oform.Show();
                        }
                    }
                    catch (Exception ex)
                    {
                        CLogger.WriteLog(ELogLevel.ERROR, ex.Message);
                    }
                }
                else
                {
                    SetupWebForm oper = new SetupWebForm();
                    oper.Show();
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR,
                    "LitigationCase_click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "LitigationCase_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Context-menu handler for the pane. It reads the Explorer that hosts the menu from the
        /// control's context and navigates once for each selected mail, passing the mail so the
        /// thread parameters are built from it. Items that are not mail are skipped. Each
        /// navigation replaces the pane, so with three mails selected three panes are built in turn
        /// and the pane for the last mail stays open.
        /// </summary>
        public void ContextMenuFromEmailItem(IRibbonControl btn)
        {
            // Returns at once when the control, its context or the parent is null, or when the
            // parent is not an Explorer.
            if (!(btn?.Context?.Parent is Explorer window)) return;

            foreach (object selectedObject in window.Selection)
            {
                if (!(selectedObject is MailItem selectedEmail)) continue;

                // Set before the switch, so after the loop it holds the last mail in the
                // selection, even for a tag that has no case below.
                openMailItemInSingleThread = selectedEmail;
                switch (btn.Tag)
                {
                    case "corporateMatter":
                        // Unlike GetContextMenuAction, these routes carry no email=text part; the
                        // mail's own parameters come from GetParamsOpenEmailThread.
                        navigateToTaskPane("matter?matterType=corporateMatter", selectedEmail);
                        break;
                    case "contract":
                        navigateToTaskPane("contract", selectedEmail);
                        break;
                    case "task":
                        navigateToTaskPane("task", selectedEmail);
                        break;
                    case "litigationCase":
                        navigateToTaskPane("matter?matterType=litigationCase", selectedEmail);
                        break;
                    case "intellectualProperty":
                        navigateToTaskPane("intellectualProperty",selectedEmail);
                        break;
                    case "openCase":
                        navigateToTaskPane("activities", selectedEmail);
                        break;
                    case "logEmailAsNote":
                        navigateToTaskPane("note",  selectedEmail);
                        break;
                }
            }
        }

        /// <summary>
        /// Opens a blank legal matter form when signed in and SetupWebForm otherwise, the same
        /// steps as LegalMatterWeb_click.
        /// </summary>
        public static void LegalMatter_click()
        {
            CLogger.WriteLog(ELogLevel.INFO,"LegalMatter_click (ManagementRibbon class) - Begin");
            try
            {
                
                    if (ThisAddIn.Stat)
                    {
                    AddLegalMatterWeb addLM = new AddLegalMatterWeb();
                    Helpers.OpenForm(addLM);
                }
                    else
                    {
                        SetupWebForm oper = new SetupWebForm();
                        oper.Show();
                    }
               
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR,"LegalMatter_click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "LegalMatter_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// GetAction's LegalMatterID fallback. It opens a blank legal matter form, not tied to any
        /// mail, when signed in.
        /// </summary>
        public static void LegalMatterWeb_click()
        {
            CLogger.WriteLog(ELogLevel.INFO,"LegalMatter_click (ManagementRibbon class) - Begin");
            try
            {
                if (ThisAddIn.Stat)
                {
                    AddLegalMatterWeb addLM = new AddLegalMatterWeb();
                    Helpers.OpenForm(addLM);
                }
                else
                {
                    SetupWebForm oper = new SetupWebForm();
                    oper.Show();
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "LegalMatter_click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "LegalMatter_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Reads only the first selected item and has no ten-item limit. With five mails selected,
        /// the form opens for the first mail alone. The context-menu and LogAsLegalMatter routes
        /// use this method.
        /// </summary>
        public static void LegalMatter_Rightclick(bool IsContextMenu = false)
        {
            Language language =
                new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
            CLogger.WriteLog(ELogLevel.INFO,"LegalMatter_click (ManagementRibbon class) - Begin");
            Explorer curExplorer = Globals.ThisAddIn.Application.ActiveExplorer();
            MAPIFolder curFolder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
            try
            {
                if (ThisAddIn.Stat)
                {
                    if (curExplorer != null && curExplorer.Selection != null && curExplorer.Selection.Count > 0)
                    {
                        object selectedObj = curExplorer.Selection[1];
                        if (selectedObj is MailItem)
                        {
                            MailItem mail = selectedObj as MailItem;
                            
                            AddLegalMatterWeb addLM = new AddLegalMatterWeb(mail, IsContextMenu);
                            Helpers.OpenForm(addLM);
                        }
                        else
                        {
                            OTAMessageBoxWebForm oform =
                                new OTAMessageBoxWebForm(language.get("PleaseSelectAnEmail"),
                                    MessageTypeEnum.warning);
                            oform.Show();
                        }
                    }
                    else
                    {
                        OTAMessageBoxWebForm oform = new OTAMessageBoxWebForm(language.get("PleaseSelectAnEmail"),
                            MessageTypeEnum.warning);
                        oform.Show();
                    }
                }
                else
                {
                    SetupWebForm oper = new SetupWebForm();
                    oper.Show();
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "LegalMatter_click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "LegalMatter_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Multi-mail variant of the legal matter opener, with the same one-to-ten rules as
        /// IP_ID_click. GetAction's RC_LegalMatterID and LegalMatter_mailID fallbacks use it.
        /// </summary>
        public static void LegalMatterWeb_Rightclick(bool IsContextMenu = false)
        {
            Language language =
                new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
            CLogger.WriteLog(ELogLevel.INFO,"LegalMatterWeb_Rightclick (ManagementRibbon class) - Begin");

            Explorer curExplorer = Globals.ThisAddIn.Application.ActiveExplorer();
            MAPIFolder curFolder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
            try
            {
                if (ThisAddIn.Stat)
                {
                    if (curExplorer != null && curExplorer.Selection != null && curExplorer.Selection.Count > 0)
                    {
                        if (curExplorer.Selection.Count <= 10)
                        {
                            if (curExplorer.Selection.Count == 1)
                            {
                                object selectedObj = curExplorer.Selection[1];
                                if (selectedObj is MailItem)
                                {
                                    MailItem mail = selectedObj as MailItem;

                                    AddLegalMatterWeb addLM = new AddLegalMatterWeb(mail, IsContextMenu);
                                    Helpers.OpenForm(addLM);
                                }
                                else
                                {
                                    OTAMessageBoxWebForm oform =
                                        new OTAMessageBoxWebForm(language.get("PleaseSelectAnEmail"),
                                            MessageTypeEnum.warning);
                                    oform.Show();
                                }
                            }
                            else
                            {
                                List<MailItem> mails = MailItemHelper.GetSelectedEmails();
                                AddLegalMatterWeb addLM = new AddLegalMatterWeb(mails, IsContextMenu);
                                Helpers.OpenForm(addLM);
                            }
                        }
                        else
                        {
                            OTAMessageBoxWebForm mf = new OTAMessageBoxWebForm(language.get("msg_CantUploadMoreThanTenEmails"),
                                MessageTypeEnum.warning);
                            mf.Show();
                        }
                    }
                    else
                    {
                        OTAMessageBoxWebForm oform = new OTAMessageBoxWebForm(language.get("PleaseSelectAnEmail"),
                            MessageTypeEnum.warning);
                        oform.Show();
                    }
                }
                else
                {
                    SetupWebForm oper = new SetupWebForm();
                    oper.Show();
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR,
                    "LegalMatterWeb_Rightclick (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "LegalMatterWeb_Rightclick (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Requires the first selected item to be a mail, but opens the hearing form without
        /// passing that mail. Its log lines carry the LegalMatterWeb_Rightclick name.
        /// </summary>
        public static void AddNewHearingWeb_Click(bool IsContextMenu = false)
        {
            Language language =
                new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
            CLogger.WriteLog(ELogLevel.INFO, "LegalMatterWeb_Rightclick (ManagementRibbon class) - Begin");

            Explorer curExplorer = Globals.ThisAddIn.Application.ActiveExplorer();
            MAPIFolder curFolder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
            try
            {
                if (ThisAddIn.Stat)
                {
                    if (curExplorer != null && curExplorer.Selection != null && curExplorer.Selection.Count > 0)
                    {
                        object selectedObj = curExplorer.Selection[1];
                        if (selectedObj is MailItem)
                        {
                            AddNewHearingV710 addH = new AddNewHearingV710();
                            Helpers.OpenForm(addH);
                        }
                        else
                        {
                            OTAMessageBoxWebForm oform =
                                new OTAMessageBoxWebForm(language.get("PleaseSelectAnEmail"),
                                    MessageTypeEnum.warning);
                            oform.Show();
                        }
                    }
                    else
                    {
                        OTAMessageBoxWebForm oform = new OTAMessageBoxWebForm(language.get("PleaseSelectAnEmail"),
                            MessageTypeEnum.warning);
                        oform.Show();
                    }
                }
                else
                {
                    SetupWebForm oper = new SetupWebForm();
                    oper.Show();
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR,
                    "LegalMatterWeb_Rightclick (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "LegalMatterWeb_Rightclick (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Note-form opener with the one-to-ten selection rules. The ribbon note buttons and the
        /// context-menu upload tag fall back to it when the pane is not supported.
        /// </summary>
        public static void AddCaseNoteWebver(bool IsContextMenu = false)
        {
            Language language =
                new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
            CLogger.WriteLog(ELogLevel.INFO, "LegalMatterWeb_Rightclick (ManagementRibbon class) - Begin");

            Explorer curExplorer = Globals.ThisAddIn.Application.ActiveExplorer();
            MAPIFolder curFolder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
            try
            {
                if (ThisAddIn.Stat)
                {
                    if (curExplorer != null && curExplorer.Selection != null && curExplorer.Selection.Count > 0)
                    {
                        if (curExplorer.Selection.Count <= 10)
                        {
                            if (curExplorer.Selection.Count == 1)
                            {
                                object selectedObj = curExplorer.Selection[1];
                                if (selectedObj is MailItem)
                                {
                                    MailItem mail = selectedObj as MailItem;

                                    AddNoteToCaseWebForm addCN = new AddNoteToCaseWebForm(mail, IsContextMenu);
                                    Helpers.OpenForm(addCN);
                                }
                                else
                                {
                                    OTAMessageBoxWebForm oform =
                                        new OTAMessageBoxWebForm(language.get("PleaseSelectAnEmail"),
                                            MessageTypeEnum.warning);
                                    oform.Show();
                                }
                            }
                            else
                            {
                                List<MailItem> mails = MailItemHelper.GetSelectedEmails();
                                AddNoteToCaseWebForm addCN = new AddNoteToCaseWebForm(mails, IsContextMenu);
                                Helpers.OpenForm(addCN);
                            }
                        }
                        else
                        {
                            OTAMessageBoxWebForm mf =
                                new OTAMessageBoxWebForm(language.get("msg_CantUploadMoreThanTenEmails"),
                                    MessageTypeEnum.warning);
                            mf.Show();
                        }
                    }
                    else
                    {
                        OTAMessageBoxWebForm oform = new OTAMessageBoxWebForm(language.get("PleaseSelectAnEmail"),
                            MessageTypeEnum.warning);
                        oform.Show();
                    }
                }
                else
                {
                    SetupWebForm oper = new SetupWebForm();
                    oper.Show();
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR,
                    "LegalMatterWeb_Rightclick (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "LegalMatterWeb_Rightclick (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Opens the WinForms contact sync form when signed in and SetupWebForm otherwise.
        /// </summary>
        public static void openSyncContactForm()
        {
            try
            {
                if (ThisAddIn.Stat)
                {
                    syncContacts syncContactsForm = new syncContacts();
                    Helpers.OpenForm(syncContactsForm);
                }
                else
                {
                    SetupWebForm oper = new SetupWebForm();
                    oper.Show();
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR,
                    "openSyncContactForm (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "openSyncContactForm (ManagementRibbon class) - End");
        }

        #region Entities

        public static void Company_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "Company_click (ManagementRibbon class) - Begin");
            try
            {
                pathApp4Legal = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL");
                if (pathApp4Legal == "http://")
                {
                    OTAMessageBoxWebForm oform =
                        new OTAMessageBoxWebForm("Please Provide the App4Legal URL in Setup Form First !",
                            MessageTypeEnum.warning);
                    oform.Show();
                }
                else
                {
                    // No separator is added, so the configured base must end with a slash for
                    // companies/ to become a path segment.
                    Process.Start(pathApp4Legal + "companies/");
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Company_click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "Company_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Same steps as Company_click, with the contacts path.
        /// </summary>
        public static void Contact_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "Contact_click (ManagementRibbon class) - Begin");
            try
            {
                pathApp4Legal = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL");
                if (pathApp4Legal == "http://")
                {
                    OTAMessageBoxWebForm oform =
                        new OTAMessageBoxWebForm("Please Provide the App4Legal URL in Setup Form First !",
                            MessageTypeEnum.warning);
                    oform.Show();
                }
                else
                {
                    Process.Start(pathApp4Legal + "contacts/");
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Contact_click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "Contact_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Opens a blank task form, not tied to any mail, when signed in; otherwise it opens
        /// SetupWebForm.
        /// </summary>
        public static void TaskID_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "TaskID_click (ManagementRibbon class) - Begin");
            try
            {
                if (ThisAddIn.Stat)
                {
                    AddNewTaskWebForm addT = new AddNewTaskWebForm();
                    Helpers.OpenForm(addT);
                }
                else
                {
                    SetupWebForm oper = new SetupWebForm();
                    oper.Show();
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "TaskID_click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "TaskID_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// IsApiVersionAbove2 is checked, but both branches open AddMeetingWebFormV2.
        /// </summary>
        public static void MeetingID_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "MeetingID_click (ManagementRibbon class) - Begin");
            try
            {
                // The sign-in check is made here as well as in the GetAction case, so the method
                // works when called directly.
                if (ThisAddIn.Stat)
                {
                    if (ThisAddIn.IsApiVersionAbove2)
                    {
                        AddMeetingWebFormV2 addM = new AddMeetingWebFormV2();
                        Helpers.OpenForm(addM);
                    }
                    else
                    {
                        AddMeetingWebFormV2 addM = new AddMeetingWebFormV2();
                        Helpers.OpenForm(addM);
                    }
                }
                else
                {
                    SetupWebForm oper = new SetupWebForm();
                    oper.Show();
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "MeetingID_click (ManagementRibbon class) - Exception:" + ex.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "MeetingID_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// IsNewWebApp is checked, but both branches open AddIntellectualPropertyCaseWebFormv2.
        /// </summary>
        public static void IPID_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "IPID_click (ManagementRibbon class) - Begin");
            try
            {
                // The sign-in check is made here, as in the other form openers, before the version
                // flag is read.
                if (ThisAddIn.Stat)
                {
                    if (ThisAddIn.IsNewWebApp)
                    {
                        AddIntellectualPropertyCaseWebFormv2 addIP = new AddIntellectualPropertyCaseWebFormv2();
                        Helpers.OpenForm(addIP);
                    }
                    else
                    {
                        AddIntellectualPropertyCaseWebFormv2 addIP = new AddIntellectualPropertyCaseWebFormv2();
                        Helpers.OpenForm(addIP);
                    }
                }
                else
                {
                    SetupWebForm oper = new SetupWebForm();
                    oper.Show();
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "TaskID_click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "TaskID_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Checks the version, newest first, but every branch opens AddNewHearingV710. Versions come
        /// from ThisAddIn.Versions, not the config file.
        /// </summary>
        public static void HearingID_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "HearingID_click (ManagementRibbon class) - Begin");
            try
            {
                // Signed out, none of the version checks below run; SetupWebForm opens instead.
                if (ThisAddIn.Stat)
                {
                    string appVersion = XMLParser.ReadTextNode(ThisAddIn.Versions, "App4legalVersion");
                    // The fixed version is the first argument and the server app version the
                    // second, matching the installed-then-remote order in updatesClick.
                    if (Helpers.IsNewerVersion("7.8.1", appVersion))
                    {
                        AddNewHearingV710 addH = new AddNewHearingV710();
                        Helpers.OpenForm(addH);
                    }
                    else if (ThisAddIn.IsApiVersionAbove3)
                    {
                        AddNewHearingV710 addH = new AddNewHearingV710();
                        Helpers.OpenForm(addH);
                    }
                    else
                    {
                        AddNewHearingV710 addH = new AddNewHearingV710();
                        Helpers.OpenForm(addH);
                    }
                }
                else
                {
                    SetupWebForm oper = new SetupWebForm();
                    oper.Show();
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "HearingID_click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "HearingID_click (ManagementRibbon class) - End");
        }

        #endregion

        #region linksclick

        /// <summary>
        /// Browser link to the user's reminder list, built from the configured base URL.
        /// </summary>
        public static void ReminderID_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "ReminderID_click (ManagementRibbon class) - Begin");
            try
            {
                pathApp4Legal = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL");

                if (pathApp4Legal == "http://")
                {
                    OTAMessageBoxWebForm oform =
                        new OTAMessageBoxWebForm("Please Provide the App4Legal URL in Setup Form First !",
                            MessageTypeEnum.warning);
                    oform.Show();
                }
                else
                {
                    Process.Start(pathApp4Legal + "reminders/show_my_reminders");
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ReminderID_click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "ReminderID_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Opens the web app dashboard from the configured base URL.
        /// </summary>
        public static void App4LegalHomePage_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "App4LegalHomePage_click (ManagementRibbon class) - Begin");
            try
            {
                pathApp4Legal = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL");

                if (pathApp4Legal == "http://")
                {
                    OTAMessageBoxWebForm oform =
                        new OTAMessageBoxWebForm("Please Provide the App4Legal URL in Setup Form First !",
                            MessageTypeEnum.warning);
                    oform.Show();
                }
                else
                {
                    Process.Start(pathApp4Legal + "dashboard");
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR,
                    "App4LegalHomePage_click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "App4LegalHomePage_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Opens the litigation case list from the configured base URL.
        /// </summary>
        public static void LitigationCaseLinkID_Click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "LitigationCaseLinkID_Click (ManagementRibbon class) - Begin");
            try
            {
                pathApp4Legal = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL");

                if (pathApp4Legal == "http://")
                {
                    OTAMessageBoxWebForm oform =
                        new OTAMessageBoxWebForm("Please Provide the App4Legal URL in Setup Form First !",
                            MessageTypeEnum.warning);
                    oform.Show();
                }
                else
                {
                    Process.Start(pathApp4Legal + "cases/litigation_case/");
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR,
                    "LitigationCaseLinkID_Click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "LitigationCaseLinkID_Click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Opens the legal matter list from the configured base URL.
        /// </summary>
        public static void LegalMatterLinkID_Click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "LegalMatterLinkID_Click (ManagementRibbon class) - Begin");
            try
            {
                pathApp4Legal = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL");

                if (pathApp4Legal == "http://")
                {
                    OTAMessageBoxWebForm oform =
                        new OTAMessageBoxWebForm("Please Provide the App4Legal URL in Setup Form First !",
                            MessageTypeEnum.warning);
                    oform.Show();
                }
                else
                {
                    Process.Start(pathApp4Legal + "cases/legal_matter/");
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR,
                    "LegalMatterLinkID_Click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "LegalMatterLinkID_Click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Link to the IP list. ThisAddIn.IsNewWebApp chooses between two URL layouts under the
        /// same base URL.
        /// </summary>
        public static void IPCaseID_Click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "IPCaseID_Click (ManagementRibbon class) - Begin");
            try
            {
                pathApp4Legal = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL");

                if (pathApp4Legal == "http://")
                {
                    OTAMessageBoxWebForm oform =
                        new OTAMessageBoxWebForm("Please Provide the App4Legal URL in Setup Form First !",
                            MessageTypeEnum.warning);
                    oform.Show();
                }
                else
                {
                    if (ThisAddIn.IsNewWebApp)
                        Process.Start(pathApp4Legal + "intellectual_properties/");
                    else
                        Process.Start(pathApp4Legal + "cases/intellectual_property/");
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR,
                    "IPCaseID_Click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "IPCaseID_Click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Opens the same my-tasks path as MyTasks_Click.
        /// </summary>
        public static void TaskLinkID_Click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "TaskLinkID_Click (ManagementRibbon class) - Begin");
            try
            {
                pathApp4Legal = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL");

                if (pathApp4Legal == "http://")
                {
                    OTAMessageBoxWebForm oform =
                        new OTAMessageBoxWebForm("Please Provide the App4Legal URL in Setup Form First !",
                            MessageTypeEnum.warning);
                    oform.Show();
                }
                else
                {
                    Process.Start(pathApp4Legal + "tasks/my_tasks/");
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "TaskLinkID_Click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "TaskLinkID_Click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Opens the all-tasks list from the configured base URL. Its log lines carry the
        /// MyTasks_Click name.
        /// </summary>
        public static void AllTasks_Click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "MyTasks_Click (ManagementRibbon class) - Begin");
            try
            {
                pathApp4Legal = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL");

                if (pathApp4Legal == "http://")
                {
                    OTAMessageBoxWebForm oform =
                        new OTAMessageBoxWebForm("Please Provide the App4Legal URL in Setup Form First !",
                            MessageTypeEnum.warning);
                    oform.Show();
                }
                else
                {
                    Process.Start(pathApp4Legal + "tasks/all_tasks/");
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "MyTasks_Click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "MyTasks_Click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Opens the user's task list from the configured base URL.
        /// </summary>
        public static void MyTasks_Click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "MyTasks_Click (ManagementRibbon class) - Begin");
            try
            {
                pathApp4Legal = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL");

                if (pathApp4Legal == "http://")
                {
                    OTAMessageBoxWebForm oform =
                        new OTAMessageBoxWebForm("Please Provide the App4Legal URL in Setup Form First !",
                            MessageTypeEnum.warning);
                    oform.Show();
                }
                else
                {
                    Process.Start(pathApp4Legal + "tasks/my_tasks/");
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "MyTasks_Click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "MyTasks_Click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Opens the list of tasks the user reported, from the configured base URL.
        /// </summary>
        public static void tasksreportedbyme_Click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "tasksreportedbyme_Click (ManagementRibbon class) - Begin");
            try
            {
                pathApp4Legal = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL");

                if (pathApp4Legal == "http://")
                {
                    OTAMessageBoxWebForm oform =
                        new OTAMessageBoxWebForm("Please Provide the App4Legal URL in Setup Form First !",
                            MessageTypeEnum.warning);
                    oform.Show();
                }
                else
                {
                    Process.Start(pathApp4Legal + "tasks/tasks_reported_by_me/");
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR,
                    "tasksreportedbyme_Click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "tasksreportedbyme_Click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Opens the setup form through Helpers.OpenForm, while the sign-in prompts elsewhere call
        /// Show directly. There is no Stat check, so it opens whether signed in or not.
        /// </summary>
        public static void Setup_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "Setup_click (ManagementRibbon class) - Begin");
            try
            {
                SetupWebForm s = new SetupWebForm();
                Helpers.OpenForm(s);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Setup_click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "Setup_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Looks at one selected mail only. Its OTACases user property holds the linked cases as
        /// serialized text. An empty property opens the linked-cases form with null. Otherwise the
        /// text is converted by Helpers.serializeJson, deserialized into Cases, and the form opens
        /// if at least one case is listed. A non-empty property that lists no cases opens nothing,
        /// and two or more selected items also open nothing.
        /// </summary>
        public static void GoToCase()
        {
            try
            {
                Explorer curExplorer = Globals.ThisAddIn.Application.ActiveExplorer();
                MAPIFolder curFolder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
                if (curExplorer != null && curExplorer.Selection != null && curExplorer.Selection.Count > 0)
                {
                    if (curExplorer.Selection.Count == 1)
                    {
                        object selectedObj = curExplorer.Selection[1];
                        if (selectedObj is MailItem)
                        {
                            MailItem mail = selectedObj as MailItem;
                            // Reads the user property by name. An empty string is the
                            // no-linked-case value that every reader in this class checks.
                            string serailizedcaselist = Helpers.GetUserProperty(mail, "OTACases");
                            if (!serailizedcaselist.Equals(string.Empty))
                            {
                                // The stored text is put through Helpers.serializeJson before it
                                // is deserialized. Every reader of OTACases in this class makes
                                // the same two steps in this order.
                                string casesJson = Helpers.serializeJson(serailizedcaselist);

                                JavaScriptSerializer js = new JavaScriptSerializer();
                                var linkedCases = js.Deserialize<App4legal.Model.Classes.Cases>(casesJson);

                                if (linkedCases.data.Count > 0)
                                {
                                    LinkedCasesListWeb lcf = new LinkedCasesListWeb(linkedCases);
                                    Helpers.OpenForm(lcf);
                                }
                            }
                            else
                            {
                                LinkedCasesListWeb lcf = new LinkedCasesListWeb(null);
                                Helpers.OpenForm(lcf);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ManagementRibbin.cs GoToCase  Error:: " + e.Message);
            }
        }
        /// <summary>
        /// Company form chooser with no sign-in check of its own; GetAction checks Stat before
        /// calling it. The server API version from the Versions file decides which company form
        /// opens.
        /// </summary>
        public static void CompanyForm_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "ContactForm_click (ManagementRibbon class) - Begin");
            try
            {
                string appVersion = XMLParser.ReadTextNode(ThisAddIn.Versions, "App4legalVersion");

                string apiVersion = XMLParser.ReadTextNode(ThisAddIn.Versions, "apiVersion");

                // The API version is compared against the fixed 6.0, with the fixed value first. A
                // true result opens AddCompanyV8, and false opens the multi-address form.
                if (Helpers.IsNewerVersion("6.0", apiVersion))
                {
                    AddCompanyV8 addF = new AddCompanyV8();
                 
                    Helpers.OpenForm(addF);
                }
                else
                {
                    AddCompanySupportMultiAddress addF = new AddCompanySupportMultiAddress();
                    Helpers.OpenForm(addF);
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR,
                    "ContactForm_click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "ContactForm_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Checks the app version against "7.20.2", but both branches open AddContactV8. There is no Stat
        /// check here either.
        /// </summary>
        public static void ContactForm_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "ContactForm_click (ManagementRibbon class) - Begin");
            try
            {
                string appVersion = XMLParser.ReadTextNode(ThisAddIn.Versions, "App4legalVersion");

                if (Helpers.IsNewerVersion("7.20.2", appVersion))
                {
                    AddContactV8 addF = new AddContactV8();
                    Helpers.OpenForm(addF);
                }
                else
                {
                    AddContactV8 addF = new AddContactV8();
                    Helpers.OpenForm(addF);
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR,
                    "ContactForm_click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "ContactForm_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Contract form opener using the same 6.0 comparison as CompanyForm_click. When the
        /// comparison is false, no form opens and nothing is shown.
        /// </summary>
        public static void ContractForm_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "ContractForm_click (ManagementRibbon class) - Begin");
            try
            {
                string appVersion = XMLParser.ReadTextNode(ThisAddIn.Versions, "App4legalVersion");

                string apiVersion = XMLParser.ReadTextNode(ThisAddIn.Versions, "apiVersion");

                if (Helpers.IsNewerVersion("6.0", apiVersion))
                {
                    global::OutlookAddInApp4LegalV._1._0._0.Forms.AddContract addF = new global::OutlookAddInApp4LegalV._1._0._0.Forms.AddContract();
                    Helpers.OpenForm(addF);
                }
                else
                {
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR,
                    "ContactForm_click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "ContactForm_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Contract form opener using the one-to-ten selection rules of IP_ID_click. One mail, or
        /// the list from GetSelectedEmails, is passed with IsContextMenu to AddContract.
        /// </summary>
        public static void ContractForm_RightClick(bool IsContextMenu = false)
        {
            Language language =
                new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
            CLogger.WriteLog(ELogLevel.INFO, "ContractForm_RightClick (ManagementRibbon class) - Begin");
            Explorer curExplorer = Globals.ThisAddIn.Application.ActiveExplorer();
            MAPIFolder curFolder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
            try
            {
                if (ThisAddIn.Stat)
                {
                    if (curExplorer != null && curExplorer.Selection != null && curExplorer.Selection.Count > 0)
                    {
                        if (curExplorer.Selection.Count <= 10)
                        {
                            if (curExplorer.Selection.Count == 1)
                            {
                                object selectedObj = curExplorer.Selection[1];
                                if (selectedObj is MailItem)
                                {
                                    MailItem mail = selectedObj as MailItem;
                                 
                                    global::OutlookAddInApp4LegalV._1._0._0.Forms.AddContract addF = new global::OutlookAddInApp4LegalV._1._0._0.Forms.AddContract(mail,IsContextMenu);
                                    Helpers.OpenForm(addF);
                                }
                                else
                                {
                                    OTAMessageBoxWebForm oform =
                                        new OTAMessageBoxWebForm(language.get("PleaseSelectAnEmail"),
                                            MessageTypeEnum.warning);
                                    oform.Show();
                                }
                            }
                            else
                            {
                                List<MailItem> mails = MailItemHelper.GetSelectedEmails();

                                global::OutlookAddInApp4LegalV._1._0._0.Forms.AddContract addF =
                                    new global::OutlookAddInApp4LegalV._1._0._0.Forms.AddContract(mails,IsContextMenu);
                                Helpers.OpenForm(addF);
                            }
                        }
                        else
                        {
                            OTAMessageBoxWebForm mf =
                                new OTAMessageBoxWebForm(language.get("msg_CantUploadMoreThanTenEmails"),
                                    MessageTypeEnum.warning);
                            mf.Show();
                        }
                    }
                    else
                    {
                        OTAMessageBoxWebForm oform = new OTAMessageBoxWebForm(language.get("PleaseSelectAnEmail"),
                            MessageTypeEnum.warning);
                        oform.Show();
                    }
                }
                else
                {
                    SetupWebForm oper = new SetupWebForm();
                    oper.Show();
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR,
                    "ContractForm_RightClick (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "ContractForm_RightClick (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Opens the FTP settings form modally, so the ribbon callback returns only after the form
        /// closes. Its log lines carry the Setup_click name.
        /// </summary>
        public void FTP_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "FTP_click (ManagementRibbon class) - Begin");
            try
            {
                FTP s = new FTP();
                s.ShowDialog();
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Setup_click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "Setup_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Opens the setup form without waiting. Any Stat change happens after this method returns.
        /// </summary>
        public static void Login_Click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "Login_Click (ManagementRibbon class) - Begin");
            try
            {
                SetupWebForm ss = new SetupWebForm();
                ss.Show();
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Login_Click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "Login_Click (ManagementRibbon class) - End");
        }

        #endregion

        /// <summary>
        /// Opens a fixed documentation page in the default browser through the shell.
        /// </summary>
        public static void Outlook_App4Legal_Help_click()
        {
            CLogger.WriteLog(ELogLevel.INFO,
                "Outlook_App4Legal_Help_click (ManagementRibbon class) - Begin");
            try
            {
                Process.Start("https://documentation.lanneria.com/display/app4legal/Welcome+to+App4Legal+Outlook+Add-in+Documentation+Center");
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "linkUserGuide_LinkClicked (HelpForm Form) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO,
                "Outlook_App4Legal_Help_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Opens the about form through Helpers.OpenForm.
        /// </summary>
        public static void Outlook_App4Legal_About_click()
        {
            CLogger.WriteLog(ELogLevel.INFO,
                "Outlook_App4Legal_About_click (ManagementRibbon class) - Begin");
            try
            {
                AboutWebForm a = new AboutWebForm();
                Helpers.OpenForm(a);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR,
                    "Outlook_App4Legal_About_click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO,
                "Outlook_App4Legal_About_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Note button of the mail window: the mail comes from the inspector that hosts the
        /// control. A null mail ends the call quietly, after any sign-in prompt the helper showed;
        /// this happens when signed out, with no inspector, or when the item is not a mail. With
        /// pane support the mail goes to navigateToTaskPane; otherwise the note form opens with
        /// IsContextMenu false.
        /// </summary>
        public void UploadToApp4LegalMailReadID_click(IRibbonControl control, bool pressed)
        {
            CLogger.WriteLog(ELogLevel.INFO,
                "UploadToApp4LegalMailReadID_click (ManagementRibbon class) - Begin");
            MailItem mail = getOpenEmailItemInSingleWindow(control, pressed);
            if (mail != null)
            {
                if (mail != null)
                {
                    if (ThisAddIn.isReactSupported)
                    {
                        navigateToTaskPane("note",mail);
                    }
                    else
                    {
                    AddNoteToCaseWebForm addCN = new AddNoteToCaseWebForm(mail, false);
                    Helpers.OpenForm(addCN);
                    }
                }
            }

            CLogger.WriteLog(ELogLevel.INFO,
                "UploadToApp4LegalMailReadID_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Finds the mail open in the inspector that hosts the control. It clears
        /// openMailItemInSingleThread first, so after a failed lookup that field is null rather
        /// than an older mail. Signed in, the control's context is read as an Inspector and its
        /// current item is returned if it is a mail. Signed out, it opens the login page or
        /// SetupWebForm and returns null.
        /// </summary>
        private MailItem getOpenEmailItemInSingleWindow(IRibbonControl control, bool pressed)
        {
            MailItem mail = null;
            openMailItemInSingleThread = null;
            CLogger.WriteLog(ELogLevel.INFO,
                "getOpenEmailItemInSingleWindow (ManagementRibbon class) - Begin");
            if (ThisAddIn.Stat)
            {
                Inspector inspector = (Inspector) control.Context;
                try
                {
                    if (inspector != null)
                    {
                        // CurrentItem can be any Outlook item type, such as an appointment, so the
                        // type test below decides whether a mail is returned.
                        object item = inspector.CurrentItem;
                        if (item != null)
                        {
                            if (item is MailItem mailItem)
                            {
                                mail = mailItem;
                                openMailItemInSingleThread = mailItem;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    CLogger.WriteLog(ELogLevel.ERROR,
                        "getOpenEmailItemInSingleWindow (ManagementRibbon class) - Begin");
                }
            }
            else
            {
                if (ThisAddIn.isReactSupported)
                {
                    navigateToTaskPane("login");
                }
                else
                {
                    SetupWebForm oper = new SetupWebForm();
                    oper.Show();
                }
            }

            return mail;
        }


        /// <summary>
        /// Litigation button of the mail window. The pane gets the open mail; the fallback opens
        /// the litigation form with that one mail.
        /// </summary>
        public void LogMailAsLitigation(IRibbonControl control, bool pressed)
        {
            CLogger.WriteLog(ELogLevel.INFO,"LogMailAsLitigation_click (ManagementRibbon class) - Begin");
            MailItem mail = getOpenEmailItemInSingleWindow(control, pressed);
            if (mail != null)
            {
                if (mail != null)
                {
                    if (ThisAddIn.isReactSupported)
                    {
                        navigateToTaskPane("matter?matterType=litigationCase", mail);
                    }
                    else
                    {
                    AddLitigationCaseWebForm addc = new AddLitigationCaseWebForm(mail,false);
                    Helpers.OpenForm(addc);
                    }
                }
            }
            CLogger.WriteLog(ELogLevel.INFO,"LogMailAsLitigation_click (ManagementRibbon class) - End");
        }


        /// <summary>
        /// Task button of the mail window, using the mail found by getOpenEmailItemInSingleWindow.
        /// </summary>
        public void LogMainAsTask(IRibbonControl control, bool pressed)
        {
            CLogger.WriteLog(ELogLevel.INFO,"LogMainAsTask (ManagementRibbon class) - Begin");
            MailItem mail = getOpenEmailItemInSingleWindow(control, pressed);
            if (mail != null)
            {
                if (mail != null)
                {
                    if (ThisAddIn.isReactSupported)
                    {
                        navigateToTaskPane("task", mail);
                    }
                    else
                    {
                    AddNewTaskWebForm addT = new AddNewTaskWebForm(mail, false);
                    Helpers.OpenForm(addT);
                    }
                }
            }

            CLogger.WriteLog(ELogLevel.INFO,"LogMainAsTask (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Legal matter button of the mail window. It sets openMailItemInSingleThread once more
        /// before it navigates with the mail.
        /// </summary>
        public void LogMailAsLegalMatter(IRibbonControl control, bool pressed)
        {
            CLogger.WriteLog(ELogLevel.INFO,"LogMailAsLegalMatter (ManagementRibbon class) - Begin");
            MailItem mail = getOpenEmailItemInSingleWindow(control, pressed);
            if (mail != null)
            {
                if (mail != null)
                {
                    if (ThisAddIn.isReactSupported)
                    {
                        openMailItemInSingleThread = mail;
                        navigateToTaskPane("matter?matterType=corporateMatter", mail);

                    }
                    else
                    {
                    AddLegalMatterWeb addlm = new AddLegalMatterWeb(mail, false);
                    Helpers.OpenForm(addlm);
                    }
                }
            }

            CLogger.WriteLog(ELogLevel.INFO,"LogMailAsLegalMatter (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Contract button of the mail window. The fallback opens AddContract with the single open
        /// mail and IsContextMenu false.
        /// </summary>
        public void LogMailAsContract(IRibbonControl control, bool pressed)
        {
            CLogger.WriteLog(ELogLevel.INFO,"LogMailAsContract (ManagementRibbon class) - Begin");
            MailItem mail = getOpenEmailItemInSingleWindow(control, pressed);
            if (mail != null)
            {
                if (mail != null)
                {
                    if (ThisAddIn.isReactSupported)
                    {
                        navigateToTaskPane("contract", mail);
                    }
                    else
                    {
                    OutlookAddInApp4LegalV._1._0._0.Forms.AddContract addc = new OutlookAddInApp4LegalV._1._0._0.Forms.AddContract(mail, false);
                    Helpers.OpenForm(addc);
                    }
                }
            }
            

            CLogger.WriteLog(ELogLevel.INFO,"LogMailAsContract (ManagementRibbon class) - End");
        }

        /// <summary>
        /// IP button of the mail window. The fallback opens the IP form with the single open mail.
        /// </summary>
        public void LogMailAsIP(IRibbonControl control, bool pressed)
        {
            CLogger.WriteLog(ELogLevel.INFO,"LogMailAsIP (ManagementRibbon class) - Begin");
            MailItem mail = getOpenEmailItemInSingleWindow(control, pressed);
            if (mail != null)
            {
                if (mail != null)
                {
                    if (ThisAddIn.isReactSupported)
                    {
                        navigateToTaskPane("intellectualProperty", mail);
                    }
                    else
                    {
                    AddIntellectualPropertyCaseWebFormv2 addc = new AddIntellectualPropertyCaseWebFormv2(mail, false);
                    Helpers.OpenForm(addc);
                    }
                }
            }

            CLogger.WriteLog(ELogLevel.INFO,"LogMailAsIP (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Enabled-state callback. It returns true only when signed in, licensed, and
        /// IsNewApiVersion is false. For example, Stat true, isLicenced true and IsNewApiVersion
        /// true gives false.
        /// </summary>
        public bool GetEnabled(IRibbonControl control)
        {
            bool flag = false;
            if (ThisAddIn.Stat == true && ThisAddIn.isLicenced)
            {
                flag = true;
            }
            else
            {
                flag = false;
            }

            // Applied last, so this flag overrides a signed-in, licensed user.
            if (ThisAddIn.IsNewApiVersion)
            {
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Every signed-in, licensed case sets true whatever the control Id, so the result always
        /// matches GetEnabled.
        /// </summary>
        public bool GetEnabledLogEmailMenu(IRibbonControl control)
        {
            bool flag = true;
            if (ThisAddIn.Stat == true && ThisAddIn.isLicenced)
            {
                try
                {
                        switch (control.Id)
                        {
                            case "menu":
                                flag = true;
                                break;
                            default:
                                flag = true;
                                break;
                        }
                }
                catch (Exception ex)
                {
                    // Do nothing
                }
            }
            else
            {
                flag = false;
            }

            if (ThisAddIn.IsNewApiVersion)
            {
                flag = false;
            }
            return flag;
        }

        #region GeneralFunctions

        /// <summary>
        /// Returns true when the active explorer has a non-empty selection, whatever the item
        /// types. An exception also gives true, so callers go on as if something were selected.
        /// </summary>
        public static bool IsMailItemSelected()
        {
            CLogger.WriteLog(ELogLevel.INFO, "IsMailItemSelected (ManagementRibbon class) - Begin");
            bool isSelected = true;
            Explorer curExplorer = Globals.ThisAddIn.Application.ActiveExplorer();
            MAPIFolder curFolder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
            try
            {
                if (curExplorer != null && curExplorer.Selection != null && curExplorer.Selection.Count > 0)
                {
                    isSelected = true;
                }
                else
                {
                    isSelected = false;
                }
            }
            catch (Exception exc)
            {
                isSelected = true;
                CLogger.WriteLog(ELogLevel.ERROR, "IsMailItemSelected (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "IsMailItemSelected (ManagementRibbon class) - End");
            return isSelected;
        }
        /// <summary>
        /// Sign-out. It clears the stored user ID and key in the XML file and in ThisAddIn, shows
        /// MessageToShow, then sets Stat false. Nothing is cleared when userKey is already empty or
        /// the XML file does not exist, and Stat then keeps its value. The ribbon is invalidated on
        /// every path that does not throw, so labels and enabled states refresh.
        /// </summary>
        public void Logout_click(string MessageToShow)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Logout_click (ManagementRibbon class) - Begin");
            try
            {
                if (!ThisAddIn.userKey.Equals(""))
                {
                    if (File.Exists(ThisAddIn.pathXMLFile))
                    {
                        // The file is written before the static copy is cleared, so a saved
                        // session does not outlive the sign-out.
                        XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalLoginUserID", string.Empty);
                        ThisAddIn.userId = string.Empty;


                        XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", string.Empty);
                        ThisAddIn.userKey = string.Empty;

                        OTAMessageBoxWebForm oform = new OTAMessageBoxWebForm(MessageToShow, MessageTypeEnum.warning);
                        oform.Show();
                        // Stat is set last, after the message shows. getLabel and GetEnabled read
                        // the new value when the invalidate below makes Office call them again.
                        ThisAddIn.Stat = false;
                    }
                }

                ribbon.Invalidate();
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Logout_click (ManagementRibbon class) - Exception:" + ex.Message);
            }

            CLogger.WriteLog(ELogLevel.INFO, "Logout_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Returns true only for exactly one selected mail with a non-empty OTACases property; any
        /// error gives false. The property is not parsed here, so text that lists no cases still
        /// counts as linked.
        /// </summary>
        public bool IsLinkedTiCase(IRibbonControl control)
        {
            try
            {
                Explorer curExplorer = Globals.ThisAddIn.Application.ActiveExplorer();
                MAPIFolder curFolder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
                if (curExplorer != null && curExplorer.Selection != null && curExplorer.Selection.Count > 0)
                {
                    if (curExplorer.Selection.Count == 1)
                    {
                        object selectedObj = curExplorer.Selection[1];
                        if (selectedObj is MailItem)
                        {
                            MailItem mail = selectedObj as MailItem;
                            string serailizedcaselist = Helpers.GetUserProperty(mail, "OTACases");
                            if (serailizedcaselist.Equals(string.Empty))
                            {
                                return false;
                            }
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Error in loading mail message " + exc.Message);
                return false;
            }
        }
        public static void Updates_click()
        {
        }

        /// <summary>
        /// HTTP update check. The update URL comes from the OTAUpdateUrl node and is passed to
        /// HttpUpdate.CheckForUpdates with false as the second argument.
        /// </summary>
        public static void openAC()
        {
            HttpUpdate up = new HttpUpdate();
            string xmlPath = string.Empty;
            xmlPath = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "OTAUpdateUrl");
            up.CheckForUpdates(xmlPath, false);
        }

       

        private static void WorkerMethodLoadingCheckForUpdate(object sender, WaitWindowEventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// Label callback for the activity button: only the openCase tag gets text, and any other
        /// tag gets an empty label.
        /// </summary>
        public string Customlabel(IRibbonControl control)
        {
            Language language =
                new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
            switch (control.Tag)
            {
                case "openCase":
                    return language.get("label_activity");
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Generic click handler that opens control.Tag through the shell after the OTAStatus
        /// check. The tag itself therefore has to be the path or URL to open. Any error from
        /// Process.Start is swallowed without logging.
        /// </summary>
        public void OnAction(IRibbonControl control)
        {
            Language language =
                new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
            if (XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "OTAStatus") != "1")
            {
                OTAMessageBoxWebForm oform =
                    new OTAMessageBoxWebForm(
                        language.get("Alert_OTA_is_not_loaded_yet"),
                        MessageTypeEnum.warning);
                oform.Show();
            }
            else
            {
                try
                {
                    Process.Start(control.Tag);
                }
                catch (Exception ex)
                {
                    // Do nothing
                }
            }
        }

        /// <summary>
        /// Returns the text before the first dash, or an empty string when there is no dash or the
        /// dash comes first. Examples: 12-ab gives 12, -ab gives an empty string, and abc gives an
        /// empty string.
        /// </summary>
        public static string sep(string s)
        {
            int index = s.IndexOf("-");
            if (index > 0)
            {
                return s.Substring(0, index);
            }

            return "";
        }

        /// <summary>
        /// Returns the type of the single case linked to the one selected mail. The result is empty
        /// when the mail links several cases, links none, is not the only selection, or when an
        /// error is logged. For example, two linked cases give an empty string, and one gives that
        /// case's type.
        /// </summary>
        private string GetCaseType()
        {
            string caseType = string.Empty;
            try
            {
                Explorer curExplorer = Globals.ThisAddIn.Application.ActiveExplorer();
                MAPIFolder curFolder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
                if (curExplorer != null && curExplorer.Selection != null && curExplorer.Selection.Count > 0)
                {
                    if (curExplorer.Selection.Count == 1)
                    {
                        object selectedObj = curExplorer.Selection[1];
                        if (selectedObj is MailItem)
                        {
                            MailItem mail = selectedObj as MailItem;
                            string serailizedcaselist = Helpers.GetUserProperty(mail, "OTACases");
                            if (!serailizedcaselist.Equals(string.Empty))
                            {
                                string casesJson = Helpers.serializeJson(serailizedcaselist);

                                JavaScriptSerializer js = new JavaScriptSerializer();
                                var linkedCases = js.Deserialize<App4legal.Model.Classes.Cases>(casesJson);

                                if (linkedCases.data.Count > 1)
                                {
                                    caseType = "";
                                }
                                else
                                {
                                    var linkedCase = linkedCases.data[0];
                                    caseType = linkedCase.type;
                                }
                            }
                            else
                            {
                                caseType = "";
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Error in loading mail message " + exc.Message);
                caseType = "";
            }

            return caseType;
        }

        /// <summary>
        /// Image callback keyed by tag. The empty tag and any tag with no case get the same
        /// view-case image, and openCase gets the 48-pixel activity icon.
        /// </summary>
        public Bitmap GetImageByType(IRibbonControl control)
        {
            Bitmap image = null;

            switch (control.Tag)
            {
                case "CaseNote":
                    image = new Bitmap(Properties.Resources.Note);
                    break;

                case "IP":
                    image = new Bitmap(Properties.Resources.IPCase);
                    break;
                case "LegalMatter":
                    image = new Bitmap(Properties.Resources.Legal);
                    break;
                case "Litigation":
                    image = new Bitmap(Properties.Resources.Litigation);
                    break;

                case "":
                    image = new Bitmap(Properties.Resources.OTAViewCase);
                    break;

                case "openCase":
                    image = new Bitmap(Properties.Resources.activity48);
                    break;
                default:
                    image = new Bitmap(Properties.Resources.OTAViewCase);
                    break;
            }

            return image;
        }

        /// <summary>
        /// Only the openCase tag gets a computed super tip; any other tag gets an empty string.
        /// </summary>
        public string GetopenCaseSuperTip(IRibbonControl control)
        {
            switch (control.Tag)
            {
                case "openCase":
                    return OpenCaseSuperTip();
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// One selected mail with one linked case gives that case's name as the tip. A mail with no
        /// linked case gives View Logged Case. Several linked cases give an empty tip, as does any
        /// selection that is not exactly one mail.
        /// </summary>
        private string OpenCaseSuperTip()
        {
            string superTip = string.Empty;
            try
            {
                Explorer curExplorer = Globals.ThisAddIn.Application.ActiveExplorer();
                MAPIFolder curFolder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
                if (curExplorer != null && curExplorer.Selection != null && curExplorer.Selection.Count > 0)
                {
                    if (curExplorer.Selection.Count == 1)
                    {
                        object selectedObj = curExplorer.Selection[1];
                        if (selectedObj is MailItem)
                        {
                            MailItem mail = selectedObj as MailItem;
                            string serailizedcaselist = Helpers.GetUserProperty(mail, "OTACases");
                            if (!serailizedcaselist.Equals(string.Empty))
                            {
                                string casesJson = Helpers.serializeJson(serailizedcaselist);

                                JavaScriptSerializer js = new JavaScriptSerializer();
                                var linkedCases = js.Deserialize<App4legal.Model.Classes.Cases>(casesJson);

                                if (linkedCases.data.Count > 1)
                                {
                                }
                                else
                                {
                                    var linkedCase = linkedCases.data[0];
                                    superTip = linkedCase.name;
                                }
                            }
                            else
                            {
                                superTip = "View Logged Case";
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Error in loading mail message " + exc.Message);
            }

            return superTip;
        }

        /// <summary>
        /// Builds the activity button label from the one selected mail. Two or more selected items,
        /// or a single item that is not a mail, give View Logged Case. An empty selection or an
        /// error leaves the label empty.
        /// </summary>
        private string OpenCaseLabel()
        {
            string label = string.Empty;
            try
            {
                Explorer curExplorer = Globals.ThisAddIn.Application.ActiveExplorer();
                MAPIFolder curFolder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
                if (curExplorer != null && curExplorer.Selection != null && curExplorer.Selection.Count > 0)
                {
                    if (curExplorer.Selection.Count == 1)
                    {
                        object selectedObj = curExplorer.Selection[1];
                        if (selectedObj is MailItem)
                        {
                            MailItem mail = selectedObj as MailItem;
                            string serailizedcaselist = Helpers.GetUserProperty(mail, "OTACases");
                            if (!serailizedcaselist.Equals(string.Empty))
                            {
                                string casesJson = Helpers.serializeJson(serailizedcaselist);

                                JavaScriptSerializer js = new JavaScriptSerializer();
                                var linkedCases = js.Deserialize<App4legal.Model.Classes.Cases>(casesJson);

                                if (linkedCases.data.Count > 1)
                                {
                                }
                                else
                                {
                                    var linkedCase = linkedCases.data[0];
                                    // Uses the last segment of the case URL after the final slash.
                                    // For example, a URL ending in cases/42 gives View Logged Case
                                    // C42.
                                    label = "View Logged Case C" + linkedCase.url.Split('/').Last();
                                }
                            }
                            else
                            {
                                label = "View Logged Case";
                            }
                        }
                        else
                        {
                            label = "View Logged Case";
                        }
                    }
                    else
                    {
                        label = "View Logged Case";
                    }
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Error in loading mail message " + exc.Message);
            }

            return label;
        }

        /// <summary>
        /// Enables the activity button only for exactly one selected mail whose OTACases text lists
        /// at least one case. Every other case, and any error, leaves it disabled.
        /// </summary>
        public bool OpenCaseButtonEnabled(IRibbonControl control)
        {
            bool isButtonEnabled = false;
            try
            {
                Explorer curExplorer = Globals.ThisAddIn.Application.ActiveExplorer();
                MAPIFolder curFolder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
                if (curExplorer != null && curExplorer.Selection != null && curExplorer.Selection.Count > 0)
                {
                    if (curExplorer.Selection.Count == 1)
                    {
                        object selectedObj = curExplorer.Selection[1];
                        if (selectedObj is MailItem)
                        {
                            MailItem mail = selectedObj as MailItem;
                            string serailizedcaselist = Helpers.GetUserProperty(mail, "OTACases");
                            if (!serailizedcaselist.Equals(string.Empty))
                            {
                                string casesJson = Helpers.serializeJson(serailizedcaselist);

                                JavaScriptSerializer js = new JavaScriptSerializer();
                                var linkedCases = js.Deserialize<App4legal.Model.Classes.Cases>(casesJson);

                                if (linkedCases.data.Count > 0)
                                {
                                    isButtonEnabled = true;
                                }
                                else
                                {
                                    isButtonEnabled = false;
                                }
                            }
                            else
                            {
                                isButtonEnabled = false;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Error in loading mail message " + exc.Message);
            }

            return isButtonEnabled;
        }

        /// <summary>
        /// Scans the manifest resource names and returns the text of the first one that matches,
        /// comparing without regard to case. It returns null when none match.
        /// </summary>
        private static string GetResourceText(string resourceName)
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            for (int i = 0; i < resourceNames.Length; ++i)
            {
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (StreamReader resourceReader =
                        new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Base web URL shared by the static link handlers. The constructor sets it, and each
        /// handler overwrites it from the config file just before use.
        /// </summary>
        private static string pathApp4Legal = string.Empty;

        /// <summary>
        /// Holds the last mail taken by ContextMenuFromEmailItem, getOpenEmailItemInSingleWindow or
        /// LogMailAsLegalMatter. The lookup helper clears it to null first, and nothing in this
        /// class reads it.
        /// </summary>
        public static MailItem openMailItemInSingleThread = null;
        /// <summary>
        /// The one pane owned by navigateToTaskPane. Each successful navigation removes it and
        /// replaces it with a new pane.
        /// </summary>
        public static Microsoft.Office.Tools.CustomTaskPane myCustomTaskPane = null;
        /// <summary>
        /// Holds a status string and a message string.
        /// </summary>
        public class LogoutMSG
        {
            public string status { get; set; }

            public string msg { get; set; }
        }
    }
}
