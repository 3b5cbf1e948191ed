/*
 * Assigns the add-in's shared path fields on ThisAddIn, then creates whichever working directories
 * and XML files under them are absent. The paths must be assigned first because every later
 * existence check and creation call reads them. Existing files are left as they are, apart from
 * the OTAStatus node in Config.xml.
 */
using System;
using System.IO;

namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// Creates the local working directories and configuration files used by the add-in.
    /// </summary>
    internal class AddDataDirectory
    {
        /// <summary>
        /// Builds the working tree under %LocalAppData%\assembly\Outlook_To_JalreTec. Each step
        /// creates only what is missing, so a rerun keeps existing files. Any exception stops the
        /// remaining steps and is logged at INFO with its stack trace only.
        /// </summary>
        public static void AddAppDataToDrive()
        {
            try
            {
                Logger.setup();
                // Used only as the URL argument when a new Config.xml is created; an existing
                // Config.xml keeps whatever URL it holds.
                string hostedAppUrl = "http://";

                // Base paths under %LocalAppData%\assembly
                try
                {
                    string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    // Every path below is built from userPath. For example, a LocalAppData of
                    // "...\AppData\Local" gives
                    // "...\AppData\Local\assembly\Outlook_To_JalreTec\Config.xml".
                    ThisAddIn.userPath = localAppData + "\\assembly";
                    ThisAddIn.pathConfigFile = ThisAddIn.userPath + "\\Outlook_To_JalreTec\\Config.xml";
                    ThisAddIn.pathTemporaryDirectory = ThisAddIn.userPath + "\\Outlook_To_JalreTec\\AttachmentsTemporaryDirectory";
                    ThisAddIn.pathXMLFile = ThisAddIn.userPath + "\\Outlook_To_JalreTec\\HashKey.xml";
                    ThisAddIn.pathXMLCredentals = ThisAddIn.userPath + "\\Outlook_To_JalreTec\\Credentails.xml";
                    // This folder path, like langpath, logFolderpath and DebuggerFolderPath, ends
                    // in a backslash because file names are appended straight onto it, as in
                    // langpath + "English.resx".
                    ThisAddIn.inline = ThisAddIn.userPath + "\\Outlook_To_JalreTec\\inline\\";
                    ThisAddIn.OutlookVerPath = ThisAddIn.userPath + "\\Outlook_To_JalreTec\\OutlookVersion.xml";
                    ThisAddIn.Versions = ThisAddIn.userPath + "\\Outlook_To_JalreTec\\Versions.xml";
                    ThisAddIn.langpath = ThisAddIn.userPath + "\\Outlook_To_JalreTec\\languages\\";
                    ThisAddIn.temporary = ThisAddIn.userPath + "\\Outlook_To_JalreTec\\temp";
                    ThisAddIn.WebResourcePath = ThisAddIn.userPath + "\\Outlook_To_JalreTec\\webresources";
                    ThisAddIn.pathLogFile = ThisAddIn.userPath + "\\Outlook_To_JalreTec\\Logger\\loger.log";
                    ThisAddIn.logFolderpath = ThisAddIn.userPath + "\\Outlook_To_JalreTec\\Logger\\";
                    ThisAddIn.DebuggerFolderPath = ThisAddIn.userPath + "\\Outlook_To_JalreTec\\debugger\\";
                    ThisAddIn.update = "no";
                    ThisAddIn.size = "500KB";
                }
                catch (Exception)
                {
                    // Fall back to defaults
                    ThisAddIn.update = "no";
                    ThisAddIn.size = "500KB";
                    // Only temporary gets a fallback path here; every other path field keeps the
                    // value it had before this call, and the checks below use those values.
                    ThisAddIn.temporary = "C:\\Outlook_To_JalreTec\\temp";
                }

                try
                {
                    // These two calls run on every start, and any exception from them is ignored
                    // so that the remaining setup steps still run.
                    Helpers.UpdateWebResourceDirectory();
                    Helpers.UpdateLangResourcesAtFirstRun();
                }
                catch (Exception)
                {
                }

                // When OutlookVersion.xml is missing, UpdateWebResourceDirectory runs a second
                // time, after the file has been created.
                if (!File.Exists(ThisAddIn.OutlookVerPath))
                {
                    XMLParser.CreateXMLOutlookVersion();
                    Helpers.UpdateWebResourceDirectory();
                }

                if (!File.Exists(ThisAddIn.Versions))
                {
                    XMLParser.CreateXMLVersions();
                }

                // The .resx files are written only when the whole languages folder is missing. A
                // folder that exists but lacks one of the files is not refilled here.
                if (!Directory.Exists(ThisAddIn.langpath))
                {
                    Directory.CreateDirectory(ThisAddIn.langpath);
                    File.WriteAllText(ThisAddIn.langpath + "English.resx", Properties.Resources.English);
                    File.WriteAllText(ThisAddIn.langpath + "Arabic.resx", Properties.Resources.Arabic);
                    File.WriteAllText(ThisAddIn.langpath + "French.resx", Properties.Resources.French);
                    File.WriteAllText(ThisAddIn.langpath + "Spanish.resx", Properties.Resources.Spanish);
                }

                if (!Directory.Exists(ThisAddIn.WebResourcePath))
                {
                    Helpers.CopyAndExtractWebResourseFolder();
                }

                if (!Directory.Exists(ThisAddIn.temporary))
                {
                    Directory.CreateDirectory(ThisAddIn.temporary);
                }

                if (!File.Exists(ThisAddIn.pathConfigFile))
                {
                    // The attachments directory is created only together with a new Config.xml. If
                    // Config.xml exists but the directory does not, this method leaves it missing.
                    XMLParser.CreateXMLConfig(ThisAddIn.pathConfigFile, hostedAppUrl, ThisAddIn.pathTemporaryDirectory, ThisAddIn.pathLogFile, ThisAddIn.size);
                    if (!Directory.Exists(ThisAddIn.pathTemporaryDirectory))
                    {
                        Directory.CreateDirectory(ThisAddIn.pathTemporaryDirectory);
                    }
                }
                else
                {
                    Helpers.UpdateXMlpathConfigFile();
                    // OTAStatus is set to 0 for an existing config and set back to 1 at the end
                    // only if every step in between succeeds. An exception there therefore leaves
                    // it at 0.
                    XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "OTAStatus", "0", false);
                }

                if (!File.Exists(ThisAddIn.pathXMLFile))
                {
                    XMLParser.CreateXMLFile(ThisAddIn.pathXMLFile);
                }

                if (!Directory.Exists(ThisAddIn.inline))
                {
                    Directory.CreateDirectory(ThisAddIn.inline);
                }

                if (!Directory.Exists(ThisAddIn.logFolderpath))
                {
                    // This runs only when the log folder is missing, and before the folder itself
                    // is created.
                    Helpers.UpdateXMLogesPath();
                    Directory.CreateDirectory(ThisAddIn.logFolderpath);
                }

                if (!Directory.Exists(ThisAddIn.DebuggerFolderPath))
                {
                    Directory.CreateDirectory(ThisAddIn.DebuggerFolderPath);
                }

                if (!File.Exists(ThisAddIn.pathXMLCredentals))
                {
                    XMLParser.CreateXMLCredentails(ThisAddIn.pathXMLCredentals);
                }

                // This line runs for both new and existing configs, and only after all of the
                // creation steps above have completed without an exception.
                XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "OTAStatus", "1", false);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.INFO, ex.StackTrace);
            }
        }
    }
}
