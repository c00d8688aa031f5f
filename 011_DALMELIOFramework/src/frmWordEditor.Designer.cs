namespace DALMELIO.Framework {
    partial class frmWordEditor {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            this.pnl_Func = new System.Windows.Forms.Panel();
            this.chk_Bookmark = new System.Windows.Forms.CheckBox();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.btn_OK = new System.Windows.Forms.Button();
            this.pnl_Main = new System.Windows.Forms.Panel();
            this.wordOcx1 = new DALMELIO.Framework.WordOcx();
            this.pnl_Func.SuspendLayout();
            this.pnl_Main.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnl_Func
            // 
            this.pnl_Func.BackColor = System.Drawing.Color.Transparent;
            this.pnl_Func.Controls.Add(this.chk_Bookmark);
            this.pnl_Func.Controls.Add(this.btn_OK);
            this.pnl_Func.Controls.Add(this.btn_Cancel);
            this.pnl_Func.Location = new System.Drawing.Point(1, 0);
            this.pnl_Func.Name = "pnl_Func";
            this.pnl_Func.Size = new System.Drawing.Size(403, 28);
            this.pnl_Func.TabIndex = 0;
            this.pnl_Func.Visible = false;
            // 
            // chk_Bookmark
            // 
            this.chk_Bookmark.AutoSize = true;
            this.chk_Bookmark.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.chk_Bookmark.Checked = true;
            this.chk_Bookmark.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chk_Bookmark.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.chk_Bookmark.ForeColor = System.Drawing.Color.White;
            this.chk_Bookmark.Location = new System.Drawing.Point(16, 5);
            this.chk_Bookmark.Name = "chk_Bookmark";
            this.chk_Bookmark.Size = new System.Drawing.Size(96, 16);
            this.chk_Bookmark.TabIndex = 0;
            this.chk_Bookmark.Text = "生成标题书签";
            this.chk_Bookmark.UseVisualStyleBackColor = false;
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.BackColor = System.Drawing.Color.Silver;
            this.btn_Cancel.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_Cancel.Location = new System.Drawing.Point(224, -1);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(180, 30);
            this.btn_Cancel.TabIndex = 1;
            this.btn_Cancel.Text = "取消（不保存修改）";
            this.btn_Cancel.UseVisualStyleBackColor = false;
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            // 
            // btn_OK
            // 
            this.btn_OK.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.btn_OK.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_OK.ForeColor = System.Drawing.Color.White;
            this.btn_OK.Location = new System.Drawing.Point(-1, -1);
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.Size = new System.Drawing.Size(228, 30);
            this.btn_OK.TabIndex = 0;
            this.btn_OK.Text = "保存并应用范本 ";
            this.btn_OK.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btn_OK.UseVisualStyleBackColor = false;
            this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
            // 
            // pnl_Main
            // 
            this.pnl_Main.Controls.Add(this.wordOcx1);
            this.pnl_Main.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnl_Main.Location = new System.Drawing.Point(0, 0);
            this.pnl_Main.Name = "pnl_Main";
            this.pnl_Main.Size = new System.Drawing.Size(536, 228);
            this.pnl_Main.TabIndex = 1;
            // 
            // wordOcx1
            // 
            this.wordOcx1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wordOcx1.Location = new System.Drawing.Point(0, 0);
            this.wordOcx1.Name = "wordOcx1";
            this.wordOcx1.Size = new System.Drawing.Size(536, 228);
            this.wordOcx1.TabIndex = 0;
            // 
            // frmWordEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(536, 228);
            this.Controls.Add(this.pnl_Func);
            this.Controls.Add(this.pnl_Main);
            this.Name = "frmWordEditor";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "GEB7固定PDF范本编制";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmWord_FormClosing);
            this.Load += new System.EventHandler(this.frmWord_Load);
            this.Shown += new System.EventHandler(this.frmWord_Shown);
            this.pnl_Func.ResumeLayout(false);
            this.pnl_Func.PerformLayout();
            this.pnl_Main.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel pnl_Func;
        private System.Windows.Forms.Panel pnl_Main;
        private System.Windows.Forms.Button btn_Cancel;
        private System.Windows.Forms.Button btn_OK;
        private WordOcx wordOcx1;
        private System.Windows.Forms.CheckBox chk_Bookmark;
    }
}
