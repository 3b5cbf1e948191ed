using System.Drawing;
using System.Windows.Forms;

namespace OutlookAddInApp4LegalV._1._0._0
{
    public class NewPanel : Panel
    {
        private const int WS_EX_TRANSPARENT = 0x20;

        public int Opacity { get; set; } = 50;

        public NewPanel()
        {
            SetStyle(ControlStyles.Opaque, true);
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= WS_EX_TRANSPARENT;
                return cp;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(Opacity * 255 / 100, BackColor)))
            {
                e.Graphics.FillRectangle(brush, ClientRectangle);
            }
            base.OnPaint(e);
        }
    }
}
