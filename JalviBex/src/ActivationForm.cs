/*
 * Shows a modal product-key dialog whose wording depends on BrivoLix.CurrentLicenseState, which it
 * reads once when the form loads. The user can type a key and press Update Key.
 * BrivoLix.CanRegister checks the key, and on success BrivoLix.Activate is called and the dialog
 * closes with OK. Continue Trial also closes with OK. The Close button, Escape and the window's
 * own close all end with Abort, so the caller can tell a dismissal from acceptance. The link
 * labels hand addresses to Process.Start.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Diagnostics;
using System.Drawing;

namespace JalviBex
{
	/// <summary>
	/// Summary description for ActivationForm.
	/// </summary>
	public class ActivationForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button CancelDialogButton;
		/// <summary>
		/// Hidden by ActivationForm_Load except during an unexpired trial. Its Click is wired to
		/// OKButton_Click, so it returns OK without any key.
		/// </summary>
		private System.Windows.Forms.Button TrialButton;
		private System.Windows.Forms.Label InfoLabel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox SerialNumberTextBox;
		private System.Windows.Forms.LinkLabel BuyNowLinkLabel;
		private System.Windows.Forms.LinkLabel BuyEnterpriseLinkLabel;
		private System.Windows.Forms.Button RegisterLicenseButton;
		private System.Windows.Forms.LinkLabel LicensingOptionsLinkLabel;
		private System.Windows.Forms.Label ThankYouLabel;

	
		public ActivationForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}


		private void ActivationForm_Load(object sender, System.EventArgs e)
		{
			try
			{
				// Start from licensed-looking defaults: the title, the current key and an empty
				// InfoLabel. Each evaluation case below overrides the title, clears the key box
				// and replaces the thank-you text. A state with no case keeps these defaults and
				// leaves InfoLabel empty.
				TrialButton.Visible = false;
				
				SerialNumberTextBox.Text = BrivoLix.ProductKey;
				this.Text = "Change Product Key";
				InfoLabel.Text = "";
				switch (BrivoLix.CurrentLicenseState)
				{
					case BrivoLix.LicenseState.Enterprise:
						InfoLabel.Text += "This copy is currently registered with an Enterprise License.\nIf you have a new product key please enter it here and click “Update Key”.";
						break;
					case BrivoLix.LicenseState.Site:
						InfoLabel.Text += "This copy is currently registered with a Site License.\nIf you have a new product key please enter it here and click “Update Key”.";
						break;
					case BrivoLix.LicenseState.Standard:
						InfoLabel.Text += "This copy is currently registered with a Standard License.\nIf you have a new product key please enter it here and click “Update Key”.";
						break;
					case BrivoLix.LicenseState.Invalid:
					case BrivoLix.LicenseState.Unchecked:
						this.Text = "Evaluation Expired";
						ThankYouLabel.Text = "Thank you for taking your time to evaluate Blade Transfer Services!";
						SerialNumberTextBox.Text = "";
						InfoLabel.Text += "This evaluation version has now expired.\nTo use Blade Transfer Services, buy a Standard, Enterprise, or Corporate Site License. Click the Licensing Options link to see which license is right for you.\nIf you already have a product key please enter it here and click “Update Key”.";
						break;
					case BrivoLix.LicenseState.TrialExpired:
						this.Text = "Evaluation Expired";
						SerialNumberTextBox.Text = "";
						ThankYouLabel.Text = "Thank you for taking your time to evaluate Blade Transfer Services!";
						InfoLabel.Text += "This evaluation version has now expired.\nTo use Blade Transfer Services, buy a Standard, Enterprise, or Corporate Site License. Click the Licensing Options link to see which license is right for you.\nIf you already have a product key please enter it here and click “Update Key”.";
						break;
					case BrivoLix.LicenseState.TrialNotExpired:
						TrialButton.Visible = true;
						SerialNumberTextBox.Text = "";
						this.Text = "Evaluation Notice";
						ThankYouLabel.Text = "Thank you for evaluating Blade Transfer Services!";
						// DaysLeft is inserted as is, so a value of 5 gives the sentence "expires
						// in 5 days."
						InfoLabel.Text += "This evaluation version expires in "  + BrivoLix.DaysLeft.ToString() + " days.\n\nTo use Blade Transfer Services beyond the trial period, buy a Standard, Enterprise, or Corporate Site License. Click the Licensing Options link to see which license is right for you.\n\nIf you already have a product key please enter it here and click “Update Key”.";
						break;
				}

			}
			catch
			{
				// Any exception from the block above falls back to the expired wording. Fields
				// already set before the failure, such as the key box, keep their values.
				this.Text = "Evaluation Expired";
				ThankYouLabel.Text = "Thank you for taking your time to evaluate Blade Transfer Services!";
				InfoLabel.Text += "This evaluation version has now expired.\nTo use Blade Transfer Services, you should now buy a Standard, Enterprise, or Corporate Site License. Click the Licensing Options link to see which license is right for you.\nIf you have a new product key please enter it here and click “Update Key”.";
			}
		}

		private void CancelDialogButton_Click(object sender, System.EventArgs e)
		{
			try 
			{
				// The designer gives this button DialogResult.Cancel, and because CancelButton
				// points here, Escape also clicks it. Setting Abort here replaces Cancel, so the
				// caller receives Abort.
				this.DialogResult = DialogResult.Abort;
			}
			catch(Exception ex)
			{
			   new ErrorDialog(ex).ShowDialog();
			}
		}

		/// <summary>
		/// TrialButton uses this handler, so accepting the trial closes the dialog with OK, the
		/// same result a successful registration gives.
		/// </summary>
		private void OKButton_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}

		private void BuyNowLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Hands the address to Process.Start; the dialog stays open and its result is
			// unchanged.
			System.Diagnostics.Process.Start(@"https://license.ntitles.net/purchase.asp?dlic=YOUR_PRODUCT_ID");
		}

		private void RegisterLicenseButton_Click(object sender, System.EventArgs e)
		{
			string sErrMessage;
			// CanRegister checks the typed key and fills sErrMessage when it refuses. Activate
			// runs only on acceptance, and a rejected key leaves the dialog open for another try.
			if(BrivoLix.CanRegister(SerialNumberTextBox.Text, out sErrMessage))
			{
				BrivoLix.Activate(SerialNumberTextBox.Text);
				UIFunctions.ShowMessage("Thank you for registering Blade Transfer Services!");

				// Setting DialogResult on a modal form closes it, so this comes after Activate and
				// the message.
				this.DialogResult = DialogResult.OK;
			}
			else
			{
				UIFunctions.ShowMessage(sErrMessage);
			}
		}

		private void ActivationForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// A close started from the window itself reports Abort, like the Close button. Other
			// close reasons leave DialogResult as it was.
			if(e.CloseReason == CloseReason.UserClosing)
			{
				this.DialogResult = DialogResult.Abort;
			}
		}

		private void BuyEnterpriseLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start(@"http://www.product-site.example/MimeTros.aspx");
		}

		private void LicensingOptionsLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Opens the same address as BuyEnterpriseLinkLabel_LinkClicked.
			System.Diagnostics.Process.Start(@"http://www.product-site.example/MimeTros.aspx");
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only a disposing call releases components, which holds designer-created components.
			// base.Dispose then releases the form and its controls.
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActivationForm));
			this.CancelDialogButton = new System.Windows.Forms.Button();
			this.TrialButton = new System.Windows.Forms.Button();
			this.InfoLabel = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.SerialNumberTextBox = new System.Windows.Forms.TextBox();
			this.BuyNowLinkLabel = new System.Windows.Forms.LinkLabel();
			this.BuyEnterpriseLinkLabel = new System.Windows.Forms.LinkLabel();
			this.RegisterLicenseButton = new System.Windows.Forms.Button();
			this.LicensingOptionsLinkLabel = new System.Windows.Forms.LinkLabel();
			this.ThankYouLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// CancelDialogButton
			// 
			this.CancelDialogButton.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.CancelDialogButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(191)), ((System.Byte)(219)), ((System.Byte)(255)));
			this.CancelDialogButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelDialogButton.Location = new System.Drawing.Point(456, 196);
			this.CancelDialogButton.Name = "CancelDialogButton";
			this.CancelDialogButton.Size = new System.Drawing.Size(141, 27);
			this.CancelDialogButton.TabIndex = 4;
			this.CancelDialogButton.Text = "Close";
			this.CancelDialogButton.UseVisualStyleBackColor = false;
			this.CancelDialogButton.Click += new System.EventHandler(this.CancelDialogButton_Click);
			// 
			// TrialButton
			// 
			this.TrialButton.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.TrialButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(191)), ((System.Byte)(219)), ((System.Byte)(255)));
			this.TrialButton.Location = new System.Drawing.Point(166, 196);
			this.TrialButton.Name = "TrialButton";
			this.TrialButton.Size = new System.Drawing.Size(141, 27);
			this.TrialButton.TabIndex = 3;
			this.TrialButton.Text = "Continue Trial";
			this.TrialButton.UseVisualStyleBackColor = false;
			this.TrialButton.Click += new System.EventHandler(this.OKButton_Click);
			// 
			// InfoLabel
			// 
			this.InfoLabel.Location = new System.Drawing.Point(12, 37);
			this.InfoLabel.Name = "InfoLabel";
			this.InfoLabel.Size = new System.Drawing.Size(583, 108);
			this.InfoLabel.TabIndex = 11;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Verdana", 7.8F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(12, 158);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(111, 27);
			this.label1.TabIndex = 12;
			this.label1.Text = "Product Key";
			// 
			// SerialNumberTextBox
			// 
			this.SerialNumberTextBox.Location = new System.Drawing.Point(144, 158);
			this.SerialNumberTextBox.Name = "SerialNumberTextBox";
			this.SerialNumberTextBox.Size = new System.Drawing.Size(451, 23);
			this.SerialNumberTextBox.TabIndex = 0;
			// 
			// BuyNowLinkLabel
			// 
			this.BuyNowLinkLabel.AutoSize = true;
			this.BuyNowLinkLabel.Location = new System.Drawing.Point(12, 233);
			this.BuyNowLinkLabel.Name = "BuyNowLinkLabel";
			this.BuyNowLinkLabel.Size = new System.Drawing.Size(193, 17);
			this.BuyNowLinkLabel.TabIndex = 16;
			this.BuyNowLinkLabel.TabStop = true;
			this.BuyNowLinkLabel.Text = "Buy Standard Edition Now";
			this.BuyNowLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.BuyNowLinkLabel_LinkClicked);
			// 
			// BuyEnterpriseLinkLabel
			// 
			this.BuyEnterpriseLinkLabel.AutoSize = true;
			this.BuyEnterpriseLinkLabel.Location = new System.Drawing.Point(12, 260);
			this.BuyEnterpriseLinkLabel.Name = "BuyEnterpriseLinkLabel";
			this.BuyEnterpriseLinkLabel.Size = new System.Drawing.Size(200, 17);
			this.BuyEnterpriseLinkLabel.TabIndex = 18;
			this.BuyEnterpriseLinkLabel.TabStop = true;
			this.BuyEnterpriseLinkLabel.Text = "Buy Enterprise Edition Now";
			this.BuyEnterpriseLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.BuyEnterpriseLinkLabel_LinkClicked);
			// 
			// RegisterLicenseButton
			// 
			this.RegisterLicenseButton.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.RegisterLicenseButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(191)), ((System.Byte)(219)), ((System.Byte)(255)));
			this.RegisterLicenseButton.Location = new System.Drawing.Point(311, 196);
			this.RegisterLicenseButton.Name = "RegisterLicenseButton";
			this.RegisterLicenseButton.Size = new System.Drawing.Size(141, 27);
			this.RegisterLicenseButton.TabIndex = 19;
			this.RegisterLicenseButton.Text = "Update Key";
			this.RegisterLicenseButton.UseVisualStyleBackColor = false;
			this.RegisterLicenseButton.Click += new System.EventHandler(this.RegisterLicenseButton_Click);
			// 
			// LicensingOptionsLinkLabel
			// 
			this.LicensingOptionsLinkLabel.AutoSize = true;
			this.LicensingOptionsLinkLabel.Location = new System.Drawing.Point(12, 287);
			this.LicensingOptionsLinkLabel.Name = "LicensingOptionsLinkLabel";
			this.LicensingOptionsLinkLabel.Size = new System.Drawing.Size(132, 17);
			this.LicensingOptionsLinkLabel.TabIndex = 20;
			this.LicensingOptionsLinkLabel.TabStop = true;
			this.LicensingOptionsLinkLabel.Text = "Licensing Options";
			this.LicensingOptionsLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LicensingOptionsLinkLabel_LinkClicked);
			// 
			// ThankYouLabel
			// 
			this.ThankYouLabel.Font = new System.Drawing.Font("Verdana", 7.8F, System.Drawing.FontStyle.Bold);
			this.ThankYouLabel.Location = new System.Drawing.Point(12, 9);
			this.ThankYouLabel.Name = "ThankYouLabel";
			this.ThankYouLabel.Size = new System.Drawing.Size(580, 27);
			this.ThankYouLabel.TabIndex = 21;
			this.ThankYouLabel.Text = "Thank you for using Blade Transfer Services!";
			// 
			// ActivationForm
			// 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(191)), ((System.Byte)(219)), ((System.Byte)(255)));
			this.CancelButton = this.CancelDialogButton;
			this.ClientSize = new System.Drawing.Size(615, 349);
			this.Controls.Add(this.ThankYouLabel);
			this.Controls.Add(this.LicensingOptionsLinkLabel);
			this.Controls.Add(this.RegisterLicenseButton);
			this.Controls.Add(this.BuyEnterpriseLinkLabel);
			this.Controls.Add(this.BuyNowLinkLabel);
			this.Controls.Add(this.SerialNumberTextBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.InfoLabel);
			this.Controls.Add(this.CancelDialogButton);
			this.Controls.Add(this.TrialButton);
			this.Font = new System.Drawing.Font("Verdana", 7.8F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimumSize = new System.Drawing.Size(623, 389);
			this.Name = "ActivationForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Please Register Blade Transfer Services";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ActivationForm_FormClosing);
			this.Load += new System.EventHandler(this.ActivationForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

	}
}
