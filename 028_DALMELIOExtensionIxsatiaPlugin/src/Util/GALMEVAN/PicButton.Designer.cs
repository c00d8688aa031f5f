namespace DALMELIO.Extension.Ixsatia.Plugin.Util.GALMEVAN
{
    partial class PicButton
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PicButton));
            this.imgs = new System.Windows.Forms.ImageList(this.components);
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
            // PicButton
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Name = "PicButton";
            this.Size = new System.Drawing.Size(88, 34);
            this.EnabledChanged += new System.EventHandler(this.PicButton_EnabledChanged);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PicButton_MouseDown);
            this.MouseEnter += new System.EventHandler(this.PicButton_MouseEnter);
            this.MouseLeave += new System.EventHandler(this.PicButton_MouseLeave);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PicButton_MouseUp);
            this.ResumeLayout(false);

        }
    }
}
