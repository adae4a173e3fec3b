namespace MimeTro.Drop
{
    /// <summary>
    /// The drop page's link to the parent folder; the page reads the click from __EVENTTARGET.
    /// </summary>
    public partial class UpFolderUserControl : System.Web.UI.UserControl
    {
        protected global::System.Web.UI.WebControls.LinkButton UpLinkButton;
    }
}
