/*
 * Downloads an update archive over FTP when the form loads, with the form's progress bar passed to
 * the download. It then extracts the archive into a folder under the local application data
 * directory, starts the setup.exe there and updates the XML config. The steps run in this order
 * because each needs the file the previous one produced. A failure at any step skips the rest: it
 * is logged, the form closes and a localized error message is shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;

namespace OutlookAddInApp4LegalV._1._0._0
{
    public class FRMProgress : Form
    {
        private Label lblwarning;
        private Label lblProg;
        private ProgressBar progress;
        private string ftpUrl = string.Empty;
        private string username = string.Empty;
        private string password = string.Empty;
        private IContainer components = null;

        public FRMProgress(string uname, string upass, string ftpS)
        {
            InitializeComponent();
            ftpUrl = ftpS;
            username = uname;
            password = upass;
        }

        private void FRMProgress_Load(object sender, EventArgs e)
        {
            try
            {
                string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Lanneria\\App4Legal-Outlook";

                // CreateDirectory also succeeds when the folder already exists, so repeated
                // updates reuse the same folder.
                Directory.CreateDirectory(folderPath);

                Helpers.downloadFile(username,password, ftpUrl, folderPath + "\\NEW.zip", progress);
                Helpers.Unzip(folderPath + "\\NEW.zip", folderPath);
                Process.Start(folderPath+"\\setup.exe");
                XMLParser.UpdateXMLConfig();
            }catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Progress form-error " + ex.Message);
                Close();
                new OTAMessageBoxWebForm(new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage")).get("Alert_Something_went_wrong_refer__logs_details"), MessageTypeEnum.error).Show();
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

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FRMProgress));
            this.lblwarning = new Label();
            this.lblProg = new Label();
            this.progress = new ProgressBar();
            this.SuspendLayout();
            // 
            // lblwarning
            // 
            this.lblwarning.AutoSize = true;
            this.lblwarning.ForeColor = Color.FromArgb(64, 64, 64);
            this.lblwarning.Location = new Point(12, 71);
            this.lblwarning.Name = "lblwarning";
            this.lblwarning.Size = new Size(278, 13);
            this.lblwarning.TabIndex = 5;
            this.lblwarning.Text = "*Make sure to restart OUTLOOK after the update process";
            // 
            // lblProg
            // 
            this.lblProg.AutoSize = true;
            this.lblProg.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblProg.ForeColor = Color.FromArgb(64, 64, 64);
            this.lblProg.Location = new Point(12, 10);
            this.lblProg.Name = "lblProg";
            this.lblProg.Size = new Size(314, 18);
            this.lblProg.TabIndex = 4;
            this.lblProg.Text = "Please wait while the files are being downloded";
            // 
            // progress
            // 
            this.progress.Location = new Point(15, 33);
            this.progress.Name = "progress";
            this.progress.Size = new Size(584, 35);
            this.progress.TabIndex = 3;
            // 
            // FRMProgress
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(619, 98);
            this.Controls.Add(this.lblwarning);
            this.Controls.Add(this.lblProg);
            this.Controls.Add(this.progress);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FRMProgress";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Load += new EventHandler(this.FRMProgress_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
