namespace BelvaTra
{
    partial class UC_ConfigurationPanel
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
            this.lb_address = new System.Windows.Forms.Label();
            this.lb_port = new System.Windows.Forms.Label();
            this.lb_cycle = new System.Windows.Forms.Label();
            this.tb_address = new System.Windows.Forms.TextBox();
            this.tb_port = new System.Windows.Forms.TextBox();
            this.tb_cycle = new System.Windows.Forms.TextBox();
            this.lb_message = new System.Windows.Forms.Label();
            this.btn_save = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lb_address
            // 
            this.lb_address.BackColor = System.Drawing.Color.Transparent;
            this.lb_address.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lb_address.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.lb_address.Location = new System.Drawing.Point(40, 60);
            this.lb_address.Name = "lb_address";
            this.lb_address.Size = new System.Drawing.Size(422, 30);
            this.lb_address.TabIndex = 0;
            this.lb_address.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.lb_address.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.lb_address.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // lb_port
            // 
            this.lb_port.BackColor = System.Drawing.Color.Transparent;
            this.lb_port.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lb_port.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.lb_port.Location = new System.Drawing.Point(40, 150);
            this.lb_port.Name = "lb_port";
            this.lb_port.Size = new System.Drawing.Size(422, 30);
            this.lb_port.TabIndex = 1;
            this.lb_port.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.lb_port.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.lb_port.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // lb_cycle
            // 
            this.lb_cycle.BackColor = System.Drawing.Color.Transparent;
            this.lb_cycle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lb_cycle.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.lb_cycle.Location = new System.Drawing.Point(40, 240);
            this.lb_cycle.Name = "lb_cycle";
            this.lb_cycle.Size = new System.Drawing.Size(422, 30);
            this.lb_cycle.TabIndex = 2;
            this.lb_cycle.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.lb_cycle.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.lb_cycle.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // tb_address
            // 
            this.tb_address.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F);
            this.tb_address.Location = new System.Drawing.Point(40, 95);
            this.tb_address.Name = "tb_address";
            this.tb_address.Size = new System.Drawing.Size(422, 29);
            this.tb_address.TabIndex = 3;
            // 
            // tb_port
            // 
            this.tb_port.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F);
            this.tb_port.Location = new System.Drawing.Point(40, 185);
            this.tb_port.Name = "tb_port";
            this.tb_port.Size = new System.Drawing.Size(422, 29);
            this.tb_port.TabIndex = 4;
            // 
            // tb_cycle
            // 
            this.tb_cycle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F);
            this.tb_cycle.Location = new System.Drawing.Point(40, 275);
            this.tb_cycle.Name = "tb_cycle";
            this.tb_cycle.Size = new System.Drawing.Size(422, 29);
            this.tb_cycle.TabIndex = 5;
            // 
            // btn_save
            // 
            this.btn_save.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_save.Location = new System.Drawing.Point(312, 330);
            this.btn_save.Name = "btn_save";
            this.btn_save.Size = new System.Drawing.Size(150, 45);
            this.btn_save.TabIndex = 6;
            this.btn_save.Click += new System.EventHandler(this.btn_save_Click);
            // 
            // lb_message
            // 
            this.lb_message.BackColor = System.Drawing.Color.Transparent;
            this.lb_message.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lb_message.Location = new System.Drawing.Point(40, 390);
            this.lb_message.Name = "lb_message";
            this.lb_message.Size = new System.Drawing.Size(422, 50);
            this.lb_message.TabIndex = 7;
            this.lb_message.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.lb_message.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.lb_message.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // UC_ConfigurationPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackgroundImage = global::BelvaTra.Properties.Resources.bk;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this.lb_address);
            this.Controls.Add(this.lb_port);
            this.Controls.Add(this.lb_cycle);
            this.Controls.Add(this.tb_address);
            this.Controls.Add(this.tb_port);
            this.Controls.Add(this.tb_cycle);
            this.Controls.Add(this.lb_message);
            this.Controls.Add(this.btn_save);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("굴림", 12F);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "UC_ConfigurationPanel";
            this.Size = new System.Drawing.Size(502, 463);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lb_address;
        private System.Windows.Forms.Label lb_port;
        private System.Windows.Forms.Label lb_cycle;
        private System.Windows.Forms.TextBox tb_address;
        private System.Windows.Forms.TextBox tb_port;
        private System.Windows.Forms.TextBox tb_cycle;
        private System.Windows.Forms.Label lb_message;
        private System.Windows.Forms.Button btn_save;
    }
}
