/*
 * Edits the server address, server port and status update cycle held in the main service's
 * settings. loadSettings fills the boxes from the saved values. btn_save_Click stores the address
 * and port and reports whether the server then answers. CheckUpdateCycle is a separate call that
 * validates and stores the cycle. Mouse events on the panel and its labels are raised again as
 * UC_Mouse* events for the host.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CalnoTia;

namespace BelvaTra
{
    /// <summary>
    /// 서버 주소, 포트와 상태 갱신 주기를 설정하는 User-control
    /// </summary>
    public partial class UC_ConfigurationPanel : UserControl
    {
        /// <summary>
        /// Text colors for lb_message: msgOkColor after a successful connection, msgErrColor for
        /// every failure.
        /// </summary>
        private Color msgOkColor = Color.FromArgb(111, 200, 242);
        private Color msgErrColor = Color.FromArgb(235, 53, 53);

        private BCMMainService mainService;

        public UC_ConfigurationPanel()
        {
            InitializeComponent();

            mainService = BCSingleton<BCMMainService>.Get();

            lb_address.Text = StringLib.ServerAddress;
            lb_port.Text = StringLib.ServerPort;
            lb_cycle.Text = StringLib.UpdateCycle;
            btn_save.Text = StringLib.Save;
        }

        /// <summary>
        /// 패널을 보일 때마다 저장된 설정을 상자에 채운다.
        /// </summary>
        public void loadSettings()
        {
            tb_address.Text = mainService.Settings.ServerAddress;
            tb_port.Text = mainService.Settings.ServerPort.ToString();
            tb_cycle.Text = mainService.Settings.UpdateCycle.ToString();
        }

        /// <summary>
        /// 갱신 주기는 0보다 큰 초 단위 정수만 받는다. 바뀐 경우에만 저장한다.
        /// </summary>
        public bool CheckUpdateCycle()
        {
            int cycle = 0;
            // Trims first, so " 10 " is accepted as 10. "0", "-3" and "abc" all fail and show
            // InvalidUpdateCycle.
            if (!int.TryParse(tb_cycle.Text.Trim(), out cycle) || cycle <= 0)
            {
                showMessage(StringLib.InvalidUpdateCycle, msgErrColor);
                return false;
            }

            // Saves only on change; a success leaves any earlier message as it is.
            if (cycle != mainService.Settings.UpdateCycle)
            {
                mainService.Settings.SaveUpdateCycle(cycle);
            }
            return true;
        }

        public void clearMessage()
        {
            lb_message.Text = "";
        }

        private void showMessage(string message, Color color)
        {
            lb_message.ForeColor = color;
            lb_message.Text = message;
        }

        private void btn_save_Click(object sender, EventArgs e)
        {
            // Address and port are passed as trimmed text; the port is not parsed here.
            mainService.SaveServerInfo(tb_address.Text.Trim(), tb_port.Text.Trim());
            mainService.UpdateServerState();

            // ServerState is read only after UpdateServerState has run, so the message follows the
            // values just saved.
            if (mainService.ServerState == BCConst.BCM_SERVER_STATE_OK)
            {
                showMessage(StringLib.ConnOK, msgOkColor);
            }
            else
            {
                showMessage(StringLib.ConnFail, msgErrColor);
            }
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
            // Moves are passed on only while FormMain.mouseIsDown is set; plain hovering raises
            // nothing.
            if (FormMain.mouseIsDown)
            {
                if (UC_MouseMove != null)
                {
                    UC_MouseMove(this, e);
                }
            }
        }

        #endregion
    }
}
