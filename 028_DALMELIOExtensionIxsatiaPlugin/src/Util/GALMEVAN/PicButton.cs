/*
 * Swaps the control's background among four ImageList images so it acts as an image button: hover
 * on enter, pressed on mouse down, default on leave or release. Mouse changes apply only while
 * enabled, and toggling Enabled switches between the default and forbidden images.
 */
using System;
using System.Windows.Forms;

namespace DALMELIO.Extension.Ixsatia.Plugin.Util.GALMEVAN
{
    public partial class PicButton : UserControl
    {
        public ImageList imgs;

        public PicButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A replacement list must hold the keys default.png, hover.png, click.png and
        /// forbidden.png, because the handlers look images up by those names.
        /// </summary>
        public ImageList ImageList
        {
            get { return imgs; }
            set { imgs = value; }
        }

        private void PicButton_MouseLeave(object sender, EventArgs e)
        {
            if (this.Enabled) this.BackgroundImage = imgs.Images["default.png"];
        }

        private void PicButton_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.Enabled) this.BackgroundImage = imgs.Images["click.png"];
        }

        private void PicButton_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.Enabled) this.BackgroundImage = imgs.Images["default.png"];
        }

        private void PicButton_EnabledChanged(object sender, EventArgs e)
        {
            if (this.Enabled) this.BackgroundImage = imgs.Images["default.png"];
            else this.BackgroundImage = imgs.Images["forbidden.png"];
        }

        private void PicButton_MouseEnter(object sender, EventArgs e)
        {
            if (this.Enabled) this.BackgroundImage = imgs.Images["hover.png"];
        }
    }
}
