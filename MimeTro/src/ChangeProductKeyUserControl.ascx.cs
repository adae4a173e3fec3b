/*
 * User control that shows the current license state and lets an administrator replace the product
 * key. LoadSettings fills the key box from the stored "ProductKey" value and picks the explanatory
 * text from BrivoLix.CurrentLicenseState. SaveButton_Click tests the typed key with
 * BrivoLix.CanRegister, then stores it and rechecks the license through BrivoLix.Activate, and
 * finally calls LoadSettings so the text matches the new state. Page_Load does nothing, so the key
 * and license text appear only once LoadSettings has been called.
 */
using System;

namespace MimeTro
{
	public partial class ChangeProductKeyUserControl : System.Web.UI.UserControl
	{
		protected void Page_Load(object sender, EventArgs e)
		{
		
		}

        public void LoadSettings()
        {
            FeedbackLabel.Visible = false;
            FeedbackLabel.Text = "";

            // The box shows only the raw stored value, not the embedded fallback key that
            // BrivoLix.ProductKey returns when nothing is stored, so it can be empty while the
            // license check still runs on the fallback key.
            ProductKeyTextBox.Text = ZenbeTro.GetValue("ProductKey");

            try
            {
                // Cleared first because the three registered cases append with +=, while the other
                // cases assign directly.
                LicenseTextDIV.InnerHtml = "";

                // Reading CurrentLicenseState runs BrivoLix.CheckLicense while the state is still
                // Unchecked. CheckLicense assigns a state on every path, including its catch, so
                // after this read the value is never Unchecked.
                switch (BrivoLix.CurrentLicenseState)
                {
                    // The three registered states differ only in the license name they show.
                    // ThankYouLabel is not touched in these cases, so it keeps whatever text it
                    // already had.
                    case BrivoLix.LicenseState.Enterprise:
                        LicenseTextDIV.InnerHtml += "This copy is currently registered with an Enterprise License.<br/>"
                        + "If you have a new product key please enter it here and click “Update Key”.";
                        break;

                    case BrivoLix.LicenseState.Site:
                        LicenseTextDIV.InnerHtml += "This copy is currently registered with a Site License.<br/>"
                        + "If you have a new product key please enter it here and click “Update Key”.";
                        break;

                    case BrivoLix.LicenseState.Standard:
                        LicenseTextDIV.InnerHtml += "This copy is currently registered with a Standard License.<br/>"
                        + "If you have a new product key please enter it here and click “Update Key”.";
                        break;

                    // These three are exactly the states for which BrivoLix.IsUnlicensed is true,
                    // and all of them get the expired-evaluation text.
                    case BrivoLix.LicenseState.TrialExpired:
                    case BrivoLix.LicenseState.Invalid:
                    case BrivoLix.LicenseState.Unchecked:
                        ThankYouLabel.Text = "Thank you for taking your time to evaluate Kestrel Transfer Services!<br/>";
                        LicenseTextDIV.InnerHtml = "This evaluation version has now expired.<br/>"
                        + "To use Kestrel Transfer Services, buy a Standard, Enterprise, or Corporate Site License. Click the "
                        +
                        "Licensing Options link to see which license is right for you.<br/>"
                        + "If you already have a product key please enter it here and click “Update Key”.";
                        break;

                    // DaysLeft is the value CheckLicense copied from the license manager when it
                    // set this state; for example, 12 gives "This evaluation version expires in 12
                    // days."
                    case BrivoLix.LicenseState.TrialNotExpired:
                        ThankYouLabel.Text = "Thank you for evaluating Kestrel Transfer Services!<br/>";
                        LicenseTextDIV.InnerHtml = "This evaluation version expires in "
                        + BrivoLix.DaysLeft.ToString()
                        + " days.<br/><br/>To use Kestrel Transfer Services beyond the trial period, buy a "
                        + "Standard, Enterprise, or Corporate Site License. Click the "
                        +
                        "<a target=_blank href='http://www.kestrel.example/TransferServices.aspx'>Licensing Options</a> link to see which license is right for you.<br/><br/>"
                        + "If you already have a product key please enter it here and click “Update Key”.";
                        break;
                }
            }
            catch
            {
                // Any exception thrown while reading the state or filling the controls falls back
                // to the expired-evaluation text. Here the thank-you text has no trailing <br/>.
                ThankYouLabel.Text = "Thank you for taking your time to evaluate Kestrel Transfer Services!";
                LicenseTextDIV.InnerHtml = "This evaluation version has now expired.<br/>"
                + "To use Kestrel Transfer Services, buy a Standard, Enterprise, or Corporate Site License. Click the "
                + "Licensing Options link to see which license is right for you.<br/>"
                + "If you already have a product key please enter it here and click “Update Key”.";
            }
        }

        /// <summary>
        /// Validation and activation are two separate license-manager runs. CanRegister tests the
        /// typed key without storing it, and only if it passes does Activate store the key and
        /// rerun CheckLicense, so a rejected key leaves the stored key and the license state
        /// unchanged.
        /// </summary>
        protected void SaveButton_Click(object sender, EventArgs e)
        {

            try
            {
                // Validate product key...
                string newKey = ProductKeyTextBox.Text;
                string errorMessage = "";
                // When the key fails, CanRegister replaces the license manager's message with its
                // own fixed invalid-key text, and the else branch shows that text.
                if (BrivoLix.CanRegister(newKey, out errorMessage))
                {
                    // Activate writes the key through ZenbeTro.SetValue and then calls
                    // CheckLicense, which updates BrivoLix's static state for every later reader
                    // in this process.
                    BrivoLix.Activate(newKey);
                    FeedbackLabel.Text = "Product key successfully updated.";
                    FeedbackLabel.Visible = true;
                    // Rebuilds the key box and license text for the state Activate has just
                    // computed.
                    LoadSettings();
                }
                else
                {
                    FeedbackLabel.Text = errorMessage;
                    FeedbackLabel.Visible = true;
                }
            }
            catch
            {

                // Any exception from validating, storing or reloading ends here, with one fixed
                // message.
                FeedbackLabel.Text = "Error: Could not save settings. Please ensure you have permissions to change the upload directory.";
                FeedbackLabel.Visible = true;
            }
        }
	}
}
