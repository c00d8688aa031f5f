namespace DALMELIO.Extension.Ixsatia.Plugin
{
    partial class frmQRCodeEncrypt1
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmQRCodeEncrypt1));
            this.imgs_Close = new System.Windows.Forms.ImageList(this.components);
            this.imgs_Select = new System.Windows.Forms.ImageList(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.pBtn_Close = new DALMELIO.Extension.Ixsatia.Plugin.Util.GALMEVAN.PicButton();
            this.pnl_QrCode1Bg = new System.Windows.Forms.Panel();
            this.pnl_QRCode1 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.pnl_QrCode1Bg.SuspendLayout();
            this.SuspendLayout();
            // 
            // imgs_Close
            // 
            this.imgs_Close.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgs_Close.ImageStream")));
            this.imgs_Close.TransparentColor = System.Drawing.Color.Transparent;
            this.imgs_Close.Images.SetKeyName(0, "default.png");
            this.imgs_Close.Images.SetKeyName(1, "hover.png");
            this.imgs_Close.Images.SetKeyName(2, "click.png");
            this.imgs_Close.Images.SetKeyName(3, "forbidden.png");
            // 
            // imgs_Select
            // 
            this.imgs_Select.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgs_Select.ImageStream")));
            this.imgs_Select.TransparentColor = System.Drawing.Color.Transparent;
            this.imgs_Select.Images.SetKeyName(0, "selected_1.png");
            this.imgs_Select.Images.SetKeyName(1, "unselected_1.png");
            this.imgs_Select.Images.SetKeyName(2, "selected_2.png");
            this.imgs_Select.Images.SetKeyName(3, "unselected_2.png");
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel1.BackgroundImage")));
            this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.pBtn_Close);
            this.panel1.Controls.Add(this.pnl_QrCode1Bg);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(580, 364);
            this.panel1.TabIndex = 5;
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.Location = new System.Drawing.Point(88, 72);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(200, 31);
            this.panel2.TabIndex = 8;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("华文细黑", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(61)))), ((int)(((byte)(52)))));
            this.label1.Location = new System.Drawing.Point(98, 308);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(398, 16);
            this.label1.TabIndex = 7;
            this.label1.Text = "每个二维码仅限一人使用，加密过程中，不能退出手机应用";
            // 
            // pBtn_Close
            // 
            this.pBtn_Close.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.pBtn_Close.BackColor = System.Drawing.Color.Transparent;
            this.pBtn_Close.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pBtn_Close.BackgroundImage")));
            this.pBtn_Close.ImageList = this.imgs_Close;
            this.pBtn_Close.Location = new System.Drawing.Point(535, 20);
            this.pBtn_Close.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.pBtn_Close.Name = "pBtn_Close";
            this.pBtn_Close.Size = new System.Drawing.Size(24, 24);
            this.pBtn_Close.TabIndex = 6;
            this.pBtn_Close.Click += new System.EventHandler(this.pBtn_Close_Click);
            // 
            // pnl_QrCode1Bg
            // 
            this.pnl_QrCode1Bg.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pnl_QrCode1Bg.BackgroundImage")));
            this.pnl_QrCode1Bg.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pnl_QrCode1Bg.Controls.Add(this.pnl_QRCode1);
            this.pnl_QrCode1Bg.Location = new System.Drawing.Point(207, 124);
            this.pnl_QrCode1Bg.Name = "pnl_QrCode1Bg";
            this.pnl_QrCode1Bg.Size = new System.Drawing.Size(148, 148);
            this.pnl_QrCode1Bg.TabIndex = 4;
            // 
            // pnl_QRCode1
            // 
            this.pnl_QRCode1.Location = new System.Drawing.Point(3, 3);
            this.pnl_QRCode1.Name = "pnl_QRCode1";
            this.pnl_QRCode1.Size = new System.Drawing.Size(142, 142);
            this.pnl_QRCode1.TabIndex = 1;
            // 
            // frmQRCodeEncrypt1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(137)))), ((int)(((byte)(139)))), ((int)(((byte)(147)))));
            this.ClientSize = new System.Drawing.Size(580, 364);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmQRCodeEncrypt1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "请扫码加密";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmQRCodeEncrypt_FormClosing);
            this.Shown += new System.EventHandler(this.frmQRCodeEncrypt_Shown);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.pnl_QrCode1Bg.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Panel pnl_QRCode1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel pnl_QrCode1Bg;
        private Util.GALMEVAN.PicButton pBtn_Close;
        private System.Windows.Forms.ImageList imgs_Close;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ImageList imgs_Select;
        private System.Windows.Forms.Panel panel2;
    }
}
