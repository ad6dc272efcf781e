/*
 * Registers one printer chosen from the search panel. The host hands over the port's DeviceInfo
 * with setInfo and calls init to show the port. Pressing OK connects to that port, reads the
 * printer's information, builds a new DeviceInfo keyed by the reported serial number and hands it
 * to the main service. If any step fails, nothing is registered and an error message is shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CalnoTia;

namespace BelvaTra
{
    /// <summary>
    /// 검색에서 고른 포트의 프린터 정보를 읽어 등록하는 User-control
    /// </summary>
    public partial class UC_DeviceAddPanel : UserControl
    {
        private DeviceInfo deviceInfo;

        public UC_DeviceAddPanel()
        {
            InitializeComponent();
            lb_title.Text = StringLib.AddPrinter;
            btn_ok.Text = StringLib.OK;
        }

        /// <summary>
        /// Keeps a reference to the caller's DeviceInfo object, so the SetInformation call in
        /// btn_ok_Click changes that same object.
        /// </summary>
        public void setInfo(ref DeviceInfo devInfo)
        {
            deviceInfo = devInfo;
        }

        public void init()
        {
            clearMessage();
            lb_port.Text = StringLib.PortName + " : " + deviceInfo.PortName;
        }

        public void clearMessage()
        {
            lb_message.Text = "";
        }

        /// <summary>
        /// 프린터에 연결해 GET_PRINTER_INFO를 읽고, 시리얼 번호로 만든 장치 정보(PC의 IP, MAC)로 등록한다.
        /// </summary>
        private void btn_ok_Click(object sender, EventArgs e)
        {
            clearMessage();
            DeviceInfo device = null;
            PrinterConnector printer = new PrinterConnector(true);
            if (printer.connect(deviceInfo.PortType, deviceInfo.PortName, 0, false))
            {
                string info = printer.readXPMInfo(PRINTER_XPM_INFO.GET_PRINTER_INFO, -1, 3000);
                // Disconnected right after the read, before the answer is parsed.
                printer.disconnect();
                // The answer is parsed into the searched DeviceInfo first, to obtain the serial
                // number. A failed connect or parse leaves device null and shows
                // FailedSetPrinterInfo.
                if (deviceInfo.SetInformation(info))
                {
                    // The new entry takes the serial number, the parsed information and the port
                    // from the searched one.
                    device = new DeviceInfo(deviceInfo.SerialNumber);
                    device.SetInformation(info);
                    device.PortType = deviceInfo.PortType;
                    device.PortName = deviceInfo.PortName;
                    device.ConnectionType = connectionType(deviceInfo.PortType);
                }
            }

            if (device != null)
            {
                BCSingleton<BCMMainService>.Get().AddDeviceList(device);
            }
            else
            {
                lb_message.Text = StringLib.FailedSetPrinterInfo;
            }
        }

        /// <summary>
        /// USB, serial, parallel and Bluetooth map to their own connection types; ETHERNET and any
        /// other code map to CONN_TYPE_XCM_ETH.
        /// </summary>
        private static string connectionType(int portType)
        {
            switch (portType)
            {
                case DeviceProtocolCode.USB: return BCMConst.CONN_TYPE_XCM_USB;
                case DeviceProtocolCode.SERIAL: return BCMConst.CONN_TYPE_XCM_SERIAL;
                case DeviceProtocolCode.PARALLEL: return BCMConst.CONN_TYPE_XCM_PARALLEL;
                case DeviceProtocolCode.BLUETOOTH: return BCMConst.CONN_TYPE_XCM_BT;
                default: return BCMConst.CONN_TYPE_XCM_ETH;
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
            // Moves pass on only while FormMain.mouseIsDown is set, as in the other panels.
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
