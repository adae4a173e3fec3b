namespace MimeTro.Drop
{
    /// <summary>
    /// One folder of the drop page; its link opens the folder, read by the page from
    /// __EVENTTARGET.
    /// </summary>
    public partial class DropFolderUserControl : System.Web.UI.UserControl
    {
        protected global::System.Web.UI.WebControls.LinkButton FolderNameLinkButton;

        public string FolderName
        {
            get { return FolderNameLinkButton.Text; }
            set { FolderNameLinkButton.Text = value; }
        }
    }
}
