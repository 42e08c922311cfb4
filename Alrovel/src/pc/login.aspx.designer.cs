public partial class Login
{
    protected global::System.Web.UI.WebControls.Login Login2;
}
