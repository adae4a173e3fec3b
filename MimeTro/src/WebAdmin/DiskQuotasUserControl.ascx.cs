/*
 * Code-behind for a user control whose Page_Load does nothing.
 */
using System;

using MimeTro;

namespace MimeTro.WebAdmin
{
    public partial class DiskQuotasUserControl : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
