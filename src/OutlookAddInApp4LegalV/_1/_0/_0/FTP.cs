/*
 * Lets the user enter an FTP URL, username and password, test them, and store them in the XML
 * config. Stored values are loaded into the boxes when the form opens. A passing test enables Save
 * and sets cState. Save writes the four config nodes only when cState is true, and closes the form
 * either way. Editing any box disables Save again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace OutlookAddInApp4LegalV._1._0._0
{
    public class FTP : Form
    {
        private TableLayoutPanel tblFTP;
        private TextBox txtPFTP;
        private TextBox txtUFTP;
        private Label lblFTP;
        private Label lblUFTP;
        private Label lblPFTP;
        private TextBox txtFTP;
        private TableLayoutPanel tableLayoutPanel1;
        private Button btnTest;
        private Button btnSave;
        /// <summary>
        /// True after the last test connected; it is public, so callers can read it after the form
        /// closes. Edits disable Save but leave this value unchanged.
        /// </summary>
        public bool cState = false;
        private IContainer components = null;

        public FTP()
        {
            InitializeComponent();
        }

        private void btnTest_Click(object sender, EventArgs e)
        {
            // Fields are checked in the order URL, username, password. The first empty one gets
            // its own warning and nothing else runs.
            if(txtFTP.Text!= "")
            {
                if (txtUFTP.Text != "")
                {
                    if (txtPFTP.Text != "")
                    { 
                        // Besides the :// separator, the pattern needs non-space text that begins
                        // with a word character and is followed by a slash. The pattern is not
                        // anchored, so the match may sit anywhere in the text.
                        Regex rgx = new Regex(@"ftp?://\b\S+(/)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                        bool cConn = false;
                        string sample = txtFTP.Text;
                        // A missing trailing slash is added to both the tested string and the box.
                        // Changing the box fires txtFTP_TextChanged and disables Save, which a
                        // passing test then re-enables.
                        if (!txtFTP.Text.EndsWith("/"))
                        {
                            sample = sample + "/";
                            txtFTP.Text = txtFTP.Text + "/";
                        }
                        if (rgx.IsMatch(sample))
                        {
                            cConn = Web.isValidConnection(sample, txtUFTP.Text, txtPFTP.Text);
                            if (cConn)
                            {
                                MessageBox.Show("Connection successful");
                                btnSave.Enabled = true;
                                cState = true;
                            }
                            else
                            {
                                btnSave.Enabled = false;
                                MessageBox.Show("Connection failed");
                                cState = false;
                            }
                        }
                        else
                        {
                            MessageBox.Show("Please check if the  FTP URL is correct", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }else
                    {
                        MessageBox.Show("Please fill your FTP password", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }else
                {
                    MessageBox.Show("Please fill your FTP username", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }else
            {
                MessageBox.Show("Please fill your FTP URL", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Writes only after a successful test; otherwise the form just closes and the config keeps
        /// its old values. The state node gets cState as the text "True".
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if(cState)
            {
                XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "FTP", txtFTP.Text);
                XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "FTPU", txtUFTP.Text);
                XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "FTPP", txtPFTP.Text);
                XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "FTPState", cState.ToString());
            }
            this.Close();
        }

        private void FTP_Load(object sender, EventArgs e)
        {
           // Values are read only when the config file exists. A loaded value that differs from
           // the box fires TextChanged, which disables Save until a test passes.
           if (System.IO.File.Exists(ThisAddIn.pathConfigFile))
            {
                txtFTP.Text = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "FTP");
                txtUFTP.Text = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "FTPU");
                txtPFTP.Text = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "FTPP");
            }
        }

        /// <summary>
        /// Any edit to the URL, username or password invalidates the last test by disabling Save,
        /// though cState keeps its value.
        /// </summary>
        private void txtFTP_TextChanged(object sender, EventArgs e)
        {
            btnSave.Enabled = false;
        }

        private void txtUFTP_TextChanged(object sender, EventArgs e)
        {
            btnSave.Enabled = false;
        }

        private void txtPFTP_TextChanged(object sender, EventArgs e)
        {
            btnSave.Enabled = false;
        }

        private void tblFTP_Paint(object sender, PaintEventArgs e)
        {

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FTP));
            this.tblFTP = new TableLayoutPanel();
            this.txtPFTP = new TextBox();
            this.txtUFTP = new TextBox();
            this.lblFTP = new Label();
            this.lblUFTP = new Label();
            this.lblPFTP = new Label();
            this.txtFTP = new TextBox();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.btnTest = new Button();
            this.btnSave = new Button();
            this.tblFTP.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tblFTP
            // 
            this.tblFTP.ColumnCount = 2;
            this.tblFTP.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 21.08844F));
            this.tblFTP.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 78.91157F));
            this.tblFTP.Controls.Add(this.txtPFTP, 1, 2);
            this.tblFTP.Controls.Add(this.txtUFTP, 1, 1);
            this.tblFTP.Controls.Add(this.lblFTP, 0, 0);
            this.tblFTP.Controls.Add(this.lblUFTP, 0, 1);
            this.tblFTP.Controls.Add(this.lblPFTP, 0, 2);
            this.tblFTP.Controls.Add(this.txtFTP, 1, 0);
            this.tblFTP.Controls.Add(this.tableLayoutPanel1, 1, 3);
            this.tblFTP.Dock = DockStyle.Fill;
            this.tblFTP.Location = new Point(0, 0);
            this.tblFTP.Name = "tblFTP";
            this.tblFTP.RowCount = 4;
            this.tblFTP.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
            this.tblFTP.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
            this.tblFTP.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
            this.tblFTP.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
            this.tblFTP.Size = new Size(386, 146);
            this.tblFTP.TabIndex = 0;
            this.tblFTP.Paint += new PaintEventHandler(this.tblFTP_Paint);
            // 
            // txtPFTP
            // 
            this.txtPFTP.Location = new Point(84, 75);
            this.txtPFTP.Name = "txtPFTP";
            this.txtPFTP.PasswordChar = '*';
            this.txtPFTP.Size = new Size(299, 20);
            this.txtPFTP.TabIndex = 3;
            this.txtPFTP.TextChanged += new EventHandler(this.txtPFTP_TextChanged);
            // 
            // txtUFTP
            // 
            this.txtUFTP.Location = new Point(84, 39);
            this.txtUFTP.Name = "txtUFTP";
            this.txtUFTP.Size = new Size(299, 20);
            this.txtUFTP.TabIndex = 2;
            this.txtUFTP.TextChanged += new EventHandler(this.txtUFTP_TextChanged);
            // 
            // lblFTP
            // 
            this.lblFTP.AutoSize = true;
            this.lblFTP.ForeColor = Color.FromArgb(64, 64, 64);
            this.lblFTP.Location = new Point(3, 0);
            this.lblFTP.Name = "lblFTP";
            this.lblFTP.Size = new Size(52, 13);
            this.lblFTP.TabIndex = 0;
            this.lblFTP.Text = "FTP URL";
            // 
            // lblUFTP
            // 
            this.lblUFTP.AutoSize = true;
            this.lblUFTP.ForeColor = Color.FromArgb(64, 64, 64);
            this.lblUFTP.Location = new Point(3, 36);
            this.lblUFTP.Name = "lblUFTP";
            this.lblUFTP.Size = new Size(55, 13);
            this.lblUFTP.TabIndex = 1;
            this.lblUFTP.Text = "Username";
            // 
            // lblPFTP
            // 
            this.lblPFTP.AutoSize = true;
            this.lblPFTP.ForeColor = Color.FromArgb(64, 64, 64);
            this.lblPFTP.Location = new Point(3, 72);
            this.lblPFTP.Name = "lblPFTP";
            this.lblPFTP.Size = new Size(53, 13);
            this.lblPFTP.TabIndex = 2;
            this.lblPFTP.Text = "Password";
            // 
            // txtFTP
            // 
            this.txtFTP.Location = new Point(84, 3);
            this.txtFTP.Name = "txtFTP";
            this.txtFTP.Size = new Size(299, 20);
            this.txtFTP.TabIndex = 1;
            this.txtFTP.TextChanged += new EventHandler(this.txtFTP_TextChanged);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 69.62963F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30.37037F));
            this.tableLayoutPanel1.Controls.Add(this.btnTest, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnSave, 1, 0);
            this.tableLayoutPanel1.Location = new Point(84, 112);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new Size(299, 31);
            this.tableLayoutPanel1.TabIndex = 4;
            // 
            // btnTest
            // 
            this.btnTest.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnTest.Location = new Point(130, 3);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new Size(75, 21);
            this.btnTest.TabIndex = 4;
            this.btnTest.Text = "Test";
            this.btnTest.UseVisualStyleBackColor = true;
            this.btnTest.Click += new EventHandler(this.btnTest_Click);
            // 
            // btnSave
            // 
            this.btnSave.Location = new Point(211, 3);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(76, 20);
            this.btnSave.TabIndex = 5;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // FTP
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(386, 146);
            this.Controls.Add(this.tblFTP);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FTP";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Load += new EventHandler(this.FTP_Load);
            this.tblFTP.ResumeLayout(false);
            this.tblFTP.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
