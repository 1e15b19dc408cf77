namespace BRITEZA.RENRILIN.AddIns
{
    partial class F10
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

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.jTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.jTextBoxContent = new System.Windows.Forms.RichTextBox();
            this.tlpTitle = new System.Windows.Forms.TableLayoutPanel();
            this.navLogo = new BRITEZA.RENRILIN.AddIns.NavLogo();
            this.changeLogo = new BRITEZA.RENRILIN.AddIns.ChangeLogo();
            this.titleLogo = new BRITEZA.RENRILIN.AddIns.TitleLogo();
            this.jTableLayoutPanel.SuspendLayout();
            this.tlpTitle.SuspendLayout();
            this.SuspendLayout();
            // 
            // jTableLayoutPanel
            // 
            this.jTableLayoutPanel.BackColor = System.Drawing.Color.Black;
            this.jTableLayoutPanel.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
            this.jTableLayoutPanel.ColumnCount = 1;
            this.jTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.jTableLayoutPanel.Controls.Add(this.jTextBoxContent, 0, 1);
            this.jTableLayoutPanel.Controls.Add(this.tlpTitle, 0, 0);
            this.jTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.jTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.jTableLayoutPanel.Name = "jTableLayoutPanel";
            this.jTableLayoutPanel.RowCount = 2;
            this.jTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 55F));
            this.jTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.jTableLayoutPanel.Size = new System.Drawing.Size(1000, 700);
            this.jTableLayoutPanel.TabIndex = 0;
            // 
            // jTextBoxContent
            // 
            this.jTextBoxContent.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.jTextBoxContent.BackColor = System.Drawing.Color.Black;
            this.jTextBoxContent.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.jTextBoxContent.Cursor = System.Windows.Forms.Cursors.Default;
            this.jTextBoxContent.DetectUrls = false;
            this.jTextBoxContent.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.jTextBoxContent.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.jTextBoxContent.Location = new System.Drawing.Point(4, 60);
            this.jTextBoxContent.Name = "jTextBoxContent";
            this.jTextBoxContent.ReadOnly = true;
            this.jTextBoxContent.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.jTextBoxContent.ShortcutsEnabled = false;
            this.jTextBoxContent.Size = new System.Drawing.Size(992, 636);
            this.jTextBoxContent.TabIndex = 4;
            this.jTextBoxContent.Text = "";
            this.jTextBoxContent.KeyDown += new System.Windows.Forms.KeyEventHandler(this.jTextBoxContent_KeyDown);
            this.jTextBoxContent.Click += new System.EventHandler(this.jTextBoxContent_Click);
            // 
            // tlpTitle
            // 
            this.tlpTitle.BackColor = System.Drawing.Color.Black;
            this.tlpTitle.ColumnCount = 3;
            this.tlpTitle.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 85F));
            this.tlpTitle.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpTitle.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.tlpTitle.Controls.Add(this.navLogo, 0, 0);
            this.tlpTitle.Controls.Add(this.changeLogo, 2, 0);
            this.tlpTitle.Controls.Add(this.titleLogo, 1, 0);
            this.tlpTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpTitle.Location = new System.Drawing.Point(4, 4);
            this.tlpTitle.Name = "tlpTitle";
            this.tlpTitle.RowCount = 1;
            this.tlpTitle.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpTitle.Size = new System.Drawing.Size(992, 49);
            this.tlpTitle.TabIndex = 5;
            // 
            // navLogo
            // 
            this.navLogo.BackColor = System.Drawing.Color.Black;
            this.navLogo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.navLogo.Location = new System.Drawing.Point(3, 3);
            this.navLogo.Name = "navLogo";
            this.navLogo.Size = new System.Drawing.Size(79, 43);
            this.navLogo.TabIndex = 0;
            // 
            // changeLogo
            // 
            this.changeLogo.BackColor = System.Drawing.Color.Black;
            this.changeLogo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.changeLogo.Location = new System.Drawing.Point(905, 3);
            this.changeLogo.Name = "changeLogo";
            this.changeLogo.Size = new System.Drawing.Size(84, 43);
            this.changeLogo.TabIndex = 1;
            // 
            // titleLogo
            // 
            this.titleLogo.BackColor = System.Drawing.Color.Black;
            this.titleLogo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.titleLogo.Location = new System.Drawing.Point(88, 3);
            this.titleLogo.Name = "titleLogo";
            this.titleLogo.Size = new System.Drawing.Size(811, 43);
            this.titleLogo.TabIndex = 2;
            // 
            // F10
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.jTableLayoutPanel);
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.MinimumSize = new System.Drawing.Size(800, 500);
            this.Name = "F10";
            this.Size = new System.Drawing.Size(1000, 700);
            this.jTableLayoutPanel.ResumeLayout(false);
            this.tlpTitle.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.TableLayoutPanel jTableLayoutPanel;
        private System.Windows.Forms.RichTextBox jTextBoxContent;
        private System.Windows.Forms.TableLayoutPanel tlpTitle;
        private NavLogo navLogo;
        private ChangeLogo changeLogo;
        private TitleLogo titleLogo;
    }

}
