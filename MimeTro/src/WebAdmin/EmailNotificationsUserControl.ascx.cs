/*
 * Admin control for upload notification emails. LoadSettings shows the stored
 * NotificationEmailAddress and NotificationSMTPServer values and ticks the checkbox when an
 * address is stored; when enterprise features are off it disables every input instead. The save
 * handler writes both values back, storing an empty address when the box is unchecked, which is
 * what turns notifications off for Notifier.
 */
using System;

using MimeTro;

namespace MimeTro.WebAdmin
{
    public partial class EmailNotificationsUserControl : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        public void LoadSettings()
        {
            // With enterprise features off, the method returns before reading any stored value, so
            // the boxes keep whatever text they already had.
            if (!BrivoLix.EnterpriseFeaturesEnabled)
            {
                this.NotifyCheckBox.Enabled = false;
                this.NotificationEMailAddressTextBox.Enabled = false;
                this.SMTPServerTextBox.Enabled = false;
                this.SaveEmailNotificationButton.Enabled = false;
                this.FeedbackLabel.Text = "Enterprise features are disabled.";
                this.FeedbackLabel.Visible = true;
                return;
            }

            string emailAddy = ZenbeTro.GetValue("NotificationEmailAddress");
            string smtpServer = ZenbeTro.GetValue("NotificationSMTPServer");

            if (emailAddy != "" && emailAddy != null)
            {
                NotifyCheckBox.Checked = true;
            }

            NotificationEMailAddressTextBox.Text = emailAddy;
            SMTPServerTextBox.Text = smtpServer;
        }

        protected void SaveEmailNotificationButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (Page.IsValid)
                {
                    string emailAddy = NotificationEMailAddressTextBox.Text;
                    // An unchecked box stores an empty address, the value Notifier treats as off.
                    // The SMTP server text is saved either way.
                    if (!NotifyCheckBox.Checked)
                    {
                        emailAddy = "";
                    }

                    ZenbeTro.SetValue("NotificationEmailAddress", emailAddy);
                    ZenbeTro.SetValue("NotificationSMTPServer", SMTPServerTextBox.Text);

                    FeedbackLabel.Text = "Save successfull.";
                    FeedbackLabel.Visible = true;
                    // Reloading shows the values as stored.
                    LoadSettings();
                }
            }
            catch
            {
                FeedbackLabel.Text = "Error: Could not save settings. Please ensure you have permissions to change settings for Kestrel Transfer Services.";
                FeedbackLabel.Visible = true;
                // Reloading after an error shows the stored values again in place of what was
                // typed.
                LoadSettings();
            }
        }

        /// <summary>
        /// Makes the address required only while notifications are ticked. When the box is
        /// unchecked, IsValid keeps its default of true.
        /// </summary>
        protected void CustomValidator1_ServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
        {
            if (NotifyCheckBox.Checked)
            {
                if (args.Value == "" || args.Value == null)
                {
                    args.IsValid = false;
                }
            }
        }
    }
}
