namespace BelvaTra
{
    partial class UC_DeviceListPanel
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UC_DeviceListPanel));
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.pn_serverView = new System.Windows.Forms.Panel();
            this.lb_serverAddress = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.pn_noprinter = new System.Windows.Forms.Panel();
            this.lb_noprinter = new System.Windows.Forms.Label();
            this.flowLayoutPanel1.SuspendLayout();
            this.pn_serverView.SuspendLayout();
            this.pn_noprinter.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoScroll = true;
            this.flowLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            this.flowLayoutPanel1.BackgroundImage = global::BelvaTra.Properties.Resources.bk;
            this.flowLayoutPanel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.flowLayoutPanel1.Controls.Add(this.pn_serverView);
            this.flowLayoutPanel1.Controls.Add(this.pn_noprinter);
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(502, 463);
            this.flowLayoutPanel1.TabIndex = 0;
            this.flowLayoutPanel1.WrapContents = false;
            this.flowLayoutPanel1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.flowLayoutPanel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.flowLayoutPanel1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // pn_serverView
            // 
            this.pn_serverView.BackColor = System.Drawing.Color.FromArgb(131, 131, 131);
            this.pn_serverView.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pn_serverView.Controls.Add(this.lb_serverAddress);
            this.pn_serverView.Controls.Add(this.label2);
            this.pn_serverView.Controls.Add(this.label1);
            this.pn_serverView.Location = new System.Drawing.Point(0, 0);
            this.pn_serverView.Margin = new System.Windows.Forms.Padding(0);
            this.pn_serverView.Name = "pn_serverView";
            this.pn_serverView.Size = new System.Drawing.Size(502, 72);
            this.pn_serverView.TabIndex = 1;
            this.pn_serverView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.pn_serverView.Click += new System.EventHandler(this.pn_serverView_Click);
            this.pn_serverView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.pn_serverView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // lb_serverAddress
            // 
            this.lb_serverAddress.BackColor = System.Drawing.Color.Transparent;
            this.lb_serverAddress.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lb_serverAddress.ForeColor = System.Drawing.SystemColors.Window;
            this.lb_serverAddress.Location = new System.Drawing.Point(38, 37);
            this.lb_serverAddress.Name = "lb_serverAddress";
            this.lb_serverAddress.Size = new System.Drawing.Size(396, 30);
            this.lb_serverAddress.TabIndex = 3;
            this.lb_serverAddress.Text = StringLib.NoServer;
            this.lb_serverAddress.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lb_serverAddress.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.lb_serverAddress.Click += new System.EventHandler(this.pn_serverView_Click);
            this.lb_serverAddress.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.lb_serverAddress.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.SystemColors.Window;
            this.label2.Location = new System.Drawing.Point(38, 6);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(396, 30);
            this.label2.TabIndex = 2;
            this.label2.Text = "Web server";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.label2.Click += new System.EventHandler(this.pn_serverView_Click);
            this.label2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.label2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.Window;
            this.label1.Location = new System.Drawing.Point(0, 236);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(502, 34);
            this.label1.TabIndex = 0;
            this.label1.Text = StringLib.NoPrinter;
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.label1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.label1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // pn_noprinter
            // 
            this.pn_noprinter.BackColor = System.Drawing.Color.FromArgb(170, 170, 170);
            this.pn_noprinter.BackgroundImage = global::BelvaTra.Properties.Resources.noprinter;
            this.pn_noprinter.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pn_noprinter.Controls.Add(this.lb_noprinter);
            this.pn_noprinter.Location = new System.Drawing.Point(0, 72);
            this.pn_noprinter.Margin = new System.Windows.Forms.Padding(0);
            this.pn_noprinter.Name = "pn_noprinter";
            this.pn_noprinter.Size = new System.Drawing.Size(502, 300);
            this.pn_noprinter.TabIndex = 0;
            this.pn_noprinter.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.pn_noprinter.Click += new System.EventHandler(this.pn_noprinter_Click);
            this.pn_noprinter.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.pn_noprinter.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // lb_noprinter
            // 
            this.lb_noprinter.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lb_noprinter.ForeColor = System.Drawing.SystemColors.Window;
            this.lb_noprinter.Location = new System.Drawing.Point(0, 236);
            this.lb_noprinter.Name = "lb_noprinter";
            this.lb_noprinter.Size = new System.Drawing.Size(502, 34);
            this.lb_noprinter.TabIndex = 0;
            this.lb_noprinter.Text = StringLib.NoPrinter;
            this.lb_noprinter.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lb_noprinter.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.lb_noprinter.Click += new System.EventHandler(this.pn_noprinter_Click);
            this.lb_noprinter.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.lb_noprinter.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // UC_DeviceListPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this.flowLayoutPanel1);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("굴림", 12F);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "UC_DeviceListPanel";
            this.Size = new System.Drawing.Size(502, 463);
            this.VisibleChanged += new System.EventHandler(this.UC_DeviceListPanel_VisibleChanged);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.pn_serverView.ResumeLayout(false);
            this.pn_noprinter.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Panel pn_noprinter;
        private System.Windows.Forms.Label lb_noprinter;
        private System.Windows.Forms.Panel pn_serverView;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lb_serverAddress;
    }
}
