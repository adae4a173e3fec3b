namespace MimeTro.Drop
{
    /// <summary>
    /// One file of the drop page with its size; its name and its download link download it,
    /// read by the page from __EVENTTARGET.
    /// </summary>
    public partial class DropFileUserControl : System.Web.UI.UserControl
    {
        protected global::System.Web.UI.WebControls.LinkButton FileNameLinkButton;
        protected global::System.Web.UI.WebControls.Label FileSizeLabel;
        protected global::System.Web.UI.WebControls.LinkButton DownloadImageButton;

        public string FileName
        {
            get { return FileNameLinkButton.Text; }
            set { FileNameLinkButton.Text = value; }
        }

        public string FileSize
        {
            get { return FileSizeLabel.Text; }
            set { FileSizeLabel.Text = value; }
        }
    }
}
