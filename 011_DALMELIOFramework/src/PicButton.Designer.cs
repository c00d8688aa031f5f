namespace DALMELIO.Framework
{
    partial class PicButton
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

        #region 组件设计器生成的代码

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PicButton));
            this.imgs = new System.Windows.Forms.ImageList(this.components);
            this.lbl_Text = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // imgs
            // 
            this.imgs.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgs.ImageStream")));
            this.imgs.TransparentColor = System.Drawing.Color.Transparent;
            this.imgs.Images.SetKeyName(0, "default.png");
            this.imgs.Images.SetKeyName(1, "hover.png");
            this.imgs.Images.SetKeyName(2, "click.png");
            this.imgs.Images.SetKeyName(3, "forbidden.png");
            // 
            // lbl_Text
            // 
            this.lbl_Text.AutoSize = true;
            this.lbl_Text.BackColor = System.Drawing.Color.Transparent;
            this.lbl_Text.Font = new System.Drawing.Font("方正兰亭黑简体", 10F);
            this.lbl_Text.ForeColor = System.Drawing.Color.FromArgb(220, 228, 245);
            this.lbl_Text.Location = new System.Drawing.Point(12, 9);
            this.lbl_Text.Name = "lbl_Text";
            this.lbl_Text.Size = new System.Drawing.Size(63, 17);
            this.lbl_Text.TabIndex = 10;
            this.lbl_Text.Text = "Button1";
            this.lbl_Text.Click += new System.EventHandler(this.lbl_Text_Click);
            this.lbl_Text.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PicButton_MouseDown);
            this.lbl_Text.MouseEnter += new System.EventHandler(this.PicButton_MouseEnter);
            this.lbl_Text.MouseLeave += new System.EventHandler(this.PicButton_MouseLeave);
            this.lbl_Text.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PicButton_MouseUp);
            // 
            // PicButton
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this.lbl_Text);
            this.DoubleBuffered = true;
            this.Name = "PicButton";
            this.Size = new System.Drawing.Size(88, 34);
            this.EnabledChanged += new System.EventHandler(this.PicButton_EnabledChanged);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PicButton_MouseDown);
            this.MouseEnter += new System.EventHandler(this.PicButton_MouseEnter);
            this.MouseLeave += new System.EventHandler(this.PicButton_MouseLeave);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PicButton_MouseUp);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public System.Windows.Forms.ImageList imgs;
        private System.Windows.Forms.Label lbl_Text;
    }
}
