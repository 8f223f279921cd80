public partial class LineNotifyCallback
{
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

    protected global::DevExpress.Web.ASPxEditors.ASPxTextBox ASPxTextBox1;

    protected global::DevExpress.Web.ASPxEditors.ASPxTextBox ASPxTextBox2;

    protected global::DevExpress.Web.ASPxEditors.ASPxTextBox ASPxTextBox3;

    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;

    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
