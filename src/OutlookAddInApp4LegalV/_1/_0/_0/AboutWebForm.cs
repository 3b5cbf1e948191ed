/*
 * Shows the About page. The page HTML comes from resources, and FillPage writes the add-in,
 * App4Legal and API version strings into page elements by id. The script object gives the page a
 * single call back to the ribbon's help action.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace OutlookAddInApp4LegalV._1._0._0
{
    public class AboutWebForm : RecordWebForm
    {
        [ComVisible(true)]
        public class ScriptManager
        {
            public void MethodScriptHelp()
            {
                ManagementRibbon.Outlook_App4Legal_Help_click();
            }
        }

        public AboutWebForm() : base("about_OTA", null)
        {
        }

        protected override string PageHtml => Properties.Resources.AboutWebForm;

        protected override object NewScriptManager() => new ScriptManager();

        protected override void FillPage(HtmlDocument doc)
        {
            SetText(doc, "OTAVersion", ThisAddIn.version);
            SetText(doc, "App4LegalVersion", XMLParser.ReadTextNode(ThisAddIn.Versions, "App4legalVersion"));
            SetText(doc, "apiVersion", XMLParser.ReadTextNode(ThisAddIn.Versions, "apiVersion"));
        }

        /// <summary>
        /// An element missing from the page is skipped, so a page lacking one of the three ids
        /// still gets the other two filled.
        /// </summary>
        private static void SetText(HtmlDocument doc, string id, string text)
        {
            HtmlElement el = doc.GetElementById(id);
            if (el != null) el.InnerText = text;
        }
    }
}
