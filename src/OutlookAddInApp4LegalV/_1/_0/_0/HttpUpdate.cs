using System;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// Asks the update URL for the latest add-in ({"version","url","blockMsg"}) and offers it
    /// when it is newer than ThisAddIn.version.
    /// </summary>
    public class HttpUpdate
    {
        public void CheckForUpdates(string updateUrl, bool automatic)
        {
            CLogger.WriteLog(ELogLevel.INFO, "CheckForUpdates method (HttpUpdate Class) - Begin");
            Language language = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            try
            {
                JObject update = FindUpdate(updateUrl);
                if (update != null)
                {
                    ShowForm(() => new OTAUpdateMessageBoxWebForm(language.get("Alert_new_version_detected_you_wishto_update"), (string)update["version"], (string)update["blockMsg"]));
                }
                else if (!automatic)
                {
                    ShowForm(() => new OTAMessageBoxWebForm(language.get("Alert_No_updates_found"), MessageTypeEnum.info));
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "CheckForUpdates method (HttpUpdate Class) - Exception:" + ex.Message);
                if (!automatic)
                {
                    ShowForm(() => new OTAMessageBoxWebForm(language.get("Alert_Something_went_wrong_please_tryagain"), MessageTypeEnum.error));
                }
            }
            CLogger.WriteLog(ELogLevel.INFO, "CheckForUpdates method (HttpUpdate Class) - End");
        }

        /// <summary>
        /// The same check without a window: the text the Settings page shows.
        /// </summary>
        public string SettingCheckForUpdates(string url)
        {
            Language language = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            try
            {
                if (FindUpdate(url) != null)
                {
                    return language.get("Alert_New_OTA_version_detected_updatenow");
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "SettingCheckForUpdates method (HttpUpdate Class) - Exception:" + ex.Message);
            }
            return language.get("Alert_No_updates_found");
        }

        /// <summary>
        /// The server's reply when it offers a newer version (recorded in ThisAddIn), else null.
        /// </summary>
        private static JObject FindUpdate(string url)
        {
            JObject reply = JObject.Parse(Web.sendRequestToGETtData(url));
            string version = (string)reply["version"];
            if (!Helpers.IsNewerVersion(ThisAddIn.version, version))
            {
                return null;
            }
            ThisAddIn.IsUpdateFound = true;
            ThisAddIn.newVersion = version;
            ThisAddIn.HttpUrl = (string)reply["url"];
            return reply;
        }

        /// <summary>
        /// A control made on the thread the add-in starts on (ThisAddIn_Startup): the update
        /// windows are shown on that thread, whichever thread checked.
        /// </summary>
        public static Control UiThread;

        private static void ShowForm(Func<Form> create)
        {
            Action show = () => Helpers.OpenForm(create());
            if (UiThread.InvokeRequired)
            {
                UiThread.BeginInvoke(show);
            }
            else
            {
                show();
            }
        }
    }
}
