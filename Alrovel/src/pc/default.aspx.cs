/*
 * Serves as the landing page. It turns off every level of response caching, sends unauthenticated
 * users to the login page, and otherwise picks a start page from the user's sub-profile and
 * redirects there. Page_Load resolves the start page, and Transfer maps it to a URL, storing the
 * chosen mode as ModeLast so that a LastSelected start page can resume it later.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Alrovel;


public partial class Default : System.Web.UI.Page {
    protected new ProfileCommon Profile {
        get {
            return (ProfileCommon)Context.Profile;
        }
    }
    protected new ASP.global_asax ApplicationInstance {
        get {
            return (ASP.global_asax)(Context.ApplicationInstance);
        }
    }

    private SubProfile _userSubProfile;

    protected void Page_Load(object sender, EventArgs e) {
        // The expiry is set in the past and storing is forbidden so that no browser or proxy
        // reuses this per-user redirect.
        Response.Cache.SetExpires(DateTime.UtcNow.AddDays(-1));
        Response.Cache.SetValidUntilExpires(false);
        Response.Cache.SetRevalidation(HttpCacheRevalidation.AllCaches);
        Response.Cache.SetCacheability(HttpCacheability.NoCache);
        Response.Cache.SetNoStore();

        if (!User.Identity.IsAuthenticated) {
            Response.Redirect("login.aspx");
            return;
        }
        _userSubProfile = SubProfileUtils.GetSubProfile(Profile, Request);
        Pages startpage = _userSubProfile.StartPage;

        // LastSelected means resume the last page used. ModeLast may itself be Unknown, which is
        // caught next.
        if (Pages.LastSelected == startpage) {
            startpage = _userSubProfile.ModeLast;
        }
        if (Pages.Unknown == startpage) {
            startpage = Pages.Translation;
        }
        Transfer(startpage);
    }

    private void Transfer(Pages targetMode) {
        switch (targetMode) {
            // Any value without its own case, such as LastSelected, goes to Translation.
            default:
            case Pages.Translation:
                // ModeLast is set before the redirect because Response.Redirect ends the request,
                // so code after it here does not run.
                _userSubProfile.ModeLast = Pages.Translation;
                Response.Redirect("observation.aspx");
                break;
            case Pages.Replay:
                _userSubProfile.ModeLast = Pages.Replay;
                Response.Redirect("Replay.aspx");
                break;
            case Pages.UserCommands:
                _userSubProfile.ModeLast = Pages.UserCommands;
                Response.Redirect("UserCommands.aspx");
                break;
            case Pages.Events:
                _userSubProfile.ModeLast = Pages.Events;
                Response.Redirect("EventList.aspx");
                break;
            // Setup leaves ModeLast unchanged, so LastSelected never resumes the settings page.
            case Pages.Setup:
                Response.Redirect("UserSettings.aspx");
                break;
        }
    }
}
