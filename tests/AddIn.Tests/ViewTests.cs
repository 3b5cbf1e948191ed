/*
 * Checks the ribbon XML that ManagementRibbon returns for the three Outlook window types. Each
 * ribbon must use Ribbon_Load as its onLoad, and any other window type gets no ribbon. Every
 * callback named in the XML must be a public ManagementRibbon method whose argument and return
 * types fit its attribute. A fixed list of ids must be routed to GetAction.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Office.Core;
using OutlookAddInApp4LegalV._1._0._0;
using Xunit;

public class ViewTests
{
    private static readonly string[] Windows = { "Microsoft.Outlook.Explorer", "Microsoft.Outlook.Mail.Read", "Microsoft.Outlook.Mail.Compose" };
    /// <summary>
    /// Builds a fresh ManagementRibbon for each window and parses its GetCustomUI result, in the
    /// order of Windows.
    /// </summary>
    private static XDocument[] Ribbons() => Windows.Select(w => XDocument.Parse(new ManagementRibbon().GetCustomUI(w))).ToArray();

    [Fact]
    public void EachWindowGetsItsRibbonAndOtherWindowsNone()
    {
        Assert.All(Ribbons(), x => Assert.Equal("Ribbon_Load", (string)x.Root.Attribute("onLoad")));
        Assert.True(string.IsNullOrEmpty(new ManagementRibbon().GetCustomUI("Microsoft.Outlook.Appointment")));
    }

    [Fact]
    public void EveryCallbackExistsWithTheSignatureOfficeCalls()
    {
        // Picks onLoad, onAction and any attribute whose name starts with get, from every element
        // of all three ribbons.
        foreach (XAttribute a in Ribbons().SelectMany(x => x.Descendants().Attributes()).Where(a => a.Name.LocalName == "onLoad" || a.Name.LocalName == "onAction" || a.Name.LocalName.StartsWith("get")))
        {
            string kind = a.Name.LocalName, element = a.Parent.Name.LocalName;
            // Toggle buttons and check boxes pass their pressed state, so their onAction takes an
            // extra bool. For example, a checkBox whose onAction is X must resolve as
            // X(IRibbonControl, bool).
            var args = kind == "onLoad" ? new[] { typeof(IRibbonUI) } : kind == "onAction" && (element == "toggleButton" || element == "checkBox") ? new[] { typeof(IRibbonControl), typeof(bool) } : new[] { typeof(IRibbonControl) };
            MethodInfo m = typeof(ManagementRibbon).GetMethod(a.Value, args);
            Assert.True(m != null, a.Value + " for " + kind);
            var returns = kind.StartsWith("on") ? typeof(void) : kind == "getImage" ? typeof(Bitmap) : kind == "getEnabled" || kind == "getVisible" || kind == "getPressed" ? typeof(bool) : typeof(string);
            // A method that returns object is also accepted, whatever the attribute kind.
            Assert.True(returns.IsAssignableFrom(m.ReturnType) || m.ReturnType == typeof(object), a.Value);
        }
    }

    [Fact]
    public void EveryIdGetActionHandlesIsInARibbon()
    {
        // Collects ids only from elements whose onAction is exactly GetAction. The same id may
        // appear in more than one ribbon.
        var ids = Ribbons().SelectMany(x => x.Descendants()).Where(e => (string)e.Attribute("onAction") == "GetAction").Select(e => (string)e.Attribute("id")).ToList();
        foreach (string id in "ContractForm ContractForm_mailID RC_ContractID LogAsContract CompanyForm upload contactMenu attachDocs test upload_mail LitigationCaseID log_email_as_task RC_log_email_as_task time_entry_tag RC_LitigationCaseID LitigationCase_mailID LegalMatterID RC_LegalMatterID LegalMatter_mailID CompanyID ContactID TaskID MeetingID HearingID IPID RC_IP_ID IP_ID logAsExpenseItem ReminderID App4LegalHomePageID LitigationCaseLinkID LegalMatterLinkID IPCaseID AllTasks MyTasks Related btnSettings TasksReportedbyme updates SetupID ftp Outlook_App4Legal_HelpID Outlook_App4Legal_AboutID LogoutID ContactForm LogAsLitigationCase LogAsLegalMatter openCase".Split(' '))
            Assert.Contains(id, ids);
    }
}
