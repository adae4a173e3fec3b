namespace MimeTro.Drop
{
    public partial class Default
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label HeadingLabel;

        protected global::System.Web.UI.WebControls.Panel FilesandFoldersPanel;
    }
}
