/*
 * Hosts the main window as a stack of user-control panels shown under the 187-pixel title area,
 * and changePanel pushes, pops or re-shows panels while setting the Add and Refresh buttons to
 * match the top panel. Service events from the shared BCMMainService keep the device list panel
 * current. Mouse handlers on the form and on every panel drag the borderless window. A one-shot
 * startup timer checks the server and then starts one device per 100 ms tick, and a 3-second timer
 * polls the server again whenever a device view reports it is not OK. In test mode a 3-second UDP
 * timer adds devices announced over UDP.
 */
using CalnoTia;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace BelvaTra
{    
    public partial class FormMain : Form
    {
        #region for BCM
        BCMMainService service;
        /// <summary>
        /// Stays false until the constructor finishes, so pn_Message_VisibleChanged ignores the
        /// visibility changes made while the panels are built and first shown.
        /// </summary>
        bool init = false;
        /// <summary>
        /// Set by BackScreen when only the root panel is left; the next changePanel(null) then
        /// calls CleanUp and closes the form instead of popping.
        /// </summary>
        bool isExit = false;
        #endregion for BCM

        #region for Panels
        /// <summary>
        /// Static and shared with firstPoint by every drag handler, so a press on any control
        /// starts the same drag.
        /// </summary>
        static public bool mouseIsDown = false;
        public static bool mouseIsMove = false;
        UC_DeviceListPanel pn_DeviceList;
        UC_ConfigurationPanel pn_Cfg;
        UC_SearchListPanel pn_Search;
        UC_DeviceAddPanel pn_DeviceAdd;
        UC_MessageBoxPanel pn_Message;
        /// <summary>
        /// Used as a stack: the last element is the visible panel, and after the constructor the
        /// first is always pn_DeviceList.
        /// </summary>
        private List<Control> displayPanelStack = new List<Control>();
        #endregion for Panels

        #region UDP
        Timer timer_udpAdded;
        /// <summary>
        /// Set by the UDP event handler and cleared by the next timer tick; only the last
        /// DeviceInfo received between ticks is added.
        /// </summary>
        bool udpAdding = false;
        /// <summary>
        /// True only during AddDeviceList in udpAdded_Tick, so service_deviceAdded leaves the panel
        /// stack alone if deviceAdded is raised during that call.
        /// </summary>
        bool udpAddDevice = false;
        DeviceInfo udpAddInfo;
        static Point firstPoint;
        #endregion UDP

        Timer timer_serverConn;
        Timer timer_startup;
        Timer timer_deviceConnector;
        /// <summary>
        /// Position in service.DeviceList of the next device that timer_deviceConnector will start.
        /// </summary>
        int deviceConnectorIndex;       

        public FormMain( )
        {
            InitializeComponent();
            // Handlers are attached before InitDeviceList, so events raised while the list loads
            // already reach the panels.
            service = BCSingleton<BCMMainService>.Get();
            service.deviceAdded += service_deviceAdded;
            service.deviceRemoved += service_deviceRemoved;
            service.deviceViewUpdated += service_deviceViewUpdated;
            service.serverViewChanged += service_serverViewChanged;
            service.deviceListUpdated += service_deviceListUpdated;
            initPanels();
            // The stack is empty here, so this makes pn_DeviceList the root panel.
            changePanel(pn_DeviceList);
            if (service.TestMode)
            {
                SetTestMode();
            }

            service.InitDeviceList();
            pn_DeviceList.updateDeviceList();
            init = true;
            EnableCrashDump();
        }

        /// <summary>
        /// Writes the Windows Error Reporting LocalDumps values for this executable under the
        /// current user's registry hive, so crash dumps of this process go to C:\CrashDumps, and
        /// creates that folder.
        /// </summary>
        public static void EnableCrashDump()
        {
            // Uses the executable's file name with extension, since LocalDumps subkeys are keyed
            // by that name.
            string processName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
            string keyBase = @"SOFTWARE\Microsoft\Windows\Windows Error Reporting\LocalDumps\" + processName;
            // CreateSubKey opens the key if it already exists, so calling this on every start just
            // rewrites the same values.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyBase))
            {
                key.SetValue("DumpFolder", @"C:\CrashDumps", RegistryValueKind.ExpandString);
                key.SetValue("DumpCount", 10, RegistryValueKind.DWord);
                key.SetValue("DumpType", 2, RegistryValueKind.DWord);
            }
            Directory.CreateDirectory(@"C:\CrashDumps");
        }

        private void SetTestMode()
        {
            Size size = this.Size;
            // The form is borderless, so adding 300 to Size grows the 650-pixel client height to
            // 950 to make room for test controls.
            size.Height += 300;
            this.Size = size;

            service.InitUdp();
            service.deviceUdpAdded += new EventHandler<DeviceEventArgs>(service_deviceUdpAdded);
            udpAddDevice = false;
            udpAdding = false;
            timer_udpAdded = new Timer();
            timer_udpAdded.Interval = 3000;
            // Events from the UDP receiver only set flags, and the device is added on this
            // 3-second tick.
            timer_udpAdded.Tick += new EventHandler(udpAdded_Tick);
            timer_udpAdded.Start();
        }

        private void initPanels()
        {
            initListPanel();
            initCfgPanel();
            initSearchPanel();
            initMessagePanel();
            initDeviceAddPanel();


        }

        /// <summary>
        /// Stops and disposes each timer that was created, detaches the service handlers, shuts the
        /// service down, then closes the form; changePanel calls it once the exit prompt is
        /// confirmed.
        /// </summary>
        private void CleanUp()
        {
            if (timer_udpAdded != null)
            {
                timer_udpAdded.Stop();
                timer_udpAdded.Dispose();
            }
            if (timer_serverConn != null)
            {
                timer_serverConn.Stop();
                timer_serverConn.Dispose();
            }
            if (timer_deviceConnector != null)
            {
                timer_deviceConnector.Stop();
                timer_deviceConnector.Dispose();
            }
            if (timer_startup != null)
            {
                timer_startup.Stop();
                timer_startup.Dispose();
            }

            if (service != null)
            {
                service.deviceAdded -= service_deviceAdded;
                service.deviceRemoved -= service_deviceRemoved;
                service.deviceViewUpdated -= service_deviceViewUpdated;
                service.serverViewChanged -= service_serverViewChanged;
                service.deviceListUpdated -= service_deviceListUpdated;
                service.CleanUpService();
            }
            this.Close();
        }

        void service_deviceUdpAdded(object sender, DeviceEventArgs e)
        {
            udpAddInfo = e.deviceInfo;
            udpAdding = true;
        }

        void udpAdded_Tick(object sender, EventArgs e)
        {
            // Consumes one pending UDP device per tick, resetting udpAdding before the add so a
            // new announcement during the add waits for the next tick.
            if (udpAdding == false) return;
            udpAdding = false;
            udpAddDevice = true;
            service.UpdateServerState();
            udpAddInfo.udpDevice = true;
            service.AddDeviceList(udpAddInfo);
            udpAddDevice = false;
        }

        void service_deviceViewUpdated(object sender, DeviceEventArgs e)
        {
            pn_DeviceList.updateDeviceView(e.SerialNumber);
            // Any view update that reports a server state other than OK starts the 3-second server
            // poll.
            if (service.ServerState != BCConst.BCM_SERVER_STATE_OK)
            {
                startCheckServerTimer();
            }
        }

        void service_serverViewChanged(object sender, EventArgs e)
        {
            pn_DeviceList.updateServerView();
        }

        void service_deviceAdded(object sender, DeviceEventArgs e)
        {
            if (!udpAddDevice)
            {
                // Chooses how many panels to pop: 1 for a test device in test mode, which is added
                // straight from the search panel, else 2, e.g. [List, Search, DeviceAdd] pops back
                // to [List].
                int step = 1;
                if (!service.TestMode || !e.deviceInfo.TestDevice)
                {
                    step = 2;
                }
                changePanel(null, step);
            }
            pn_DeviceList.updateDeviceList();
        }

        void service_deviceRemoved(object sender, DeviceEventArgs e)
        {
            pn_DeviceList.removeDeviceView(e.SerialNumber);
            pn_DeviceList.updateServerView();
        }

        void service_deviceListUpdated(object sender, EventArgs e)
        {
            pn_DeviceList.updateDeviceList();
        }

        #region Mouse Event

        private void Form_MouseDown(object sender, MouseEventArgs e)
        {
            // firstPoint is in the coordinates of the control that was pressed; the form moves
            // with the cursor, so the press point stays the reference for every later move.
            firstPoint = e.Location;
            mouseIsDown = true;
        }

        private void Form_MouseUp(object sender, MouseEventArgs e)
        {
            mouseIsDown = false;
        }

        private void Form_MouseMove(object sender, MouseEventArgs e)
        {
            if (mouseIsDown == true)
            {
                int mouse_X = firstPoint.X - e.Location.X;
                int mouse_Y = firstPoint.Y - e.Location.Y;
                // Example: pressed at (10,10), moved to (15,12) gives mouse_X = -5 and mouse_Y =
                // -2, so the form moves 5 right and 2 down.
                this.Location = new Point(Location.X - mouse_X, Location.Y - mouse_Y);
                // Once mouse_X or mouse_Y exceeds 4 in either direction, the gesture counts as a drag,
                // and the click handlers ignore the click that ends it.
                if (Math.Abs(mouse_X) > 4 || Math.Abs(mouse_Y) > 4) mouseIsMove = true;
            }
        }

        private void picBox_MouseDown(object sender, MouseEventArgs e)
        {
            ((PictureBox)sender).BackColor = Color.FromArgb(60, Color.Transparent);
            firstPoint = e.Location;
            mouseIsDown = true;
        }

        private void picBox_MouseUp(object sender, MouseEventArgs e)
        {
            mouseIsDown = false;
            ((PictureBox)sender).BackColor = Color.FromArgb(0, Color.Transparent);
        }


        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Escape or Backspace without modifiers acts like the Back button.
            if ((Control.ModifierKeys == Keys.None && keyData == Keys.Escape) || (Control.ModifierKeys == Keys.None && keyData == Keys.Back))
            {
                BackScreen();
                // Returns isExit instead of calling the base, so the key counts as handled only
                // when BackScreen has just shown the exit prompt.
                return isExit;
            }
            return base.ProcessDialogKey(keyData);
        }

        #endregion Mouse Event

        #region Panel Change

        private void changePanel(UserControl newPanel)
        {
            changePanel(newPanel, 1);
        }

        /// <summary>
        /// Three cases on a non-empty stack: null pops step panels or exits, the current top panel
        /// is shown again, and any other panel is pushed. The button visibility below is then set
        /// from newPanel and from pre_pn, which after a pop is the new top.
        /// </summary>
        private void changePanel(UserControl newPanel, int step)
        {
            UserControl pre_pn = null;

            if (displayPanelStack.Count == 0)
            {
                if (newPanel != null)
                {
                    newPanel.Visible = true;
                    displayPanelStack.Add(newPanel);
                }
            }
            else if (displayPanelStack.Count > 0)
            {
                pre_pn = (UserControl)displayPanelStack.Last();
                // Hides the top first; if it is pn_Message, hiding it raises
                // pn_Message_VisibleChanged, which calls changePanel again.
                pre_pn.Visible = false;
                if (newPanel == null)
                {
                    if (isExit == true)
                    {
                        CleanUp();
                        return;
                    }

                    if (newPanel == null)
                    {
                        if (pre_pn == pn_Cfg)
                        {
                            // When CheckUpdateCycle returns false the configuration panel is shown
                            // again and nothing is popped, so the user cannot leave it.
                            if (pn_Cfg.CheckUpdateCycle() == false)
                            {
                                pre_pn.Visible = true;
                                return;
                            }
                            BCSingleton<BCMMainService>.Get().UpdateServerState();
                        }
                        else if (pre_pn == pn_Search)
                        {
                            pn_Search.StopThread();
                        }
                    }

                    // Each pass removes the current top and reads the next one; Last() throws if
                    // the stack has fewer than step + 1 panels.
                    for (int i = 0; i < step; i++)
                    {
                        displayPanelStack.Remove(pre_pn);

                        if (pre_pn == pn_DeviceAdd)
                        {
                            pn_DeviceAdd.clearMessage();
                        }

                        if (pre_pn == pn_Cfg)
                        {
                            pn_Cfg.clearMessage();
                        }

                        pre_pn = (UserControl)displayPanelStack.Last();

                    }

                    pre_pn.Visible = true;

                    // Any normal pop cancels a pending exit.
                    isExit = false;
                }
                else if (pre_pn == newPanel)
                {
                    pre_pn.Visible = true;
                    if (pre_pn == pn_Cfg)
                    {
                        pn_Cfg.CheckUpdateCycle();
                    }
                }
                else
                {
                    // Cleared so that the button choice below depends only on newPanel.
                    pre_pn = null;
                    // A message panel on top is removed before the push, so a message panel never
                    // stays below another panel.
                    if ((UserControl)displayPanelStack.Last() == pn_Message)
                    { displayPanelStack.RemoveAt(displayPanelStack.Count - 1); }
                    if (newPanel == pn_Cfg)
                    {
                        pn_Cfg.loadSettings();
                    }
                    newPanel.Visible = true;
                    displayPanelStack.Add(newPanel);
                }
            }

            // Shows Add over the device list and Refresh over the search list, and hides both
            // elsewhere; Add is left as it was when the search panel is involved.
            if ((newPanel == pn_DeviceList) || (pre_pn == pn_DeviceList))
            {
                this.picBox_Add.Visible = true;
                this.picBox_Refresh.Visible = false;
            }
            else if ((newPanel == pn_Search) || (pre_pn == pn_Search))
            {
                this.picBox_Refresh.Visible = true;
            }
            else
            {
                this.picBox_Add.Visible = false;
                this.picBox_Refresh.Visible = false;
            }

            // Search is reinitialized both when pushed and when it becomes the top again after a
            // pop.
            if ((newPanel == pn_Search) || (pre_pn == pn_Search))
            {
                pn_Search.InitPanel();
            }

        }

        private void BackScreen()
        {
            // Only the root is left: the exit prompt is pushed with no next panel and isExit set,
            // giving [List, Message].
            if (displayPanelStack.Count == 1)
            {
                pn_Message.setMessageBox(StringLib.Exit);
                pn_Message.setNextPanel(null);
                isExit = true;
                changePanel(pn_Message);
            }
            else
            {
                changePanel(null);
            }

        }

        #endregion Panel Change

        #region Panel Init

        private void initListPanel()
        {
            pn_DeviceList = new UC_DeviceListPanel();
            pn_DeviceList.Parent = this;
            // The Y offset of 187 equals the height of panel_title_back, so every panel starts
            // just below the title area.
            pn_DeviceList.Location = new Point(0, 187);
            pn_DeviceList.Visible = false;
            pn_DeviceList.UC_MouseMove += Form_MouseMove;
            pn_DeviceList.UC_MouseDown += Form_MouseDown;
            pn_DeviceList.UC_MouseUp += Form_MouseUp;
            pn_DeviceList.serverConfigurationRequired += pn_DeviceList_serverConfigurationRequired;
            pn_DeviceList.deviceSearchRequired += pn_DeviceList_deviceSearchRequired;
            this.Controls.Add(pn_DeviceList);
            pn_DeviceList.updateServerView();
        }

        void pn_DeviceList_serverConfigurationRequired(object sender, EventArgs e)
        {
            changePanel(pn_Cfg);
        }

        void pn_DeviceList_deviceSearchRequired(object sender, EventArgs e)
        {
            // Device search goes through a message panel whose NextPanel is pn_Search; the panel
            // is shown only if the message result is nonzero.
            pn_Message.setMessageBox(StringLib.AddPrinter);
            pn_Message.setNextPanel(pn_Search);
            changePanel(pn_Message);
        }

        private void initCfgPanel()
        {
            pn_Cfg = new UC_ConfigurationPanel();
            pn_Cfg.UC_MouseMove += Form_MouseMove;
            pn_Cfg.UC_MouseDown += Form_MouseDown;
            pn_Cfg.UC_MouseUp += Form_MouseUp;
            pn_Cfg.Parent = this;
            pn_Cfg.Location = new Point(0, 187);
            pn_Cfg.Visible = false;
            this.Controls.Add(pn_Cfg);
        }

        private void initSearchPanel()
        {
            pn_Search = new UC_SearchListPanel();
            pn_Search.UC_MouseMove += Form_MouseMove;
            pn_Search.UC_MouseDown += Form_MouseDown;
            pn_Search.UC_MouseUp += Form_MouseUp;
            pn_Search.deviceSelected += pn_Search_deviceSelected;
            pn_Search.Parent = this;
            pn_Search.Location = new Point(0, 187);
            pn_Search.Visible = false;
            this.Controls.Add(pn_Search);
        }

        private void initDeviceAddPanel()
        {
            pn_DeviceAdd = new UC_DeviceAddPanel();
            pn_DeviceAdd.UC_MouseMove += Form_MouseMove;
            pn_DeviceAdd.UC_MouseDown += Form_MouseDown;
            pn_DeviceAdd.UC_MouseUp += Form_MouseUp;
            pn_DeviceAdd.Parent = this;
            pn_DeviceAdd.Location = new Point(0, 187);
            pn_DeviceAdd.Visible = false;
            this.Controls.Add(pn_DeviceAdd);
        }

        void pn_Search_deviceSelected(object sender, DeviceEventArgs e)
        {
            // A test device in test mode is added to the list at once without the add panel; the
            // resulting deviceAdded event pops the search panel with step 1.
            if ((service.TestMode)
                && (e.deviceInfo.TestDevice))
            {
                BCSingleton<BCMMainService>.Get().AddDeviceList(e.deviceInfo);
                return;
            }
            // Passed by ref, so setInfo may replace the deviceInfo field of this DeviceEventArgs.
            pn_DeviceAdd.setInfo(ref e.deviceInfo);
            pn_DeviceAdd.init();
            changePanel(pn_DeviceAdd);
        }

        private void initMessagePanel()
        {
            pn_Message = new UC_MessageBoxPanel();
            pn_Message.UC_MouseMove += Form_MouseMove;
            pn_Message.UC_MouseDown += Form_MouseDown;
            pn_Message.UC_MouseUp += Form_MouseUp;
            pn_Message.VisibleChanged += pn_Message_VisibleChanged;
            pn_Message.Parent = this;
            pn_Message.Location = new Point(0, 187);
            pn_Message.Visible = false;
            this.Controls.Add(pn_Message);
        }

        /// <summary>
        /// On show, result is reset to 0. On hide, a result of 0 cancels both the exit and the next
        /// panel, so changePanel(null) pops back; a nonzero result goes to NextPanel, or with
        /// isExit still set, reaches CleanUp.
        /// </summary>
        void pn_Message_VisibleChanged(object sender, EventArgs e)
        {
            if (!init) return;
            if (pn_Message.Visible == true)
            {
                pn_Message.result = 0;
                return;
            }

            if (pn_Message.result == 0)
            {
                this.isExit = false;
                pn_Message.setNextPanel(null);
            }
            changePanel(pn_Message.NextPanel);
        }
        #endregion Panel Init

        void picBox_Back_Click(object sender, EventArgs e)
        {
            // A click that ends a drag is ignored, and the drag flag is cleared either way so the
            // next click counts.
            if (mouseIsMove == false)
                BackScreen();

            mouseIsMove = false;
        }

        private void picBox_Cfg_Click(object sender, EventArgs e)
        {
            if (mouseIsMove == false)
                changePanel(pn_Cfg);

            mouseIsMove = false;
        }

        private void picBox_Add_Click(object sender, EventArgs e)
        {
            if (mouseIsMove == false)
                changePanel(pn_Search);

            mouseIsMove = false;
        }

        /// <summary>
        /// timer_startup uses the default 100 ms interval and stops on its first tick, so it runs
        /// once after Load.
        /// </summary>
        void FormMain_Load(object sender, EventArgs e)
        {
            timer_startup = new Timer();
            timer_startup.Tick += timer_startup_Tick;
            timer_startup.Start();
        }

        private void startCheckServerTimer()
        {
            // One poll timer is created once and reused; later calls only start it again.
            if (timer_serverConn == null)
            {
                timer_serverConn = new Timer();
                timer_serverConn.Interval = 3000;
                timer_serverConn.Tick += timer_serverConn_Tick;
            }
            timer_serverConn.Start();
        }

        void timer_serverConn_Tick(object sender, EventArgs e)
        {
            // The 3-second poll runs until the server reports OK.
            service.UpdateServerState();
            if (service.ServerState == BCConst.BCM_SERVER_STATE_OK)
            {
                timer_serverConn.Stop();
            }
        }

        void timer_startup_Tick(object sender, EventArgs e)
        {
            timer_startup.Stop();
            service.UpdateServerState();
            // Devices are started only when the server is OK at startup and at least one device
            // exists.
            if (service.ServerState == BCConst.BCM_SERVER_STATE_OK && service.DeviceCount > 0)
            {
                deviceConnectorIndex = 0;
                timer_deviceConnector = new Timer();
                timer_deviceConnector.Interval = 100;
                timer_deviceConnector.Tick += timer_deviceConnector_Tick;
                timer_deviceConnector.Start();
            }
        }
        
        void timer_deviceConnector_Tick(object sender, EventArgs e)
        {
            // Starts one device per 100 ms tick, checking the server before each; with 3 devices,
            // ticks 1 to 3 start them and tick 4 stops the timer, and a server state other than OK
            // stops it early without restarting it.
            if (deviceConnectorIndex < service.DeviceCount)
            {
                service.UpdateServerState();
                if (service.ServerState == BCConst.BCM_SERVER_STATE_OK)
                {
                    String serialNumber = service.DeviceList[deviceConnectorIndex++].SerialNumber;
                    service.DeviceList.RunService(serialNumber);
                }
                else
                {
                    timer_deviceConnector.Stop();
                }
            }
            else
            {
                timer_deviceConnector.Stop();
            }
        }

        private void label1_DoubleClick(object sender, EventArgs e)
        {
            // The form has no border or caption, so double-clicking the title label is the way to
            // minimize it.
            this.WindowState = FormWindowState.Minimized;
        }

        private void picBox_Refresh_Click(object sender, EventArgs e)
         {
            pn_Search.refreshDevice();
        }

    }

    /// <summary>
    /// Each constructor fills one subset of the fields and leaves the others null: device events
    /// carry deviceInfo, removal and view updates carry SerialNumber.
    /// </summary>
    public class DeviceEventArgs : EventArgs
    {
        public DeviceInfo deviceInfo;
        public string SerialNumber;
        public string DeviceName;
        public string PortName;

        public DeviceEventArgs() { }

        public DeviceEventArgs(DeviceInfo devInfo)
        {
            deviceInfo = devInfo;
        }

        public DeviceEventArgs(string serialNumber)
        {
            SerialNumber = serialNumber;
        }

        public DeviceEventArgs(string deviceName, string portName)
        {
            DeviceName = deviceName;
            PortName = portName;
        }
    }
}
