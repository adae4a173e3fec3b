namespace JalviBex
{
    partial class SummaryForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.LinkLabel NewUploadLinkLabel;
        private System.Windows.Forms.LinkLabel PausedLinkLabel;
        private System.Windows.Forms.LinkLabel UploadHistoryLinkLabel;
        private System.Windows.Forms.LinkLabel HelpLinkLabel;
        private System.Windows.Forms.TabControl UploadsTabControl;
        private System.Windows.Forms.TabPage PausedTabPage;
        private System.Windows.Forms.TabPage HistoryTabPage;
        private System.Windows.Forms.TabPage CurrentTabPage;
        private UploadListUserControl CurrentUploadList;
        private UploadListUserControl PausedUploadList;
        private UploadListUserControl HistoryUploadList;
        private System.Windows.Forms.LinkLabel AboutLinkLabel;
        private System.ComponentModel.BackgroundWorker CancelTransferBackgroundWorker;
        private System.Windows.Forms.HelpProvider HelpProvider1;
        private System.Windows.Forms.LinkLabel ProductKeyLinkLabel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SummaryForm));
            this.NewUploadLinkLabel = new System.Windows.Forms.LinkLabel();
            this.PausedLinkLabel = new System.Windows.Forms.LinkLabel();
            this.UploadHistoryLinkLabel = new System.Windows.Forms.LinkLabel();
            this.HelpLinkLabel = new System.Windows.Forms.LinkLabel();
            this.UploadsTabControl = new System.Windows.Forms.TabControl();
            this.CurrentTabPage = new System.Windows.Forms.TabPage();
            this.CurrentUploadList = new JalviBex.UploadListUserControl();
            this.PausedTabPage = new System.Windows.Forms.TabPage();
            this.PausedUploadList = new JalviBex.UploadListUserControl();
            this.HistoryTabPage = new System.Windows.Forms.TabPage();
            this.HistoryUploadList = new JalviBex.UploadListUserControl();
            this.AboutLinkLabel = new System.Windows.Forms.LinkLabel();
            this.CancelTransferBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.HelpProvider1 = new System.Windows.Forms.HelpProvider();
            this.ProductKeyLinkLabel = new System.Windows.Forms.LinkLabel();
            this.UploadsTabControl.SuspendLayout();
            this.CurrentTabPage.SuspendLayout();
            this.PausedTabPage.SuspendLayout();
            this.HistoryTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // NewUploadLinkLabel
            // 
            this.NewUploadLinkLabel.BackColor = System.Drawing.Color.Transparent;
            this.NewUploadLinkLabel.Location = new System.Drawing.Point(5, 33);
            this.NewUploadLinkLabel.Name = "NewUploadLinkLabel";
            this.NewUploadLinkLabel.Size = new System.Drawing.Size(120, 23);
            this.NewUploadLinkLabel.TabIndex = 0;
            this.NewUploadLinkLabel.TabStop = true;
            this.NewUploadLinkLabel.Text = "New Upload";
            this.NewUploadLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.NewUploadLinkLabel_LinkClicked);
            // 
            // PausedLinkLabel
            // 
            this.PausedLinkLabel.BackColor = System.Drawing.Color.Transparent;
            this.PausedLinkLabel.Location = new System.Drawing.Point(5, 62);
            this.PausedLinkLabel.Name = "PausedLinkLabel";
            this.PausedLinkLabel.Size = new System.Drawing.Size(120, 23);
            this.PausedLinkLabel.TabIndex = 2;
            this.PausedLinkLabel.TabStop = true;
            this.PausedLinkLabel.Text = "Paused Uploads";
            this.PausedLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.PausedLinkLabel_LinkClicked);
            // 
            // UploadHistoryLinkLabel
            // 
            this.UploadHistoryLinkLabel.BackColor = System.Drawing.Color.Transparent;
            this.UploadHistoryLinkLabel.Location = new System.Drawing.Point(5, 91);
            this.UploadHistoryLinkLabel.Name = "UploadHistoryLinkLabel";
            this.UploadHistoryLinkLabel.Size = new System.Drawing.Size(120, 23);
            this.UploadHistoryLinkLabel.TabIndex = 3;
            this.UploadHistoryLinkLabel.TabStop = true;
            this.UploadHistoryLinkLabel.Text = "Upload History";
            this.UploadHistoryLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.UploadHistoryLinkLabel_LinkClicked);
            // 
            // HelpLinkLabel
            // 
            this.HelpLinkLabel.BackColor = System.Drawing.Color.Transparent;
            this.HelpLinkLabel.Location = new System.Drawing.Point(5, 120);
            this.HelpLinkLabel.Name = "HelpLinkLabel";
            this.HelpLinkLabel.Size = new System.Drawing.Size(120, 23);
            this.HelpLinkLabel.TabIndex = 4;
            this.HelpLinkLabel.TabStop = true;
            this.HelpLinkLabel.Text = "Help";
            this.HelpLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HelpLinkLabel_LinkClicked);
            // 
            // UploadsTabControl
            // 
            this.UploadsTabControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.UploadsTabControl.Controls.Add(this.CurrentTabPage);
            this.UploadsTabControl.Controls.Add(this.PausedTabPage);
            this.UploadsTabControl.Controls.Add(this.HistoryTabPage);
            this.UploadsTabControl.Location = new System.Drawing.Point(131, 34);
            this.UploadsTabControl.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.UploadsTabControl.Name = "UploadsTabControl";
            this.UploadsTabControl.SelectedIndex = 0;
            this.UploadsTabControl.Size = new System.Drawing.Size(644, 350);
            this.UploadsTabControl.TabIndex = 5;
            // 
            // CurrentTabPage
            // 
            this.CurrentTabPage.Controls.Add(this.CurrentUploadList);
            this.CurrentTabPage.Location = new System.Drawing.Point(4, 25);
            this.CurrentTabPage.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.CurrentTabPage.Name = "CurrentTabPage";
            this.CurrentTabPage.Size = new System.Drawing.Size(636, 321);
            this.CurrentTabPage.TabIndex = 3;
            this.CurrentTabPage.Text = "Current";
            this.CurrentTabPage.UseVisualStyleBackColor = true;
            // 
            // CurrentUploadList
            // 
            this.CurrentUploadList.AutoScroll = true;
            this.CurrentUploadList.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(213)))), ((int)(((byte)(228)))), ((int)(((byte)(243)))));
            this.CurrentUploadList.DeleteColumnText = "Delete";
            this.CurrentUploadList.DisplayCompletionTimeColumn = false;
            this.CurrentUploadList.DisplayDeleteColumn = false;
            this.CurrentUploadList.DisplayPauseColumn = true;
            this.CurrentUploadList.DisplayResumeColumn = false;
            this.CurrentUploadList.DisplayStartTimeColumn = false;
            this.CurrentUploadList.DisplayStatusColumn = true;
            this.CurrentUploadList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CurrentUploadList.Location = new System.Drawing.Point(0, 0);
            this.CurrentUploadList.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.CurrentUploadList.Name = "CurrentUploadList";
            this.CurrentUploadList.Size = new System.Drawing.Size(636, 321);
            this.CurrentUploadList.TabIndex = 0;
            this.CurrentUploadList.WidthFileNameColumn = 162;
            this.CurrentUploadList.UploadRowAction += new JalviBex.UploadListUserControl.UploadRowActionEventHandler(this.CurrentUploadList_UploadRowAction);
            // 
            // PausedTabPage
            // 
            this.PausedTabPage.Controls.Add(this.PausedUploadList);
            this.PausedTabPage.Location = new System.Drawing.Point(4, 25);
            this.PausedTabPage.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.PausedTabPage.Name = "PausedTabPage";
            this.PausedTabPage.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.PausedTabPage.Size = new System.Drawing.Size(636, 321);
            this.PausedTabPage.TabIndex = 1;
            this.PausedTabPage.Text = "Paused";
            this.PausedTabPage.UseVisualStyleBackColor = true;
            // 
            // PausedUploadList
            // 
            this.PausedUploadList.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(213)))), ((int)(((byte)(228)))), ((int)(((byte)(243)))));
            this.PausedUploadList.DeleteColumnText = "Cancel";
            this.PausedUploadList.DisplayCompletionTimeColumn = false;
            this.PausedUploadList.DisplayDeleteColumn = true;
            this.PausedUploadList.DisplayPauseColumn = false;
            this.PausedUploadList.DisplayResumeColumn = true;
            this.PausedUploadList.DisplayStartTimeColumn = true;
            this.PausedUploadList.DisplayStatusColumn = true;
            this.PausedUploadList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PausedUploadList.Location = new System.Drawing.Point(3, 2);
            this.PausedUploadList.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.PausedUploadList.Name = "PausedUploadList";
            this.PausedUploadList.Size = new System.Drawing.Size(630, 317);
            this.PausedUploadList.TabIndex = 0;
            this.PausedUploadList.WidthFileNameColumn = 110;
            this.PausedUploadList.Load += new System.EventHandler(this.PausedUploadList_Load);
            this.PausedUploadList.UploadRowAction += new JalviBex.UploadListUserControl.UploadRowActionEventHandler(this.PausedUploadList_UploadRowAction);
            this.PausedUploadList.RowDeleting += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.PausedUploadList_RowDeleting);
            // 
            // HistoryTabPage
            // 
            this.HistoryTabPage.Controls.Add(this.HistoryUploadList);
            this.HistoryTabPage.Location = new System.Drawing.Point(4, 25);
            this.HistoryTabPage.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.HistoryTabPage.Name = "HistoryTabPage";
            this.HistoryTabPage.Size = new System.Drawing.Size(636, 321);
            this.HistoryTabPage.TabIndex = 2;
            this.HistoryTabPage.Text = "Completed";
            this.HistoryTabPage.UseVisualStyleBackColor = true;
            // 
            // HistoryUploadList
            // 
            this.HistoryUploadList.AutoScroll = true;
            this.HistoryUploadList.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(213)))), ((int)(((byte)(228)))), ((int)(((byte)(243)))));
            this.HistoryUploadList.DeleteColumnText = "Delete";
            this.HistoryUploadList.DisplayCompletionTimeColumn = true;
            this.HistoryUploadList.DisplayDeleteColumn = true;
            this.HistoryUploadList.DisplayPauseColumn = false;
            this.HistoryUploadList.DisplayResumeColumn = false;
            this.HistoryUploadList.DisplayStartTimeColumn = false;
            this.HistoryUploadList.DisplayStatusColumn = false;
            this.HistoryUploadList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.HistoryUploadList.Location = new System.Drawing.Point(0, 0);
            this.HistoryUploadList.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.HistoryUploadList.Name = "HistoryUploadList";
            this.HistoryUploadList.Size = new System.Drawing.Size(636, 321);
            this.HistoryUploadList.TabIndex = 0;
            this.HistoryUploadList.WidthFileNameColumn = 110;
            this.HistoryUploadList.UploadRowAction += new JalviBex.UploadListUserControl.UploadRowActionEventHandler(this.PausedUploadList_UploadRowAction);
            this.HistoryUploadList.RowDeleting += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.HistoryUploadList_RowDeleting);
            // 
            // AboutLinkLabel
            // 
            this.AboutLinkLabel.BackColor = System.Drawing.Color.Transparent;
            this.AboutLinkLabel.Location = new System.Drawing.Point(5, 149);
            this.AboutLinkLabel.Name = "AboutLinkLabel";
            this.AboutLinkLabel.Size = new System.Drawing.Size(107, 23);
            this.AboutLinkLabel.TabIndex = 6;
            this.AboutLinkLabel.TabStop = true;
            this.AboutLinkLabel.Text = "About";
            this.AboutLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.AboutLinkLabel_LinkClicked);
            // 
            // CancelTransferBackgroundWorker
            // 
            this.CancelTransferBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.CancelTransferBackgroundWorker_DoWork);
            this.CancelTransferBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.CancelTransferBackgroundWorker_RunWorkerCompleted);
            // 
            // HelpProvider1
            // 
            this.HelpProvider1.HelpNamespace = "C:\\Documents and Settings\\Developer\\My Documents\\Blade\\Source Code\\Projects\\BladeT" +
                "ransferServiceClient\\JalviBex\\Blade Transfer Services Client.c" +
                "hm";
            // 
            // ProductKeyLinkLabel
            // 
            this.ProductKeyLinkLabel.BackColor = System.Drawing.Color.Transparent;
            this.ProductKeyLinkLabel.Location = new System.Drawing.Point(5, 175);
            this.ProductKeyLinkLabel.Name = "ProductKeyLinkLabel";
            this.ProductKeyLinkLabel.Size = new System.Drawing.Size(107, 23);
            this.ProductKeyLinkLabel.TabIndex = 7;
            this.ProductKeyLinkLabel.TabStop = true;
            this.ProductKeyLinkLabel.Text = "Product Key";
            this.ProductKeyLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ProductKeyLinkLabel_LinkClicked);
            // 
            // SummaryForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.ClientSize = new System.Drawing.Size(782, 410);
            this.Controls.Add(this.ProductKeyLinkLabel);
            this.Controls.Add(this.AboutLinkLabel);
            this.Controls.Add(this.UploadsTabControl);
            this.Controls.Add(this.HelpLinkLabel);
            this.Controls.Add(this.UploadHistoryLinkLabel);
            this.Controls.Add(this.PausedLinkLabel);
            this.Controls.Add(this.NewUploadLinkLabel);
            this.Font = new System.Drawing.Font("Verdana", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.MinimumSize = new System.Drawing.Size(790, 450);
            this.Name = "SummaryForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Blade Transfer Services Client";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SummaryForm_FormClosing);
            this.Load += new System.EventHandler(this.SummaryForm_Load);
            this.UploadsTabControl.ResumeLayout(false);
            this.CurrentTabPage.ResumeLayout(false);
            this.PausedTabPage.ResumeLayout(false);
            this.HistoryTabPage.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
