/*
 * A message box drawn as a user control, with a title, message text and OK/Cancel panels painted
 * as buttons. OK sets result to 1, Cancel sets it to 0 and clears NextPanel, and both hide the
 * control. Mouse events from every child are re-raised as UC_Mouse* events with this control as
 * sender, so the host can drag the box. A click that ends a drag is ignored through
 * FormMain.mouseIsMove. Each button's press swaps its background image and text color, and its
 * Paint handler draws the label in the current color.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CalnoTia;
using System.Globalization;

namespace BelvaTra
{
    public partial class UC_MessageBoxPanel : UserControl
    {
        /// <summary>
        /// Shared by both Paint handlers; the two colors below are each button's idle text colors
        /// and are swapped on press.
        /// </summary>
        private Font buttonFont = Util.getFont(18);
        private Color okBrColor = System.Drawing.SystemColors.Window;
        private Color cancelBrColor = Color.FromArgb(170, 170, 170);

        /// <summary>
        /// 1 after OK, 0 after Cancel; it is never reset here, so it keeps the last choice.
        /// </summary>
        public int result;
        public UserControl NextPanel;

        public UC_MessageBoxPanel()
        {
            InitializeComponent();
        }

        public void setNextPanel(UserControl nextPanel)
        {
            NextPanel = nextPanel;
        }

        /// <summary>
        /// "\\n" is the two characters backslash and n, which become a real line break.
        /// </summary>
        public void setMessageBox(String message)
        {
            // "\\n" is the two characters backslash and n, not a newline; it is turned into a line
            // break, so the literal text "Line1\nLine2" shows on two lines. The label wraps long
            // text itself.
            lb_message.Text = message.Replace("\\n","\n");
        }

        #region Event

        public event EventHandler<MouseEventArgs> UC_MouseMove;
        public event EventHandler<MouseEventArgs> UC_MouseUp;
        public event EventHandler<MouseEventArgs> UC_MouseDown;

        private void Form_MouseDown(object sender, MouseEventArgs e)
        {
            if (UC_MouseDown != null)
            {
                UC_MouseDown(this, e);
            }
        }

        private void Form_MouseUp(object sender, MouseEventArgs e)
        {
            if (UC_MouseUp != null)
            {
                UC_MouseUp(this, e);
            }
        }

        private void Form_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves are forwarded only while the host reports a pressed mouse button, so hovering
            // never drags.
            if ( FormMain.mouseIsDown)
            {
                if (UC_MouseMove != null)
                {
                    UC_MouseMove(this, e);
                }
            }
        }

        private void pn_cancel_MouseDown(object sender, MouseEventArgs e)
        {
            // Setting BackgroundImage invalidates the panel, and the repaint then uses the new
            // text color set on the next line.
            pn_cancel.BackgroundImage = Properties.Resources.btnmsgpress;
            cancelBrColor = System.Drawing.SystemColors.Window;
            Form_MouseDown(sender, e);
        }

        private void pn_cancel_MouseUp(object sender, MouseEventArgs e)
        {
            Form_MouseUp(sender, e);
            pn_cancel.BackgroundImage = Properties.Resources.btnmsg;
            cancelBrColor = Color.FromArgb(170, 170, 170);
        }

        private void pn_ok_MouseDown(object sender, MouseEventArgs e)
        {
            // OK starts with the btnmsgpress image and Window-colored text, so its press look is
            // the reverse of Cancel's: btnmsg with gray text.
            pn_ok.BackgroundImage = Properties.Resources.btnmsg;
            okBrColor = Color.FromArgb(170, 170, 170);
            Form_MouseDown(sender, e);
        }

        private void pn_ok_MouseUp(object sender, MouseEventArgs e)
        {
            Form_MouseUp(sender, e);
            pn_ok.BackgroundImage = Properties.Resources.btnmsgpress;
            okBrColor = System.Drawing.SystemColors.Window;
        }

        private void pn_ok_Paint(object sender, PaintEventArgs e)
        {
            string wstr = StringLib.OK;

            using (SolidBrush drawBrush = new SolidBrush(okBrColor))
            {
                // Culture names containing "Ko", such as "Korean (Korea)", draw the label at x 55.
                // Otherwise OK uses x 60 and Cancel x 40, with y fixed at 14.
                if (CultureInfo.CurrentUICulture.EnglishName.Contains("Ko"))
                {
                    e.Graphics.DrawString(wstr, buttonFont, drawBrush, 55, 14);
                }
                else
                {
                    e.Graphics.DrawString(wstr, buttonFont, drawBrush, 60, 14);
                }
            }
        }

        private void pn_cancel_Paint(object sender, PaintEventArgs e)
        {
            string wstr = StringLib.Cancel;

            using (SolidBrush drawBrush = new SolidBrush(cancelBrColor))
            {
                if (CultureInfo.CurrentUICulture.EnglishName.Contains("Ko"))
                {
                    e.Graphics.DrawString(wstr, buttonFont, drawBrush, 55, 14);
                }
                else
                {
                    e.Graphics.DrawString(wstr, buttonFont, drawBrush, 40, 14);
                }
            }
        }

        private void ok_Click(object sender, EventArgs e)
        {
            // When the click ends a drag, the box stays open. The flag is cleared either way, so
            // the next plain click counts.
            if (!FormMain.mouseIsMove)
            {
                result = 1;
                this.Visible = false;
            }
            FormMain.mouseIsMove = false;
        }

        private void cancel_Click(object sender, EventArgs e)
        {
            if (!FormMain.mouseIsMove)
            {
                result = 0;
                // Only Cancel clears NextPanel, so after Cancel a caller reading it finds null.
                NextPanel = null;
                this.Visible = false;
            }
            FormMain.mouseIsMove = false;
        }

        #endregion
    }
}
