/*
 * Modal dialog that collects a user name, password and domain. The caller sets ServerAddress to
 * label the prompt and reads Credentials, and the OK and Cancel buttons set the dialog result.
 */
using System;
using System.Net;
using System.Windows.Forms;

namespace JalviBex
{
	/// <summary>
	/// Takes the user name, password and domain the server asks for.
	/// </summary>
	public class AuthenticateDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label ServerLabel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox UserNameTextBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox PasswordTextBox;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox DomainTextBox;
		private System.Windows.Forms.Button OKButton;
		private System.Windows.Forms.Button CancelDialogButton;

		public AuthenticateDialog()
		{
			InitializeComponent();
		}

		public string ServerAddress
		{
			set { ServerLabel.Text = "Credentials for " + value; }
		}

		/// <summary>
		/// Each read builds a new NetworkCredential from the boxes' current text, so empty boxes
		/// give empty strings.
		/// </summary>
		public NetworkCredential Credentials
		{
			get { return new NetworkCredential(UserNameTextBox.Text, PasswordTextBox.Text, DomainTextBox.Text); }
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.ServerLabel = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.UserNameTextBox = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.PasswordTextBox = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.DomainTextBox = new System.Windows.Forms.TextBox();
			this.OKButton = new System.Windows.Forms.Button();
			this.CancelDialogButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// ServerLabel
			// 
			this.ServerLabel.Location = new System.Drawing.Point(12, 9);
			this.ServerLabel.Name = "ServerLabel";
			this.ServerLabel.Size = new System.Drawing.Size(380, 20);
			this.ServerLabel.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 42);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(90, 20);
			this.label1.TabIndex = 1;
			this.label1.Text = "User name";
			// 
			// UserNameTextBox
			// 
			this.UserNameTextBox.Location = new System.Drawing.Point(110, 40);
			this.UserNameTextBox.Name = "UserNameTextBox";
			this.UserNameTextBox.Size = new System.Drawing.Size(282, 23);
			this.UserNameTextBox.TabIndex = 2;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(12, 74);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(90, 20);
			this.label2.TabIndex = 3;
			this.label2.Text = "Password";
			// 
			// PasswordTextBox
			// 
			this.PasswordTextBox.Location = new System.Drawing.Point(110, 72);
			this.PasswordTextBox.Name = "PasswordTextBox";
			this.PasswordTextBox.PasswordChar = '*';
			this.PasswordTextBox.Size = new System.Drawing.Size(282, 23);
			this.PasswordTextBox.TabIndex = 4;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(12, 106);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(90, 20);
			this.label3.TabIndex = 5;
			this.label3.Text = "Domain";
			// 
			// DomainTextBox
			// 
			this.DomainTextBox.Location = new System.Drawing.Point(110, 104);
			this.DomainTextBox.Name = "DomainTextBox";
			this.DomainTextBox.Size = new System.Drawing.Size(282, 23);
			this.DomainTextBox.TabIndex = 6;
			// 
			// OKButton
			// 
			this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OKButton.Location = new System.Drawing.Point(184, 140);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(100, 27);
			this.OKButton.TabIndex = 7;
			this.OKButton.Text = "&OK";
			// 
			// CancelDialogButton
			// 
			this.CancelDialogButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelDialogButton.Location = new System.Drawing.Point(292, 140);
			this.CancelDialogButton.Name = "CancelDialogButton";
			this.CancelDialogButton.Size = new System.Drawing.Size(100, 27);
			this.CancelDialogButton.TabIndex = 8;
			this.CancelDialogButton.Text = "&Cancel";
			// 
			// AuthenticateDialog
			// 
			this.AcceptButton = this.OKButton;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
			this.CancelButton = this.CancelDialogButton;
			this.ClientSize = new System.Drawing.Size(404, 179);
			this.Controls.Add(this.ServerLabel);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.UserNameTextBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.PasswordTextBox);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.DomainTextBox);
			this.Controls.Add(this.OKButton);
			this.Controls.Add(this.CancelDialogButton);
			this.Font = new System.Drawing.Font("Verdana", 7.8F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AuthenticateDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Server Authentication";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
