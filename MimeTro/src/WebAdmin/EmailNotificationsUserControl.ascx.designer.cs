namespace MimeTro.WebAdmin
{
    public partial class EmailNotificationsUserControl
    {
        protected global::System.Web.UI.WebControls.CheckBox NotifyCheckBox;

        protected global::System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;

        protected global::System.Web.UI.WebControls.TextBox NotificationEMailAddressTextBox;

        protected global::System.Web.UI.WebControls.CustomValidator CustomValidator1;

        protected global::System.Web.UI.WebControls.TextBox SMTPServerTextBox;

        protected global::System.Web.UI.WebControls.Button SaveEmailNotificationButton;

        protected global::System.Web.UI.WebControls.Label FeedbackLabel;

        protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
    }
}
