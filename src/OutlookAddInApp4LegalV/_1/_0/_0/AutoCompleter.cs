/*
 * Shows a combo box that fetches matching id/name pairs from a server as the user types, and lists
 * them in its drop-down. Each user edit starts the timer and resets its tick count. Once enough
 * ticks pass with no further edit, the tick handler copies the text into the word field and starts
 * the background worker. The worker posts the term and the three filter values to the configured
 * base URL plus _url, and fills dataSource from the JSON reply. On completion the list is rebound
 * on the control's thread, and the typed text and caret are put back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Web.Script.Serialization;

namespace OutlookAddInApp4LegalV._1._0._0
{
    public class AutoCompleter : UserControl
    {
        private string _url;
        private string _litigationFlag = string.Empty;
        private string _clientType = string.Empty;
        private string _opponentType = string.Empty;
        /// <summary>
        /// Ticks since the last user edit: comboBox1_TextUpdate resets it to zero and timer1_Tick
        /// counts it up.
        /// </summary>
        int timerTicks;
        /// <summary>
        /// Search term captured when a request starts; the worker sends it and the completion
        /// handler writes it back, so typing during a request does not change the term in flight.
        /// </summary>
        string word;
        /// <summary>
        /// A request starts on the tick where timerTicks exceeds this, which is the fourth tick
        /// after the last edit; with the timer's default 100 ms interval that is about 400 ms.
        /// </summary>
        int waitUntill = 3;
        /// <summary>
        /// Results of the last search, bound to comboBox1 as its DataSource by the completion
        /// handler.
        /// </summary>
        List<IdName> dataSource = new List<IdName>();

        private ComboBox comboBox1;
        private Timer timer1;
        private BackgroundWorker backgroundWorker1;
        private IContainer components = null;

        /// <summary>
        /// The path set here is appended to the configured base URL on every request, and takes
        /// effect from the next request.
        /// </summary>
        public void setURL(string url)
        { _url = url; }

        public void setLitigationFlag(string litigationFlag)
        { _litigationFlag = litigationFlag; }

        public void setClientType(string clientType)
        { _clientType = clientType; }

        public void setOpponentType(string opponentType)
        { _opponentType = opponentType; }

        /// <summary>
        /// Unbinds the result list as well as emptying the text, so no old suggestions remain.
        /// </summary>
        public void Clear()
        {
            comboBox1.Text = "";
            comboBox1.DataSource = null;
            comboBox1.Refresh();
            comboBox1.SelectedIndex = -1;
        }

        public void Resize(int width, int height)
        {
            comboBox1.Height = height;
            comboBox1.Width = width;
        }

        /// <summary>
        /// Needs a selection: with SelectedIndex -1 the cast yields null and reading id throws. The
        /// placeholder row returns an empty string.
        /// </summary>
        public string SelectedValue()
        {
            IdName selectedValue = (IdName)comboBox1.SelectedItem;

            return selectedValue.id;
        }

        public int SelectedIndex()
        {
            return comboBox1.SelectedIndex;
        }

        public string getText()
        {
            return comboBox1.Text.ToString();
        }

        public AutoCompleter()
        {
            InitializeComponent();
        }

        public AutoCompleter(string url)
        {
            _url = url;
            InitializeComponent();
        }

        /// <summary>
        /// Target shapes for JavaScriptSerializer, whose property names match the JSON keys read
        /// from the reply.
        /// </summary>
        private class errors
        { public string error { get; set; } }

        private class getClients
        {
            public List<IdName> data { get; set; }
            public string           msg { get; set; }
        }

        private class IdName
        {
            public string id { get; set; }
            public string name { get; set; }
        }

        /// <summary>
        /// Opens the list on click only when it has items to show.
        /// </summary>
        private void comboBox1_Click(object sender, EventArgs e)
        {
            if (comboBox1.Items.Count > 0)
            {
                comboBox1.DroppedDown = true;
            }
        }

        /// <summary>
        /// Runs on each user edit and restarts the quiet-period count, so a request waits until
        /// typing pauses.
        /// </summary>
        private void comboBox1_TextUpdate(object sender, EventArgs e)
        {
            if (!timer1.Enabled)
                timer1.Start();
            timerTicks = 0;
            // The typed text is saved before the selection is reset and the list is opened, then
            // written back with the caret after its last character.
            string word = comboBox1.Text.ToString();
            comboBox1.SelectedIndex = -1;
            comboBox1.DroppedDown = true;
            comboBox1.Text = word;
            comboBox1.Select(word.Length, 0);
            Cursor.Current = Cursors.Default;
            comboBox1.DroppedDown = true;
        }
        private void timer1_Tick(object sender, EventArgs e)
        {
            timerTicks++;
            // A request needs more than waitUntill quiet ticks, an idle worker and a non-empty
            // box; while the box is empty the timer keeps ticking and sends nothing.
            if (timerTicks > waitUntill && !backgroundWorker1.IsBusy && !string.IsNullOrEmpty(comboBox1.Text.ToString()))
            {
                // Stopping the timer makes one pause yield one request; the next edit starts it
                // again.
                timer1.Stop();
                word = comboBox1.Text.ToString();
                backgroundWorker1.RunWorkerAsync();
            }
        }
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                string response = string.Empty;

                // With an empty user key no request is sent and dataSource stays as it was, though
                // the completion handler still rebinds it.
                if (!ThisAddIn.userKey.Equals(""))
                {
                    try
                    {
                        // Only the term is URL-encoded; the three filter values are appended
                        // exactly as set.
                        string dataToPost = "&isOutlookAddIn=1&term=" + System.Web.HttpUtility.UrlEncode(word) + "&litigationFlag=" + _litigationFlag + "&clientType=" + _clientType + "&opponentType=" + _opponentType;
                        response = Web.sendRequestToPostData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL") + _url, dataToPost);

                        JavaScriptSerializer ser = new JavaScriptSerializer();

                        errors err = ser.Deserialize<errors>(response);

                        // Only a reply whose error field equals an empty string is read as
                        // results; otherwise the error text is shown and dataSource is kept.
                        if (err.error == "")
                        {
                            string json = Web.serializeJson(response);
                            getClients deserializedData = ser.Deserialize<getClients>(json);
                            if (dataSource.Count > 0)
                            {
                                // A new list: the combo box stays bound to the old one until the search ends.
                                dataSource = new List<IdName>();
                            }
                            if (deserializedData.data.Count > 0)
                            {
                                foreach (IdName data in deserializedData.data)
                                {
                                    dataSource.Add(new IdName { id = data.id, name = data.name });
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show(err.error, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            CLogger.WriteLog(ELogLevel.INFO, "data.status doesn't have a value - Autocomplete for txt_relatedcontact (AddLegalCase)");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while sending or parsing is logged and leaves dataSource
                        // unchanged.
                        CLogger.WriteLog(ELogLevel.ERROR, "txt_relatedcontact_TextChanged (AddLegalCase) - Exception:" + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ptbRequestedBy_TextChanged (AddLegalCase) - Exception:" + ex.Message);
            }
        }

        /// <summary>
        /// Runs after DoWork whether or not it succeeded, and does its work on the control's thread
        /// through Invoke.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.Invoke(new Action(() =>
            {
                string word = this.word;
                // Clearing the binding first makes the control reload the list even when
                // dataSource is the instance already bound, as after a failed request.
                comboBox1.DataSource = null;
                comboBox1.Refresh();
                if (dataSource.Count==0)
                {
                    // An empty result becomes one placeholder row with an empty id. Because the
                    // list now holds one item, the next search fills a new list.
                    dataSource.Add(new IdName { id = "", name = "no matching results" });
                }
                comboBox1.DataSource = dataSource;
                comboBox1.DisplayMember = "name";
                comboBox1.ValueMember = "id";
                comboBox1.SelectedIndex = -1;
                comboBox1.DroppedDown = true;
                // Rebinding replaces the text, so the captured term is restored with the caret
                // placed after it.
                comboBox1.Text = word;
                comboBox1.Select(word.Length, 0);
                Cursor.Current = Cursors.Default;
                comboBox1.DroppedDown = true;
            }));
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
            this.components = new Container();
            this.comboBox1 = new ComboBox();
            this.timer1 = new Timer(this.components);
            this.backgroundWorker1 = new BackgroundWorker();
            this.SuspendLayout();
            // 
            // comboBox1
            // 
            this.comboBox1.FlatStyle = FlatStyle.Popup;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new Point(0, 0);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new Size(146, 21);
            this.comboBox1.TabIndex = 0;
            this.comboBox1.TextUpdate += new EventHandler(this.comboBox1_TextUpdate);
            this.comboBox1.Click += new EventHandler(this.comboBox1_Click);
            // 
            // timer1
            // 
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.DoWork += new DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            // 
            // AutoCompleter
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.comboBox1);
            this.Name = "AutoComplete";
            this.Size = new Size(173, 24);
            this.ResumeLayout(false);
        }

    }
}
