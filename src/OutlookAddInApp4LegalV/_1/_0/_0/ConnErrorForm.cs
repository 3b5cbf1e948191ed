/*
 * Error message box showing the generic try-again alert in the language selected in the
 * configuration file.
 */
namespace OutlookAddInApp4LegalV._1._0._0
{
    public class ConnErrorForm : OTAMessageBoxWebForm
    {
        public ConnErrorForm()
            : base(new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false)).get("Alert_Something_went_wrong_please_tryagain"), MessageTypeEnum.error)
        {
        }
    }
}
