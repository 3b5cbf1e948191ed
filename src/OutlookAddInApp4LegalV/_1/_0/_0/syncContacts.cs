/*
 * Lets the user pick Outlook contacts in an embedded HTML page and post them to the server's
 * add-contact API. On load, a worker reads the default Outlook Contacts folder into a JSON list
 * and into `dataSource`. It also fetches the server's country and category lists, then writes the
 * page to disk and navigates to it. The page calls back through the nested `ScriptManager` (the
 * browser's `ObjectForScripting`) to read the JSON, drag the window or start a sync. A sync runs
 * on a `BackgroundWorker`, posts each chosen contact and returns an HTML table of rejected names
 * plus a success count to the page's `returnedResuls` function.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.IO;
using App4legal.Model.Classes;
using System.Linq;
using System.ComponentModel;
using System.Web;
using System.Web.Script.Serialization;
using Jacksonsoft;
using Microsoft.Win32;
using System.Diagnostics;
using System.Threading;
using System.Configuration.Install;
using Newtonsoft.Json;

namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// Borderless-style form whose whole content is a `WebBrowser` under a header panel. It must be
    /// COM-visible so the nested script object can be reached from the page.
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    [ComVisibleAttribute(true)]
    public class syncContacts : System.Windows.Forms.Form
    {
        // Send Message API.
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        // Move Windows [using dll].
        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        /// <summary>
        /// Designer container released in `Dispose`; no component in `InitializeComponent` is added
        /// to it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Hosts the generated sync page; every label and button the user sees lives in that page's
        /// DOM.
        /// </summary>
        private System.Windows.Forms.WebBrowser webBrowser1;
        private HeaderPanel headerPanel1;

        /// <summary>
        /// Win32 non-client left-button-down message and title-bar hit-test code, used by
        /// `MoveWindow` to start a window drag.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;

        /// <summary>
        /// Country names keyed by server id, filled from the add-contact form data. It stays null
        /// if that request fails, and then no `country_id` is sent.
        /// </summary>
        private Dictionary<string, string> countries { get; set; }

        //List of contacts read from Outlook
        private List<ContactData> dataSource = new List<ContactData>();

        //JSON format contact
        private string jsonFormatContact = string.Empty;

        /// <summary>
        /// Number of contacts the server accepted in the current sync run. Reset at the start of
        /// `synAllContact` and sent to the page with the report.
        /// </summary>
        private int syncContactNum = 0;

        /// <summary>
        /// Server id of the first category whose name contains "Not Categorized". It stays empty if
        /// none is found or the request fails, and then `contact_category_id` is left out of each
        /// post.
        /// </summary>
        private string categoryId = string.Empty;

        public syncContacts()
        {
            InitializeComponent();
        }

        private void syncContacts_Load(object sender, EventArgs e)
        {
            // Must be set before the page loads so its script can call the `ScriptManager` methods
            // as `window.external`.
            webBrowser1.ObjectForScripting = new ScriptManager(this);

            Helpers.checkLicenceRequest(true);

            // Loads Outlook contacts and server form data behind a wait window; that worker ends
            // by navigating the browser, which later raises `DocumentCompleted`.
            WaitWindow.Show(WorkerMethodFillContactInCombo, "Please wait.....");


        }

        /// <summary>
        /// Starts a native window drag: capture is released and Windows is told the left button
        /// went down on the caption, so the form follows the mouse. The page triggers this through
        /// `MethodScriptMoveWindow`.
        /// </summary>
        private void MoveWindow()
        {
            try
            {
                ReleaseCapture();
                SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Runs after the generated page has loaded. It wires the page's controls to the form and
        /// applies the selected language. Any missing element is skipped by its null check.
        /// </summary>
        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                // While the add-in blocks user actions, the sync button is disabled so no post can
                // be started from this page.
                if (ThisAddIn.BlockUserAction)
                {
                    HtmlElement btnSync = webBrowser1.Document.GetElementById("btnSync");
                    if (btnSync != null)
                    {
                        btnSync.Enabled = false;
                    }
                }

                HtmlElement btnCancel = webBrowser1.Document.GetElementById("btnCancel");
                if (btnCancel != null)
                {
                    // The Cancel button lives in the HTML, so its click is hooked here to close
                    // the hosting form.
                    btnCancel.AttachEventHandler("onclick", (se, ar) =>
                    {
                        Close();
                    });
                }

                HtmlElement imgApp = webBrowser1.Document.GetElementById("imgApp");
                if (imgApp != null)
                {

                    // The image `src` is set from the local resource folder, with backslashes
                    // turned into forward slashes so the path works as a URL in the page.
                    imgApp.SetAttribute(
                        "src",
                        ThisAddIn.WebResourcePath.Replace("\\", "/") + "/images/topHeader.png"
                        );
                }


                initilazeLanguage();

                webBrowser1.ScrollBarsEnabled = false;
                // Scrolling is turned off both on the control and in the page's body style, so no
                // scrollbar appears in the fixed-size window.
                webBrowser1.Document.Body.Style = "overflow:hidden";
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, " syncContact.cs - Function name: webBrowser1_DocumentCompleted . " + ex.ToString());
            }
        }

        /// <summary>
        /// Browser shortcuts are switched off only while F5 is the pressed key, so F5 cannot
        /// refresh and reload the generated page. All other keys keep normal shortcut handling.
        /// </summary>
        private void webBrowser1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
            {
                webBrowser1.WebBrowserShortcutsEnabled = false;
            }
            else
            {
                webBrowser1.WebBrowserShortcutsEnabled = true;
            }
        }

        //callback Function call then the page load
        public void GetCotactFormOutlook()
        {
            // Reruns the same load worker as `syncContacts_Load`, regenerating the JSON and
            // renavigating the browser.
            WaitWindow.Show(WorkerMethodFillContactInCombo, "Please wait.....");
        }

        /// <summary>
        /// Builds `jsonFormatContact` and fills `dataSource` from Outlook, then loads countries and
        /// categories from the server. Each part has its own try, so a server failure still lets
        /// the page load. Finally it writes the page HTML to disk and navigates to it.
        /// </summary>
        private void WorkerMethodFillContactInCombo(object sender, WaitWindowEventArgs e)
        {
            CLogger.WriteLog(ELogLevel.INFO, " syncContact.cs -  Void: WorkerMethodFillContactInCombo : Start");

            string htmlContent;
            try
            {
                // The list is rebuilt from scratch on every run. Its shape, `{"result":[{ "id":
                // name, "text": name },...]}`, uses the full name as both id and label.
                jsonFormatContact = "{\"result\":[";

                Microsoft.Office.Interop.Outlook.NameSpace outNameSpace = ThisAddIn.m_Application.GetNamespace("MAPI");
                Microsoft.Office.Interop.Outlook.MAPIFolder contactsFolder = outNameSpace.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderContacts);
                Microsoft.Office.Interop.Outlook.Items folderItems = contactsFolder.Items;
                if (folderItems.Count > 0)
                {
                    // Items of other types (distribution lists) are skipped.
                    foreach (object folderItem in folderItems)
                    {
                        Microsoft.Office.Interop.Outlook.ContactItem myContact = folderItem as Microsoft.Office.Interop.Outlook.ContactItem;
                        if (myContact != null && !String.IsNullOrEmpty(myContact.FullName))
                        {
                            // `JsonConvert.ToString` adds the quotes and escapes the name. For a
                            // contact "Ann Lee" this appends `{ "id": "Ann Lee", "text": "Ann Lee"
                            // },`. The id is what the page later sends back to `synAllContact`.
                            jsonFormatContact = jsonFormatContact + "{ \"id\": " + JsonConvert.ToString(myContact.FullName) + ", \"text\": " + JsonConvert.ToString(myContact.FullName) + " },";

                            //Keep the contact data for the sync
                            dataSource.Add(new ContactData
                            {
                                FatherName = myContact.MiddleName,
                                FullName = myContact.FullName,
                                FirstName = myContact.FirstName,
                                LastName = myContact.LastName,
                                Birthday = myContact.Birthday.ToShortDateString(),
                                MobileTelephoneNumber = myContact.MobileTelephoneNumber,
                                BusinessTelephoneNumber = myContact.BusinessTelephoneNumber,
                                Email1Address = myContact.Email1Address,
                                WebPage = myContact.WebPage,
                                JobTitle = myContact.JobTitle,
                                street= myContact.BusinessAddressStreet,
                                city = myContact.BusinessAddressCity,
                                zip = myContact.BusinessAddressPostalCode,
                                notes = myContact.Body,
                                country = myContact.BusinessAddressCountry,
                                fax = myContact.BusinessFaxNumber,
                                state= myContact.BusinessAddressState

                            });




                        }
                    }
                }

                // Drops the comma after the last entry. With no contacts the result becomes
                // `{"result":[]}`.
                jsonFormatContact = jsonFormatContact.TrimEnd(',');


                jsonFormatContact = jsonFormatContact + "]}";

            }

            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, " syncContact.cs - Function name: WorkerMethodFillContactInCombo - StackTrace: " + ex.StackTrace.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, " syncContact.cs - Function name: WorkerMethodFillContactInCombo - Error: " + ex.Message.ToString());
            }
            try
            {
                //Get list of countries and categories of the add contact form
                string responseFromServer = Web.sendRequestToGETtData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/contacts/add/");

                JavaScriptSerializer serializer = new JavaScriptSerializer();
                // The GET response is first read only for its `error` field; the full form data is
                // deserialized only when that field is an empty string.
                errors checkErrors = serializer.Deserialize<errors>(responseFromServer);
                string error = checkErrors.error.ToString();
                if (error.Equals(""))
                {
                    string jsonTrimResult = Web.serializeJson(responseFromServer);
                    SUCCESS result = serializer.Deserialize<SUCCESS>(jsonTrimResult);
                    // Keys of this dictionary become `country_id` values in `addContactToAPI`.
                    countries = result.data.formData.countries;
                    //get the id of the "Not Categorized" category
                    foreach (var item in result.data.formData.categories)
                    {
                        // A substring match, so the first category whose name contains "Not
                        // Categorized" anywhere wins, in dictionary order.
                        if (item.Value.Contains("Not Categorized"))
                        {
                            categoryId = item.Key;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, " syncContact.cs - Function name: Get modules add contact - StackTrace: " + ex.StackTrace.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, " syncContact.cs - Function name: Get modules add contact - Error: " + ex.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, " syncContact.cs - Function name: Get modules add contact . " + ex.ToString());
            }


            htmlContent = OutlookAddInApp4LegalV._1._0._0.Properties.Resources.syncContacts;

            // The page comes from an embedded resource but is saved under the web resource folder
            // and loaded from that file.
            File.WriteAllText(ThisAddIn.WebResourcePath + "\\forms\\synContacts.html", htmlContent);
            // `Invoke` runs the navigation on the thread that owns the browser control.
            this.Invoke(new Action(() => webBrowser1.Navigate(ThisAddIn.WebResourcePath + "\\forms\\synContacts.html")));

        }



        /// <summary>
        /// Sync all contact in outlook TO API
        /// </summary>
        public void synAllContact(string contactToSync)
        {
            // The success counter is per run, so each report shows only this sync's count.
            syncContactNum = 0;
            string returnedValue = string.Empty;

            try
            {
                if (!string.IsNullOrEmpty(contactToSync))
                {
                    // `contactToSync` is the page's comma-separated list of full names; "Ann
                    // Lee,Bo Chan" gives two lookups and two posts, run one after another.
                    string[] arrOfContact = contactToSync.Split(',');
                    if(arrOfContact.Length > 0)
                    {
                        for (int i = 0; i < arrOfContact.Length; i++)
                        {
                            // The first entry with this full name is synced. A name with no entry
                            // gives null, which addContactToAPI skips.
                            var contactData = dataSource.FirstOrDefault(x=>x.FullName == arrOfContact[i]);
                            returnedValue += addContactToAPI(contactData);
                        }
                        
                    }
                   

                }

                // Only rejected contacts add rows, so a run where every post succeeds sends an
                // empty table body.
                returnedValue = "<table class=\"table\"><tbody>" + returnedValue + "</tbody></table>";
                
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, " syncContact.cs - Function name: synAllContact . " + ex.ToString());
            }

            // Called from the background worker thread, so the page script is invoked through the
            // form's UI thread with the report HTML and the success count.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() =>
                { webBrowser1.Document.InvokeScript("returnedResuls", new object[] { returnedValue, syncContactNum }); }));
            }
        }


        /// <summary>
        /// Add contact to API
        /// </summary>
        /// <param name="contactData">contactData</param>
        /// <returns>report result</returns>
        public string addContactToAPI(ContactData contactData)
        {

            CLogger.WriteLog(ELogLevel.ERROR, " syncContact.cs  - Void addContactToAPI - start ");
            
            string report = string.Empty;

            try
            {
                if (contactData != null)
                {


                    //Clean Date
                    DateTime dt;
                    // The birthday was stored with `ToShortDateString` and is parsed back under
                    // the same culture. A stored "5/3/1980" under US settings becomes
                    // "1980-05-03"; an unparsable value becomes empty.
                    if (DateTime.TryParse(contactData.Birthday, out dt))
                    {
                        // Outlook stores an unset birthday as 1/1/4501. The parsed date is checked,
                        // so the short date format of the culture does not matter.
                        if (dt == new DateTime(4501, 1, 1))
                        {
                            contactData.Birthday = "";
                        }
                        else
                        {
                            contactData.Birthday = dt.ToString("yyyy-MM-dd");
                        }

                    }
                    else
                    {
                        contactData.Birthday = "";
                    }

                    // Each optional field is added as "&name=value" only when it has text, so
                    // empty Outlook fields are left out of the post entirely.
                    string contactCat = string.Empty;
                    if (!string.IsNullOrEmpty(categoryId))
                        contactCat = "&contact_category_id=" + categoryId;

                    string address1 = string.Empty;
                    if (!string.IsNullOrEmpty(contactData.street))
                        address1 = "&address1=" + HttpUtility.UrlEncode(contactData.street);

                    string city = string.Empty;
                    if (!string.IsNullOrEmpty(contactData.city))
                        city = "&city=" + HttpUtility.UrlEncode(contactData.city);

                    string zip = string.Empty;
                    if (!string.IsNullOrEmpty(contactData.zip))
                        zip = "&zip=" + HttpUtility.UrlEncode(contactData.zip);

                    string comments = string.Empty;
                    if (!string.IsNullOrEmpty(contactData.notes))
                        comments = "&comments=" + HttpUtility.UrlEncode(contactData.notes);

                    string fax = string.Empty;
                    if (!string.IsNullOrEmpty(contactData.fax))
                        fax = "&fax=" + HttpUtility.UrlEncode(contactData.fax);

                    string state = string.Empty;
                    if (!string.IsNullOrEmpty(contactData.state))
                        state = "&state=" + HttpUtility.UrlEncode(contactData.state);

                    string country_id = string.Empty;
                    if (!string.IsNullOrEmpty(contactData.country))
                    {
                        if (countries != null)
                        {
                            try
                            {
                                // Matches case-insensitively on a substring of the country name.
                                // Outlook text "france" matches a value such as "France", and the
                                // first matching entry in dictionary order is used.
                                var data = countries.FirstOrDefault(t => t.Value.ToLower().Contains(contactData.country.ToLower()));
                                // With no match `FirstOrDefault` returns a default pair whose
                                // `Key` is null, so the parameter is left out.
                                if(data.Key != null)
                                    country_id = "&country_id=" + data.Key;
                              
                            }
                            catch (Exception ex)
                            {
                                country_id = string.Empty;
                                CLogger.WriteLog(ELogLevel.ERROR, " syncContact.cs  - Void addContactToAPI - compare countries - FirstOrDefault: error " + ex.Message.ToString());
                                CLogger.WriteLog(ELogLevel.ERROR, " syncContact.cs  - Void addContactToAPI - compare countries - FirstOrDefault: StackTrace: " + ex.StackTrace.ToString());

                            }

                        }


                    }

                    // The required fields are always sent, even when empty, and each one is
                    // URL-encoded. `dateOfBirth` is not encoded because it is either empty or
                    // already digits and hyphens.
                    string dataToPost = "firstName=" + HttpUtility.UrlEncode(contactData.FirstName) +
                       contactCat +
                       "&lastName="   + HttpUtility.UrlEncode(contactData.LastName) +
                       "&father="     + HttpUtility.UrlEncode(contactData.FatherName) +
                       "&dateOfBirth=" + contactData.Birthday +
                       "&phone="       + HttpUtility.UrlEncode(contactData.BusinessTelephoneNumber) +
                       "&jobTitle="   + HttpUtility.UrlEncode(contactData.JobTitle) +
                       "&email="      + HttpUtility.UrlEncode(contactData.Email1Address) +
                       "&mobile="     + HttpUtility.UrlEncode(contactData.MobileTelephoneNumber) +
                       "&website="    + HttpUtility.UrlEncode(contactData.WebPage) +
                       address1 +
                       city +
                       zip +
                       comments +
                       country_id +
                       fax +
                       state;


                    CLogger.WriteLog(ELogLevel.ERROR, " syncContact.cs  - Void addContactToAPI - dataToPost : " + dataToPost);
                    // Posts to the same endpoint the form data was read from with GET.
                    string content = Web.sendRequestToPostData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/contacts/add/", dataToPost);
                    CLogger.WriteLog(ELogLevel.ERROR, " syncContact.cs  - Void addContactToAPI - Json Response : " + content);

                    // The response is read as dynamic JSON, so a missing `error` or `success` key
                    // yields null rather than an exception at this point.
                    dynamic jsonResult = JsonConvert.DeserializeObject<dynamic>(content);
                    dynamic error = jsonResult["error"];
                    dynamic success = jsonResult["success"];
                    CLogger.WriteLog(ELogLevel.ERROR, " syncContact.cs  - Void addContactToAPI - p : " + error.ToString());
                    CLogger.WriteLog(ELogLevel.ERROR, " syncContact.cs  - Void addContactToAPI - s : " + success.ToString());

                    // Any non-empty `error` counts as a failure. The `error` value is parsed again
                    // as its own JSON object to reach its per-field messages.
                    if (error != null && !string.IsNullOrEmpty(error.ToString()))
                    {
                        dynamic errorData = JsonConvert.DeserializeObject<dynamic>(Convert.ToString(error));
                        dynamic firstNameError = errorData["firstName"];
                        dynamic lastNameError = errorData["lastName"];

                        if (firstNameError != null)
                        {
                            string firstNameMessage = Convert.ToString(firstNameError);
                            if (!string.IsNullOrWhiteSpace(firstNameMessage))
                            {
                                // The name is HTML-encoded because the row is inserted into the
                                // page as markup.
                                report = "<tr><td>" + System.Net.WebUtility.HtmlEncode(contactData.FullName) + "</td> <td><span class=\"label label-danger\">already exists</span></td> </tr>";
                            }
                        }
                        if (lastNameError != null)
                        {
                            string lastNameMessage = Convert.ToString(lastNameError);
                            if (!string.IsNullOrWhiteSpace(lastNameMessage))
                            {
                                // A last-name error writes the same row as a first-name error, so
                                // a contact with both still gets one row. An error only on other
                                // fields gives no row and no count.
                                report = "<tr><td>" + System.Net.WebUtility.HtmlEncode(contactData.FullName) + "</td> <td><span class=\"label label-danger\">already exists</span></td> </tr>";
                            }
                        }
                    }
                    else
                    {
                        syncContactNum++;
                    }

                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, " syncContact.cs - Function name: addContactToAPI Error: " + ex.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, " syncContact.cs - Function name: addContactToAPI . " + ex.StackTrace.ToString());
            }
          
            return report;

        }

        


        #region Thread BK groundWorker 000000000000000
        /// <summary>
        /// Starts the sync off the UI thread and returns immediately. A new worker is created on
        /// every call, and the result reaches the page through `synAllContact`'s script call rather
        /// than a completion event.
        /// </summary>
        public void bkGroundWorker(string contactToSync)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Start  syncContact.cs - Function name: bkGroundWorker . ");

            try
            {

                var worker = new BackgroundWorker();


                worker.DoWork += (s, o) =>
                {
                    synAllContact(contactToSync);

                };
                if (!worker.IsBusy)
                {
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR  syncContact.cs - Function name: bkGroundWorker . " + ex.StackTrace.ToString());
            }
            CLogger.WriteLog(ELogLevel.INFO, "End  syncContact.cs - Function name: bkGroundWorker . ");

        }

        #endregion

        #region Language 000000000000000000000000000
        /// <summary>
        /// set the language based on user selection
        /// </summary>
        private void initilazeLanguage()
        {
            // Labels come from the language stored as `SelectedLanguage` in the config file; each
            // `get` key must exist in that language's data.
            Language documentLang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));

            //*********************************************** Change Labels Based On Language ******************************************************//
            try
            {

                // Each element is looked up by id and set only if present, so a page without one
                // of these ids loses only that label.
                HtmlElement btnSync = webBrowser1.Document.GetElementById("btnSync");
                if (btnSync != null)
                    btnSync.InnerText = documentLang.get("btnSyncContact");

                HtmlElement btnCancel = webBrowser1.Document.GetElementById("btnCancel");
                if (btnCancel != null)
                    btnCancel.InnerText = documentLang.get("cancel");



                HtmlElement lblContacts = webBrowser1.Document.GetElementById("lblContacts");
                if (lblContacts != null)
                    lblContacts.InnerText = documentLang.get("contacts");

                HtmlElement outlookContactTitle = webBrowser1.Document.GetElementById("outlookContactTitle");
                if (outlookContactTitle != null)
                    outlookContactTitle.InnerText = documentLang.get("outlookContactTitle");

            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, " syncContact.cs - Function name: initilazeLanguage . " + ex.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, " syncContact.cs - Function name: StackTrack . " + ex.StackTrace.ToString());
            }
        }
        #endregion

        #region Dispose And InitializeComponent 000000000000000
        /// <summary>
        /// Clean up resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container when called from `Dispose()`, then lets the base
            // form release the browser and other child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Design Designer supported method to draw content
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(syncContacts));
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.headerPanel1 = new HeaderPanel("labelSyncContact");

            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.Location = new System.Drawing.Point(0, 38);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.ScriptErrorsSuppressed = true;
            this.webBrowser1.ScrollBarsEnabled = false;
            this.webBrowser1.Size = new System.Drawing.Size(561, 420);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser1_DocumentCompleted);
            this.webBrowser1.PreviewKeyDown += new PreviewKeyDownEventHandler(webBrowser1_PreviewKeyDown);

            this.headerPanel1.BackColor = System.Drawing.Color.White;
            this.headerPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerPanel1.Location = new System.Drawing.Point(0, 0);
            this.headerPanel1.Margin = new System.Windows.Forms.Padding(2);
            this.headerPanel1.Name = "headerPanel1";
            this.headerPanel1.Size = new System.Drawing.Size(561, 38);
            this.headerPanel1.TabIndex = 1;
            // 
            // forms
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(561, 458);
            this.Controls.Add(this.webBrowser1);
            this.Controls.Add(this.headerPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "syncContacts";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "A4O";

            this.Load += new System.EventHandler(this.syncContacts_Load);
            this.ResumeLayout(false);

        }
        #endregion


        /// <summary>
        /// Closes the form; its signature matches `EventHandler`, so it can be attached directly to
        /// an event.
        /// </summary>
        private void CloseForm(object se, EventArgs ar)
        {
            this.Close();
        }

        #region ScriptManager Class 000000000000000000000000000000000000
        /// <summary>
        /// Object exposed to the page as `window.external`; each public method is callable from the
        /// page's script and acts on the owning form.
        /// </summary>
        [System.Runtime.InteropServices.ComVisibleAttribute(true)]
        public class ScriptManager
        {

            /// <summary>
            /// The form this object serves; it is set once in the constructor and used by every
            /// call.
            /// </summary>
            private syncContacts mForm;
            /// <summary>
            /// Stores a new API key in the XML settings file and in the static `userKey`, so later
            /// requests in this session use it too.
            /// </summary>
            public void MethodScriptSetNewApiKey(string newApiKey)
            {
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", newApiKey, true);
                ThisAddIn.userKey = newApiKey;
            }
            /// <summary>
            /// Lets the page trigger the shared logout routine when the server rejects the current
            /// user, passing this form to it.
            /// </summary>
            public void MethodScriptUnAutorizedUser()
            {
                Helpers.logOutFromCurrentUser(mForm);
            }
            #region Constructor SSSSSS
            public ScriptManager(syncContacts form)
            {
                mForm = form;
            }
            #endregion
            #region MethodScriptMoveWindow SSSSSS
            /// <summary>
            /// Called from the page on mouse down in its header area, since the page covers the
            /// form's own caption.
            /// </summary>
            public void MethodScriptMoveWindow()
            {
                mForm.MoveWindow();
            }
            #endregion

            #region MethodScriptGetContacts SSSSSS
            /// <summary>
            /// Returns the JSON built by the load worker. Before that worker finishes, this is the
            /// empty string the field started with.
            /// </summary>
            public string MethodScriptGetContacts()
            {
                return mForm.jsonFormatContact;
            }

            //Sync the selected contacts in the background
            public void MethodScriptSyncContacts(string contactNames)
            {
                // Receives the comma-separated full names chosen in the page and starts the
                // background sync; the report comes back later through `returnedResuls`.
                mForm.bkGroundWorker(contactNames);
            }

            #endregion




        }

        #endregion
    }
}
