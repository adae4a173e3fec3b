/*
 * Modal dialog built from one exception. The label shows its message, and a read-only scrolling
 * box shows its full ToString text, which includes the type, the stack trace and any inner
 * exceptions.
 */
using System;
using System.Windows.Forms;

namespace JalviBex
{
	/// <summary>
	/// Shows an error's message, with its full details below for support.
	/// </summary>
	public class ErrorDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label MessageLabel;
		private System.Windows.Forms.TextBox DetailsTextBox;
		private System.Windows.Forms.Button OKButton;

		public ErrorDialog(Exception ex)
		{
			InitializeComponent();
			MessageLabel.Text = "An error has occurred: " + ex.Message;
			DetailsTextBox.Text = ex.ToString();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.MessageLabel = new System.Windows.Forms.Label();
			this.DetailsTextBox = new System.Windows.Forms.TextBox();
			this.OKButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// MessageLabel
			// 
			this.MessageLabel.Location = new System.Drawing.Point(12, 9);
			this.MessageLabel.Name = "MessageLabel";
			this.MessageLabel.Size = new System.Drawing.Size(496, 50);
			this.MessageLabel.TabIndex = 0;
			// 
			// DetailsTextBox
			// 
			this.DetailsTextBox.Location = new System.Drawing.Point(12, 62);
			this.DetailsTextBox.Multiline = true;
			this.DetailsTextBox.Name = "DetailsTextBox";
			this.DetailsTextBox.ReadOnly = true;
			this.DetailsTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.DetailsTextBox.Size = new System.Drawing.Size(496, 150);
			this.DetailsTextBox.TabIndex = 1;
			// 
			// OKButton
			// 
			this.OKButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
			this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OKButton.Location = new System.Drawing.Point(408, 222);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(100, 27);
			this.OKButton.TabIndex = 2;
			this.OKButton.Text = "&OK";
			this.OKButton.UseVisualStyleBackColor = false;
			// 
			// ErrorDialog
			// 
			this.AcceptButton = this.OKButton;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
			this.CancelButton = this.OKButton;
			this.ClientSize = new System.Drawing.Size(520, 260);
			this.Controls.Add(this.MessageLabel);
			this.Controls.Add(this.DetailsTextBox);
			this.Controls.Add(this.OKButton);
			this.Font = new System.Drawing.Font("Verdana", 7.8F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ErrorDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Blade Transfer Services Client - Error";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
