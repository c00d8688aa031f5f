/*
 * Image button control: mouse enter, press, release, leave and enabled changes swap
 * BackgroundImage among the imgs entries keyed default.png, hover.png, click.png and
 * forbidden.png. The designer wires the same mouse handlers to the inner label, so the label area
 * reacts like the rest of the control. A click on the label is raised as the control's Click, and
 * BtnText reads and writes the label's text.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace DALMELIO.Framework
{
    public partial class PicButton : UserControl
    {
        public PicButton()
        {
            InitializeComponent();
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // Set after InitializeComponent, so this color replaces the designer's transparent
            // back color.
            this.BackColor = Color.FromArgb(54, 104, 210);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
            e.Graphics.CompositingQuality = CompositingQuality.HighQuality;
            // Draws the control's Text property at the top-left corner; the label shows BtnText
            // separately.
            e.Graphics.DrawString(Text, this.Font, new SolidBrush(this.ForeColor), 0, 0);
        }
        /// <summary>
        /// A replacement list needs the same four keys, since every handler looks images up by key.
        /// </summary>
        public ImageList ImageList
        {
            get { return imgs; }
            set { imgs = value; }
        }
        public string BtnText
        {
            get { return lbl_Text.Text; }
            set { lbl_Text.Text = value; }
        }
        private void PicButton_MouseLeave(object sender, EventArgs e)
        {
            if (this.Enabled)
                this.BackgroundImage = imgs.Images["default.png"];
        }

        private void PicButton_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.Enabled)
                this.BackgroundImage = imgs.Images["click.png"];
        }

        private void PicButton_MouseUp(object sender, MouseEventArgs e)
        {
            // Release returns to default.png, not hover.png, even if the pointer is still over the
            // control.
            if (this.Enabled)
                this.BackgroundImage = imgs.Images["default.png"];
        }

        private void PicButton_EnabledChanged(object sender, EventArgs e)
        {
            if (this.Enabled)
                this.BackgroundImage = imgs.Images["default.png"];
            else
                this.BackgroundImage = imgs.Images["forbidden.png"];

        }

        private void PicButton_MouseEnter(object sender, EventArgs e)
        {
            if (this.Enabled)
                this.BackgroundImage = imgs.Images["hover.png"];
        }

        private void lbl_Text_Click(object sender, EventArgs e)
        {
            this.OnClick(e);
        }
    }
}
