namespace BelvaTra
{
    partial class UC_DeviceAddPanel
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
            this.lb_title = new System.Windows.Forms.Label();
            this.lb_port = new System.Windows.Forms.Label();
            this.lb_message = new System.Windows.Forms.Label();
            this.btn_ok = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lb_title
            // 
            this.lb_title.BackColor = System.Drawing.Color.Transparent;
            this.lb_title.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lb_title.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.lb_title.Location = new System.Drawing.Point(20, 60);
            this.lb_title.Name = "lb_title";
            this.lb_title.Size = new System.Drawing.Size(462, 76);
            this.lb_title.TabIndex = 0;
            this.lb_title.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lb_title.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.lb_title.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.lb_title.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // lb_port
            // 
            this.lb_port.BackColor = System.Drawing.Color.Transparent;
            this.lb_port.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lb_port.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lb_port.Location = new System.Drawing.Point(20, 160);
            this.lb_port.Name = "lb_port";
            this.lb_port.Size = new System.Drawing.Size(462, 60);
            this.lb_port.TabIndex = 1;
            this.lb_port.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lb_port.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.lb_port.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.lb_port.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // lb_message
            // 
            this.lb_message.BackColor = System.Drawing.Color.Transparent;
            this.lb_message.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lb_message.ForeColor = System.Drawing.Color.FromArgb(235, 53, 53);
            this.lb_message.Location = new System.Drawing.Point(20, 240);
            this.lb_message.Name = "lb_message";
            this.lb_message.Size = new System.Drawing.Size(462, 50);
            this.lb_message.TabIndex = 2;
            this.lb_message.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lb_message.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.lb_message.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.lb_message.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // btn_ok
            // 
            this.btn_ok.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_ok.Location = new System.Drawing.Point(167, 320);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(167, 56);
            this.btn_ok.TabIndex = 3;
            this.btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
            // 
            // UC_DeviceAddPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackgroundImage = global::BelvaTra.Properties.Resources.bk;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this.btn_ok);
            this.Controls.Add(this.lb_message);
            this.Controls.Add(this.lb_port);
            this.Controls.Add(this.lb_title);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("굴림", 12F);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "UC_DeviceAddPanel";
            this.Size = new System.Drawing.Size(502, 463);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lb_title;
        private System.Windows.Forms.Label lb_port;
        private System.Windows.Forms.Label lb_message;
        private System.Windows.Forms.Button btn_ok;
    }
}
