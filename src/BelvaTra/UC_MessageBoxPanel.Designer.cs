namespace BelvaTra
{
    partial class UC_MessageBoxPanel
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
            this.panel1 = new System.Windows.Forms.Panel();
            this.pn_ok = new System.Windows.Forms.Panel();
            this.lb_message = new System.Windows.Forms.Label();
            this.lb_title = new System.Windows.Forms.Label();
            this.pn_cancel = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.BackgroundImage = global::BelvaTra.Properties.Resources.bkmessage;
            this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panel1.Controls.Add(this.pn_ok);
            this.panel1.Controls.Add(this.lb_message);
            this.panel1.Controls.Add(this.lb_title);
            this.panel1.Controls.Add(this.pn_cancel);
            this.panel1.Location = new System.Drawing.Point(59, 29);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(373, 369);
            this.panel1.TabIndex = 0;
            this.panel1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.panel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.panel1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // pn_ok
            // 
            this.pn_ok.BackgroundImage = global::BelvaTra.Properties.Resources.btnmsgpress;
            this.pn_ok.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pn_ok.Location = new System.Drawing.Point(194, 297);
            this.pn_ok.Name = "pn_ok";
            this.pn_ok.Size = new System.Drawing.Size(167, 56);
            this.pn_ok.TabIndex = 5;
            this.pn_ok.Paint += new System.Windows.Forms.PaintEventHandler(this.pn_ok_Paint);
            this.pn_ok.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.pn_ok.Click += new System.EventHandler(this.ok_Click);
            this.pn_ok.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pn_ok_MouseDown);
            this.pn_ok.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pn_ok_MouseUp);
            // 
            // lb_message
            // 
            this.lb_message.Font = new System.Drawing.Font("Microsoft Sans Serif", 20.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lb_message.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.lb_message.Location = new System.Drawing.Point(8, 90);
            this.lb_message.Name = "lb_message";
            this.lb_message.Size = new System.Drawing.Size(358, 181);
            this.lb_message.TabIndex = 4;
            this.lb_message.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lb_message.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.lb_message.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.lb_message.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // lb_title
            // 
            this.lb_title.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lb_title.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.lb_title.Location = new System.Drawing.Point(8, 14);
            this.lb_title.Name = "lb_title";
            this.lb_title.Size = new System.Drawing.Size(358, 76);
            this.lb_title.TabIndex = 3;
            this.lb_title.Text = "BelvaTra";
            this.lb_title.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lb_title.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.lb_title.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.lb_title.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // pn_cancel
            // 
            this.pn_cancel.BackgroundImage = global::BelvaTra.Properties.Resources.btnmsg;
            this.pn_cancel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pn_cancel.Location = new System.Drawing.Point(13, 297);
            this.pn_cancel.Name = "pn_cancel";
            this.pn_cancel.Size = new System.Drawing.Size(167, 56);
            this.pn_cancel.TabIndex = 2;
            this.pn_cancel.Paint += new System.Windows.Forms.PaintEventHandler(this.pn_cancel_Paint);
            this.pn_cancel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.pn_cancel.Click += new System.EventHandler(this.cancel_Click);
            this.pn_cancel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pn_cancel_MouseDown);
            this.pn_cancel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pn_cancel_MouseUp);
            // 
            // UC_MessageBoxPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackgroundImage = global::BelvaTra.Properties.Resources.bk;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this.panel1);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("굴림", 12F);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "UC_MessageBoxPanel";
            this.Size = new System.Drawing.Size(502, 463);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel pn_cancel;
        private System.Windows.Forms.Label lb_title;
        private System.Windows.Forms.Label lb_message;
        private System.Windows.Forms.Panel pn_ok;
    }
}
