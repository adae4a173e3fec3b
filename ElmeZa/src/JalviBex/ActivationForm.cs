/*
 * Licensing dialog that shows the current license state from BrivoLix and lets the user enter and
 * register a product key. On Load, UpdateUI reads BrivoLix.ProductKey and
 * BrivoLix.CurrentLicenseState and writes the matching text. The Update Key button checks the
 * typed key with BrivoLix.CanRegister, stores it with BrivoLix.Activate and then redraws the text.
 * Link labels open web pages, and a close started by the user reports Abort as the dialog result.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;



namespace JalviBex
{
	/// <summary>
	/// Licensing dialog. All license data comes from BrivoLix, which keeps its state in static
	/// fields.
	/// </summary>
	public class ActivationForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button CancelDialogButton;
		/// <summary>
		/// Its text is rebuilt from empty on every UpdateUI call.
		/// </summary>
		private System.Windows.Forms.Label InfoLabel;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Shows the key from BrivoLix.ProductKey, and holds the key that the Update Key button
		/// registers.
		/// </summary>
		private System.Windows.Forms.TextBox SerialNumberTextBox;
		private System.Windows.Forms.LinkLabel BuyNowLinkLabel;
		private System.Windows.Forms.LinkLabel BuyEnterpriseLinkLabel;
		private System.Windows.Forms.Button RegisterLicenseButton;
		private System.Windows.Forms.LinkLabel LicensingOptionsLinkLabel;
		private System.Windows.Forms.Label ThankYouLabel;
		private System.Windows.Forms.Label CopyRightLabel;

		public ActivationForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Builds, places and wires the controls but leaves InfoLabel empty, because Load fills the
		/// text through UpdateUI; CancelButton makes Esc act like the Close button.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActivationForm));
			this.CancelDialogButton = new System.Windows.Forms.Button();
			this.InfoLabel = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.SerialNumberTextBox = new System.Windows.Forms.TextBox();
			this.BuyNowLinkLabel = new System.Windows.Forms.LinkLabel();
			this.BuyEnterpriseLinkLabel = new System.Windows.Forms.LinkLabel();
			this.RegisterLicenseButton = new System.Windows.Forms.Button();
			this.LicensingOptionsLinkLabel = new System.Windows.Forms.LinkLabel();
			this.ThankYouLabel = new System.Windows.Forms.Label();
			this.CopyRightLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// CancelDialogButton
			// 
			this.CancelDialogButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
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
			this.RegisterLicenseButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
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
			this.ThankYouLabel.Text = "Thank you for using Veltrax Transfer Services!";
			// 
			// CopyRightLabel
			// 
			this.CopyRightLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.CopyRightLabel.ForeColor = System.Drawing.Color.Navy;
			this.CopyRightLabel.Location = new System.Drawing.Point(0, 314);
			this.CopyRightLabel.Name = "CopyRightLabel";
			this.CopyRightLabel.Size = new System.Drawing.Size(617, 37);
			this.CopyRightLabel.TabIndex = 22;
			this.CopyRightLabel.Text = "Veltrax Transfer Services v 1.2 Licensing.\r\nCopyright © 2007 Veltrax Ltd. All rights r" +
				"eserved.";
			this.CopyRightLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// ActivationForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(191)), ((System.Byte)(219)), ((System.Byte)(255)));
			this.CancelButton = this.CancelDialogButton;
			this.ClientSize = new System.Drawing.Size(615, 349);
			this.Controls.Add(this.CopyRightLabel);
			this.Controls.Add(this.ThankYouLabel);
			this.Controls.Add(this.LicensingOptionsLinkLabel);
			this.Controls.Add(this.RegisterLicenseButton);
			this.Controls.Add(this.BuyEnterpriseLinkLabel);
			this.Controls.Add(this.BuyNowLinkLabel);
			this.Controls.Add(this.SerialNumberTextBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.InfoLabel);
			this.Controls.Add(this.CancelDialogButton);
			this.Font = new System.Drawing.Font("Verdana", 7.8F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimumSize = new System.Drawing.Size(623, 389);
			this.Name = "ActivationForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Veltrax Transfer Services Licensing";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ActivationForm_FormClosing);
			this.Load += new System.EventHandler(this.ActivationForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Rebuilds the dialog text from scratch. InfoLabel is cleared first so the += appends
		/// below start from empty. The text box gets ProductKey before the switch, and the trial
		/// and invalid cases blank it again. Reading CurrentLicenseState runs BrivoLix.CheckLicense
		/// while the state is still Unchecked, so the first call can trigger a full license check.
		/// </summary>
		private void UpdateUI()
		{
			try
			{
				InfoLabel.Text = "";
				SerialNumberTextBox.Text=BrivoLix.ProductKey;

				switch (BrivoLix.CurrentLicenseState)
				{
					case BrivoLix.LicenseState.Enterprise:
						InfoLabel.Text+="This copy is currently registered with an Enterprise License."
							+"\nYou are entitled to install Veltrax Transfer Services Client on up to 50 client computers and Veltrax Transfer Services Server on up to 5 server computers."
							+"\n\nIf you have a new product key please enter it here and click “Update Key”.";
						break;

					case BrivoLix.LicenseState.Site:
						InfoLabel.Text+="This copy is currently registered with a Site License."
							+"\n\nYou are entitled to install Veltrax Transfer Services on the number of computers stated in your site license agreement."
							+"\n\nIf you have a new product key please enter it here and click “Update Key”.";							
						break;

					case BrivoLix.LicenseState.Standard:
						InfoLabel.Text+="This copy is currently registered with a Standard License."
							+"\n\nYou are entitled to install Veltrax Transfer Services Client on up to 3 client computers and Veltrax Transfer Services Server on 1 server computer."
							+"\n\nIf you have a new product key please enter it here and click “Update Key”.";
						break;

					// Invalid and Unchecked show the same expired-evaluation text as TrialExpired
					// below.
					case BrivoLix.LicenseState.Invalid:
					case BrivoLix.LicenseState.Unchecked:
						ThankYouLabel.Text="Thank you for taking your time to evaluate Veltrax Transfer Services!";
						SerialNumberTextBox.Text="";
						InfoLabel.Text+="This evaluation version has now expired.\n"
							+"To use Veltrax Transfer Services, buy a Standard, Enterprise, or Corporate Site License." +
							" Click the Licensing Options link to see which license is right for you."
							+"\nIf you already have a product key please enter it here and click “Update Key”.";
						break;


					case BrivoLix.LicenseState.TrialExpired:
						SerialNumberTextBox.Text="";
						ThankYouLabel.Text="Thank you for taking your time to evaluate Veltrax Transfer Services!";			
						InfoLabel.Text+="This evaluation version has now expired.\n"
							+"To use Veltrax Transfer Services, buy a Standard, Enterprise, or Corporate Site License." +
							" Click the Licensing Options link to see which license is right for you."
							+"\nIf you already have a product key please enter it here and click “Update Key”.";
						break;

					case BrivoLix.LicenseState.TrialNotExpired:
						SerialNumberTextBox.Text="";
						ThankYouLabel.Text="Thank you for evaluating Veltrax Transfer Services!";
						// DaysLeft is the count that CheckLicense stored when it last found an
						// unexpired trial.
						InfoLabel.Text+="This evaluation version expires in "
							+ BrivoLix.DaysLeft + " days." 
							+"\n\nTo use Veltrax Transfer Services beyond the trial period, buy a Standard, Enterprise, or Corporate Site License. Click the Licensing Options link to see which license is right for you."
							+"\n\nIf you already have a product key please enter it here and click “Update Key”.";
						break;
				}

			}
			catch
			{
				// Any exception while reading the license shows the expired-evaluation text; the
				// text box keeps whatever it held when the exception was thrown.
				ThankYouLabel.Text="Thank you for taking your time to evaluate Veltrax Transfer Services!";			
				InfoLabel.Text+="This evaluation version has now expired.\n"
					+"To use Veltrax Transfer Services, you should now buy a Standard, Enterprise, or Corporate Site License." +
					" Click the Licensing Options link to see which license is right for you."
					+"\nIf you have a new product key please enter it here and click “Update Key”.";
			}

		}

		private void ActivationForm_Load(object sender, System.EventArgs e)
		{
			// Filling the text on Load runs the first license check as the form appears.
			UpdateUI();
		}

		private void CancelDialogButton_Click(object sender, System.EventArgs e)
		{
			//Control Flow for closing this form
			this.Close();
		}

		private void OKButton_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult closes a form shown with ShowDialog.
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Opens the purchase address with the system's default handler for it.
		/// </summary>
		private void BuyNowLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Process.Start("https://license.ntitles.net/purchase.asp?dlic=YOUR_PRODUCT_ID");
		}

		/// <summary>
		/// Only a key that CanRegister accepts is written. Activate stores it in the machine
		/// registry and runs CheckLicense, and CheckLicense runs once more before UpdateUI redraws
		/// the text from the new state. On rejection, Error holds the fixed invalid-key message
		/// from CanRegister and the dialog stays open.
		/// </summary>
		private void RegisterLicenseButton_Click(object sender, System.EventArgs e)
		{
			string Error;
			if (BrivoLix.CanRegister(SerialNumberTextBox.Text,out Error))
			{
				BrivoLix.Activate(SerialNumberTextBox.Text);
				UIFunctions.ShowMessage("Thank you for registering Veltrax Transfer Services!");
				BrivoLix.CheckLicense();
				UpdateUI();
			}
			else
			{
				UIFunctions.ShowMessage(Error);
				return;
			}

		}

		/// <summary>
		/// A close the user starts sets the result to Abort, replacing any result set earlier;
		/// closes for other reasons, such as Windows shutting down, keep their result.
		/// </summary>
		private void ActivationForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.UserClosing)
			{
				DialogResult = DialogResult.Abort;
			}
		}

		/// <summary>
		/// This link and Licensing Options open the same page.
		/// </summary>
		private void BuyEnterpriseLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Process.Start("http://www.veltrax.example/VeltraxTransferServices.aspx");
		}

		private void LicensingOptionsLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Process.Start(@"http://www.veltrax.example/VeltraxTransferServices.aspx");		
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	}
}
