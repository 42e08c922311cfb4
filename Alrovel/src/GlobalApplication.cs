using System.Security.Principal;
using System.Web.Security;

/// <summary>
/// Global.asax inherits this class: Mono generates its own ASP.global_asax from Global.asax.
/// </summary>
public class GlobalApplication : ASP.global_asax
{
    /// <summary>
    /// The service password is kept in the session only, so a sign-in whose session has ended (the
    /// site restarted) is signed out here, and the page or handler sends the visitor to sign-in.
    /// </summary>
    protected void Application_PostAcquireRequestState(object sender, System.EventArgs e)
    {
        if (Context.Session != null && User.Identity.IsAuthenticated && Session["Password"] == null)
        {
            FormsAuthentication.SignOut();
            Context.User = new GenericPrincipal(new GenericIdentity(""), null);
        }
    }
}
