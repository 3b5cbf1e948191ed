/*
 * A Windows Forms window for adding a company through an HTML form shown in a WebBrowser control.
 * On load, a wait-window worker fetches the lookup lists from the server's companies/add endpoint.
 * Fill_Data turns them into a JSON string of id/text pairs, and the worker then writes the
 * embedded HTML page to disk and navigates to it. When the page finishes loading, its labels are
 * translated and its buttons wired. Page script calls the nested ScriptManager to read the JSON
 * and to submit. SaveData builds a form-encoded body, and a second worker posts it and opens the
 * next window depending on the reply.
 */
using System;
using App4legal.Model.Classes;
using Jacksonsoft;
using Newtonsoft.Json;
using OutlookAddInApp4LegalV._1._0._0.Properties;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace OutlookAddInApp4LegalV._1._0._0
{
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public partial class AddCompanyV8 : Form
    {
        #region form move  

        /// <summary>
        /// Win32 message for a left-button press in a window's non-client area, and the hit-test
        /// code for the caption bar. MoveWindow sends the pair to start a drag.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;

        /// <summary>
        /// Raw Win32 SendMessage, used only by MoveWindow to post the fake caption click.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd,
                         int Msg, int wParam, int lParam);

        /// <summary>
        /// Releases the mouse capture held by the browser control, so Windows can hand the drag to
        /// the caption.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        #endregion

        /// <summary>
        /// Raw reply of the GET request. It is set by the load worker and parsed by Fill_Data.
        /// </summary>
        string jsondata = string.Empty;
        /// <summary>
        /// Id passed in by the constructor. When it is non-null, DocumentCompleted shows a popup
        /// for it; the save worker passes a just-created company_id here when it opens a fresh
        /// form.
        /// </summary>
        string CompanyID = null;
        /// <summary>
        /// Form-encoded body built by SaveData. WorkerMethodSaveCompanyData reads it, so it must be
        /// assigned before that worker starts.
        /// </summary>
        string dataToPost = string.Empty;
        /// <summary>
        /// Category id remembered by SaveData, only when the page sent a non-empty one, and handed
        /// to AddAccount after a save.
        /// </summary>
        string selectCategoryGlobal = string.Empty;
        /// <summary>
        /// Any non-empty value makes the save worker open another blank add form instead of the
        /// success message.
        /// </summary>
        string CreateAnotherGlobal = string.Empty;

        /// <summary>
        /// Builds the designer controls, then keeps the optional id for DocumentCompleted.
        /// </summary>
        public AddCompanyV8(string Companyid = null)
        {
            InitializeComponent();
            CompanyID = Companyid;
        }

        /// <summary>
        /// Static, so it is shared by every instance of this form: the page always reads whatever
        /// the most recent Fill_Data built.
        /// </summary>
        private static string LoadJsonData = string.Empty;

        static List<IdName> nationality = new List<IdName>();
        static List<IdName> dataSourceShareWith1 = new List<IdName>();
        static List<IdName> dataSourceSharecompanies = new List<IdName>();
        /// <summary>
        /// Ensures the web resource folder exists and checks the licence. It then exposes
        /// ScriptManager to page script and starts the data-loading worker behind a wait window.
        /// </summary>
        private void AddCompanyV8_Load(object sender, System.EventArgs e)
        {
            if (!ThisAddIn.newResourcesFolderExists)
            {
                Helpers.UpdateWebResourceDirectory();
            }

            Helpers.checkLicenceRequest(true);

            // Must be set before the page is navigated, so the page's script can reach
            // ScriptManager's public methods as window.external from its first run.
            webBrowser1.ObjectForScripting = new ScriptManager(this);
            WaitWindow.Show(WorkerMethodGetCompanyData, "Please wait.....");
        }

        /// <summary>
        /// Fetches the lookup data, stops early on connection or permission failures, and otherwise
        /// fills LoadJsonData. It then writes the HTML page and navigates to it. Exceptions from
        /// the fetch or from Fill_Data are only logged, and execution still falls through to the
        /// page write and navigation.
        /// </summary>
        void WorkerMethodGetCompanyData(object sender, WaitWindowEventArgs e)
        {
            try
            {
                // The base URL comes from the App4LegalURL node of the config file, with the
                // endpoint path appended.
                jsondata = Web.sendRequestToGETtData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/companies/add/");

                // Connection failures are recognised by these two message texts inside the reply
                // string. Either one cancels the wait window, closes this form and opens the
                // connection error form.
                if (jsondata.Contains("The remote name could not be resolved") || jsondata.Contains("Unable to connect to the remote server"))
                {
                    // Cancels the wait window first, so it is not left over the closing form.
                    e.Window.Cancel();

                    // Closing the form and opening another window happen through Invoke, on the
                    // thread that owns the form.
                    this.Invoke(new System.Action(() =>
                    {
                        this.Close();

                        ConnErrorForm connErorFrom = new ConnErrorForm();
                        connErorFrom.Show();
                        // Setting TopMost on and then off brings the new window to the front
                        // without keeping it above other windows. The same pair follows every Show
                        // in this file.
                        connErorFrom.TopMost = true;
                        connErorFrom.TopMost = false;

                    }));

                    // Returning here skips the page write and navigation at the end of the method.
                    return;
                }

                string errorMsg = string.Empty;
                // Helpers.userHavePermission reads the reply. If it denies access, its message is
                // shown as a warning after this form closes.
                if (!Helpers.userHavePermission(jsondata, out errorMsg))
                {
                    e.Window.Cancel();

                    this.Invoke(new System.Action(() =>
                    {
                        this.Close();

                        OTAMessageBoxWebForm otaWebFrom = new OTAMessageBoxWebForm(errorMsg, MessageTypeEnum.warning);
                        otaWebFrom.Show();
                        otaWebFrom.TopMost = true;
                        otaWebFrom.TopMost = false;

                    }));

                    return;
                }

                Fill_Data();
                // Fill_Data's error branch has closed the form.
                if (IsDisposed) return;
            }
            catch (Exception exception)
            {
                // Only the message is logged; the method still goes on to write and show the page.
                CLogger.WriteLog(ELogLevel.ERROR, "AddCompanyV8.cs - WorkerMethodGetCompanyData - Error:" + exception.Message.ToString());
            }


            // The HTML comes from an embedded resource and overwrites forms\Companyv8.html under
            // WebResourcePath each time the form loads. Navigating to that file raises
            // DocumentCompleted.
            string readText = Properties.Resources.AddCompanyV8;
            File.WriteAllText(ThisAddIn.WebResourcePath + "\\forms\\Companyv8.html", readText);
            this.Invoke(new System.Action(() => webBrowser1.Navigate(ThisAddIn.WebResourcePath + "\\forms\\Companyv8.html")));
        }
        #region fill data to combox
        /// <summary>
        /// Runs once the page has loaded. It disables saving when user actions are blocked and
        /// makes the page's cancel button close the form. It shows the popup for a company passed
        /// to the constructor, translates the labels, and wires the clear icons of five selects.
        /// </summary>
        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            
            if (ThisAddIn.BlockUserAction == true)
            {
                // edit-issue-submit is the save button; initializelb sets its text to the "save"
                // translation.
                HtmlElement btnMenu = webBrowser1.Document.GetElementById("edit-issue-submit");

                if (btnMenu != null)
                {
                    btnMenu.Enabled = false;
                }
            }
            HtmlElement cancelButton = webBrowser1.Document.GetElementById("edit-issue-Cancel");

            if (cancelButton != null)
            {
                // Clicking the page's cancel button closes the whole form, not just the page.
                cancelButton.AttachEventHandler("onclick", delegate (object se, EventArgs ar)
                {
                    this.Close();
                });
            }

            // Set only when this form was opened after a save with "create another", so the popup
            // refers to the company just created.
            if (CompanyID != null)  Helpers.ShowPopUPMsg(webBrowser1, "company", CompanyID);

            initializelb();
            // Each call pairs a clear icon id with the select it empties. The five calls cover
            // legal type, company group, nationality, country and currency.
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_CompanyLegalType", "CompanyLegalType");
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_CompanyContainer", "CompanyContainer");
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_Nationality", "Nationality");
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_Country", "Country");
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_Currency", "Currency");
        }

        /// <summary>
        /// Builds one JSON object with a trailing comma, to be joined into an array. Backslashes
        /// are stripped from the text first, then JsonConvert.ToString quotes and escapes both
        /// values. Example: id "5" with text A\B "C" gives { "id": "5", "text": "AB \"C\"" },. Text
        /// must not be null; every caller skips null and empty values.
        /// </summary>
        private static string JsonIdText(string id, string text)
        {
            return "{ \"id\": " + JsonConvert.ToString(id) + ", \"text\": " + JsonConvert.ToString(text.Replace(@"\", "")) + " },";
        }

        /// <summary>
        /// Builds the JSON that the page reads through MethodScriptGetJsonData. The legal types
        /// always form the "result" array. Companies, Countries, Currencies, companyCategories and
        /// companySubCategories are added only when the reply has them. Example: legal types {1:
        /// LLC} and countries {2: X} give {"result":[{ "id": "1", "text": "LLC" }],"Countries":[{
        /// "id": "2", "text": "X" }]}.
        /// </summary>
        private void Fill_Data()
        {
            // Reset on each call, so data from an earlier load does not leak into this one.
            LoadJsonData = @"{""result"":[";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // The reply is read twice: first only for its error field, then in full as
            // CompanySuccess.
            errors resultserror = serializer.Deserialize<errors>(jsondata);

            string err = resultserror.error.ToString();

            // Only an empty error string counts as success. Any other text is shown to the user in
            // the else branch.
            if (err.Equals(""))
            {
                string Json = Web.serializeJson(jsondata);
                CompanySuccess addCompany = serializer.Deserialize<CompanySuccess>(Json);

                // If the reply has no legal types, "result" is still written, as an empty array,
                // so the key is always present on success.
                if (addCompany.data.Company_Legal_Types != null)
                {
                    foreach (KeyValuePair<string, string> item in addCompany.data.Company_Legal_Types)
                    {
                        // Entries with empty names are dropped, so the page never gets a blank
                        // option.
                        if (!string.IsNullOrEmpty(item.Value))
                            LoadJsonData = LoadJsonData + JsonIdText(item.Key, item.Value);
                    }
                }
                // TrimEnd only strips the comma left by the last entry. A list whose values are
                // all empty, or a reply without legal types, stays as an empty array.
                LoadJsonData = LoadJsonData.TrimEnd(',');
                LoadJsonData += "],";

                // Each optional list below follows the same pattern: open the key and array,
                // append its entries, strip the last entry's comma, then close the array with a
                // comma.
                if (addCompany.data.Companies != null)
                {

                    LoadJsonData += "\"Companies\":[";
                    foreach (KeyValuePair<string, string> item in addCompany.data.Companies)
                    {
                        if (!string.IsNullOrEmpty(item.Value))
                            LoadJsonData = LoadJsonData + JsonIdText(item.Key, item.Value);
                    }
                    LoadJsonData = LoadJsonData.TrimEnd(',');
                    LoadJsonData += "],";
                }

                if (addCompany.data.Countries != null)
                {
                    LoadJsonData += "\"Countries\":[";
                    foreach (KeyValuePair<string, string> item in addCompany.data.Countries)
                    {
                        if (!string.IsNullOrEmpty(item.Value))
                            LoadJsonData = LoadJsonData + JsonIdText(item.Key, item.Value);
                    }
                    LoadJsonData = LoadJsonData.TrimEnd(',');
                    LoadJsonData += "],";
                }

                if (addCompany.data.Currencies != null)
                {
                    LoadJsonData += "\"Currencies\":[";
                    foreach (KeyValuePair<string, string> item in addCompany.data.Currencies)
                    {
                        if (!string.IsNullOrEmpty(item.Value))
                            LoadJsonData = LoadJsonData + JsonIdText(item.Key, item.Value);
                    }
                    LoadJsonData = LoadJsonData.TrimEnd(',');
                    LoadJsonData += "],";
                }

                //add company category
                if (addCompany.data.company_categories != null)
                {
                    LoadJsonData += "\"companyCategories\":[";
                    foreach (KeyValuePair<string, string> item in addCompany.data.company_categories)
                    {
                        if (!string.IsNullOrEmpty(item.Value))
                            LoadJsonData = LoadJsonData + JsonIdText(item.Key, item.Value);
                    }
                    LoadJsonData = LoadJsonData.TrimEnd(',');
                    LoadJsonData += "],";
                }
                //add subcategory
                if (addCompany.data.company_sub_categories != null)
                {
                    LoadJsonData += "\"companySubCategories\":[";
                    foreach (KeyValuePair<string, string> item in addCompany.data.company_sub_categories)
                    {
                        if (!string.IsNullOrEmpty(item.Value))
                            LoadJsonData = LoadJsonData + JsonIdText(item.Key, item.Value);
                    }
                    LoadJsonData = LoadJsonData.TrimEnd(',');
                    LoadJsonData += "],";
                }

                // Strips the comma after the last array written, so the object closes cleanly.
                LoadJsonData = LoadJsonData.TrimEnd(',');
            }
            else
            {
                // A server-side error closes this form and shows the error text in a modal dialog.
                this.Invoke(new System.Action(() =>
                {
                    this.Close();

                    OTAMessageBoxWebForm otaWebFrom = new OTAMessageBoxWebForm(err, MessageTypeEnum.error);
                    otaWebFrom.ShowDialog();


                }));
            }
            // The closing brace is appended on both branches.
            LoadJsonData += "}";
        }
        #endregion

        #region Save data 
        /// <summary>
        /// Called from page script through ScriptManager.MethodScriptSaveData. It turns each field
        /// into a key=value fragment and joins them into dataToPost, then starts the save worker.
        /// Values go in exactly as the page passes them. Most fields are skipped only when null, so
        /// an empty string still sends its key: CapitalHtml "" adds "&amp;capital=".
        /// </summary>
        public void SaveData(string NameHtml, string ShortNameHtml, string selectCategory, string selectSubCategory,
            string CompanyLegalTypeHtml, string CompanyContainerHtml, string NationalityHtml, string AddressHtml, string CompanyLawyerHtml,
            string CapitalHtml, string CurrencyHtml, string ReferenceHtml, string ObjectHtml, string CommercialRegReleaseHtml,
            string CommercialRegNbHtml, string cbPrivateHtml, string SharedWithResultsHtml, string CommentsHtml, string CreateAnother)
        {
            // Kept for the save worker, which runs after this method has returned.
            CreateAnotherGlobal = CreateAnother;

            string Name = string.Empty;
            // Name comes first and is the only fragment without a leading ampersand.
            if (NameHtml != null)
                Name = "name=" + NameHtml;

            string ShortName = string.Empty;
            if (ShortNameHtml != null)
                ShortName = "&shortName=" + ShortNameHtml;

            string Category = string.Empty;
            // Unlike most fields, category and sub-category are dropped when empty as well as when
            // null.
            if (!string.IsNullOrEmpty(selectCategory))
            {
                Category = "&company_category_id=" + selectCategory;
                selectCategoryGlobal = selectCategory;
            }

            // The parameter is reused as its own fragment. A null stays null, which string
            // concatenation treats as empty.
            if (!string.IsNullOrEmpty(selectSubCategory))
                selectSubCategory = "&company_sub_category_id=" + selectSubCategory;

            string CompanyLegalType = string.Empty;
            if (CompanyLegalTypeHtml != null)
                CompanyLegalType = "&company_legal_type_id=" + CompanyLegalTypeHtml;

            string CompanyContainer = string.Empty;
            if (CompanyContainerHtml != null)
                CompanyContainer = "&company_id=" + CompanyContainerHtml;

            string Nationality = string.Empty;
            if (NationalityHtml != null)
                Nationality = "&nationality_id=" + NationalityHtml;

            //#address is added in the paramter

            string Capital = string.Empty;
            if (CapitalHtml != null)
                Capital = "&capital=" + CapitalHtml;

            string Currency = string.Empty;
            if (CurrencyHtml != null)
                Currency = "&capitalCurrency=" + CurrencyHtml;

            string Reference = string.Empty;
            if (ReferenceHtml != null)
                Reference = "&internalReference=" + ReferenceHtml;

            string Object = string.Empty;
            if (ObjectHtml != null)
                Object = "&object=" + ObjectHtml;

            string CommercialRegRelease = string.Empty;
            if (CommercialRegReleaseHtml != null)
                CommercialRegRelease = "&crReleasedOn=" + CommercialRegReleaseHtml;

            string CommercialRegNb = string.Empty;
            if (CommercialRegNbHtml != null)
                CommercialRegNb = "&registrationNb=" + CommercialRegNbHtml;

            string Comments = string.Empty;
            // Whitespace-only comments are dropped entirely.
            if (!string.IsNullOrWhiteSpace(CommentsHtml))
                Comments = "&comments=" + CommentsHtml;

            try
            {
                // Nothing is posted while the user key is empty. A null key makes Equals throw,
                // and the catch below only logs it.
                if (!ThisAddIn.userKey.Equals(""))
                {
                    string sharedUsersWith = string.Empty;

                    string privateParam = string.Empty;

                    // Compared without regard to case. Private mode and the share list are sent
                    // only when the box is ticked and at least one user id came from the page; a
                    // null checkbox value throws and is logged.
                    if (cbPrivateHtml.ToLower() == "true")
                    {
                        if (!string.IsNullOrEmpty(SharedWithResultsHtml))
                        {
                            privateParam = "&private=yes";
                            sharedUsersWith = "&Company_Users=";
                            // foreach user
                            for (int i = 0; i < SharedWithResultsHtml.Split(',').Length; i++)
                            {
                                // Each comma-separated id gets its own indexed key. Example: "4,9"
                                // gives &Company_Users=&Company_Users[0]=4&Company_Users[1]=9.
                                sharedUsersWith += "&Company_Users[" + i + "]=" + SharedWithResultsHtml.Split(',')[i];
                            }
                        }
                    }

                    // Category Internal and status Active are fixed for every company added here.
                    // AddressHtml is joined as it is, with no key or separator added here.
                    dataToPost = Name + ShortName + "&category=Internal&status=Active" + CompanyContainer + Reference + Category
                    + selectSubCategory + Nationality + CompanyLegalType + Object + AddressHtml
                    + Capital + Currency + CommercialRegRelease + CommercialRegNb + Comments + sharedUsersWith + privateParam
                    + Comments;

                    // The worker reads dataToPost, which was just assigned.
                    WaitWindow.Show(WorkerMethodSaveCompanyData, "Please wait.....");

                }
            }
            catch (Exception error)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "AddCompanyV8.cs - SaveData - Error: " + error.Message.ToString());
            }
        }

       
        /// <summary>
        /// Posts dataToPost to the same endpoint and acts on the reply. A non-blank "error" is
        /// shown as a warning, and the form stays open for correction. A non-blank "success" closes
        /// the form and opens AddAccount, a new add form or a success message. A reply that cannot
        /// be parsed or indexed is shown raw as an error and logged.
        /// </summary>
        void WorkerMethodSaveCompanyData(object sender, WaitWindowEventArgs e)
        {
            string Json = Web.sendRequestToPostData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/companies/add/", dataToPost);
            try
            {
                // Parsed as a dynamic Newtonsoft object. A missing key yields null rather than
                // throwing, so both branches below are checked independently.
                var data = JsonConvert.DeserializeObject<dynamic>(Json);
                var valueOfData = data["error"];
                var valueOfSuccessData = data["success"];

                // All window work for the reply happens in one Invoke on the form's thread.
                this.Invoke(new System.Action(() =>
                {
                    if (valueOfData != null)
                    {
                        string err = Convert.ToString(valueOfData);

                        if (!String.IsNullOrWhiteSpace(err))
                        {
                            // Braces are removed and double quotes turned into spaces, so an error
                            // object reads as plain text in the message box.
                            err = err.Replace("{", "").Replace("}", "").Replace('"', ' ');
                            OTAMessageBoxWebForm otaWebFrom = new OTAMessageBoxWebForm(err, MessageTypeEnum.warning);
                            otaWebFrom.ShowDialog();
                            otaWebFrom.TopMost = true;
                            otaWebFrom.TopMost = false;

                            // Returns from the lambda only: the form stays open with the user's
                            // input, and the success branch is not reached.
                            return;
                        }
                    }

                    if (valueOfSuccessData != null)
                    {
                        try
                        {
                            // A blank success value leaves the form open with nothing shown.
                            if (!String.IsNullOrWhiteSpace(Convert.ToString(valueOfSuccessData)))
                            {
                                JavaScriptSerializer jss = new JavaScriptSerializer();
                                // The raw reply is passed through Web.serializeJson again before
                                // it is read as CompanyResponseSuccess, as in Fill_Data.
                                string JsonSuccess = Web.serializeJson(Json);

                                CompanyResponseSuccess addNewCompany = jss.Deserialize<CompanyResponseSuccess>(JsonSuccess);

                                if (addNewCompany.data.money_accounts != null)
                                {
                                    // A non-empty money_accounts list sends the user on to
                                    // AddAccount. It receives the raw reply, the remembered
                                    // category and the "company" type, and neither the new form
                                    // nor the success message opens.
                                    if (addNewCompany.data.money_accounts.Count > 0)
                                    {
                                        this.Close();
                                        AddAccount addAccount = new AddAccount(Json, selectCategoryGlobal, "company");
                                        addAccount.Show();
                                        addAccount.TopMost = true;
                                        addAccount.TopMost = false;

                                        return;
                                    }
                                }

                                //close this form
                                this.Close();
                                // Set when the page asked to create another. The new form gets the
                                // new company_id, so its DocumentCompleted shows the popup for it.
                                if (!string.IsNullOrEmpty(CreateAnotherGlobal))
                                {
                                    // show add new one
                                    AddCompanyV8 addCompanyForm = new AddCompanyV8(addNewCompany.data.company_id);
                                    addCompanyForm.Show();
                                    addCompanyForm.TopMost = true;
                                    addCompanyForm.TopMost = false;
                                }
                                else
                                {
                                    //display success msg

                                    Language language = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));

                                    // The success message also carries the company form type and
                                    // the new id.
                                    OTAMessageBoxWebForm otaWebFrom = new OTAMessageBoxWebForm(language.get("Alert_New_Company_added_successfully"), MessageTypeEnum.success, FormNameEnum.company, addNewCompany.data.company_id);
                                    otaWebFrom.Show();
                                    otaWebFrom.TopMost = true;
                                    otaWebFrom.TopMost = false;
                                }
                            }
                        }
                        catch (Exception error)
                        {
                            // Failures while handling a success reply are only logged; the user
                            // sees nothing more.
                            CLogger.WriteLog(ELogLevel.ERROR, "AddCompanyV8.cs - WorkerMethodSaveCompanyData  try catch 1 - Error: " + error.Message.ToString());
                        }
                    }
                }));
            }
            catch (Exception error)
            {
                // When the reply cannot be parsed, the raw reply text itself is shown as the
                // error.
                this.Invoke(new System.Action(() =>
                {
                    OTAMessageBoxWebForm otaWebFrom = new OTAMessageBoxWebForm(Json.ToString(), MessageTypeEnum.error);
                    otaWebFrom.ShowDialog();
                    otaWebFrom.TopMost = true;
                    otaWebFrom.TopMost = false;
                }));

                CLogger.WriteLog(ELogLevel.ERROR, "AddCompanyV8.cs - WorkerMethodSaveCompanyData - Error: " + error.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "AddCompanyV8.cs - WorkerMethodSaveCompanyData -StackTrace: " + error.StackTrace.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "AddCompanyV8.cs - WorkerMethodSaveCompanyData - - Json: " + Json.ToString());
            }
        }

        #endregion

        #region Labeling form elements 
        /// <summary>
        /// Sets the text of each page element found by id to its translation in the language chosen
        /// in the config file; elements absent from the page are skipped. Any exception stops the
        /// remaining labels and is logged. The autocomplete hint has its own try, so a script
        /// failure there does not hide earlier errors.
        /// </summary>
        public void initializelb()
        {
            try
            {
                Language language = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));

                HtmlElement lbTitleElement = webBrowser1.Document.GetElementById("HeaderTitle");
                if (lbTitleElement != null)
                    lbTitleElement.InnerText = language.get("add_company");

                HtmlElement lbshortnameElement = webBrowser1.Document.GetElementById("lblshortname");
                if (lbshortnameElement != null)
                    lbshortnameElement.InnerText = language.get("short_name");


                HtmlElement lbnameElement = webBrowser1.Document.GetElementById("lblname");
                if (lbnameElement != null)
                    lbnameElement.InnerText = language.get("name");


                HtmlElement lbCompanyLegalTypeElement = webBrowser1.Document.GetElementById("lblCompanyLegalType");
                if (lbCompanyLegalTypeElement != null)
                    lbCompanyLegalTypeElement.InnerText = language.get("company_legal_type");


                HtmlElement lbCompanyContainerElement = webBrowser1.Document.GetElementById("lblCompanyContainer");
                if (lbCompanyContainerElement != null)
                    lbCompanyContainerElement.InnerText = language.get("lblCompanyGroup");

                HtmlElement lblmoreElement = webBrowser1.Document.GetElementById("lblmore");
                if (lblmoreElement != null)
                    lblmoreElement.InnerText = language.get("more");

                HtmlElement lbNationalityElement = webBrowser1.Document.GetElementById("lblNationality");
                if (lbNationalityElement != null)
                    lbNationalityElement.InnerText = language.get("nationality");

                HtmlElement lbAddress1Element = webBrowser1.Document.GetElementById("lblAddress1");
                if (lbAddress1Element != null)
                    lbAddress1Element.InnerText = language.get("address1");

                HtmlElement lbAddress2Element = webBrowser1.Document.GetElementById("lblAddress2");
                if (lbAddress2Element != null)
                    lbAddress2Element.InnerText = language.get("address2");

                HtmlElement lblAddressElement = webBrowser1.Document.GetElementById("lblAddress");
                if (lblAddressElement != null)
                    lblAddressElement.InnerText = language.get("Address");

                HtmlElement lbCityElement = webBrowser1.Document.GetElementById("lblCity");
                if (lbCityElement != null)
                    lbCityElement.InnerText = language.get("city");

                HtmlElement lbstateElement = webBrowser1.Document.GetElementById("lblState");
                if (lbstateElement != null)
                    lbstateElement.InnerText = language.get("state");

                HtmlElement lbCountryElement = webBrowser1.Document.GetElementById("lblCountry");
                if (lbCountryElement != null)
                    lbCountryElement.InnerText = language.get("country");

                HtmlElement lbzipElement = webBrowser1.Document.GetElementById("lblZip");
                if (lbzipElement != null)
                    lbzipElement.InnerText = language.get("zip");

                HtmlElement lbWebsiteElement = webBrowser1.Document.GetElementById("lblWebsite");
                if (lbWebsiteElement != null)
                    lbWebsiteElement.InnerText = language.get("website");

                HtmlElement lbPhoneElement = webBrowser1.Document.GetElementById("lblPhone");
                if (lbPhoneElement != null)
                    lbPhoneElement.InnerText = language.get("phone");

                HtmlElement lbFaxElement = webBrowser1.Document.GetElementById("lblFax");
                if (lbFaxElement != null)
                    lbFaxElement.InnerText = language.get("fax");

                HtmlElement lbCapitalElement = webBrowser1.Document.GetElementById("lblCapital");
                if (lbCapitalElement != null)
                    lbCapitalElement.InnerText = language.get("capital");

                HtmlElement lbCurrencyElement = webBrowser1.Document.GetElementById("lblCurrency");
                if (lbCurrencyElement != null)
                    lbCurrencyElement.InnerText = language.get("currency");

                HtmlElement lbInternalReferenceElement = webBrowser1.Document.GetElementById("lblReference");
                if (lbInternalReferenceElement != null)
                    lbInternalReferenceElement.InnerText = language.get("labelInternalReference");

                HtmlElement hintInternalReferenceElement = webBrowser1.Document.GetElementById("hintInternalReference");
                if (hintInternalReferenceElement != null)
                    hintInternalReferenceElement.InnerText = language.get("hintInternalReference");

                HtmlElement lbMobileElement = webBrowser1.Document.GetElementById("lblMobile");
                if (lbMobileElement != null)
                    lbMobileElement.InnerText = language.get("mobile");

                HtmlElement lbEmailElement = webBrowser1.Document.GetElementById("lblEmail");
                if (lbEmailElement != null)
                    lbEmailElement.InnerText = language.get("email");

                HtmlElement lblActivityElement = webBrowser1.Document.GetElementById("lblObject");
                if (lblActivityElement != null)
                    lblActivityElement.InnerText = language.get("labelActivity");

                HtmlElement lblRegistrationDateElement = webBrowser1.Document.GetElementById("lblRegistrationDate");
                if (lblRegistrationDateElement != null)
                    lblRegistrationDateElement.InnerText = language.get("labelCrReleasedOn");

                HtmlElement lblRegistrationNbElement = webBrowser1.Document.GetElementById("lblRegistrationNb");
                if (lblRegistrationNbElement != null)
                    lblRegistrationNbElement.InnerText = language.get("labelcrNumber");

                HtmlElement lblcbPrivateElement = webBrowser1.Document.GetElementById("lblcbPrivate");
                if (lblcbPrivateElement != null)
                    lblcbPrivateElement.InnerText = language.get("Private");

                HtmlElement lblSharedWithElement = webBrowser1.Document.GetElementById("lblSharedWith");
                if (lblSharedWithElement != null)
                    lblSharedWithElement.InnerText = language.get("shared_with");
                
                HtmlElement lblCommentsElement = webBrowser1.Document.GetElementById("lblComments");
                if (lblCommentsElement != null)
                    lblCommentsElement.InnerText = language.get("comments");

                // Same element that DocumentCompleted disables when user actions are blocked.
                HtmlElement lblSaveElement = webBrowser1.Document.GetElementById("edit-issue-submit");
                if (lblSaveElement != null)
                    lblSaveElement.InnerText = language.get("save");

                HtmlElement lblCancelElement = webBrowser1.Document.GetElementById("edit-issue-Cancel");
                if (lblCancelElement != null)
                    lblCancelElement.InnerText = language.get("cancel");

                HtmlElement lblStartTypingToSelectPossibleMatchesElement = webBrowser1.Document.GetElementById("lblStartTypingToSelectPossibleMatches");
                if (lblStartTypingToSelectPossibleMatchesElement != null)
                    lblStartTypingToSelectPossibleMatchesElement.InnerText = language.get("lblStartTypingToSelectPossibleMatches");

                HtmlElement lblStartTypingToSelectFromPossibleMatchesOrUseMatterIdElement = webBrowser1.Document.GetElementById("lblStartTypingToSelectFromPossibleMatchesOrUseMatterId");
                if (lblStartTypingToSelectFromPossibleMatchesOrUseMatterIdElement != null)
                    lblStartTypingToSelectFromPossibleMatchesOrUseMatterIdElement.InnerText = language.get("lblStartTypingToSelectFromPossibleMatchesOrUseMatterId");

                HtmlElement lblUserSemicolonsSeparatorToAddMultiEmailsElement = webBrowser1.Document.GetElementById
                    ("lblUserSemicolonsSeparatorToAddMultiEmails");
                if (lblUserSemicolonsSeparatorToAddMultiEmailsElement != null)
                    lblUserSemicolonsSeparatorToAddMultiEmailsElement.InnerText
                        = language.get("lblUserSemicolonsSeparatorToAddMultiEmails");


                HtmlElement btnSaveAnotherElement = webBrowser1.Document.GetElementById("btnSaveAnother");
                if (btnSaveAnotherElement != null)
                    btnSaveAnotherElement.InnerText = language.get("btnSaveAnother");

                HtmlElement btnAddAnotherAddressElement = webBrowser1.Document.GetElementById("btnAddAnotherAddress");
                if (btnAddAnotherAddressElement != null)
                    btnAddAnotherAddressElement.InnerText = language.get("btnAddAnotherAddress");

                //labelCategory
                HtmlElement labelCategoryElement = webBrowser1.Document.GetElementById("labelCategory");
                if (labelCategoryElement != null)
                    labelCategoryElement.InnerText = language.get("labelCategory");
                HtmlElement labelSubCategoryElement = webBrowser1.Document.GetElementById("labelSubCategory");
                if (labelSubCategoryElement != null)
                    labelSubCategoryElement.InnerText = language.get("labelSubCategory");

                //select-statType
                try
                {
                    // Calls the page's setAutoCompleteHint function for the select-statType
                    // element with the start_typing translation and a null third argument.
                    if (webBrowser1.Document != null)
                    {
                        webBrowser1.Document.InvokeScript("setAutoCompleteHint", new object[] { "select-statType", language.get("start_typing"), null });
                    }
                }
                catch (Exception ex)
                {
                    CLogger.WriteLog(ELogLevel.ERROR, "Add Company v 8.0 - setAutoCompleteHint - Error:  " + ex.Message.ToString());
                    CLogger.WriteLog(ELogLevel.ERROR, "Add Company v 8.0 - setAutoCompleteHint - StackTrace:  " + ex.StackTrace.ToString());
                }

            }
            catch (Exception error)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "AddCompanyV8.cs - initializelb - Error: " + error.Message.ToString());
            }
        }
        #endregion

        /// <summary>
        /// F5 switches the browser's keyboard shortcuts off so the key does not reach the control
        /// as a page refresh. Any other key switches them back on, so the usual editing shortcuts
        /// still work.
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
        /// <summary>
        /// Starts a window drag from page script: after the mouse capture is released, Windows
        /// treats the sent message as a press on the caption bar. Exceptions are swallowed, so a
        /// failed drag does nothing.
        /// </summary>
        private void MoveWindow()
        {
            try
            {
                ReleaseCapture();
                SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
            catch (Exception)
            {

            }
        }

        #region translation

        /// <summary>
        /// Maps the fixed English labels used by the page's extra address blocks to language keys.
        /// The match is case-sensitive, and unknown labels come back unchanged: "City" gives the
        /// "city" translation, while "city" falls to the default and returns "city".
        /// </summary>
        public string additionalAddressTranslation(string label)
        {
            Language language = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));

            switch (label)
            {
                case "Address":
                    return language.get("Address");
                case "City":
                    return language.get("city");
                case "State":
                    return language.get("state");
                case "Country":
                    return language.get("country");
                case "Zip":
                    return language.get("zip");
                case "Website":
                    return language.get("website");
                case "Phone":
                    return language.get("phone");
                case "Fax":
                    return language.get("fax");
                case "Mobile":
                    return language.get("mobile");
                case "Email":
                    return language.get("email");
                case "smallEmail":
                    return language.get("lblUserSemicolonsSeparatorToAddMultiEmails");
                case "remove":
                    return language.get("btnRemove");
                default:
                    return label;
            }
        }

        #endregion

        #region JSOBJ
        /// <summary>
        /// The object the page sees as window.external. It must be COM-visible for the WebBrowser
        /// to accept it, and every public method here can be called from page script. It keeps the
        /// form so calls can reach its instance methods.
        /// </summary>
        [ComVisible(true)]
        public class ScriptManager
        {
            private AddCompanyV8 mForm;

            /// <summary>
            /// Stores the new key in the XML file named by pathXMLFile and updates the in-memory
            /// key that SaveData checks.
            /// </summary>
            public void MethodScriptSetNewApiKey(string newApiKey)
            {
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", newApiKey, true);
                ThisAddIn.userKey = newApiKey;
            }

            public string MethodScriptGetTranslationByLabel(string label)
            {
                return Helpers.getTranslationByLabel(label);
            }

            /// <summary>
            /// Hands the form to the logout helper.
            /// </summary>
            public void MethodScriptUnAutorizedUser()
            {
                Helpers.logOutFromCurrentUser(mForm);
            }

            public ScriptManager(AddCompanyV8 form)
            {
                this.mForm = form;
            }
            public string additionalAddressTranslation(string label)
            {
                return mForm.additionalAddressTranslation(label);
            }
            public string MethodScriptGetUrl()
            {
                return XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);
            }
            public string MethodScriptGetClearIconSource()
            {
                return Helpers.clearIconSource();
            }

            /// <summary>
            /// Gives page script the current user key for its own requests.
            /// </summary>
            public string MethodScriptGetApi()
            {
                return ThisAddIn.userKey;

            }

            /// <summary>
            /// Returns the static JSON built by Fill_Data. Until a load has filled it, this is
            /// empty.
            /// </summary>
            public string MethodScriptGetJsonData()
            {
                return LoadJsonData;
            }
            public void MethodScriptMoveWindow()
            {
                mForm.MoveWindow();
            }
            /// <summary>
            /// Forwards every field unchanged to SaveData. When CreateAnother is left null, a
            /// successful save ends with the success message rather than a new form.
            /// </summary>
            public void MethodScriptSaveData(string NameHtml, string ShortNameHtml, string selectCategory, string selectSubCategory,
            string CompanyLegalTypeHtml, string CompanyContainerHtml, string NationalityHtml, string AddressHtml, string CompanyLawyerHtml,
            string CapitalHtml, string CurrencyHtml, string ReferenceHtml, string ObjectHtml, string CommercialRegReleaseHtml,
            string CommercialRegNbHtml, string cbPrivateHtml, string SharedWithResultsHtml, string CommentsHtml, string CreateAnother = null)
            {
                mForm.SaveData(NameHtml, ShortNameHtml, selectCategory, selectSubCategory, CompanyLegalTypeHtml, CompanyContainerHtml,
                    NationalityHtml, AddressHtml, CompanyLawyerHtml, CapitalHtml, CurrencyHtml, ReferenceHtml, ObjectHtml,
                    CommercialRegReleaseHtml, CommercialRegNbHtml, cbPrivateHtml, SharedWithResultsHtml, CommentsHtml, CreateAnother);
            }
            /// <summary>
            /// Shows any page-supplied text in a plain message box.
            /// </summary>
            public void AnotherMethod(string message)
            {
                MessageBox.Show(message);
            }

        }
        #endregion
    }
}
