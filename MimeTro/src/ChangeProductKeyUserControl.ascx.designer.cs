namespace MimeTro
{
    public partial class ChangeProductKeyUserControl
    {
        protected global::System.Web.UI.WebControls.Label ThankYouLabel;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl LicenseTextDIV;

        protected global::System.Web.UI.WebControls.TextBox ProductKeyTextBox;

        protected global::System.Web.UI.WebControls.Button SaveButton;

        protected global::System.Web.UI.WebControls.Label FeedbackLabel;
    }
}
