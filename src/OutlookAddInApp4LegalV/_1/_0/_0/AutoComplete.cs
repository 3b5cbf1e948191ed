/*
 * A combo box that searches as the user types. Each text edit restarts a tick count on a timer,
 * and once enough ticks pass with no further edits and some text present, a background worker
 * posts the stored request body to the stored URL. The worker parses the JSON reply into a list of
 * id/name pairs, and the completion handler then rebinds the box to that list and reopens the
 * drop-down. setURL and setDataToPost must be called before typing starts; the request is skipped
 * while they are unset or ThisAddIn.userKey equals an empty string.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Threading;
using OutlookAddInApp4LegalV._1._0._0;


namespace OutlookAddInApp4LegalV._1._0._0
{
    public class AutoComplete : ComboBox
    {

        private String _dataToPost = string.Empty;

        /// <summary>
        /// Number of timer ticks that must pass after the last edit before a search starts; the
        /// tick counter must exceed it, so four ticks are needed.
        /// </summary>
        private int waitUntill = 3;
        private string _url;
        /// <summary>
        /// Set back to zero by every text edit, so the search waits for a pause in typing.
        /// </summary>
        private int timerTicks;
        string word;

        private System.Windows.Forms.Timer timer1;

        private System.ComponentModel.IContainer components;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;

        private class errors
        {
            public string error { get; set; }
            public errors() { }
        }

        private class getClients
        {
            public List<IdName> data { get; set; }
            public string msg { get; set; }

            public getClients() { }
        }

        /// <summary>
        /// Each AutoComplete instance has its own result list. A search fills a new one, which the
        /// box is bound to when the search ends.
        /// </summary>
        private List<IdName> dataSource = new List<IdName>();


        public void setURL(String url)
        {
            _url = url;
        }

        public void setDataToPost(String data)
        {
            _dataToPost = data;
        }

        /// <summary>
        /// Unbinds the list before resetting the selection, so the box is left with no text, no
        /// items and no selected entry.
        /// </summary>
        public void Clear()
        {
            this.Text = "";
            DataSource = null;
            this.Refresh();
            this.SelectedIndex = -1;

        }

        public AutoComplete() : base()
        {
            this.SubscribeEvents();


            timer1 = new System.Windows.Forms.Timer();
            timer1.Tick += new System.EventHandler(this.timer1_Tick);

            backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            backgroundWorker1.DoWork += new DoWorkEventHandler(this.backgroundWorker1_DoWork);
            backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
        }

        private void SubscribeEvents()
        {
            TextUpdate += new EventHandler(AutoComplete_TextUpdate);
            this.Click += new EventHandler(AutoComplete_Click);
        }

        /// <summary>
        /// The drop-down opens on click only when there are bound items and some text, so an empty
        /// box does not show a list.
        /// </summary>
        private void AutoComplete_Click(object sender, EventArgs e)
        {
            this.ForeColor = Color.Black;
            if (Items.Count > 0 && !string.IsNullOrEmpty(this.Text.ToString()))
            {
                this.DroppedDown = true;
            }
        }

        /// <summary>
        /// The timer keeps running through further edits; only the tick count is reset here. With
        /// the default 100 ms interval, the search starts about 400 ms after the last keystroke.
        /// </summary>
        void AutoComplete_TextUpdate(object sender, EventArgs e)
        {

            if (!timer1.Enabled) timer1.Start();
            timerTicks = 0;



            this.ForeColor = Color.Black;



        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);

            this.backgroundWorker1.DoWork += new DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);

            this.ResumeLayout(false);
        }



        /// <summary>
        /// The timer stops only when a search actually starts. While the text is empty or a search
        /// is still running, it keeps ticking and checks again on the next tick.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            timerTicks++;
            if (timerTicks > waitUntill && !backgroundWorker1.IsBusy && !string.IsNullOrEmpty(this.Text.ToString()))
            {


                timer1.Stop();

                word = this.Text.ToString();
                backgroundWorker1.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Runs off the UI thread. Any exception is swallowed, which leaves dataSource as it was,
        /// so the completion handler shows the earlier results or the placeholder entry.
        /// </summary>
        void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {



            try
            {

                String response = string.Empty;
                if (!ThisAddIn.userKey.Equals(""))
                {
                    try
                    {
                        // An empty request body clears the results without sending anything.
                        if (!string.IsNullOrEmpty(_dataToPost))
                        {
                            response = OutlookAddInApp4LegalV._1._0._0.Web.sendRequestToPostData(_url, _dataToPost);

                            System.Web.Script.Serialization.JavaScriptSerializer ser = new System.Web.Script.Serialization.JavaScriptSerializer();

                            // Check response for error before proceeding
                            errors sError = ser.Deserialize<errors>(response);

                            // The body is parsed twice: first only for its error field, and the
                            // item list is read only when that field is an empty string.
                            if (sError.error == "")
                            {
                                var json = Web.serializeJson(response);
                                getClients deserializedData = ser.Deserialize<getClients>(json);

                                // Clear the list
                                if (dataSource.Count > 0)
                                {
                                    // A fresh list is built instead of clearing in place, because
                                    // the old list may still be bound to the box.
                                    dataSource = new List<IdName>();
                                }

                                // Add the new items
                                if (deserializedData.data.Count > 0)
                                {
                                    foreach (IdName client in deserializedData.data)
                                    {
                                        dataSource.Add(new IdName { id = client.id, name = client.name });
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Clear the list
                            if (dataSource.Count > 0)
                            {
                                dataSource = new List<IdName>();
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Rebinding resets the box's Text, so the typed text is saved first and then restored.
            // The caret is moved to its end so typing can continue without overwriting it.
            this.Invoke(new Action(() =>
            {
                var typedText = this.Text.ToString();
                this.DroppedDown = false;
                // Unbinding first makes the combo rebind when the same list object is assigned again
                // below.
                this.DataSource = null;
                this.Refresh();
                if (dataSource.Count == 0)
                {
                    // An entry with an empty id keeps the drop-down from opening empty when
                    // nothing matched.
                    dataSource.Add(new IdName { id = "", name = "no matching results" });
                }

                this.DataSource = dataSource;
                this.DisplayMember = "name";
                this.ValueMember = "id";
                // No item is selected, so a result appears as the choice only when the user picks
                // it.
                this.SelectedIndex = -1;
                this.DroppedDown = true;
                this.Text = typedText;
                this.Select(typedText.Length, 0);



                Cursor.Current = Cursors.Default;
                this.DroppedDown = true;
            }));
        }

        /// <summary>
        /// Both accessors read the bound IdName of the current selection; the placeholder entry
        /// returns an empty id.
        /// </summary>
        public string SelectedValue()
        {


            IdName itemValue = this.SelectedItem as IdName;
            return itemValue.id;
        }

        public string SelectedText()
        {



            IdName itemValue = this.SelectedItem as IdName;
            return itemValue.name;
        }

        private class IdName
        {
            public string id { get; set; }
            public string name { get; set; }

            public IdName() { }
        }

    }

}
