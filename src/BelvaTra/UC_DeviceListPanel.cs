/*
 * Shows a server status header and one UC_DeviceView card per device held by the shared
 * BCMMainService, with each card named by its device serial number. updateDeviceList reconciles
 * the cards with the service's device list. updateDeviceView, removeDeviceView and
 * updateServerView wrap their control work in Invoke, so they can be called from a worker thread.
 * Mouse events from every child and card are re-raised as UC_Mouse* events for dragging the form,
 * and moves are passed on only while FormMain.mouseIsDown is set. Clicks on the placeholder or
 * server panels raise search or configuration requests unless FormMain.mouseIsMove marks the click
 * as the end of a drag, and each click clears that flag.
 */
namespace BelvaTra
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using CalnoTia;

    /// <summary>
    /// 디바이스 리스트를 출력하는 User-control
    /// </summary>
    public partial class UC_DeviceListPanel : UserControl
    {
        /// <summary>
        /// 웹서버 설정 요청 이벤트
        /// </summary>
        public event EventHandler serverConfigurationRequired;

        /// <summary>
        /// 장치 검색 요청 이벤트
        /// </summary>
        public event EventHandler deviceSearchRequired;

        #region MouseMove Event for FormMove
        /// <summary>
        /// UC_DeviceView가 MouseMove시 발생하는 이벤트
        /// </summary>
        public event EventHandler<MouseEventArgs> UC_MouseMove;

        /// <summary>
        /// UC_DeviceView가 MouseUp시 발생하는 이벤트
        /// </summary>
        public event EventHandler<MouseEventArgs> UC_MouseUp;

        /// <summary>
        /// UC_DeviceView가 MouseDown시 발생하는 이벤트
        /// </summary>
        public event EventHandler<MouseEventArgs> UC_MouseDown;        
         
        /// <summary>
        /// Back colors for pn_serverView chosen by updateServerView from the server state; the
        /// unknown color equals the designer's initial back color.
        /// </summary>
        private Color server_unknown = Color.FromArgb(131, 131, 131);
        private Color server_ok = Color.FromArgb(111, 200, 242);
        private Color server_err = Color.FromArgb(235, 53, 53);
        #endregion

        /// <summary>
        /// BCMMainService 개체
        /// </summary>
        private BCMMainService mainService;

        /// <summary>
        /// 기본 컨스트럭터
        /// </summary>
        public UC_DeviceListPanel()
        {
            // Must run first, because the lines below resize flowLayoutPanel1 and set label2,
            // which exist only after it.
            InitializeComponent();

            // Every method reads the device list, the device count and the server state from this
            // one shared instance.
            mainService = CalnoTia.BCSingleton<BCMMainService>.Get();
            
            // In test mode both the control and its flow panel grow by 300 pixels in height, for
            // example from 463 to 763. The flow panel is a fixed-size child at (0,0), so it has to
            // be resized too.
            if (mainService.TestMode)
            {
                Size tmp = this.Size;
                tmp.Height += 300;
                this.Size = tmp;

                tmp = flowLayoutPanel1.Size;
                tmp.Height += 300;
                flowLayoutPanel1.Size = tmp;
            }

            // Replaces the designer's literal caption with the shared StringLib text.
            label2.Text = StringLib.WebServer;
        }

        /// <summary>
        /// Form Mouse Down 이벤트 처리
        /// </summary>
        /// <param name="sender">이벤트 발생 개체</param>
        /// <param name="e"></param>
        private void Form_MouseDown(object sender, MouseEventArgs e)
        {
            // Re-raised with this panel as the sender, so subscribers see one source. The
            // coordinates in e stay relative to whichever child received the mouse.
            if (UC_MouseDown != null)
            {
                UC_MouseDown(this, e);
            }
        }

        /// <summary>
        /// Form Mouse Up 이벤트 처리
        /// </summary>
        /// <param name="sender">이벤트 발생 개체</param>
        /// <param name="e"></param>
        private void Form_MouseUp(object sender, MouseEventArgs e)
        {
            if (UC_MouseUp != null)
            {
                UC_MouseUp(this, e);
            }
        }

        /// <summary>
        /// Form Mouse move 이벤트 처리
        /// </summary>
        /// <param name="sender">이벤트 발생 개체</param>
        /// <param name="e"></param>
        private void Form_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves are passed on only while FormMain.mouseIsDown is set, so hovering without a
            // pressed button never drags the form.
            if (FormMain.mouseIsDown && UC_MouseMove != null)
            {
                UC_MouseMove(this, e);
            }
        }

        /// <summary>
        /// 디바이스리스트 업데이트
        /// </summary>
        public void updateDeviceList()
        {
            #region remove disconnected devices
            // Remove disconneted device view. A copy is walked, since removing changes the list.
            foreach (Control deviceView in flowLayoutPanel1.Controls.Cast<Control>().ToList())
            {
                // The try is per control, so an exception while checking one view skips only that
                // view and the loop goes on.
                try
                {
                    bool found = false;
                    // Linear scan of the device list, so the cost grows with the number of views
                    // times the number of devices.
                    for (int i = 0; i < mainService.DeviceCount; i++)
                    {
                        DeviceInfo info = mainService.DeviceList[i].Info;
                        if (deviceView.Name == info.SerialNumber)
                        {
                            found = true; break;
                        }
                    }

                    // The two fixed designer panels are kept even though no device serial matches
                    // their names.
                    if (false == found && deviceView.Name != "pn_noprinter" && deviceView.Name != "pn_serverView")
                    {
                        // The view is taken out of the flow panel before it is disposed, so the
                        // layout no longer holds a disposed control.
                        flowLayoutPanel1.Controls.Remove(deviceView);
                        deviceView.Dispose();
                    }
                }
                // Enumration에서 잦은 runtime exception - 애러 처리...
                catch (InvalidCastException e) { }
                catch (InvalidOperationException e) { }
                catch (System.Threading.ThreadInterruptedException e) { }
                catch (Exception e) { }
            }
            #endregion

            #region add new connected device
            // current connected device
            {
                // Adds a card for each device whose serial has no control of that name yet. For
                // example, with devices A and B and a panel holding the two fixed panels plus card
                // A, only B is added, at the end of the flow. If a serial appears twice in the
                // list, the later entry finds the card made for the earlier one.
                for (int i = 0; i < mainService.DeviceCount; i++)
                {
                    DeviceInfo info = mainService.DeviceList[i].Info;
                    bool exists = false;

                    // Check on the view list
                    foreach (Control c in flowLayoutPanel1.Controls)
                    {
                        if (c.Name == info.SerialNumber)
                        {
                            exists = true; break;
                        }
                    }

                    // if detect new device, add to the device list
                    if (false == exists)
                    {
                        // No Invoke is used here, so this card is created and added on whichever
                        // thread called updateDeviceList.
                        UC_DeviceView ctl = new UC_DeviceView();
                        ctl.Name = info.SerialNumber;
                        // The DeviceInfo in Tag is what updateDeviceView and removeDeviceView cast
                        // back to find a card by its serial.
                        ctl.Tag = info;
                        ctl.updateDeviceInfo();
                        // Adding the card to flowLayoutPanel1.Controls below reparents it, so the
                        // flow panel ends up as its parent.
                        ctl.Parent = this;
                        // Chains the card's own mouse events through this panel, so dragging on a
                        // card moves the form like dragging on the panel.
                        ctl.UC_MouseUp += Form_MouseUp;
                        ctl.UC_MouseDown += Form_MouseDown;
                        ctl.UC_MouseMove += Form_MouseMove;
                        flowLayoutPanel1.Controls.Add(ctl);
                    }
                }
            }
            #endregion
        }     

        /// <summary>
        /// 지정된 serial 번호의 디바이스뷰 업데이트
        /// </summary>
        /// <param name="serialNumber">serial 번호</param>
        public void updateDeviceView(string serialNumber)
        {
            MethodInvoker action = null;

            foreach (Control c in flowLayoutPanel1.Controls)
            {
                try
                {
                    if (c.Name == "flowLayoutPanel1" || c.Name == "pn_noprinter")
                        continue;

                    // skip controls that aren't of the right type
                    if (c.GetType() != typeof(UC_DeviceView))
                        continue;

                    // Matches on the serial kept in the DeviceInfo that updateDeviceList stored in
                    // Tag.
                    if (((DeviceInfo)c.Tag).SerialNumber == serialNumber)
                    {
                        ((UC_DeviceView)c).updateDeviceView();
                        UC_DeviceView card = (UC_DeviceView)c;

                        if (action == null)
                        {
                            action = new MethodInvoker(delegate
                            {
                                c.Refresh();
                            });
                        }
                        // Invoke runs the repaint on the card's UI thread and blocks until it
                        // finishes.
                        card.Invoke(action);
                    }
                }
                // Enumration에서 잦은 runtime exception - 애러 처리...
                catch (InvalidCastException e) { }
                catch (InvalidOperationException e) { }
                catch (System.Threading.ThreadInterruptedException e) { }
                catch (Exception e) { }
            }

            try
            {
                MethodInvoker action1 = null;
                if (action1 == null)
                {
                    action1 = new MethodInvoker(delegate
                    {
                        this.Refresh();
                    });
                }
                // Repaints the whole panel, then the flow panel, each on the UI thread. If Invoke
                // fails, for example because no handle exists yet, the exception is swallowed and
                // the method returns silently.
                this.Invoke(action1);

                // Refresh flowLayout panel to update changed devie view
                MethodInvoker action2 = null;
                if (action2 == null)
                {
                    action2 = new MethodInvoker(delegate
                    {
                        flowLayoutPanel1.Refresh();
                    });
                }
                flowLayoutPanel1.Invoke(action2);
            }
            catch (System.Threading.ThreadInterruptedException e) { }
            catch (System.InvalidOperationException e) { }
            catch (Exception e) { }
        }

        /// <summary>
        /// 지정된 serial 번호의 디바이스뷰 제거
        /// </summary>
        /// <param name="serialNumber">serial 번호</param>
        public void removeDeviceView(string serialNumber)
        {
            MethodInvoker action1 = null;
            MethodInvoker action2 = null;

            // Stays null when no card carries the serial. Dispose is guarded against that case.
            Control removeControl = null;

            foreach (Control c in flowLayoutPanel1.Controls)
            {
                try
                {
                    if (c.Name == "flowLayoutPanel1" || c.Name == "pn_noprinter")
                        continue;

                    // skip controls that aren't of the right type
                    if (c.GetType() != typeof(UC_DeviceView))
                        continue;

                    if (((DeviceInfo)c.Tag).SerialNumber == serialNumber)
                    {
                        removeControl = c;
                        break;
                    }
                }
                // Enumration에서 잦은 runtime exception - 애러 처리...
                catch (System.Threading.ThreadInterruptedException e) { }
                catch (InvalidCastException e) { }
                catch (InvalidOperationException e) { }
                catch (Exception e) { }
            }

            try
            {
                if (action1 == null)
                {
                    action1 = new MethodInvoker(delegate
                    {
                        this.Refresh();
                    });
                }
                // The panel is repainted before the card is removed.
                this.Invoke(action1);

                if (action2 == null)
                {
                    action2 = new MethodInvoker(delegate
                    {
                        // Removal, repaint and disposal all run inside Invoke, so the control tree
                        // changes only on the UI thread.
                        flowLayoutPanel1.Controls.Remove(removeControl);
                        flowLayoutPanel1.Refresh();
                        if (removeControl != null) removeControl.Dispose();
                    });
                }
                flowLayoutPanel1.Invoke(action2);
            }
            catch (System.Threading.ThreadInterruptedException e) { }
            catch (System.InvalidOperationException e) { }
            catch (Exception e) { }
        }

        /// <summary>
        /// 서버뷰 업데이트
        /// </summary>
        public void updateServerView()
        {
            // All reads and control changes happen inside one delegate run on the UI thread by the
            // Invoke below.
            MethodInvoker action = null;

            try
            {
                if (action == null)
                {
                    action = new MethodInvoker(delegate
                    {
                        // The no-printer placeholder is visible only while the device count is 0.
                        if (mainService.DeviceCount == 0)
                            pn_noprinter.Visible = true;
                        else
                            pn_noprinter.Visible = false;

                        if (mainService.ServerState == BCConst.BCM_SERVER_STATE_UNKNOWN)
                        {
                            pn_serverView.BackColor = this.server_unknown;
                            lb_serverAddress.Text = StringLib.NoServer;
                        }
                        else
                        {
                            // Settings are read through the same singleton accessor that supplied
                            // mainService.
                            lb_serverAddress.Text = BCSingleton<BCMMainService>.Get().Settings.ServerAddress;

                            // A known server state with an empty address is still shown as
                            // unknown: grey, with the no-server text.
                            if (BCSingleton<BCMMainService>.Get().Settings.ServerAddress == "")
                            {
                                pn_serverView.BackColor = this.server_unknown;
                                lb_serverAddress.Text = StringLib.NoServer;
                            }
                            else
                            {
                                // The port is appended only when it differs from the default
                                // back-end port. With the default port only the address is shown;
                                // with 8080 the label reads "address:8080".
                                if (BCSingleton<BCMMainService>.Get().Settings.ServerPort != BCMConst.MDM_BACK_END_SERVER_PORT)
                                    lb_serverAddress.Text += ":" + BCSingleton<BCMMainService>.Get().Settings.ServerPort.ToString();

                                // Any state other than OK or ERROR keeps whatever back color the
                                // panel already had.
                                if (mainService.ServerState == BCConst.BCM_SERVER_STATE_OK)
                                    pn_serverView.BackColor = this.server_ok;
                                else if (mainService.ServerState == BCConst.BCM_SERVER_STATE_ERROR)
                                    pn_serverView.BackColor = this.server_err;
                            }
                        }

                        pn_serverView.Refresh();
                    });
                }
                this.Invoke(action);
            }
            catch (System.Threading.ThreadInterruptedException e) { }
            catch (System.InvalidOperationException e) { }
            catch (Exception e) { }
        }

        /// <summary>
        /// Mouse Click 이벤트 처리
        /// </summary>
        /// <param name="sender">이벤트 발생 개체</param>
        /// <param name="e"></param>
        private void pn_noprinter_Click(object sender, EventArgs e)
        {
            // A search request is raised only if the press did not turn into a drag. The flag is
            // then cleared, so the next click is judged on its own.
            if (!FormMain.mouseIsMove && deviceSearchRequired != null)
                deviceSearchRequired(this, null);

            FormMain.mouseIsMove = false;
        }

        /// <summary>
        /// 화면 visible 처리
        /// </summary>
        /// <param name="sender">이벤트 발생 개체</param>
        /// <param name="e"></param>
        private void UC_DeviceListPanel_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                // The server header is brought up to date each time the panel becomes visible.
                this.updateServerView();
            }
        }

        /// <summary>
        /// Mouse Click 이벤트 처리
        /// </summary>
        /// <param name="sender">이벤트 발생 개체</param>
        /// <param name="e"></param>
        private void pn_serverView_Click(object sender, EventArgs e)
        {
            // Configuration is requested only while the server state is unknown. Clicks in other
            // states just clear the drag flag.
            if (false == FormMain.mouseIsMove &&
                BCConst.BCM_SERVER_STATE_UNKNOWN == mainService.ServerState)
            {
                if (this.serverConfigurationRequired != null)
                    this.serverConfigurationRequired(this, null);
            }

            FormMain.mouseIsMove = false;
        }
    }
}
