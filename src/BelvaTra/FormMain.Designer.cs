namespace BelvaTra
{
    partial class FormMain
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.picBox_Add = new System.Windows.Forms.PictureBox();
            this.panel_title_back = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.picBox_Cfg = new System.Windows.Forms.PictureBox();
            this.picBox_Back = new System.Windows.Forms.PictureBox();
            this.picBox_Refresh = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.picBox_Add)).BeginInit();
            this.panel_title_back.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picBox_Cfg)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picBox_Back)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picBox_Refresh)).BeginInit();
            this.SuspendLayout();
            // 
            // picBox_Refresh
            // 
            this.picBox_Refresh.BackColor = System.Drawing.Color.Transparent;
            this.picBox_Refresh.BackgroundImage = global::BelvaTra.Properties.Resources.refresh;
            this.picBox_Refresh.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.picBox_Refresh.Location = new System.Drawing.Point(388, 524);
            this.picBox_Refresh.Name = "picBox_Refresh";
            this.picBox_Refresh.Size = new System.Drawing.Size(70, 70);
            this.picBox_Refresh.TabIndex = 19;
            this.picBox_Refresh.TabStop = false;
            this.picBox_Refresh.Visible = false;
            this.picBox_Refresh.Click += new System.EventHandler(this.picBox_Refresh_Click);
            this.picBox_Refresh.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picBox_MouseDown);
            this.picBox_Refresh.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picBox_MouseUp);
            // 
            // picBox_Add
            // 
            this.picBox_Add.BackColor = System.Drawing.Color.Transparent;
            this.picBox_Add.BackgroundImage = global::BelvaTra.Properties.Resources.add;
            this.picBox_Add.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.picBox_Add.Location = new System.Drawing.Point(388, 524);
            this.picBox_Add.Name = "picBox_Add";
            this.picBox_Add.Size = new System.Drawing.Size(70, 70);
            this.picBox_Add.TabIndex = 18;
            this.picBox_Add.TabStop = false;
            this.picBox_Add.Visible = false;
            this.picBox_Add.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.picBox_Add.Click += new System.EventHandler(this.picBox_Add_Click);
            this.picBox_Add.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picBox_MouseDown);
            this.picBox_Add.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picBox_MouseUp);
            // 
            // panel_title_back
            // 
            this.panel_title_back.BackColor = System.Drawing.Color.Transparent;
            this.panel_title_back.BackgroundImage = global::BelvaTra.Properties.Resources.bk_title;
            this.panel_title_back.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panel_title_back.Controls.Add(this.label2);
            this.panel_title_back.Controls.Add(this.label1);
            this.panel_title_back.Controls.Add(this.picBox_Cfg);
            this.panel_title_back.Controls.Add(this.picBox_Back);
            this.panel_title_back.Location = new System.Drawing.Point(0, 0);
            this.panel_title_back.Name = "panel_title_back";
            this.panel_title_back.Size = new System.Drawing.Size(502, 187);
            this.panel_title_back.TabIndex = 17;
            this.panel_title_back.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.panel_title_back.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.panel_title_back.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 21.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.SystemColors.Window;
            this.label2.Location = new System.Drawing.Point(93, 99);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(302, 33);
            this.label2.TabIndex = 5;
            this.label2.Text = "Connection Manager";
            this.label2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.label2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.label2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 27.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.Window;
            this.label1.Location = new System.Drawing.Point(153, 57);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(190, 42);
            this.label1.TabIndex = 4;
            this.label1.Text = "SELTETEC";
            this.label1.DoubleClick += new System.EventHandler(this.label1_DoubleClick);
            this.label1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.label1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.label1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            // 
            // picBox_Cfg
            // 
            this.picBox_Cfg.BackColor = System.Drawing.Color.Transparent;
            this.picBox_Cfg.BackgroundImage = global::BelvaTra.Properties.Resources.btn_cfg;
            this.picBox_Cfg.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.picBox_Cfg.Location = new System.Drawing.Point(426, 71);
            this.picBox_Cfg.Name = "picBox_Cfg";
            this.picBox_Cfg.Size = new System.Drawing.Size(52, 52);
            this.picBox_Cfg.TabIndex = 3;
            this.picBox_Cfg.TabStop = false;
            this.picBox_Cfg.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.picBox_Cfg.Click += new System.EventHandler(this.picBox_Cfg_Click);
            this.picBox_Cfg.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picBox_MouseDown);
            this.picBox_Cfg.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picBox_MouseUp);
            // 
            // picBox_Back
            // 
            this.picBox_Back.BackgroundImage = global::BelvaTra.Properties.Resources.btn_back;
            this.picBox_Back.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.picBox_Back.InitialImage = null;
            this.picBox_Back.Location = new System.Drawing.Point(26, 71);
            this.picBox_Back.Name = "picBox_Back";
            this.picBox_Back.Size = new System.Drawing.Size(31, 53);
            this.picBox_Back.TabIndex = 1;
            this.picBox_Back.TabStop = false;
            this.picBox_Back.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.picBox_Back.Click += new System.EventHandler(this.picBox_Back_Click);
            this.picBox_Back.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picBox_MouseDown);
            this.picBox_Back.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picBox_MouseUp);
            // 
            // FormMain
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(237)))), ((int)(((byte)(237)))));
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ClientSize = new System.Drawing.Size(502, 650);
            this.Controls.Add(this.picBox_Refresh);
            this.Controls.Add(this.picBox_Add);
            this.Controls.Add(this.panel_title_back);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "FormMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BelvaTra";
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            ((System.ComponentModel.ISupportInitialize)(this.picBox_Add)).EndInit();
            this.panel_title_back.ResumeLayout(false);
            this.panel_title_back.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picBox_Cfg)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picBox_Back)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picBox_Refresh)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel_title_back;
        private System.Windows.Forms.PictureBox picBox_Back;
        private System.Windows.Forms.PictureBox picBox_Cfg;
        private System.Windows.Forms.PictureBox picBox_Add;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        public System.Windows.Forms.PictureBox picBox_Refresh;
    }
}
