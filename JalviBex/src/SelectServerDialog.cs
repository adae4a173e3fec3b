/*
 * Modal dialog bound to the saved-server table. Choosing a row copies its Address into the text
 * box, which the caller reads, trimmed, through ServerAddress. Delete removes the selected address
 * through StateMachine.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace JalviBex
{
	/// <summary>
	/// Picks the server to transfer to: one of the saved addresses, or a new one typed in. A
	/// saved address can be deleted here.
	/// </summary>
	public class SelectServerDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListBox ServerListBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox ServerAddressTextBox;
		private System.Windows.Forms.Button DeleteServerButton;
		private System.Windows.Forms.Button OKButton;
		private System.Windows.Forms.Button CancelDialogButton;

		public SelectServerDialog()
		{
			InitializeComponent();
			// The bound rows arrive as DataRowView items, and DisplayMember makes the list show
			// their Address column.
			ServerListBox.DisplayMember = "Address";
			ServerListBox.DataSource = StateMachine.GetServerLocations().ServerAddresses;
			// Binding selects the first row; clearing it makes the dialog open with no row
			// highlighted.
			ServerListBox.ClearSelected();
		}

		public string ServerAddress
		{
			get { return ServerAddressTextBox.Text.Trim(); }
		}

		private void ServerListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (ServerListBox.SelectedItem != null)
				ServerAddressTextBox.Text = (string)((DataRowView)ServerListBox.SelectedItem)["Address"];
		}

		private void DeleteServerButton_Click(object sender, EventArgs e)
		{
			try
			{
				if (ServerListBox.SelectedItem == null)
					return;
				StateMachine.DeleteServer((string)((DataRowView)ServerListBox.SelectedItem)["Address"]);
				ServerAddressTextBox.Text = "";
			}
			catch (Exception ex)
			{
				// Failures are shown in an ErrorDialog, and the selection dialog stays open.
				new ErrorDialog(ex).ShowDialog();
			}
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.ServerListBox = new System.Windows.Forms.ListBox();
			this.label2 = new System.Windows.Forms.Label();
			this.ServerAddressTextBox = new System.Windows.Forms.TextBox();
			this.DeleteServerButton = new System.Windows.Forms.Button();
			this.OKButton = new System.Windows.Forms.Button();
			this.CancelDialogButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 9);
			this.label1.Name = "label1";
			this.label1.TabIndex = 2;
			this.label1.Text = "Saved servers";
			// 
			// ServerListBox
			// 
			this.ServerListBox.Location = new System.Drawing.Point(12, 29);
			this.ServerListBox.Name = "ServerListBox";
			this.ServerListBox.Size = new System.Drawing.Size(380, 120);
			this.ServerListBox.TabIndex = 3;
			this.ServerListBox.SelectedIndexChanged += new System.EventHandler(this.ServerListBox_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 160);
			this.label2.Name = "label2";
			this.label2.TabIndex = 1;
			this.label2.Text = "Server address";
			// 
			// ServerAddressTextBox
			// 
			this.ServerAddressTextBox.Location = new System.Drawing.Point(12, 180);
			this.ServerAddressTextBox.Name = "ServerAddressTextBox";
			this.ServerAddressTextBox.Size = new System.Drawing.Size(380, 23);
			this.ServerAddressTextBox.TabIndex = 0;
			// 
			// DeleteServerButton
			// 
			this.DeleteServerButton.Location = new System.Drawing.Point(400, 29);
			this.DeleteServerButton.Name = "DeleteServerButton";
			this.DeleteServerButton.Size = new System.Drawing.Size(100, 27);
			this.DeleteServerButton.TabIndex = 4;
			this.DeleteServerButton.Text = "&Delete";
			this.DeleteServerButton.Click += new System.EventHandler(this.DeleteServerButton_Click);
			// 
			// OKButton
			// 
			this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OKButton.Location = new System.Drawing.Point(292, 215);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(100, 27);
			this.OKButton.TabIndex = 5;
			this.OKButton.Text = "&OK";
			// 
			// CancelDialogButton
			// 
			this.CancelDialogButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelDialogButton.Location = new System.Drawing.Point(400, 215);
			this.CancelDialogButton.Name = "CancelDialogButton";
			this.CancelDialogButton.Size = new System.Drawing.Size(100, 27);
			this.CancelDialogButton.TabIndex = 6;
			this.CancelDialogButton.Text = "&Cancel";
			// 
			// SelectServerDialog
			// 
			this.AcceptButton = this.OKButton;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
			this.CancelButton = this.CancelDialogButton;
			this.ClientSize = new System.Drawing.Size(512, 254);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.ServerListBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.ServerAddressTextBox);
			this.Controls.Add(this.DeleteServerButton);
			this.Controls.Add(this.OKButton);
			this.Controls.Add(this.CancelDialogButton);
			this.Font = new System.Drawing.Font("Verdana", 7.8F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectServerDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Select Server";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
