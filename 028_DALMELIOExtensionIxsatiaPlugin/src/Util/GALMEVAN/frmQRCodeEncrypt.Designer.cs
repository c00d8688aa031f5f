namespace DALMELIO.Extension.Ixsatia.Plugin.Util.GALMEVAN
{
    partial class frmQRCodeEncrypt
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmQRCodeEncrypt));
            this.imgs_Close = new System.Windows.Forms.ImageList(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.linkLabel = new System.Windows.Forms.LinkLabel();
            this.labelwarning = new System.Windows.Forms.Label();
            this.pBtn_Close = new PicButton();
            this.pnl_QrCodeBg = new System.Windows.Forms.Panel();
            this.pnl_QRCode = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.pnl_QrCodeBg.SuspendLayout();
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
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel1.BackgroundImage")));
            this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.linkLabel);
            this.panel1.Controls.Add(this.labelwarning);
            this.panel1.Controls.Add(this.pBtn_Close);
            this.panel1.Controls.Add(this.pnl_QrCodeBg);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(773, 576);
            this.panel1.TabIndex = 5;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.label2.ForeColor = System.Drawing.Color.RoyalBlue;
            this.label2.Location = new System.Drawing.Point(287, 101);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(190, 25);
            this.label2.TabIndex = 14;
            this.label2.Text = "使用全国共享互认CA";
            // 
            // linkLabel
            // 
            this.linkLabel.AutoSize = true;
            this.linkLabel.Font = new System.Drawing.Font("宋体", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.linkLabel.Location = new System.Drawing.Point(323, 482);
            this.linkLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.linkLabel.Name = "linkLabel";
            this.linkLabel.Size = new System.Drawing.Size(135, 19);
            this.linkLabel.TabIndex = 13;
            this.linkLabel.TabStop = true;
            this.linkLabel.Text = "CA互认共享APP";
            this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
            // 
            // labelwarning
            // 
            this.labelwarning.AutoSize = true;
            this.labelwarning.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.labelwarning.ForeColor = System.Drawing.Color.Black;
            this.labelwarning.Location = new System.Drawing.Point(252, 481);
            this.labelwarning.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelwarning.Name = "labelwarning";
            this.labelwarning.Size = new System.Drawing.Size(281, 25);
            this.labelwarning.TabIndex = 12;
            this.labelwarning.Text = "请使用                             扫码";
            // 
            // pBtn_Close
            // 
            this.pBtn_Close.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pBtn_Close.BackColor = System.Drawing.Color.Transparent;
            this.pBtn_Close.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pBtn_Close.BackgroundImage")));
            this.pBtn_Close.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pBtn_Close.ImageList = this.imgs_Close;
            this.pBtn_Close.Location = new System.Drawing.Point(715, 25);
            this.pBtn_Close.Margin = new System.Windows.Forms.Padding(5);
            this.pBtn_Close.Name = "pBtn_Close";
            this.pBtn_Close.Size = new System.Drawing.Size(32, 30);
            this.pBtn_Close.TabIndex = 6;
            this.pBtn_Close.Click += new System.EventHandler(this.pBtn_Close_Click);
            // 
            // pnl_QrCodeBg
            // 
            this.pnl_QrCodeBg.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pnl_QrCodeBg.BackgroundImage")));
            this.pnl_QrCodeBg.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pnl_QrCodeBg.Controls.Add(this.pnl_QRCode);
            this.pnl_QrCodeBg.Location = new System.Drawing.Point(215, 141);
            this.pnl_QrCodeBg.Margin = new System.Windows.Forms.Padding(4);
            this.pnl_QrCodeBg.Name = "pnl_QrCodeBg";
            this.pnl_QrCodeBg.Size = new System.Drawing.Size(340, 319);
            this.pnl_QrCodeBg.TabIndex = 4;
            // 
            // pnl_QRCode
            // 
            this.pnl_QRCode.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pnl_QRCode.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnl_QRCode.Location = new System.Drawing.Point(0, 0);
            this.pnl_QRCode.Margin = new System.Windows.Forms.Padding(4);
            this.pnl_QRCode.Name = "pnl_QRCode";
            this.pnl_QRCode.Size = new System.Drawing.Size(340, 319);
            this.pnl_QRCode.TabIndex = 1;
            // 
            // frmQRCodeEncrypt
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(137)))), ((int)(((byte)(139)))), ((int)(((byte)(147)))));
            this.ClientSize = new System.Drawing.Size(773, 576);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "frmQRCodeEncrypt";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmQRCodeEncrypt";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmQRCodeEncrypt_FormClosing);
            this.Shown += new System.EventHandler(this.frmQRCodeEncrypt_Shown);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.pnl_QrCodeBg.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel pnl_QRCode;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel pnl_QrCodeBg;
        private PicButton pBtn_Close;
        private System.Windows.Forms.ImageList imgs_Close;
        private System.Windows.Forms.LinkLabel linkLabel;
        private System.Windows.Forms.Label labelwarning;
        private System.Windows.Forms.Label label2;
    }
}
