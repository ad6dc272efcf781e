/*
 * Drives the main window and its panels as a user would, calling private handlers by reflection
 * through Helpers' Call and Field, then checks the state left in Service and in the shared Peers.
 * Every window test goes through Open, which restarts Peers before building FormMain, and ends
 * through Close, which runs CleanUp before Dispose. Tests that need a printer card call
 * peers.LoggedIn before Open so that Card finds exactly one device. Static state these tests
 * change, such as FormMain.mouseIsMove, the stored update cycle and cross-thread checking, is put
 * back before the test ends. xUnit runs the tests of the "peers" collection one after another, so
 * later tests start from that restored state.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BelvaTra;
using Xunit;
using static BelvaTra.Tests.Helpers;

namespace BelvaTra.Tests
{
    /// <summary>Jobs that start from the main window.</summary>
    [Collection("peers")]
    public class FormJobTests
    {
        /// <summary>
        /// Injected by xUnit and shared with every class in the "peers" collection, so the peers'
        /// logs and connections carry over between tests in that collection.
        /// </summary>
        private readonly Peers peers;

        public FormJobTests(Peers peers)
        {
            this.peers = peers;
        }

        /// <summary>Starts the window as a launch does, with no printer in memory yet.</summary>
        private FormMain Open()
        {
            // Restart runs before the window is built, so everything the window loads at launch
            // happens after it.
            peers.Restart();
            FormMain form = new FormMain();
            form.Show();
            // Show queues the load and first paint; DoEvents pumps them so handlers that run on
            // showing have finished before the test reads any control.
            Application.DoEvents();
            return form;
        }

        private static void Close(FormMain form)
        {
            // CleanUp is private and is reached by reflection; it runs before Dispose, while the
            // controls it may touch still exist.
            Call(form, "CleanUp");
            form.Dispose();
        }

        private static UC_DeviceView Card(FormMain form)
        {
            FlowLayoutPanel flow = Field<FlowLayoutPanel>(Field<UC_DeviceListPanel>(form, "pn_DeviceList"), "flowLayoutPanel1");
            // Single throws unless the list holds exactly one device card, so callers must
            // register one printer, as peers.LoggedIn does, before opening the window.
            return flow.Controls.OfType<UC_DeviceView>().Single();
        }

        [Fact]
        public void Job01_StartShowsTitleServerRowAndNoPrinterPanel()
        {
            // With no device registered, the list shows pn_noprinter instead of cards.
            Service.DeviceList.RemoveAll();
            FormMain form = Open();
            try
            {
                UC_DeviceListPanel list = Field<UC_DeviceListPanel>(form, "pn_DeviceList");
                Assert.Equal("BelvaTra", form.Text);
                Assert.True(list.Visible);
                // The address row comes from the stored settings; Job02 saves the port as 10091
                // again, so this row is the same whatever order the tests run in.
                Assert.Equal("127.0.0.1:10091", Field<Label>(list, "lb_serverAddress").Text);
                Assert.True(Field<Panel>(list, "pn_noprinter").Visible);

                // Dragging to the right counts as a drag, so the click that ends it is ignored.
                Call(form, "Form_MouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0));
                // Moving from x 10 to x 20 with the left button held marks the gesture as a move,
                // and MouseUp leaves mouseIsMove set.
                Call(form, "Form_MouseMove", null, new MouseEventArgs(MouseButtons.Left, 1, 20, 10, 0));
                Call(form, "Form_MouseUp", null, new MouseEventArgs(MouseButtons.Left, 1, 20, 10, 0));
                Assert.True(FormMain.mouseIsMove);
            }
            finally
            {
                // mouseIsMove is static and would carry into later window tests, where the next
                // click would then be taken as the end of a drag.
                FormMain.mouseIsMove = false;
                Close(form);
            }
        }

        [Fact]
        public void Job02_ConfigurationSavesServerAndRefusesAWrongCycle()
        {
            // The panel is built alone, without a window; btn_save_Click stores the port in
            // Service.Settings even when the connection check that follows fails.
            UC_ConfigurationPanel panel = new UC_ConfigurationPanel();
            Field<TextBox>(panel, "tb_address").Text = "127.0.0.1";
            Field<TextBox>(panel, "tb_port").Text = "10099";
            Call(panel, "btn_save_Click", null, EventArgs.Empty);
            Assert.Equal(10099, Service.Settings.ServerPort);
            // With port 10099 the connection check fails, so the state becomes error and
            // lb_message shows ConnFail.
            Assert.Equal(BCConst.BCM_SERVER_STATE_ERROR, Service.ServerState);
            Assert.Equal(StringLib.ConnFail, Field<Label>(panel, "lb_message").Text);

            Field<TextBox>(panel, "tb_port").Text = "10091";
            Call(panel, "btn_save_Click", null, EventArgs.Empty);
            // Back on 10091 the peer server is reached and the state returns to OK.
            Assert.Equal(BCConst.BCM_SERVER_STATE_OK, Service.ServerState);

            Field<TextBox>(panel, "tb_cycle").Text = "0";
            // A cycle of 0 is rejected; 45 passes and is stored, which load then reads back.
            Assert.False(panel.CheckUpdateCycle());
            Field<TextBox>(panel, "tb_cycle").Text = "45";
            Assert.True(panel.CheckUpdateCycle());
            Service.Settings.load();
            Assert.Equal(45, Service.Settings.UpdateCycle);

            // A launch builds the panels before it reads the settings; the gear shows what is stored.
            Service.Settings.ServerAddress = "";
            Service.Settings.UpdateCycle = 30;
            FormMain form = Open();
            try
            {
                Call(form, "picBox_Cfg_Click", null, EventArgs.Empty);
                UC_ConfigurationPanel shown = Field<UC_ConfigurationPanel>(form, "pn_Cfg");
                Assert.Equal("127.0.0.1", Field<TextBox>(shown, "tb_address").Text);
                Assert.Equal("45", Field<TextBox>(shown, "tb_cycle").Text);
                // Leaving the panel must not write the in-memory cycle of 30 over the stored 45.
                Call(form, "BackScreen");
                Service.Settings.load();
                Assert.Equal(45, Service.Settings.UpdateCycle);
            }
            finally
            {
                Close(form);
                // This test stored 45, so the cycle other tests expect is saved back.
                Service.Settings.SaveUpdateCycle(30);
            }
        }

        [Fact]
        public void Job03_SearchListsThePortsTheLibraryReports()
        {
            UC_SearchListPanel panel = new UC_SearchListPanel();
            // CreateControl and the read of Handle give the panel a window handle without showing
            // it; Control.Invoke and BeginInvoke need one to hand work to this thread.
            panel.CreateControl();
            IntPtr handle = panel.Handle;
            DeviceInfo selected = null;
            // lb_deviceList_Click raises deviceSelected with the DeviceInfo of the selected row.
            panel.deviceSelected += (s, e) => selected = e.deviceInfo;
            panel.InitPanel();
            ListBox rows = Field<ListBox>(panel, "lb_deviceList");
            // The search runs in the background and lb_searching hides when it ends; the library
            // reports a single port here.
            WaitUntil(() => !Field<Label>(panel, "lb_searching").Visible);
            Assert.Single(rows.Items);

            rows.SelectedIndex = 0;
            Call(panel, "lb_deviceList_Click", null, EventArgs.Empty);
            // The chosen row is an Ethernet port named by host and port.
            Assert.Equal("127.0.0.1:9201", selected.PortName);
            Assert.Equal(DeviceProtocolCode.ETHERNET, selected.PortType);
        }

        [Fact]
        public void Job05_CardIconStartsAndStopsTheService()
        {
            peers.LoggedIn();
            FormMain form = Open();
            try
            {
                UC_DeviceView card = Card(form);
                MouseEventArgs left = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
                // The server log is counted before the click so WaitFor only matches the login
                // this click causes, not an earlier one.
                int from = peers.Server.Count;
                Call(card, "pn_server_MouseClick", null, left);
                peers.Server.WaitFor("logged in", from);
                DeviceManager dm = Service.DeviceList[Peers.Serial];
                // The login and the printer connection complete on other threads, so both flags
                // are polled.
                WaitUntil(() => dm.ServerConnected && dm.PrinterConnected);

                // A second click on the same icon stops the service and clears both flags.
                Call(card, "pn_server_MouseClick", null, left);
                WaitUntil(() => !dm.ServerConnected && !dm.PrinterConnected);

                // A refusal's popup fits every line, and a close from another thread is handed to
                // the window's thread.
                UC_MessagePopup popup = new UC_MessagePopup();
                // Eight lines, so the height check shows the popup grows to fit all of them.
                popup.ShowOn(card, "1\n2\n3\n4\n5\n6\n7\n8", 0);
                Assert.True(popup.Height >= 8 * Field<Label>(popup, "lblMessage").Font.Height);
                Exception error = null;
                // With this on, WinForms throws InvalidOperationException when a control is
                // touched from a thread that did not create it, so a direct close from closer
                // would end up in error.
                Control.CheckForIllegalCrossThreadCalls = true;
                Thread closer = new Thread(() => { try { popup.ClosePopup(); } catch (Exception e) { error = e; } });
                closer.Start();
                closer.Join();
                // Turned off again at once, as the flag is static and applies to every control in
                // the process.
                Control.CheckForIllegalCrossThreadCalls = false;
                Assert.Null(error);
                // The close runs later on the window's thread, so the test waits for the disposal.
                WaitUntil(() => popup.IsDisposed);
            }
            finally
            {
                Close(form);
            }
        }

        [Fact]
        public void Job13_RemoveFromTheCardMenuForgetsThePrinter()
        {
            peers.LoggedIn();
            FormMain form = Open();
            try
            {
                // Null event arguments are enough to trigger the removal.
                Call(Card(form), "menuStrip_ItemClicked", null, null);
                Assert.Null(Service.DeviceList[Peers.Serial]);
                // Serials are compared in lower case because the stored list may not keep the case
                // of Peers.Serial.
                Assert.DoesNotContain(Peers.Serial.ToLower(), Service.Settings.GetSerialNumberList().Select(s => s.ToLower()));
            }
            finally
            {
                Close(form);
            }
        }

        [Fact]
        public void Job14_RegisteredPrintersReconnectAtLaunch()
        {
            peers.LoggedIn();
            // Counted before Open so the lines the launch itself causes fall inside the range
            // WaitFor searches.
            int from = peers.Server.Count;
            FormMain form = Open();
            try
            {
                // Both waits start from the same count, so they check that each line appeared
                // after launch, but not their order.
                peers.Server.WaitFor("<< XPM_REQUEST_CONNECTION_READY", from);
                peers.Server.WaitFor("logged in", from);
                WaitUntil(() => Service.DeviceList[0].ServerConnected);
            }
            finally
            {
                Close(form);
                // Peers are restarted after the window closes, so the reconnection this launch
                // made does not carry into later tests.
                peers.Restart();
            }
        }

        [Fact]
        public void Job16_ExitAsksAndCancelReturns()
        {
            FormMain form = Open();
            try
            {
                UC_MessageBoxPanel message = Field<UC_MessageBoxPanel>(form, "pn_Message");
                // BackScreen from the device list does not leave at once; it shows pn_Message to
                // ask about exiting.
                Call(form, "BackScreen");
                Assert.True(message.Visible);
                // cancel_Click returns to the device list, and the window stays alive.
                Call(message, "cancel_Click", null, EventArgs.Empty);
                Assert.True(Field<UC_DeviceListPanel>(form, "pn_DeviceList").Visible);
                Assert.False(form.IsDisposed);

                Call(form, "BackScreen");
                Call(message, "ok_Click", null, EventArgs.Empty);
                // After ok_Click the assertion accepts a window that is either disposed or hidden.
                Assert.True(form.IsDisposed || !form.Visible);
            }
            finally
            {
                // Close is skipped when OK already disposed the window, so CleanUp never runs on a
                // disposed form.
                if (!form.IsDisposed) Close(form);
            }
        }
    }
}
