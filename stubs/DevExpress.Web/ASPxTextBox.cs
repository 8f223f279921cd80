// Stand-in for DevExpress's ASPxTextBox, which no registry here serves: a plain ASP.NET text box showing its Text.
namespace DevExpress.Web.ASPxEditors
{
    /// <summary>
    /// Plain TextBox behaviour only, without DevExpress's client-side object model.
    /// </summary>
    public class ASPxTextBox : System.Web.UI.WebControls.TextBox
    {
    }
}
