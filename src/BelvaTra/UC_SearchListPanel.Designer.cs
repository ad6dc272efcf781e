namespace BelvaTra
{
    partial class UC_SearchListPanel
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
            this.lb_searching = new System.Windows.Forms.Label();
            this.lb_deviceList = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // lb_searching
            // 
            this.lb_searching.BackColor = System.Drawing.Color.Transparent;
            this.lb_searching.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lb_searching.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.lb_searching.Location = new System.Drawing.Point(0, 10);
            this.lb_searching.Name = "lb_searching";
            this.lb_searching.Size = new System.Drawing.Size(502, 34);
            this.lb_searching.TabIndex = 0;
            this.lb_searching.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lb_searching.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.lb_searching.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.lb_searching.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // lb_deviceList
            // 
            this.lb_deviceList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lb_deviceList.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lb_deviceList.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lb_deviceList.IntegralHeight = false;
            this.lb_deviceList.ItemHeight = 40;
            this.lb_deviceList.Location = new System.Drawing.Point(20, 50);
            this.lb_deviceList.Name = "lb_deviceList";
            this.lb_deviceList.Size = new System.Drawing.Size(462, 400);
            this.lb_deviceList.TabIndex = 1;
            this.lb_deviceList.Click += new System.EventHandler(this.lb_deviceList_Click);
            this.lb_deviceList.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.lb_deviceList.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.lb_deviceList.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // UC_SearchListPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackgroundImage = global::BelvaTra.Properties.Resources.bk;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this.lb_deviceList);
            this.Controls.Add(this.lb_searching);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("굴림", 12F);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "UC_SearchListPanel";
            this.Size = new System.Drawing.Size(502, 463);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lb_searching;
        private System.Windows.Forms.ListBox lb_deviceList;
    }
}
