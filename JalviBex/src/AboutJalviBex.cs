/*
 * Modal about box that fills its label at construction with the application's version. The one OK
 * button is both the accept and the cancel button, so Enter or Escape closes it.
 */
using System.Windows.Forms;

namespace JalviBex
{
	/// <summary>
	/// About box: the product, its version and copyright.
	/// </summary>
	public class AboutJalviBex : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label ProductLabel;
		private System.Windows.Forms.Button OKButton;

		public AboutJalviBex()
		{
			InitializeComponent();
			ProductLabel.Text = "Blade Transfer Services Client\nVersion " + Application.ProductVersion
				+ "\n\nCopyright © 2007. All rights reserved.";
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.ProductLabel = new System.Windows.Forms.Label();
			this.OKButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// ProductLabel
			// 
			this.ProductLabel.Location = new System.Drawing.Point(12, 12);
			this.ProductLabel.Name = "ProductLabel";
			this.ProductLabel.Size = new System.Drawing.Size(340, 80);
			this.ProductLabel.TabIndex = 0;
			// 
			// OKButton
			// 
			this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OKButton.Location = new System.Drawing.Point(252, 100);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(100, 27);
			this.OKButton.TabIndex = 1;
			this.OKButton.Text = "&OK";
			// 
			// AboutJalviBex
			// 
			this.AcceptButton = this.OKButton;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
			this.CancelButton = this.OKButton;
			this.ClientSize = new System.Drawing.Size(364, 139);
			this.Controls.Add(this.ProductLabel);
			this.Controls.Add(this.OKButton);
			this.Font = new System.Drawing.Font("Verdana", 7.8F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutJalviBex";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "About Blade Transfer Services Client";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
