/*
 * A Windows Forms dialog that lists organization instances from a key/value map and signs in to
 * the chosen instance's web API with the email and password it was given. With exactly one entry
 * the load handler picks it and signs in at once; otherwise a click or Enter on a list item does
 * the same. LoginCloud hides the setup form, stores the chosen URL in the config file, runs Login,
 * then either closes the setup form or shows it again with an error and resets the stored URL.
 * Login posts the credentials on a wait window, parses the reply and checks version compatibility.
 * When the versions match, SaveCredentials stores the email, password, user id, key and profile
 * picture. The static ThisAddIn.Stat flag is set and cleared along these steps to track the
 * signed-in state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace OutlookAddInApp4LegalV._1._0._0
{
    public class Companies : Form
    {
        /// <summary>
        /// Built once per form from the configured language and used for the localized messages in
        /// Login.
        /// </summary>
        Language lang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));

        #region Variable Instance

        /// <summary>
        /// Keys become the URL path segment of an instance and values are the names shown in the
        /// list, as set by DisplayMember and ValueMember.
        /// </summary>
        public Dictionary<string, string> InstancesData = new Dictionary<string, string>();

        /// <summary>
        /// Parsed reply of the last accepted login, read again to save credentials and the key.
        /// </summary>
        private Success SucessRes = null;

        /// <summary>
        /// Set to true only in Login when the version status is "equal"; LoginCloud reads it to
        /// choose the success or failure path.
        /// </summary>
        private bool LoginSuccess = false;

        /// <summary>
        /// Shown on the setup form when sign-in fails.
        /// </summary>
        private string ErrorMsg = string.Empty;

        private string GoToUrl = string.Empty;

        /// <summary>
        /// Full instance URL: base "B" and key "k" give "B/k/".
        /// </summary>
        private string UrlInstance = string.Empty;

        private string usrname = string.Empty;
        /// <summary>
        /// Raw server reply, written by WorkerMethodCloudLogin on the wait window and parsed
        /// afterwards by Login.
        /// </summary>
        private string valueReturnLogin = string.Empty;
        /// <summary>
        /// Form body built by Login and posted by the worker.
        /// </summary>
        private string dataToPost = string.Empty;
        private string pwd = string.Empty;
        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label1;

        /// <summary>
        /// Only stores the inputs; nothing is sent until the form loads or an item is chosen.
        /// </summary>
        public Companies(Dictionary<string, string> instances, string Url, string UserName, string password)
        {
            InitializeComponent();
            InstancesData = instances;
            GoToUrl = Url;
            usrname = UserName;
            pwd = password;
        }


        private void Companies_Load(object sender, EventArgs e)
        {
            // Binding a single entry selects it, so SelectedValue is its key and sign-in starts
            // with no choice by the user.
            if (InstancesData.Count == 1)
            {
                listBox1.DataSource = new BindingSource(InstancesData, null);
                listBox1.DisplayMember = "Value";
                listBox1.ValueMember = "Key";

                string value = string.Empty;
                value = listBox1.SelectedValue.ToString();

                UrlInstance = GoToUrl + "/" + value + "/";
                LoginCloud();
            }
            else
            {
                // For zero or several entries the list is only filled, and the click and Enter
                // handlers start sign-in.
                this.Hide();
                listBox1.DataSource = new BindingSource(InstancesData, null);
                listBox1.DisplayMember = "Value";
                listBox1.ValueMember = "Key";
            }
        }

        public void LoginCloud()
        {

            CLogger.WriteLog(ELogLevel.INFO, "btntest_Click (SetupWebForm Form) - Begin");

            try
            {

                // First throws when no SetupWebForm is open; the catch below only logs it, and
                // none of the later steps run.
                var setupform = Application.OpenForms.OfType<SetupWebForm>().First();
                setupform.Hide();
                this.Hide();

                Helpers helper = new Helpers();

                string OfficeVersion = string.Empty;

                string url = string.Empty;

                url = UrlInstance;

                OfficeVersion = helper.GetOfficeVersion();

                // A new instance URL is saved, and SaveCredentials("1") with no reply clears the
                // stored password, user id and key, deletes the profile image and sets Stat to
                // false.
                if (!XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false).Equals(url))
                {
                    ThisAddIn.Stat = false;
                    XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "App4LegalURL", url, false);
                    SaveCredentials("1");
                }

                // Invalidate is skipped when the Office version is "2007".
                if (OfficeVersion == "2007")
                {
                }
                else
                {
                    ThisAddIn.r.Invalidate();
                }
                // Blocks on the wait window; afterwards either LoginSuccess is true or ErrorMsg
                // holds the reason.
                Login();
                if (LoginSuccess)
                {
                    #region Login Success 

                    Application.OpenForms.OfType<SetupWebForm>().First().LoginStatus = true;
                    Application.OpenForms.OfType<SetupWebForm>().First().Close();
                    ThisAddIn.Stat = true;
                    this.Close();
                    Helpers.CheckWebIsNewerVersion();

                    #endregion
                }
                else
                {
                    // A bare "false" error text is replaced by a readable message.
                    if (ErrorMsg.ToLower() == "false")
                    {
                        ErrorMsg = "Username or password is incorrect !";
                    }
                    ThisAddIn.Stat = false;
                    this.Close();

                    // Failure path: clears the organization name and shows each open setup form
                    // again on its own UI thread with the error.
                    XMLParser.ChangeXmlNode(ThisAddIn.Versions, "OrganizationName", "", false);
                    FormCollection formCollection = Application.OpenForms;
                    foreach (var item in formCollection.OfType<SetupWebForm>().ToList())
                    {

                        item.Invoke(new MethodInvoker(() =>
                        {
                            Application.OpenForms.OfType<SetupWebForm>().First().Show();
                            Application.OpenForms.OfType<SetupWebForm>().First().PostError(ErrorMsg);
                            Application.OpenForms.OfType<SetupWebForm>().First().SetOrganizationName();
                        }));

                    }

                    XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "App4LegalURL", "http://", false);

                    SaveCredentials("1");

                    // Keeps Stat false, matching what SaveCredentials already set.
                    WhenSuccess(null, null);

                }
                ThisAddIn.r.Invalidate();
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "btntest_Click (SetupWebForm Form) - Exception:" + ex.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "btntest_Click (SetupWebForm Form) - End");
        }

        private void WorkerMethodCloudLogin(object sender, Jacksonsoft.WaitWindowEventArgs e)
        {
            // Uses the URL that LoginCloud just stored, so it must run after that write.
            valueReturnLogin = Web.sendRequestToPostData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/users/login/", dataToPost);
        }

        /// <summary>
        /// Encryption is off only when both email and password are null, so a call with no reply
        /// writes plain values: null email, empty password, id and key, and Stat false.
        /// </summary>
        private void SaveCredentials(string InstanceType, Success res = null, string UserEmail = null, string Password = null)
        {
            string UserID = null;
            string key = null;

            bool cipher;
            if (UserEmail == null && Password == null)
            {
                cipher = false;
            }
            else
            {
                cipher = true;
            }
            try
            {
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "Email", UserEmail, cipher);
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "Password", Password ?? "", cipher);

                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "InstanceType", InstanceType, false);
                // Id and key come from the reply only when one is given; otherwise they stay null.
                if (res != null)
                {
                    UserID = res.data.userId;
                    key = res.data.key;
                }
                Helpers helper = new Helpers();

                string OfficeVersion = string.Empty;
                OfficeVersion = helper.GetOfficeVersion();


                // Id and key are written both to the XML file and to the static ThisAddIn fields.
                // When res is null both become empty, and WhenSuccess then marks the add-in as
                // signed out.
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalLoginUserID", UserID, false);
                ThisAddIn.userId = UserID ?? string.Empty;
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", key ?? "", true);
                ThisAddIn.userKey = key ?? string.Empty;

                // Stat becomes true only when both the id and the key came from a reply.
                WhenSuccess(UserID, key);

                if (res != null)
                    SaveProfileImage(res);
                else
                    DeleteAndHideProfileImage();

                if (OfficeVersion == "2007")
                {
                }
                else
                {
                    ThisAddIn.r.Invalidate();
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "SaveCredentials Error " + (ex.InnerException != null ? ex.InnerException.ToString() : ex.Message));
            }

        }

        /// <summary>
        /// Writes the reply's picture as ProfileImage.&lt;type&gt; in the images folder; a type
        /// "png" gives ProfileImage.png there.
        /// </summary>
        private void SaveProfileImage(Success res)
        {
            try
            {
                string content = res.data.profilePicture.content;
                string type = res.data.profilePicture.type;
                string targetDir = ThisAddIn.WebResourcePath + "/aui/images";
                string targetFile = Path.GetFullPath(Path.Combine(targetDir, "ProfileImage." + type));
                string fullDir = Path.GetFullPath(targetDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                // Stops without writing when the type would place the file outside the images
                // folder.
                if (!string.Equals(Path.GetDirectoryName(targetFile), fullDir, StringComparison.OrdinalIgnoreCase))
                    return;
                // Content is base64; any decoding or saving failure is swallowed by the empty
                // catch.
                byte[] bytes = Convert.FromBase64String(content);
                System.Drawing.ImageConverter imageConverter = new System.Drawing.ImageConverter();
                using (System.Drawing.Image image = (System.Drawing.Image)imageConverter.ConvertFrom(bytes))
                    image.Save(targetFile);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stat is true only when both id and key are non-null; LoginCloud and SaveCredentials call
        /// this to mirror their outcome.
        /// </summary>
        private void WhenSuccess(string UId, string Ukey)
        {
            if (UId != null && Ukey != null)
            {
                ThisAddIn.Stat = true;
            }
            else
            {
                ThisAddIn.Stat = false;
            }
        }

        private void Login()
        {
            CLogger.WriteLog(ELogLevel.INFO, "btnSubmit_Click (LoginForm Form) - Begin");

            try
            {
                string email = string.Empty;
                string password = string.Empty;
                email = usrname;
                password = pwd;
                // Each field is URL-encoded, and the email is sent twice, as email and as
                // userLogin.
                dataToPost = "email=" + HttpUtility.UrlEncode(email) + "&password=" + HttpUtility.UrlEncode(password) + "&lang=english&userLogin=" + HttpUtility.UrlEncode(email);
                // WaitWindow runs WorkerMethodCloudLogin, which fills valueReturnLogin. The
                // response is read from that field.
                Jacksonsoft.WaitWindow.Show(WorkerMethodCloudLogin, "Please wait.....");
                errors err;
                JavaScriptSerializer ser = new JavaScriptSerializer();
                // The reply is read first for its error field; an empty string means the login was
                // accepted. A null reply makes Deserialize throw and ends in the catch with the
                // connection message.
                err = ser.Deserialize<errors>(valueReturnLogin);
                if (err.error.Equals(""))
                {
                    string output = Web.serializeJson(valueReturnLogin);
                    Success res = ser.Deserialize<Success>(output);
                    SucessRes = res;
                    string ExtUrl = string.Empty;
                    ExtUrl = Helpers.GetHttpUrl();
                    // Stores the update URL and the display text of the selected list item as the
                    // organization name.
                    XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "OTAUpdateUrl", ExtUrl, false);

                    XMLParser.ChangeXmlNode(ThisAddIn.Versions, "OrganizationName", listBox1.GetItemText(listBox1.SelectedItem), false);

                    string versionStatus;
                    // Only "equal" saves credentials and sets LoginSuccess; "outlook", "webapp"
                    // and "error" each pick a message, and any other status leaves ErrorMsg
                    // unchanged.
                    versionStatus = Helpers.CheckVersionCompatibility(ThisAddIn.version);

                    if (versionStatus == "equal")
                    {
                        SaveCredentials("1", SucessRes, email, password);
                        OTAMessageBoxWebForm messageBox = new OTAMessageBoxWebForm(lang.get("Alert_Successfully_signed_in"), MessageTypeEnum.success);
                        messageBox.ShowDialog();
                        LoginSuccess = true;
                    }
                    else
                    {
                        if (versionStatus == "outlook")
                        {
                            ErrorMsg = lang.get("Alert_OTA_NotCompatible_WithApp4legal_app_ver");
                        }
                        if (versionStatus == "webapp")
                        {
                            ErrorMsg = lang.get("Alert_OTA_Update_Add-in_toLatest_ver");
                        }

                        if (versionStatus == "error")
                        {
                            ErrorMsg = lang.get("Alert_OTA_NotCompatible_WithApp4legalApp_AskAdmin_ToUpgrade");
                        }
                        // On a version mismatch the key is kept in memory only, before the update
                        // check runs against the stored update URL.
                        ThisAddIn.userKey = SucessRes.data.key;

                        HttpUpdate update = new HttpUpdate();
                        update.CheckForUpdates(ExtUrl, true);
                    }
                }
                else
                {
                    ErrorMsg = err.error.ToString();
                }
            }
            catch (Exception ex)
            {
                ErrorMsg = "Could not connect to the server please check App4Legal URL";
                CLogger.WriteLog(ELogLevel.ERROR, "btnSubmit_Click (LoginForm Form) - Exception:" + ex.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "btnSubmit_Click (LoginForm Form) - End");
        }

        /// <summary>
        /// Shape of an accepted login reply; property names match the JSON keys read by
        /// JavaScriptSerializer.
        /// </summary>
        public class Success
        {
            public data data { get; set; }
            public string msg { get; set; }
        }

        public class data
        {
            public string key { get; set; }
            public string userId { get; set; }
            public ProfilePicture profilePicture { get; set; }
        }

        /// <summary>
        /// Type becomes the file extension in SaveProfileImage and content holds base64 image
        /// bytes.
        /// </summary>
        public class ProfilePicture
        {
            public string type { get; set; }
            public string content { get; set; }
        }

        /// <summary>
        /// Starts sign-in for the clicked item's key, the same way the load handler does for a
        /// single entry.
        /// </summary>
        private void listBox1_Click(object sender, EventArgs e)
        {
            string value = string.Empty;
            value = listBox1.SelectedValue.ToString();

            UrlInstance = GoToUrl + "/" + value + "/";
            LoginCloud();
        }

        /// <summary>
        /// Enter starts sign-in for the selected item, like a click.
        /// </summary>
        private void listBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                string value = string.Empty;
                value = listBox1.SelectedValue.ToString();

                UrlInstance = GoToUrl + "/" + value + "/";
                LoginCloud();
            }
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// KeyPreview lets the form see Escape before the list does; SuppressKeyPress stops the key
        /// from reaching the control.
        /// </summary>
        private void Companies_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// A missing images folder makes GetFiles throw, and the empty catch swallows it.
        /// </summary>
        public void DeleteAndHideProfileImage()
        {
            try
            {
                // SaveProfileImage names the file after the returned type, so each stored type is
                // removed.
                foreach (string Filename in Directory.GetFiles(ThisAddIn.WebResourcePath + "/aui/images", "ProfileImage.*"))
                    File.Delete(Filename);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reply field checked first by Login; an empty string means success.
        /// </summary>
        public class errors
        {
            public string error { get; set; }
        }

        /// <summary>
        /// Disposes designer components, then the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires the list's Click and KeyDown and the form's Load and KeyDown handlers, and sets
        /// KeyPreview for the Escape handling.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Companies));
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // listBox1
            // 
            this.listBox1.BackColor = System.Drawing.Color.White;
            this.listBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listBox1.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
            this.listBox1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.listBox1.FormattingEnabled = true;
            this.listBox1.ItemHeight = 16;
            this.listBox1.Location = new System.Drawing.Point(17, 94);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(406, 240);
            this.listBox1.TabIndex = 0;
            this.listBox1.Click += new System.EventHandler(this.listBox1_Click);
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            this.listBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBox1_KeyDown);
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Image = global::OutlookAddInApp4LegalV._1._0._0.Properties.Resources.signinlogo;
            this.pictureBox1.Location = new System.Drawing.Point(116, 6);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(233, 47);
            this.pictureBox1.TabIndex = 67;
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Arial Narrow", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(15, 68);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(139, 20);
            this.label1.TabIndex = 1;
            this.label1.Text = "Choose Organization";
            // 
            // Companies
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightSkyBlue;
            this.BackgroundImage = global::OutlookAddInApp4LegalV._1._0._0.Properties.Resources.bgsign;
            this.ClientSize = new System.Drawing.Size(442, 368);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.listBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Companies";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Organizations";
            this.Load += new System.EventHandler(this.Companies_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Companies_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Shows the first open setup form again with ErrorMsg and the organization name; First
        /// throws when none is open.
        /// </summary>
        private void ShowSetupFormError()
        {
            Application.OpenForms.OfType<SetupWebForm>().First().Show();
            Application.OpenForms.OfType<SetupWebForm>().First().PostError(ErrorMsg);
            Application.OpenForms.OfType<SetupWebForm>().First().SetOrganizationName();
        }
    }
}
