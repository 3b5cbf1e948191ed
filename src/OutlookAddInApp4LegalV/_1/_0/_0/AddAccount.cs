/*
 * Shows a WinForms window hosting a WebBrowser in which the user picks money accounts for a
 * company or contact and posts them to the server URL read from the add-in config file. On load
 * the form writes an embedded HTML page to the web resource folder and navigates to it. When the
 * page finishes loading, DocumentCompleted translates the labels, then fills the page from the
 * JSON response passed to the constructor, taking the company or contact path by formType. Page
 * script calls back through the ComVisible ScriptManager set as ObjectForScripting, which hands
 * the posted data to saveAccounts. The form closes on server success, on Cancel, or when the user
 * follows the link to the record.
 */
namespace OutlookAddInApp4LegalV._1._0._0
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using System.Web.Script.Serialization;
    using System.Windows.Forms;
    using App4legal.Model.Classes;
    using Jacksonsoft;
    using Newtonsoft.Json;

    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class AddAccount : Form
    {
        static string LoadJsonData = string.Empty;
        static List<IdName> nationality = new List<IdName>();
        static List<IdName> dataSourceShareWith1 = new List<IdName>();
        static List<IdName> dataSourceSharecompanies = new List<IdName>();
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;
        string jsondata = string.Empty;
        /// <summary>
        /// When non-empty, the fill methods switch to change-category mode: this id is used as the
        /// member id, and the category dropdown is shown instead of the success alert.
        /// </summary>
        string companyContactId = string.Empty;
        /// <summary>
        /// Default category sent in the custId JSON and preselected through setDefaultValue; when
        /// null it concatenates as an empty string, giving "category_id": "".
        /// </summary>
        string categoryId = null;
        string JsonResponse = string.Empty;
        string SuccessMsg = string.Empty;
        /// <summary>
        /// Set by the fill methods before the lnk click handler is attached; that handler reads it
        /// when the link is clicked.
        /// </summary>
        string Link = string.Empty;
        /// <summary>
        /// Only the exact value "company" selects the company path; any other value, including
        /// empty, goes to fillContactAccounts.
        /// </summary>
        string formType = string.Empty;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.WebBrowser webBrowser1;
        private System.Windows.Forms.Timer timer1;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private HeaderPanel headerPanel1;

        /// <summary>
        /// A call with exactly three arguments binds to this overload, because C# prefers a
        /// candidate that needs no optional parameters, so companyContactId stays string.Empty and
        /// the fill methods run in new-record mode.
        /// </summary>
        public AddAccount(string jsonResponse, string category, string type)
        {
            InitializeComponent();
            this.formType = type;
            this.categoryId = category;
            this.JsonResponse = jsonResponse;
        }

        /// <summary>
        /// Same as the three-argument constructor, but stores companyOrContactId, which turns on
        /// change-category mode when it is non-empty.
        /// </summary>
        public AddAccount(string jsonResponse, string category, string type, string companyOrContactId = null)
        {
            InitializeComponent();
            this.formType = type;
            this.categoryId = category;
            this.JsonResponse = jsonResponse;
            this.companyContactId = companyOrContactId;
        }

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        /// <summary>
        /// Returns a quoted, escaped JSON string literal for any value; Convert.ToString maps null
        /// to an empty string, so null becomes "" and the number 5 becomes "5" with quotes.
        /// </summary>
        private static string JsonString(object value)
        {
            return JsonConvert.ToString(Convert.ToString(value));
        }

        /// <summary>
        /// Runs before navigation, so the scripting object is set before the page can call
        /// window.external.
        /// </summary>
        private void AddAccount_Load(object sender, EventArgs e)
        {
            if (!ThisAddIn.newResourcesFolderExists)
            {
                Helpers.UpdateWebResourceDirectory();
            }

            // The true argument is passed through as shown; what it changes lives in Helpers.
            Helpers.checkLicenceRequest(true);

            webBrowser1.ObjectForScripting = new ScriptManager(this);
            // Shows a wait dialog while the worker writes and opens the HTML page; the real
            // filling happens later in webBrowser1_DocumentCompleted.
            Jacksonsoft.WaitWindow.Show(WorkerMethodGetCompanyData, "Please wait.....");
        }

        /// <summary>
        /// Posts the page's data string as given to the manage_money_accounts endpoint under the
        /// configured base URL. The form closes only when the reply's result field is true; a
        /// missing or false result shows the raw response in an error box. A reply that is not
        /// JSON, or a failed request, throws into the catch, which only logs, so the form stays
        /// open with no message.
        /// </summary>
        private void saveAccounts(string dataToPost)
        {
            try
            {
                CLogger.WriteLog(ELogLevel.ERROR, "AddAccount.cs - webBrowser1_DocumentCompleted - dataToPost:" + dataToPost.ToString());
                string response = Web.sendRequestToPostData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/contacts/manage_money_accounts/", dataToPost);
                CLogger.WriteLog(ELogLevel.ERROR, "AddAccount.cs - saveAccounts - Json:" + response.ToString());
                dynamic resData = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(response);
                // Read but not used in any branch; the error box shows the whole response instead.
                var errormsg = resData["error"];
                var success = resData["result"];
                if (success == true)
                {
                    this.Close();

                }
                else
                {
                    OTAMessageBoxWebForm errorBox = new OTAMessageBoxWebForm(response, MessageTypeEnum.error);
                    errorBox.Show();
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "AddAccount.cs - saveAccounts - Error:" + ex.Message.ToString());
            }

        }
        /// <summary>
        /// Copies the embedded page into the forms folder on each load, so edits to the file on
        /// disk are overwritten, then navigates to it.
        /// </summary>
        private void WorkerMethodGetCompanyData(object sender, WaitWindowEventArgs e)
        {
            string content = Properties.Resources.AddAccount;
            System.IO.File.WriteAllText(ThisAddIn.WebResourcePath + @"\forms\addAccounts.html", content);
            // Invoke runs Navigate on the thread that owns webBrowser1, which a WebBrowser control
            // needs whatever thread the wait window calls this worker on.
            this.Invoke(new Action(() => webBrowser1.Navigate(ThisAddIn.WebResourcePath + @"\forms\addAccounts.html")));
        }

        /// <summary>
        /// Fires after the page loads; labels are set before filling, and the fill methods build on
        /// elements the page defines, such as select-category, custId, msgAlert and the account
        /// table.
        /// </summary>
        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            HtmlElement btnCancel = webBrowser1.Document.GetElementById("btnCancel");
            if (btnCancel != null)
            {
                btnCancel.AttachEventHandler("onclick", delegate (object se, EventArgs ar) {

                    Close();
                });
            }

            initializelb();
            CLogger.WriteLog(ELogLevel.ERROR, "AddAccount.cs - webBrowser1_DocumentCompleted - formType:" + formType.ToString());
            if (formType == "company")
            {
                fillCompanyAccounts();
            }
            else
            {
                fillContactAccounts();
            }


        }

        /// <summary>
        /// Deserializes the constructor's JSON response as CompanyResponseSuccess and writes the
        /// company id, category options, success message and one table row per money account into
        /// the page. Any exception, such as a null data object or a null editable value, is logged
        /// and ends the fill, so rows after the failing one are not added.
        /// </summary>
        private void fillCompanyAccounts()
        {
            try
            {
                Language lang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                string json = Web.serializeJson(JsonResponse);
                CompanyResponseSuccess objCompanyResponseSuccess = serializer.Deserialize<CompanyResponseSuccess>(json);
                HtmlElement customerId = webBrowser1.Document.GetElementById("custId");
                string id = string.Empty;
                bool flagToChangeCategory = objCompanyResponseSuccess.data.flag_to_change_category;
                // Change-category mode: the caller's id replaces the server's company id, and the
                // category dropdown is filled from the response's categories.
                if (!string.IsNullOrEmpty(companyContactId))
                {
                    id = companyContactId;
                    HtmlElement categorySelect = webBrowser1.Document.GetElementById("select-category");
                    foreach (var item in objCompanyResponseSuccess.categories)
                    {
                        var key = item.Key;
                        var value = item.Value;
                        HtmlElement option = webBrowser1.Document.CreateElement("option");
                        option.SetAttribute("value", key);
                        option.InnerText = value;

                        if (categorySelect != null)
                            categorySelect.AppendChild(option);
                    }

                    // Called after the options are appended, so the page script can select
                    // categoryId among them.
                    webBrowser1.Document.InvokeScript("setDefaultValue", new Object[] { categoryId });
                }
                else
                {
                    // Strips every "COM" from the server's id, e.g. "COM00012" becomes "00012".
                    id = objCompanyResponseSuccess.data.company_id.Replace("COM", "");
                }


                if (customerId != null)
                {
                    // Stores the target for page script as hand-built JSON, e.g. id "12" and
                    // category "3" give {"model": "company","member_id": "12","category_id": "3"};
                    // id and categoryId are inserted as they are.
                    customerId.SetAttribute("value", @"{""model"": ""company"",""member_id"": """ + id + @""",""category_id"": """ + categoryId + @"""}");
                }
                string backMessage = @"Company ID is " + id;
                Link = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "companies/tab_company/" + id;
                // The translated text goes in as HTML while the id text is encoded; the anchor
                // gets id lnk so the handler near the end of this method can find it.
                string msg = lang.get("Alert_New_Company_added_successfully") + "<a id=\"lnk\" href=\"javascript:void(0)\">" + WebUtility.HtmlEncode(backMessage) + "</a>";

                HtmlElement divCategory = webBrowser1.Document.GetElementById("category-field");
                HtmlElement lbl = webBrowser1.Document.GetElementById("msgAlert");
                if (lbl != null)
                    lbl.InnerHtml = msg;

                // In change-category mode the success alert is hidden and the category field
                // shown.
                if (!string.IsNullOrEmpty(companyContactId))
                {
                    if (lbl != null)
                        lbl.Style = "display:none;";
                    if (divCategory != null)
                        divCategory.Style = "display:block;";
                }

                // This check runs after the block above, so a false flagToChangeCategory hides the
                // category field even when an id was passed in.
                if (!flagToChangeCategory)
                {
                    if (divCategory != null)
                        divCategory.Style = "display:none;";
                }


                string moneyAccount = string.Empty;

                if (objCompanyResponseSuccess.data.money_accounts != null)
                {
                    if (objCompanyResponseSuccess.data.money_accounts.Count > 0)
                    {
                        // Each account becomes one checkbox row whose data-json carries the ids
                        // page script sends back on save.
                        for (int j = 0; j < objCompanyResponseSuccess.data.money_accounts.Count; j++)
                        {
                            string disabled = string.Empty;
                            // Compared in lowercase, so "No" or "NO" also disables the checkbox; a
                            // null editable throws into the catch.
                            if (objCompanyResponseSuccess.data.money_accounts[j].editable.ToLower() == "no")
                                disabled = "disabled";

                            string commonRowItem = @"{""organization_id"": " + JsonString(objCompanyResponseSuccess.data.money_accounts[j].organization_id) + @",""currency_id"": " + JsonString(objCompanyResponseSuccess.data.money_accounts[j].currency_id) + @",""model_id"": " + JsonString(objCompanyResponseSuccess.data.money_accounts[j].model_id) + @",""account_name"": " + JsonString(objCompanyResponseSuccess.data.money_accounts[j].account_name) + @"}";
                            // The row JSON is HTML-encoded because it sits inside a single-quoted
                            // data-json attribute. The encoder turns ' into &#39; and " into
                            // &quot;, so an account name with an apostrophe cannot end the
                            // attribute early. The browser decodes the entities before page script
                            // reads the value.
                            string tableRowHtml = "<tr><td><div class=\"form-check\"><input data-json='" + WebUtility.HtmlEncode(commonRowItem) + "' class=\"form-check-input accountItem\" type=\"checkbox\" value=\"\" id=\"defaultCheck2\" " + disabled + "></div></td><td>" + WebUtility.HtmlEncode(Convert.ToString(objCompanyResponseSuccess.data.money_accounts[j].organization_name)) + "</td><td>" + WebUtility.HtmlEncode(Convert.ToString(objCompanyResponseSuccess.data.money_accounts[j].currency)) + "</td><td>" + WebUtility.HtmlEncode(Convert.ToString(objCompanyResponseSuccess.data.money_accounts[j].account_name)) + "</td></tr>";
                            // Overwritten on each pass, so after the loop it holds the last
                            // account's name.
                            moneyAccount = objCompanyResponseSuccess.data.money_accounts[j].account_name;

                            // The row is handed to the page's addTableRow script function rather
                            // than inserted from C#.
                            webBrowser1.Document.InvokeScript("addTableRow", new Object[] { tableRowHtml });
                        }
                        HtmlElement contactCompanyName = webBrowser1.Document.GetElementById("contactCompanyName");
                        if (contactCompanyName != null)
                            contactCompanyName.InnerText = "\"" + moneyAccount + "\"";
                    }
                }
                // Looked up only after msgAlert received the message HTML, since the lnk anchor
                // exists only from that point.
                HtmlElement clickLink = webBrowser1.Document.GetElementById("lnk");
                if (clickLink != null)
                    clickLink.AttachEventHandler("onclick", delegate (object se, EventArgs ar) {
                        // Opens the record page at Link with the system's default handler, then
                        // closes this form.
                        Process.Start(Link);
                        Close();
                    });

            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "AddAccount.cs - WorkerMethodGetCompanyData - Error:" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Mirrors fillCompanyAccounts for a contact: deserializes SUCCESS, uses contact_id as it
        /// is without stripping a prefix, writes model "contact", links to contacts/edit and shows
        /// the last account name without quotes. A false flag_to_change_category still hides the
        /// category field last.
        /// </summary>
        private void fillContactAccounts()
        {
            try
            {
                Language lang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                string json = Web.serializeJson(JsonResponse);
                SUCCESS objResponseSuccess = serializer.Deserialize<SUCCESS>(json);
                HtmlElement customerId;
                string id = string.Empty;
                bool flagToChangeCategory = objResponseSuccess.data.flag_to_change_category;
                if (!string.IsNullOrEmpty(companyContactId))
                {
                    id = companyContactId;
                    HtmlElement categorySelect = webBrowser1.Document.GetElementById("select-category");
                    foreach (var item in objResponseSuccess.categories)
                    {
                        var key = item.Key;
                        var value = item.Value;
                        HtmlElement option = webBrowser1.Document.CreateElement("option");
                        option.SetAttribute("value", key);
                        option.InnerText = value;

                        if (categorySelect != null)
                            categorySelect.AppendChild(option);
                    }
                    webBrowser1.Document.InvokeScript("setDefaultValue", new Object[] { categoryId });
                }
                else
                {
                    id = objResponseSuccess.data.contact_id;
                }

                customerId = webBrowser1.Document.GetElementById("custId");
                if (customerId != null)
                {
                    customerId.SetAttribute("value", @"{""model"": ""contact"",""member_id"": """ + id + @""",""category_id"": """ + categoryId + @"""}");
                }
                string backMessage = @"Contact ID is " + id;
                Link = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "contacts/edit/" + id;
                // As in the company path, the anchor with id lnk is created here and found again
                // at the end of the method.
                string msg = lang.get("Alert_New_Contact_added_successfully") + "<a id=\"lnk\" href=\"javascript:void(0)\">" + WebUtility.HtmlEncode(backMessage) + "</a>";

                HtmlElement divCategory = webBrowser1.Document.GetElementById("category-field");
                HtmlElement lbl = webBrowser1.Document.GetElementById("msgAlert");
                if (lbl != null)
                    lbl.InnerHtml = msg;

                if (!string.IsNullOrEmpty(companyContactId))
                {
                    if (lbl != null)
                        lbl.Style = "display:none;";
                    if (divCategory != null)
                        divCategory.Style = "display:block;";
                }

                if (!flagToChangeCategory)
                {
                    if (divCategory != null)
                        divCategory.Style = "display:none;";
                }
                string moneyAccount = string.Empty;
                if (objResponseSuccess.data.money_accounts != null)
                {
                    if (objResponseSuccess.data.money_accounts.Count > 0)
                    {

                        for (int j = 0; j < objResponseSuccess.data.money_accounts.Count; j++)
                        {
                            string disabled = string.Empty;
                            if (objResponseSuccess.data.money_accounts[j].editable.ToLower() == "no")
                                disabled = "disabled";

                            string commonRowItem = @"{""organization_id"": " + JsonString(objResponseSuccess.data.money_accounts[j].organization_id) + @",""currency_id"": " + JsonString(objResponseSuccess.data.money_accounts[j].currency_id) + @",""model_id"": " + JsonString(objResponseSuccess.data.money_accounts[j].model_id) + @",""account_name"": " + JsonString(objResponseSuccess.data.money_accounts[j].account_name) + @"}";
                            string tableRowHtml = "<tr><td><div class=\"form-check\"><input data-json='" + WebUtility.HtmlEncode(commonRowItem) + "' class=\"form-check-input accountItem\" type=\"checkbox\" value=\"\" id=\"defaultCheck2\" " + disabled + "></div></td><td>" + WebUtility.HtmlEncode(Convert.ToString(objResponseSuccess.data.money_accounts[j].organization_name)) + "</td><td>" + WebUtility.HtmlEncode(Convert.ToString(objResponseSuccess.data.money_accounts[j].currency)) + "</td><td>" + WebUtility.HtmlEncode(Convert.ToString(objResponseSuccess.data.money_accounts[j].account_name)) + "</td></tr>";
                            moneyAccount = objResponseSuccess.data.money_accounts[j].account_name;

                            webBrowser1.Document.InvokeScript("addTableRow", new Object[] { tableRowHtml });
                        }
                        HtmlElement contactCompanyName = webBrowser1.Document.GetElementById("contactCompanyName");
                        if (contactCompanyName != null)
                            contactCompanyName.InnerText = moneyAccount + "";
                    }
                }
                HtmlElement clickLink = webBrowser1.Document.GetElementById("lnk");
                if (clickLink != null)
                    clickLink.AttachEventHandler("onclick", delegate (object se, EventArgs ar) {
                        Process.Start(Link);
                        Close();
                    });

            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "AddAccount.cs - WorkerMethodGetCompanyData - Error:" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Sets each known label from the Language strings for the configured language; an element
        /// the page lacks is skipped, and an exception is logged without stopping the form.
        /// </summary>
        public void initializelb()
        {
            try
            {
                Language lang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
                HtmlElement hintAddAccountLb = webBrowser1.Document.GetElementById("hintAddAccount");
                if (hintAddAccountLb != null)
                    hintAddAccountLb.InnerText = lang.get("hintAddAccount");
                HtmlElement labelEntityLb = webBrowser1.Document.GetElementById("labelEntity");
                if (labelEntityLb != null)
                    labelEntityLb.InnerText = lang.get("labelEntity");
                HtmlElement labelCurrencyLb = webBrowser1.Document.GetElementById("labelCurrency");
                if (labelCurrencyLb != null)
                    labelCurrencyLb.InnerText = lang.get("labelCurrency");
                HtmlElement labelClientAccountLb = webBrowser1.Document.GetElementById("labelClientAccount");
                if (labelClientAccountLb != null)
                    labelClientAccountLb.InnerText = lang.get("labelClientAccount");
                HtmlElement addAccountButtonLb = webBrowser1.Document.GetElementById("btnAddAccount");
                if (addAccountButtonLb != null)
                    addAccountButtonLb.InnerText = lang.get("btnAddAccount");
                HtmlElement cancelButtonLb = webBrowser1.Document.GetElementById("btnCancel");
                if (cancelButtonLb != null)
                    cancelButtonLb.InnerText = lang.get("cancel");
                HtmlElement hintChangeCategoryLb = webBrowser1.Document.GetElementById("hintChangeCategory");
                if (hintChangeCategoryLb != null)
                    hintChangeCategoryLb.InnerText = lang.get("hintChangeCategory");
                // Compared in lowercase, so "Arabic" also matches; only the category hint's parent
                // gets right-to-left direction.
                if (XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false).ToLower() == "arabic")
                {
                    if (hintChangeCategoryLb != null)
                        hintChangeCategoryLb.Parent.SetAttribute("dir", "rtl");
                }
            }
            catch (Exception ex)
            {

                CLogger.WriteLog(ELogLevel.ERROR, "AddAccount.cs - initializelb - Error: " + ex.Message.ToString());

            }
        }

        /// <summary>
        /// F5 turns off browser shortcuts so the page cannot be reloaded; any other key turns them
        /// back on, since the designer starts them off, e.g. so copy and paste work after the first
        /// non-F5 key.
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

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docks the browser under the 38-pixel header panel, hides the browser context menu,
        /// suppresses script error dialogs, and wires the Load, DocumentCompleted and
        /// PreviewKeyDown handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddAccount));
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.headerPanel1 = new HeaderPanel("titleAddAccount");
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser1.Location = new System.Drawing.Point(0, 38);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.ScriptErrorsSuppressed = true;
            this.webBrowser1.Size = new System.Drawing.Size(702, 561);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.WebBrowserShortcutsEnabled = false;
            this.webBrowser1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
            this.webBrowser1.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.webBrowser1_PreviewKeyDown);
            // 
            // headerPanel1
            // 
            this.headerPanel1.BackColor = System.Drawing.Color.White;
            this.headerPanel1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.headerPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerPanel1.Location = new System.Drawing.Point(0, 0);
            this.headerPanel1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.headerPanel1.Name = "headerPanel1";
            this.headerPanel1.Size = new System.Drawing.Size(702, 38);
            this.headerPanel1.TabIndex = 5;
            // 
            // AddAccount
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(702, 599);
            this.Controls.Add(this.webBrowser1);
            this.Controls.Add(this.headerPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AddAccount";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Add Account";
            this.Load += new System.EventHandler(this.AddAccount_Load);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// ComVisible so the hosted page can call its public methods through window.external once
        /// it is set as ObjectForScripting.
        /// </summary>
        [ComVisible(true)]
        public class ScriptManager
        {
            private AddAccount mForm;
            public ScriptManager(AddAccount form)
            {
                this.mForm = form;
            }
            /// <summary>
            /// Entry point for page script: passes the data string unchanged to the form's private
            /// saveAccounts, which posts it and closes the form on success.
            /// </summary>
            public void MethodScriptSaveAccounts(string dataToPost)
            {
                this.mForm.saveAccounts(dataToPost);
            }
        }
    }
}
