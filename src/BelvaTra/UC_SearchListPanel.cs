/*
 * Lists the printer ports found by the port library so the user can pick one. InitPanel clears the
 * list and starts a background thread. That thread queries USB, serial, parallel, Bluetooth and
 * network ports in that order, adds three test devices in test mode, and posts each result to the
 * UI thread. deviceList and the list box rows are filled in the same UI action, so row i belongs
 * to deviceList[i]. A click stops the search and raises deviceSelected with the chosen DeviceInfo.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using CalnoTia;

namespace BelvaTra
{
    /// <summary>
    /// 포트 라이브러리가 알려주는 프린터 포트를 한 줄씩 출력하는 User-control
    /// </summary>
    public partial class UC_SearchListPanel : UserControl
    {
        /// <summary>
        /// 장치 선택 이벤트
        /// </summary>
        public event EventHandler<DeviceEventArgs> deviceSelected;

        private List<DeviceInfo> deviceList = new List<DeviceInfo>();
        private Thread searchThread = null;
        /// <summary>
        /// Written by the UI thread and read by the search thread, hence volatile. Once it is set,
        /// no further rows are posted.
        /// </summary>
        private volatile bool stopSearch = false;

        public UC_SearchListPanel()
        {
            InitializeComponent();
            lb_searching.Text = StringLib.Searching;
        }

        public void InitPanel()
        {
            // The earlier search is stopped before the lists are cleared and a new thread starts,
            // so only one search thread is kept in the field.
            StopThread();
            deviceList.Clear();
            lb_deviceList.Items.Clear();
            lb_searching.Visible = true;

            stopSearch = false;
            searchThread = new Thread(searchDevice);
            searchThread.IsBackground = true;
            searchThread.Start();
        }

        public void refreshDevice()
        {
            InitPanel();
        }

        public void StopThread()
        {
            stopSearch = true;
            // Joining the search thread from itself would never return, so that case is skipped.
            // Otherwise the wait is at most 3000 ms, and the field is cleared either way.
            if (searchThread != null && searchThread.IsAlive && searchThread != Thread.CurrentThread)
            {
                searchThread.Join(3000);
            }
            searchThread = null;
        }

        private void searchDevice()
        {
            addPorts(DeviceProtocolCode.USB, CYROVIAPortCommon.getUsbPortList());
            addPorts(DeviceProtocolCode.SERIAL, CYROVIAPortCommon.getSerialPortList());
            addPorts(DeviceProtocolCode.PARALLEL, CYROVIAPortCommon.getParallelPortList());
            addPorts(DeviceProtocolCode.BLUETOOTH, CYROVIAPortCommon.getBluetoothPortList());
            // stopSearch is checked per device, not between these calls, so a port query that has
            // begun still runs to its end after a stop.
            addPorts(DeviceProtocolCode.ETHERNET, CYROVIAPortCommon.getNetworkPortList(2000, true));

            // 테스트 모드에서는 UdpEmulator와 같은 방법으로 만든 시험용 프린터를 함께 보여준다.
            if (BCSingleton<BCMMainService>.Get().TestMode && !stopSearch)
            {
                UdpEmulator emulator = new UdpEmulator();
                addDevice(emulator.makeUdpLabelTestDevice(), "[TEST] ");
                addDevice(emulator.makeUdpPosTestDevice(), "[TEST] ");
                addDevice(emulator.makeUdpBgtTestDevice(), "[TEST] ");
                emulator.destroy();
            }

            // Hides the searching label once every query has returned, unless the search was
            // stopped.
            invokeUI(() => lb_searching.Visible = false);
        }

        private void addPorts(int portType, string[] portList)
        {
            foreach (string portName in portList)
            {
                DeviceInfo devInfo = new DeviceInfo();
                devInfo.PortType = portType;
                devInfo.PortName = portName;
                addDevice(devInfo, "");
            }
        }

        private void addDevice(DeviceInfo devInfo, string prefix)
        {
            if (stopSearch) return;
            // With prefix "[TEST] " and no ModelName, the row reads "[TEST] ", then
            // StringLib.PortName, " : " and the port name. A ModelName followed by " - " is placed
            // before the port text.
            string text = prefix + (string.IsNullOrEmpty(devInfo.ModelName) ? "" : devInfo.ModelName + " - ")
                + StringLib.PortName + " : " + devInfo.PortName;
            invokeUI(() =>
            {
                deviceList.Add(devInfo);
                lb_deviceList.Items.Add(text);
            });
        }

        private void invokeUI(Action action)
        {
            // BeginInvoke returns without waiting. Nothing is posted while stopping or before the
            // control has a window handle.
            if (stopSearch || !this.IsHandleCreated) return;
            this.BeginInvoke(action);
        }

        private void lb_deviceList_Click(object sender, EventArgs e)
        {
            // A click that ends a drag only resets the flag and selects nothing.
            if (FormMain.mouseIsMove)
            {
                FormMain.mouseIsMove = false;
                return;
            }
            int index = lb_deviceList.SelectedIndex;
            // Ignores a click on empty space (SelectedIndex -1) and keeps the index inside
            // deviceList.
            if (index < 0 || index >= deviceList.Count) return;

            StopThread();
            if (deviceSelected != null)
            {
                deviceSelected(this, new DeviceEventArgs(deviceList[index]));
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
