using System;

namespace MimeTro.WebAdmin
{
    /// <summary>
    /// The administration page: hosts the e-mail notification and product key controls and loads
    /// their settings on the first request.
    /// </summary>
    public partial class Default : System.Web.UI.Page
    {
        protected EmailNotificationsUserControl EmailNotificationsUserControl1;

        protected ChangeProductKeyUserControl ChangeProductKeyUserControl1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                EmailNotificationsUserControl1.LoadSettings();
                ChangeProductKeyUserControl1.LoadSettings();
            }
        }
    }
}
