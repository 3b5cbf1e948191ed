/*
 * A panel with a translated title label that lets the user drag the form it sits on. Pressing on
 * the panel or its label stores the cursor's screen position. Each move with the left button held
 * shifts the form by the distance since that stored position.
 */
using System.Drawing;
using System.Windows.Forms;

namespace OutlookAddInApp4LegalV._1._0._0
{
    public class HeaderPanel : Panel
    {
        private Point dragStart;

        public HeaderPanel(string titleLangKey)
        {
            Label title = new Label
            {
                Text = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false)).get(titleLangKey),
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleLeft
            };
            title.MouseDown += StartDrag;
            title.MouseMove += Drag;
            MouseDown += StartDrag;
            MouseMove += Drag;
            Controls.Add(title);
        }

        private void StartDrag(object sender, MouseEventArgs e)
        {
            dragStart = Cursor.Position;
        }

        private void Drag(object sender, MouseEventArgs e)
        {
            Form form = FindForm();
            if (e.Button != MouseButtons.Left || form == null)
                return;
            Point now = Cursor.Position;
            form.Location = new Point(form.Left + now.X - dragStart.X, form.Top + now.Y - dragStart.Y);
            // Moving the start point makes each move add only its own step, e.g. start (100,100)
            // and cursor (105,98) shift the form by 5 and -2.
            dragStart = now;
        }
    }
}
