/*
 * Shows one device, held in Tag as DeviceInfo: its model name, port, serial number, a port icon
 * for printer connection and error state, and a server button that starts or stops its service
 * through BCMMainService. updateDeviceInfo fills the labels. updateDeviceView sets the server icon
 * and, unless test mode is on and the device is a test device, calls updateDeviceStatusView for
 * the printer icon. Mouse down, up and move on any part of the control are re-raised with this
 * control as sender. A right-click menu removes the device and disposes the control.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using CalnoTia;
using System.Drawing;

namespace BelvaTra
{
    public class UC_DeviceView : UserControl
    {
        /// <summary>
        /// Compared with device.PortType by equality, so a combined value such as 3 matches no
        /// branch and takes the final fallback.
        /// </summary>
        private const int PORT_WIFI = 1;
        private const int PORT_ETHERNET = 2;
        private const int PORT_BLUETOOTH = 4;
        private const int PORT_USB = 16;
        private const int PORT_SERIAL = 32;
        private const int PORT_PARALLEL = 64;
        /// <summary>
        /// The ServerState value that lets pn_server_MouseClick start a service.
        /// </summary>
        private const int SERVER_CONNECTED = 1;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lb_modelName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lb_portName;
        private System.Windows.Forms.Label lb_serial;
        private System.Windows.Forms.Panel pn_Printer;
        private System.Windows.Forms.Panel pn_server;

        // printer port panel image
        private ContextMenuStrip menuStrip = new ContextMenuStrip();
        /// <summary>
        /// pn_server only ever receives the server_start and server_pause instances, which is what
        /// lets pn_server_MouseClick compare images by reference.
        /// </summary>
        private Image server_start;
        private Image server_pause;
        private Image server_unknown;
        private bool serverConnecting = false;
        /// <summary>
        /// Loads the server images after InitializeComponent, starts with server_start showing, and
        /// adds the menu's one item, which menuStrip_ItemClicked handles.
        /// </summary>
        public UC_DeviceView()
        {
            this.InitializeComponent();
            server_pause = global::BelvaTra.Properties.Resources.serverpause;
            server_start = global::BelvaTra.Properties.Resources.serverstart;
            pn_server.BackgroundImage = server_start;
            menuStrip.Items.Add("Remove device");
            menuStrip.ItemClicked += menuStrip_ItemClicked;
        }

        /// <summary>
        /// Disposes the components container when it exists and disposing is true, then disposes
        /// the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the labels and the two panels and wires the control and each child to the same
        /// mouse handlers, so pressing, releasing or moving anywhere reaches Form_MouseDown,
        /// Form_MouseUp and Form_MouseMove. pn_server takes pn_server_MouseClick instead of the
        /// general click handler and has no double-click handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.lb_modelName = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lb_portName = new System.Windows.Forms.Label();
            this.lb_serial = new System.Windows.Forms.Label();
            this.pn_server = new System.Windows.Forms.Panel();
            this.pn_Printer = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // lb_modelName
            // 
            this.lb_modelName.Font = new System.Drawing.Font("Microsoft Sans Serif", 24.25F);
            this.lb_modelName.Location = new System.Drawing.Point(158, 16);
            this.lb_modelName.Name = "lb_modelName";
            this.lb_modelName.Size = new System.Drawing.Size(260, 64);
            this.lb_modelName.TabIndex = 10;
            this.lb_modelName.Text = "SLP-TX420";
            this.lb_modelName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lb_modelName.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.lb_modelName.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.UC_DeviceView_MouseDoubleClick);
            this.lb_modelName.MouseClick += new System.Windows.Forms.MouseEventHandler(this.UC_DeviceView_MouseClick);
            this.lb_modelName.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.lb_modelName.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(28, 90);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(75, 26);
            this.label1.TabIndex = 11;
            this.label1.Text = "Port :";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.label1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.UC_DeviceView_MouseDoubleClick);
            this.label1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.UC_DeviceView_MouseClick);
            this.label1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.label1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(28, 122);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(75, 26);
            this.label3.TabIndex = 12;
            this.label3.Text = "S/N :";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label3.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.label3.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.UC_DeviceView_MouseDoubleClick);
            this.label3.MouseClick += new System.Windows.Forms.MouseEventHandler(this.UC_DeviceView_MouseClick);
            this.label3.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.label3.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // lb_portName
            // 
            this.lb_portName.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lb_portName.Location = new System.Drawing.Point(109, 90);
            this.lb_portName.Name = "lb_portName";
            this.lb_portName.Size = new System.Drawing.Size(292, 26);
            this.lb_portName.TabIndex = 13;
            this.lb_portName.Text = "USB";
            this.lb_portName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lb_portName.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.lb_portName.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.UC_DeviceView_MouseDoubleClick);
            this.lb_portName.MouseClick += new System.Windows.Forms.MouseEventHandler(this.UC_DeviceView_MouseClick);
            this.lb_portName.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.lb_portName.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // lb_serial
            // 
            this.lb_serial.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lb_serial.Location = new System.Drawing.Point(109, 122);
            this.lb_serial.Name = "lb_serial";
            this.lb_serial.Size = new System.Drawing.Size(292, 26);
            this.lb_serial.TabIndex = 14;
            this.lb_serial.Text = "STD001KS180001";
            this.lb_serial.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lb_serial.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.lb_serial.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.UC_DeviceView_MouseDoubleClick);
            this.lb_serial.MouseClick += new System.Windows.Forms.MouseEventHandler(this.UC_DeviceView_MouseClick);
            this.lb_serial.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.lb_serial.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // pn_server
            // 
            this.pn_server.BackColor = System.Drawing.Color.Transparent;
            this.pn_server.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pn_server.Location = new System.Drawing.Point(407, 40);
            this.pn_server.Name = "pn_server";
            this.pn_server.Size = new System.Drawing.Size(80, 80);
            this.pn_server.TabIndex = 16;
            this.pn_server.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.pn_server.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pn_server_MouseClick);
            this.pn_server.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.pn_server.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // pn_Printer
            // 
            this.pn_Printer.BackColor = System.Drawing.Color.Transparent;
            this.pn_Printer.BackgroundImage = global::BelvaTra.Properties.Resources.usb_off;
            this.pn_Printer.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pn_Printer.Location = new System.Drawing.Point(25, 16);
            this.pn_Printer.Name = "pn_Printer";
            this.pn_Printer.Size = new System.Drawing.Size(127, 64);
            this.pn_Printer.TabIndex = 15;
            this.pn_Printer.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.pn_Printer.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.UC_DeviceView_MouseDoubleClick);
            this.pn_Printer.MouseClick += new System.Windows.Forms.MouseEventHandler(this.UC_DeviceView_MouseClick);
            this.pn_Printer.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.pn_Printer.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // UC_DeviceView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this.pn_server);
            this.Controls.Add(this.pn_Printer);
            this.Controls.Add(this.lb_serial);
            this.Controls.Add(this.lb_portName);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lb_modelName);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("굴림", 12F);
            this.Margin = new System.Windows.Forms.Padding(2, 0, 0, 0);
            this.Name = "UC_DeviceView";
            this.Size = new System.Drawing.Size(500, 163);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.UC_DeviceView_MouseDoubleClick);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.UC_DeviceView_MouseClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Copies the model name and serial number from Tag and picks the port label and the off
        /// icon for the port type. USB shows the fixed text USB, the other types show
        /// device.PortName, and an unknown type keeps its current icon. Only
        /// ThreadInterruptedException is caught, so a Tag that is not a DeviceInfo throws out of
        /// this method.
        /// </summary>
        public void updateDeviceInfo()
        {
            try
            {

                DeviceInfo device = (DeviceInfo)Tag;

                this.lb_modelName.Text = device.ModelName;
                this.lb_serial.Text = device.SerialNumber;
                // convert port Type
                if (device.PortType == PORT_USB)
                {
                    this.pn_Printer.BackgroundImage = global::BelvaTra.Properties.Resources.usb_off;
                    lb_portName.Text = "USB";
                }
                else if (device.PortType == PORT_ETHERNET || device.PortType == PORT_WIFI)
                {
                    this.pn_Printer.BackgroundImage = global::BelvaTra.Properties.Resources.net_off;
                    this.lb_portName.Text = device.PortName;
                }
                else if (device.PortType == PORT_BLUETOOTH)
                {
                    this.pn_Printer.BackgroundImage = global::BelvaTra.Properties.Resources.bt_off;
                    this.lb_portName.Text = device.PortName;
                }
                else if (device.PortType == PORT_PARALLEL)
                {
                    this.pn_Printer.BackgroundImage = global::BelvaTra.Properties.Resources.parallel_off;
                    this.lb_portName.Text = device.PortName;
                }
                else if (device.PortType == PORT_SERIAL)
                {
                    this.pn_Printer.BackgroundImage = global::BelvaTra.Properties.Resources.serial_off;
                    this.lb_portName.Text = device.PortName;
                }
                else
                {
                    this.lb_portName.Text = device.PortName;
                }



            }
            catch (ThreadInterruptedException)
            {
            }
        }
        /// <summary>
        /// Sets server_pause while ServerConnected is true, so the next click stops the service,
        /// and server_start otherwise.
        /// </summary>
        public void updateDeviceView()
        {
            DeviceInfo device = (DeviceInfo)Tag;
            
            // A test device in test mode only gets its server icon updated. Every other case also
            // recomputes the printer icon.
            if (BCMMainService.Get().TestMode && device.TestDevice)
            {
                if (BCMMainService.Get().ServerConnected(device.SerialNumber))
                {
                    this.pn_server.BackgroundImage = server_pause;
                    Console.WriteLine(device.ModelName + " Server Connected:" + BCMMainService.Get().ServerConnected(device.SerialNumber));
                }
                else
                {
                    this.pn_server.BackgroundImage = server_start;
                }
            }
            else
            {
                if (BCMMainService.Get().ServerConnected(device.SerialNumber))
                {
                    this.pn_server.BackgroundImage = server_pause;
                    Console.WriteLine(device.ModelName + " Server Connected:" + BCMMainService.Get().ServerConnected(device.SerialNumber));
                    Console.WriteLine(device.ModelName + " Printer Connected:" + BCMMainService.Get().PrinterConnected(device.SerialNumber));
                }
                else
                {
                    this.pn_server.BackgroundImage = server_start;
                }
                updateDeviceStatusView();
            }

            try
            {
                // Refresh runs through Invoke on the thread that owns each panel, which lets this
                // method be called from a worker thread. Invoke blocks until the refresh has
                // finished.
                this.pn_Printer.Invoke(new MethodInvoker(
                delegate ()
                {
                    this.pn_Printer.Refresh();
                }
                ));

                this.pn_server.Invoke(new MethodInvoker(
                delegate ()
                {
                    this.pn_server.Refresh();
                }
                ));
            }
            catch (ThreadInterruptedException)
            {
            }
        }

        /// <summary>
        /// Picks the printer icon from two queries: not connected gives the off image, connected
        /// with PrinterStatus.ERROR gives the error image, and anything else gives the normal
        /// image. For example, a connected USB device whose status is not ERROR shows usb_normal.
        /// WiFi and Ethernet share the net images, and an unknown port type only rewrites the port
        /// label.
        /// </summary>
        public void updateDeviceStatusView()
        {
            DeviceInfo device;
            device = (DeviceInfo)Tag;
            
            // convert port Type
            if (device.PortType == PORT_USB)
            {
                if (BCMMainService.Get().PrinterConnected(device.SerialNumber) == false)
                {
                    this.pn_Printer.BackgroundImage = global::BelvaTra.Properties.Resources.usb_off;
                }
                else
                {
                    if (BCMMainService.Get().PrinterStatus(device.SerialNumber) == PrinterStatus.ERROR)
                        this.pn_Printer.BackgroundImage = global::BelvaTra.Properties.Resources.usb_error;
                    else
                        this.pn_Printer.BackgroundImage = global::BelvaTra.Properties.Resources.usb_normal;

                }
            }
            else if (device.PortType == PORT_ETHERNET || device.PortType == PORT_WIFI)
            {
                if (BCMMainService.Get().PrinterConnected(device.SerialNumber) == false)
                {
                    this.pn_Printer.BackgroundImage = global::BelvaTra.Properties.Resources.net_off;
                }
                else
                {
                    if (BCMMainService.Get().PrinterStatus(device.SerialNumber) == PrinterStatus.ERROR)
                        this.pn_Printer.BackgroundImage = global::BelvaTra.Properties.Resources.net_error;
                    else
                        this.pn_Printer.BackgroundImage = global::BelvaTra.Properties.Resources.net_normal;

                }
            }
            else if (device.PortType == PORT_BLUETOOTH)
            {
                if (BCMMainService.Get().PrinterConnected(device.SerialNumber) == false)
                {
                    this.pn_Printer.BackgroundImage = global::BelvaTra.Properties.Resources.bt_off;
                }
                else
                {
                    if (BCMMainService.Get().PrinterStatus(device.SerialNumber) == PrinterStatus.ERROR)
                        this.pn_Printer.BackgroundImage = global::BelvaTra.Properties.Resources.bt_error;
                    else
                        this.pn_Printer.BackgroundImage = global::BelvaTra.Properties.Resources.bt_normal;

                }
            }
            else if (device.PortType == PORT_PARALLEL)
            {
                if (BCMMainService.Get().PrinterConnected(device.SerialNumber) == false)
                {
                    this.pn_Printer.BackgroundImage = global::BelvaTra.Properties.Resources.parallel_off;
                }
                else
                {
                    if (BCMMainService.Get().PrinterStatus(device.SerialNumber) == PrinterStatus.ERROR)
                        this.pn_Printer.BackgroundImage = global::BelvaTra.Properties.Resources.parallel_error;
                    else
                        this.pn_Printer.BackgroundImage = global::BelvaTra.Properties.Resources.parallel_normal;

                }
            }
            else if (device.PortType == PORT_SERIAL)
            {
               
                if (BCMMainService.Get().PrinterConnected(device.SerialNumber) == false)
                {
                    this.pn_Printer.BackgroundImage = global::BelvaTra.Properties.Resources.serial_off;
                }
                else
                {
                    if (BCMMainService.Get().PrinterStatus(device.SerialNumber) == PrinterStatus.ERROR)
                        this.pn_Printer.BackgroundImage = global::BelvaTra.Properties.Resources.serial_error;
                    else
                        this.pn_Printer.BackgroundImage = global::BelvaTra.Properties.Resources.serial_normal;

                }
            }
            else
            {
                this.lb_portName.Text = device.PortName;
            }


            // Only pn_Printer is refreshed here; updateDeviceView refreshes the server panel.
            try
            {
                this.pn_Printer.Invoke(new MethodInvoker(
                delegate ()
                {
                    this.pn_Printer.Refresh();
                }
                ));

               

            }
            catch (ThreadInterruptedException)
            {
            }
        }

        /// <summary>
        /// Handles left clicks only, and the current icon tells the state. With server_pause
        /// showing, the service is stopped. Otherwise the service is started only when ServerState
        /// reports SERVER_CONNECTED. A rejected RunService and a missing server connection each
        /// show a popup with its own message.
        /// </summary>
        private void pn_server_MouseClick(object sender, MouseEventArgs e)
        {
            if(e.Button == MouseButtons.Left)
            {
                Console.WriteLine("****************** Click server conn");
                if (serverConnecting)
                    return;
                if (pn_server.BackgroundImage == server_pause)
                {
                    BCMMainService.Get().DeviceList.StopService(((DeviceInfo)Tag).SerialNumber);
                }
                else
                {
                    // ServerState is refreshed right before it is read, so the decision uses the
                    // current connection.
                    BCMMainService.Get().UpdateServerState();
                    if (BCMMainService.Get().ServerState == SERVER_CONNECTED)
                    {
                        if (!BCMMainService.Get().DeviceList.RunService(((DeviceInfo)Tag).SerialNumber))
                        {
                            UC_MessagePopup popup = new UC_MessagePopup();
                            popup.ShowOn(this, StringLib.FailedSetPrinterInfo, 3000);
                        }
                    }
                    else
                    {
                        UC_MessagePopup popup = new UC_MessagePopup();
                        popup.ShowOn(this, StringLib.ConnFail, 3000);
                    }
                }
                serverConnecting = false;
                Console.WriteLine("****************** end Click server conn");
            }
        }

        /// <summary>
        /// e.Location is in the sender's coordinates, so the menu opens at the click point on
        /// whichever child was clicked.
        /// </summary>
        private void UC_DeviceView_MouseClick(object sender, MouseEventArgs e)
        {
            if(e.Button == MouseButtons.Right)
            {
                menuStrip.Show((Control)sender, e.Location);
            }
        }

        /// <summary>
        /// Any item click removes the device, since the constructor adds only one item. Removal
        /// errors are swallowed, so the control is disposed even when RemoveDeviceList throws.
        /// </summary>
        private void menuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            try
            {
                BCMMainService.Get().RemoveDeviceList(((DeviceInfo)Tag).SerialNumber, true);
            }
            catch(Exception)
            {
            }
            this.Dispose();
        }

        /// <summary>
        /// Only test devices react. The path is Environment.CurrentDirectory, then the model name
        /// as a folder, then device.ini, so it depends on the process working directory: directory
        /// W and model M give W\M\device.ini.
        /// </summary>
        private void UC_DeviceView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (((DeviceInfo)Tag).TestDevice)
            {
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo.FileName = "notepad.exe";
                process.StartInfo.Arguments = Environment.CurrentDirectory + "\\" + ((DeviceInfo)Tag).ModelName + @"\device.ini";
                process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
                process.Start();
            }
        }

        /// <summary>
        /// The custom accessors serialise subscription changes with lock(this). The backing
        /// delegates are raised directly by the Form_* handlers.
        /// </summary>
        private EventHandler<MouseEventArgs> mouseMoveHandler;
        public event EventHandler<MouseEventArgs> UC_MouseMove
        {
            add
            {
                lock (this)
                {
                    this.mouseMoveHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.mouseMoveHandler -= value;
                }
            }
        }

        private EventHandler<MouseEventArgs> mouseUpHandler;
        public event EventHandler<MouseEventArgs> UC_MouseUp
        {
            add
            {
                lock (this)
                {
                    this.mouseUpHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.mouseUpHandler -= value;
                }
            }
        }

        private EventHandler<MouseEventArgs> mouseDownHandler;
        public event EventHandler<MouseEventArgs> UC_MouseDown
        {
            add
            {
                lock (this)
                {
                    this.mouseDownHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.mouseDownHandler -= value;
                }
            }
        }

        /// <summary>
        /// UC_MouseDown is raised before the shading, with this control as sender rather than the
        /// pressed child. The Name check limits the cast to Panel to the two panels.
        /// </summary>
        private void Form_MouseDown(object sender, MouseEventArgs e)
        {
            // bubbling		
            if (mouseDownHandler != null)
                this.mouseDownHandler(this, e);
            // 선택된 UC를 음영처리한다.
            if (((Control)sender).Name == "pn_Printer" || ((Control)sender).Name == "pn_server")
                ((Panel)sender).BackColor = Color.FromArgb(160, Color.Transparent);
        }
        /// <summary>
        /// Clears the shade before raising UC_MouseUp, the reverse of Form_MouseDown's order; alpha
        /// 0 undoes the 160 set there.
        /// </summary>
        private void Form_MouseUp(object sender, MouseEventArgs e)
        {
            // 선택을 풀겠다.
            if (((Control)sender).Name == "pn_Printer" || ((Control)sender).Name == "pn_server")
                ((Panel)sender).BackColor = Color.FromArgb(0, Color.Transparent);
            // bubbling		
            if (mouseUpHandler != null)
                this.mouseUpHandler(this, e);
        }

        /// <summary>
        /// Moves are forwarded only while FormMain.mouseIsDown is true, so plain hovering raises
        /// nothing.
        /// </summary>
        private void Form_MouseMove(object sender, MouseEventArgs e)
        {
            if (FormMain.mouseIsDown == true)
                if (mouseMoveHandler != null)
                    this.mouseMoveHandler(this, e);
        }
    }
}
