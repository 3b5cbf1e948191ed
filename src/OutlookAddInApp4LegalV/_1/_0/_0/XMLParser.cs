using System;
using System.IO;
using System.Text;
using System.Xml;

namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// Writes the add-in's settings files with fixed element names and reads or changes single
    /// values in them by tag name. The element names are the lookup keys for ReadTextNode and
    /// ChangeXmlNode, so renaming one, or adding a second element with the same name, changes which
    /// value those methods find.
    /// </summary>
    class XMLParser
    {
        #region XMLConfigFile methods

        /// <summary>
        /// Writes a fresh setup file, overwriting any existing one, so all stored values return to
        /// these defaults. Failures are logged and swallowed; the caller cannot tell whether the
        /// file was written.
        /// </summary>
        public static void CreateXMLConfig(string pathConfigFile
                                           , string urlApp4Legal
                                           , string pathAttachmentsTemporaryDirectory
                                           , string pathLogFile
                                           , string sizeLogFile)
        {
            CLogger.WriteLog(ELogLevel.INFO, "CreateXMLConfig method (XMLParser Class) - Begin");
            //Create a new xml file
            try
            {
                // XmlDocument.Save does not create missing folders, so the directory is made
                // first.
                if (!Directory.Exists(Path.GetDirectoryName(pathConfigFile)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(pathConfigFile));
                }
                //Create Document
                XmlDocument xmlDoc = new XmlDocument();
                //Create and insert Declaration Node
                XmlNode declarationNode = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                xmlDoc.AppendChild(declarationNode);

                //Create and insert Root node
                XmlNode rootNode = xmlDoc.CreateElement("App4LegalSetup");
                xmlDoc.AppendChild(rootNode);

                //Create and insert App4LegalURL node
                XmlNode UrlNode = xmlDoc.CreateElement("App4LegalURL");
                UrlNode.AppendChild(xmlDoc.CreateTextNode(urlApp4Legal));
                rootNode.AppendChild(UrlNode);

                // for updation in the ota  add the new node 
                XmlNode otaUpdateUrl = xmlDoc.CreateElement("OTAUpdateUrl");
                // Every element is written, even when empty, because ChangeXmlNode only changes
                // elements that already exist. An element left out here cannot be set later
                // through ChangeXmlNode.
                otaUpdateUrl.AppendChild(xmlDoc.CreateTextNode(""));
                rootNode.AppendChild(otaUpdateUrl);
                //Create and insert AttachmentsTemporaryDirectoryPath node
                XmlNode attachmentsTemporaryDirectoryPathNode = xmlDoc.CreateElement("AttachmentsTemporaryDirectoryPath");
                attachmentsTemporaryDirectoryPathNode.AppendChild(xmlDoc.CreateTextNode(pathAttachmentsTemporaryDirectory));
                rootNode.AppendChild(attachmentsTemporaryDirectoryPathNode);

                //Create and insert App4LegalLogfile node
                XmlNode app4LegalLogFile = xmlDoc.CreateElement("App4LegalLogFile");
                //Create and insert App4LegalLogfilePath child of App4LegalLogFile node
                XmlNode app4LegalLogFileNode = xmlDoc.CreateElement("App4LegalLogFilePath");
                app4LegalLogFileNode.AppendChild(xmlDoc.CreateTextNode(pathLogFile));
                app4LegalLogFile.AppendChild(app4LegalLogFileNode);
                rootNode.AppendChild(app4LegalLogFile);
                //Create and insert FTP node
                XmlNode FTPNode = xmlDoc.CreateElement("FTP");
                FTPNode.AppendChild(xmlDoc.CreateTextNode(""));
                rootNode.AppendChild(FTPNode);
                //Create and insert FTPU node
                XmlNode FTPU = xmlDoc.CreateElement("FTPU");
                FTPU.AppendChild(xmlDoc.CreateTextNode(""));
                rootNode.AppendChild(FTPU);
                //Create and insert FTPState node
                XmlNode FTPStateNode = xmlDoc.CreateElement("FTPState");
                FTPStateNode.AppendChild(xmlDoc.CreateTextNode(""));
                rootNode.AppendChild(FTPStateNode);
                //Create and insert FTPPNode
                XmlNode FTPPNode = xmlDoc.CreateElement("FTPP");
                FTPPNode.AppendChild(xmlDoc.CreateTextNode(""));
                rootNode.AppendChild(FTPPNode);
                //Create and insert OTANode
                XmlNode OTAStatusNode = xmlDoc.CreateElement("OTAStatus");
                // Values are kept as text, so these defaults are the literal strings "0", "no" and
                // "light"; ReadTextNode hands them back unchanged.
                OTAStatusNode.AppendChild(xmlDoc.CreateTextNode("0"));
                rootNode.AppendChild(OTAStatusNode);
                //Create and insert reactApp
                XmlNode reactApp = xmlDoc.CreateElement("reactApp");
                reactApp.AppendChild(xmlDoc.CreateTextNode("0"));
                rootNode.AppendChild(reactApp);
                //Create and insert includeEmailHeaderAndTimeStamp
                XmlNode includeEmailHeaderAndTimeStamp = xmlDoc.CreateElement("includeEmailHeaderAndTimeStamp");
                includeEmailHeaderAndTimeStamp.AppendChild(xmlDoc.CreateTextNode("no"));
                rootNode.AppendChild(includeEmailHeaderAndTimeStamp);
                //includeEmailAttachmentInAutomatedRules
                XmlNode includeEmailAttachmentInAutomatedRules = xmlDoc.CreateElement("includeEmailAttachmentInAutomatedRules");
                includeEmailAttachmentInAutomatedRules.AppendChild(xmlDoc.CreateTextNode("no"));
                rootNode.AppendChild(includeEmailAttachmentInAutomatedRules);
                ////outlookTheme
                XmlNode outlookTheme = xmlDoc.CreateElement("outlookTheme");
                outlookTheme.AppendChild(xmlDoc.CreateTextNode("light"));
                rootNode.AppendChild(outlookTheme);
                ////themeVersion
                XmlNode themeVersion = xmlDoc.CreateElement("themeVersion");
                themeVersion.AppendChild(xmlDoc.CreateTextNode(""));
                rootNode.AppendChild(themeVersion);
                ////themeObj
                XmlNode themeObj = xmlDoc.CreateElement("themeObj");
                themeObj.AppendChild(xmlDoc.CreateTextNode(""));
                rootNode.AppendChild(themeObj);
                //Create and insert saved-timer node
                XmlNode savedTimer = xmlDoc.CreateElement("saved-timer");
                savedTimer.AppendChild(xmlDoc.CreateTextNode(""));
                rootNode.AppendChild(savedTimer);
                //Create and insert SelectedLanguage node
                XmlNode SelectedLanguage = xmlDoc.CreateElement("SelectedLanguage");
                SelectedLanguage.AppendChild(xmlDoc.CreateTextNode(""));
                rootNode.AppendChild(SelectedLanguage);

                XmlNode webView2Rendering = xmlDoc.CreateElement("webView2Rendering");
                webView2Rendering.AppendChild(xmlDoc.CreateTextNode("no"));
                rootNode.AppendChild(webView2Rendering);

                XmlNode HostedAppURLNode = xmlDoc.CreateElement("HostedAppURL");
                HostedAppURLNode.AppendChild(xmlDoc.CreateTextNode(""));
                rootNode.AppendChild(HostedAppURLNode);

                XmlNode ImageFormat = xmlDoc.CreateElement("ImageFormat");
                ImageFormat.AppendChild(xmlDoc.CreateTextNode(""));
                rootNode.AppendChild(ImageFormat);

                XmlNode CloudSignInURL = xmlDoc.CreateElement("CloudSignInURL");
                CloudSignInURL.AppendChild(xmlDoc.CreateTextNode(""));
                rootNode.AppendChild(CloudSignInURL);


                //Finally save it
                xmlDoc.Save(pathConfigFile);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "CreateXMLConfig method (XMLParser Class) - Exception:" + ex.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "CreateXMLConfig method (XMLParser Class) - End");
        }
        /// <summary>
        /// Rebuilds the setup file from scratch, carrying over the URL, the attachments path, the
        /// log file path, the four FTP values and every other element that CreateXMLConfig writes
        /// and the old file holds. An element the old file lacks stays absent, so the config repair
        /// at start adds it with its default. There is no try/catch here, so a directory or save
        /// failure reaches the caller.
        /// </summary>
        public static void UpdateXMLConfig()
        {
            
            if (!Directory.Exists(Path.GetDirectoryName(ThisAddIn.pathConfigFile)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(ThisAddIn.pathConfigFile));
            }
            //Create Document
            XmlDocument xmlDoc = new XmlDocument();
            //Create and insert Declaration Node
            XmlNode declarationNode = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            xmlDoc.AppendChild(declarationNode);

            //Create and insert Root node
            XmlNode rootNode = xmlDoc.CreateElement("App4LegalSetup");
            xmlDoc.AppendChild(rootNode);

            //Create and insert App4LegalURL node
            XmlNode UrlNode = xmlDoc.CreateElement("App4LegalURL");
            // Each ReadTextNode call loads the file from disk again, so every value must be read
            // before the Save at the end overwrites it. If the file does not exist yet, each read
            // gives an empty string and the new file holds empty values.
            UrlNode.AppendChild(xmlDoc.CreateTextNode(ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false)));
            rootNode.AppendChild(UrlNode);
            //Create and insert AttachmentsTemporaryDirectoryPath node
            XmlNode attachmentsTemporaryDirectoryPathNode = xmlDoc.CreateElement("AttachmentsTemporaryDirectoryPath");
            attachmentsTemporaryDirectoryPathNode.AppendChild(xmlDoc.CreateTextNode(ReadTextNode(ThisAddIn.pathConfigFile, "AttachmentsTemporaryDirectoryPath", false)));
            rootNode.AppendChild(attachmentsTemporaryDirectoryPathNode);

            //Create and insert App4LegalLogfile node
            XmlNode app4LegalLogFile = xmlDoc.CreateElement("App4LegalLogFile");
            //Create and insert App4LegalLogfilePath child of App4LegalLogFile node
            XmlNode app4LegalLogFileNode = xmlDoc.CreateElement("App4LegalLogFilePath");
            // GetElementsByTagName searches the whole document, so the nested log path is found
            // without naming its App4LegalLogFile parent.
            app4LegalLogFileNode.AppendChild(xmlDoc.CreateTextNode(ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalLogFilePath", false)));
            app4LegalLogFile.AppendChild(app4LegalLogFileNode);
            rootNode.AppendChild(app4LegalLogFile);
            //Create and insert FTP node
            XmlNode FTPNode = xmlDoc.CreateElement("FTP");
            FTPNode.AppendChild(xmlDoc.CreateTextNode(ReadTextNode(ThisAddIn.pathConfigFile, "FTP", false)));
            rootNode.AppendChild(FTPNode);
            //Create and insert FTPU node
            XmlNode FTPU = xmlDoc.CreateElement("FTPU");
            FTPU.AppendChild(xmlDoc.CreateTextNode(ReadTextNode(ThisAddIn.pathConfigFile, "FTPU", false)));
            rootNode.AppendChild(FTPU);
            //Create and insert FTPState node
            XmlNode FTPStateNode = xmlDoc.CreateElement("FTPState");
            FTPStateNode.AppendChild(xmlDoc.CreateTextNode(ReadTextNode(ThisAddIn.pathConfigFile, "FTPState", false)));
            rootNode.AppendChild(FTPStateNode);
            //Create and insert FTPPNode
            XmlNode FTPPNode = xmlDoc.CreateElement("FTPP");
            FTPPNode.AppendChild(xmlDoc.CreateTextNode(ReadTextNode(ThisAddIn.pathConfigFile, "FTPP", false)));
            rootNode.AppendChild(FTPPNode);
            //Carry over the other settings
            foreach (string[] setting in Helpers.ConfigDefaults)
            {
                string name = setting[0];
                if (xmlDoc.GetElementsByTagName(name).Count > 0) continue;
                string text = ReadTextNode(ThisAddIn.pathConfigFile, name, false);
                if (text == null) continue;
                XmlNode node = xmlDoc.CreateElement(name);
                node.AppendChild(xmlDoc.CreateTextNode(text));
                rootNode.AppendChild(node);
            }

            //Finally save it
            xmlDoc.Save(ThisAddIn.pathConfigFile);
        }
        #endregion
        #region XMLFile methods

        /// <summary>
        /// Writes an empty login file, overwriting any existing one. Unlike CreateXMLConfig it does
        /// not create the directory, so the folder of pathXMLFile must already exist; otherwise the
        /// save fails and is only logged.
        /// </summary>
        public static void CreateXMLFile(string pathXMLFile)
        {
            CLogger.WriteLog(ELogLevel.INFO, "CreateXMLFile method (XMLParser Class) - Begin");
            //Create a new xml file
            try
            {
                //Create Document
                XmlDocument xmlDoc = new XmlDocument();
                //Create and insert Declaration Node
                XmlNode declarationNode = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                xmlDoc.AppendChild(declarationNode);

                //Create and insert Root node
                XmlNode rootNode = xmlDoc.CreateElement("App4LegalLogin");
                xmlDoc.AppendChild(rootNode);

                //Create and insert App4LegalLoginUserID node
                XmlNode App4LegalLoginUserIDNode = xmlDoc.CreateElement("App4LegalLoginUserID");
                App4LegalLoginUserIDNode.AppendChild(xmlDoc.CreateTextNode(""));
                rootNode.AppendChild(App4LegalLoginUserIDNode);
                //Create and insert App4LegalKey node
                XmlNode App4LegalKeyNode = xmlDoc.CreateElement("App4LegalKey");
                App4LegalKeyNode.AppendChild(xmlDoc.CreateTextNode(""));
                rootNode.AppendChild(App4LegalKeyNode);
                //Finally save it
                xmlDoc.Save(pathXMLFile);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "CreateXMLFile method (XMLParser Class) - Exception:" + ex.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "CreateXMLFile method (XMLParser Class) - End");
        }

        #endregion

        #region Outlook versions

        /// <summary>
        /// Writes the Outlook version file at ThisAddIn.OutlookVerPath, overwriting any existing
        /// one. Its root is "OTA", the same as the versions file, so the two are told apart only by
        /// path. Exceptions are logged with their full text, and no begin or end entries are
        /// written.
        /// </summary>
        public static void CreateXMLOutlookVersion()
        {
            try
            {
                if (!Directory.Exists(Path.GetDirectoryName(ThisAddIn.OutlookVerPath)))
                { 
                    Directory.CreateDirectory(Path.GetDirectoryName(ThisAddIn.OutlookVerPath));
                }
                //Create Document
                XmlDocument xmlDoc = new XmlDocument();
                //Create and insert Declaration Node
                XmlNode declarationNode = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                xmlDoc.AppendChild(declarationNode);

                //Create and insert Root node
                XmlNode rootNode = xmlDoc.CreateElement("OTA");
                xmlDoc.AppendChild(rootNode);

                //Create and insert OutlookVersion node
                XmlNode OutlookVersionNode = xmlDoc.CreateElement("OutlookVersion");
                OutlookVersionNode.AppendChild(xmlDoc.CreateTextNode(""));
                rootNode.AppendChild(OutlookVersionNode);

                // Save replaces the whole file, so a version stored earlier is cleared to empty.
                xmlDoc.Save(ThisAddIn.OutlookVerPath);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "AdvConfig-File failed to load" + ex.ToString());
            }
        }

        /// <summary>
        /// Writes the versions file at ThisAddIn.Versions with empty organization, product, OTA and
        /// API version values, overwriting any existing one. Exceptions are logged with their full
        /// text.
        /// </summary>
        public static void CreateXMLVersions()
        {
            try
            {
                if (!Directory.Exists(Path.GetDirectoryName(ThisAddIn.Versions)))
                { 
                    Directory.CreateDirectory(Path.GetDirectoryName(ThisAddIn.Versions));
                }
                //Create Document
                XmlDocument xmlDoc = new XmlDocument();
                //Create and insert Declaration Node
                XmlNode declarationNode = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                xmlDoc.AppendChild(declarationNode);
                

                //Create and insert Root node
                XmlNode rootNode = xmlDoc.CreateElement("OTA");
                xmlDoc.AppendChild(rootNode);

                //Create and insert OrganizationName node
                XmlNode organizationNameNode = xmlDoc.CreateElement("OrganizationName");
                organizationNameNode.AppendChild(xmlDoc.CreateTextNode(""));
                rootNode.AppendChild(organizationNameNode);
                
               
                XmlNode app4LegalversionNode = xmlDoc.CreateElement("App4legalVersion");
                app4LegalversionNode.AppendChild(xmlDoc.CreateTextNode(""));
                rootNode.AppendChild(app4LegalversionNode);
               

                XmlNode otaVersionNode = xmlDoc.CreateElement("OTAVersion");
                otaVersionNode.AppendChild(xmlDoc.CreateTextNode(""));
                rootNode.AppendChild(otaVersionNode);


                XmlNode apiVersionNode = xmlDoc.CreateElement("apiVersion");
                apiVersionNode.AppendChild(xmlDoc.CreateTextNode(""));
                rootNode.AppendChild(apiVersionNode);

                xmlDoc.Save(ThisAddIn.Versions);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "AdvConfig-File failed to load" + ex.ToString());
            }
        }
        #endregion

        #region Login

        /// <summary>
        /// Writes the credentials file with empty Email and Password and InstanceType set to "1",
        /// overwriting any existing one. The folder must already exist; a failed save is only
        /// logged.
        /// </summary>
        public static void CreateXMLCredentails(string pathXMLCredentails)
        {
            CLogger.WriteLog(ELogLevel.INFO, "CreateXMLCredentails method (XMLParser Class) - Begin");
            //Create a new xml file
            try
            {
                //Create Document
                XmlDocument xmlDoc = new XmlDocument();
                //Create and insert Declaration Node
                XmlNode declarationNode = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                xmlDoc.AppendChild(declarationNode);

                //Create and insert Root node
                XmlNode rootNode = xmlDoc.CreateElement("App4LegalCredentails");
                xmlDoc.AppendChild(rootNode);

                //Create and insert Email node
                XmlNode EmailNode = xmlDoc.CreateElement("Email");
                EmailNode.AppendChild(xmlDoc.CreateTextNode(""));
                rootNode.AppendChild(EmailNode);
                //Create and insert Password node
                XmlNode PasswordNode = xmlDoc.CreateElement("Password");
                PasswordNode.AppendChild(xmlDoc.CreateTextNode(""));
                rootNode.AppendChild(PasswordNode);
                //Create and insert InstanceType node
                XmlNode instanceTypeNode = xmlDoc.CreateElement("InstanceType");
                instanceTypeNode.AppendChild(xmlDoc.CreateTextNode("1"));
                rootNode.AppendChild(instanceTypeNode);
                //Finally save it
                xmlDoc.Save(pathXMLCredentails);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "CreateXMLCredentails method (XMLParser Class) - Exception:" + ex.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "CreateXMLCredentails method (XMLParser Class) - End");
        }

        #endregion

        #region Fav setting

        /// <summary>
        /// Writes the rules file with a single empty rule1 element, overwriting any existing one.
        /// The folder must already exist; a failed save is only logged.
        /// </summary>
        public static void CreateXMLSettingsApp(string pathXMLSettingsApp)
        {
            CLogger.WriteLog(ELogLevel.INFO, "CreateXMLSettingsApp method (XMLParser Class) - Begin");
            //Create a new xml file
            try
            {
                //Create Document
                XmlDocument xmlDoc = new XmlDocument();
                //Create and insert Declaration Node
                XmlNode declarationNode = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                xmlDoc.AppendChild(declarationNode);

                //Create and insert Root node
                XmlNode rootNode = xmlDoc.CreateElement("rules");
                xmlDoc.AppendChild(rootNode);

                //Create and insert rule1 node
                XmlNode rule1Node = xmlDoc.CreateElement("rule1");
                rule1Node.AppendChild(xmlDoc.CreateTextNode(""));
                rootNode.AppendChild(rule1Node);
                //Finally save it
                xmlDoc.Save(pathXMLSettingsApp);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "CreateXMLSettingsApp method (XMLParser Class) - Exception:" + ex.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "CreateXMLSettingsApp method (XMLParser Class) - End");
        }
        #endregion

        #region handling XML Configurations

        #region reading the xml config files

        // One reader or writer at a time: a read racing a save sees a half-written file, and
        // under Mono a save denied by an open reader has already emptied the file.
        internal static readonly object FileLock = new object();

        // read config file 
        public static string ReadTextNode(string pathFile, string targetNode, bool Cipher = false)
        {
            lock (FileLock)
            {
                string resultString = string.Empty;
                try
                {
                    //Create Document
                    XmlDocument xmlDoc = new XmlDocument();
                    if (File.Exists(pathFile))
                    {
                        //Load the document
                        xmlDoc.Load(pathFile);
                        //Get the node from the xml document
                        XmlNodeList nodeList = xmlDoc.GetElementsByTagName(targetNode);
                        // Only the first element with this tag name is read, wherever it sits in the
                        // tree. When no element matches, the indexer gives null and the method returns
                        // null. A missing file returns the empty string instead.
                        resultString = nodeList[0]?.InnerText;
                    
                        // The stored text passes through Encoding.Default, the system code page,
                        // before Helpers.Unprotect and again afterwards. ChangeXmlNode uses the same
                        // conversion around Helpers.Protect, and the two must stay matched or stored
                        // values will no longer read back.
                        if (Cipher)
                        {
                            // An empty value counts as unset and is returned as it is. This matches
                            // ChangeXmlNode, which writes an empty string without protecting it.
                            if (resultString != "")
                            {
                                resultString = Encoding.Default.GetString(Helpers.Unprotect(System.Text.Encoding.Default.GetBytes(resultString)));
                            }
                        }
                    
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed; the caller gets resultString as it stood when
                    // the exception was thrown.
                    CLogger.WriteLog(ELogLevel.ERROR, "ReadTextNode method (XMLParser Class) - Exception:" + ex.Message.ToString());
                }
                return resultString;
            }
        }

        //change the node value
        public static void ChangeXmlNode(string pathFile, string targetNode, string targetNodeText, bool Cipher = false)
        {
            lock (FileLock)
            {
                try
                {
                    //Create Document
                    XmlDocument xmlDoc = new XmlDocument();
                    // A missing file is skipped without writing anything and without a log entry.
                    if (File.Exists(pathFile))
                    {
                        //Load the document
                        xmlDoc.Load(pathFile);
                        //Get the node from the xml document
                        XmlNodeList nodeList = xmlDoc.GetElementsByTagName(targetNode);
                        byte[] result = null;
                        //Is auto encryption activated?
                        //Sets the desired node of the xml document
                        if (Cipher)
                        {
                            // An empty value is stored as empty text rather than protected, so
                            // ReadTextNode can tell an unset value from a protected one.
                            if (targetNodeText != "")
                            {
                                result = Helpers.Protect(Encoding.Default.GetBytes(targetNodeText));
                                nodeList[0].InnerText = Encoding.Default.GetString(result);
                            }
                            else
                            {
                                nodeList[0].InnerText = "";
                            }
                        }
                        else
                        {
                            nodeList[0].InnerText = targetNodeText;
                        }
                    
                        // Only the first matching element is changed; the whole document is then saved
                        // back over the same path.
                        xmlDoc.Save(pathFile);
                    }
                }
                catch (Exception ex)
                {
                    CLogger.WriteLog(ELogLevel.ERROR, "ChangeXmlNode method (XMLParser Class) - Exception:" + ex.Message.ToString());
                }

            }
        }
        #endregion

        #endregion
    }
}
