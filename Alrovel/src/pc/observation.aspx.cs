/*
 * Serves the observation page to signed-in users. On a load it turns off browser caching, sends
 * anonymous users away, and loads the per-request sub-profile. It then refreshes that
 * sub-profile's video source list from the WCF service and writes the observation settings as XML
 * into the ObservationProfile hidden field. The read-only properties hand sub-profile values to
 * the markup. Logging out closes the service session, then abandons the session, signs out and
 * redirects.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Alrovel;
using System.ServiceModel;
using Alrovel.Service;
using System.Web.Security;

public partial class Observation : System.Web.UI.Page, IRequiresSessionState
{

    protected new ProfileCommon Profile
    {
        get { return (ProfileCommon)Context.Profile; }
    }

    protected new ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)(this.Context.ApplicationInstance);
        }
    }

    /// <summary>
    /// Assigned in Page_Load, and all the properties below read it, so they can only be used after
    /// Page_Load has set it.
    /// </summary>
    SubProfile _userSubProfile;


    #region Exposed to ASPX

    public string SelectedListName
    {
        get
        {
            return _userSubProfile.Observation.SelectedListName;
        }
    }

    public int PresetNumber
    {
        get { return _userSubProfile.Observation.TelemetryPresetNumber; }
    }

    public bool IsCameraTitleVisible
    {
        get { return _userSubProfile.IsCameraTitleVisible; }
    }

    /// <summary> Integer index into TelemetryModelist. </summary>
    public int TelemetryMode
    {
        get { return (int)_userSubProfile.Observation.TelemetryMode; }
    }
    #endregion

    #region Page

    protected void Page_Load(object sender, EventArgs e)
    {
        // no browsercache

        Response.Cache.SetExpires(DateTime.UtcNow.AddDays(-1));
        Response.Cache.SetValidUntilExpires(false);
        Response.Cache.SetRevalidation(HttpCacheRevalidation.AllCaches);
        Response.Cache.SetCacheability(HttpCacheability.NoCache);
        // Together these headers keep browsers and proxies from storing the page, so every visit
        // reaches the server again.
        Response.Cache.SetNoStore();

        // Response.Redirect(string) ends the response by throwing, so the rest of Page_Load does
        // not run for anonymous users.
        if (!User.Identity.IsAuthenticated)
        {
            // Avoids "double authentification" bug
            Response.Redirect("../../");
        }

        // Event wiring is not kept between requests, so the handler is attached on every load,
        // postbacks included, before the control raises Logout.
        PageSelector1.Logout += new EventHandler(PageSelector1_Logout);

        // A CommunicationException leaves the previous source list in place, and the hidden field
        // below is still written.
        try
        {
            _userSubProfile = SubProfileUtils.GetSubProfile(Profile, Request);
            _userSubProfile.ModeLast = Pages.Translation;

            // An Auto design postback returns here and skips both the service call and the
            // ObservationProfile write below.
            if ((_userSubProfile.PageDesign == PageDesign.Auto) && IsPostBack)
                return;

            using (var alrovelService = new AlrovelWcfServiceClient())
            {
                var username = Profile.UserName;
                var password = Profile.Password;
                var videoList = alrovelService.GetVideoSourceList(HttpContext.Current.Session.SessionID, username, password);

                _userSubProfile.Observation.RefreshSourceList(videoList);
            }
        }
        catch (CommunicationException)
        {
        }


        ObservationProfile.Value = _userSubProfile.Observation.ToXElement().ToString();
    }
    #endregion

    private void PageSelector1_Logout(object sender, EventArgs e)
    {
        try
        {
            using (var alrovelService = new AlrovelWcfServiceClient())
            {
                var username = Profile.UserName;
                var password = Profile.Password;
                alrovelService.CloseSession(HttpContext.Current.Session.SessionID, username, password);
            }
        }
        catch (Exception)
        {
            // We are abandoning the session, which contains the Profile. 
            // Mostly the exception is "wcfClient heartbeat is too slow" because user waits too long before clicking.
        }
        finally
        {
            // Runs whether CloseSession worked or threw, so logout always clears the session and
            // the forms-auth ticket.
            Session.Abandon();
            FormsAuthentication.SignOut();
            Response.Redirect(FormsAuthentication.DefaultUrl);
        }
    }
}
