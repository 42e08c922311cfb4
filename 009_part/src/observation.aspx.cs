using System;
using System.Web;
using System.Web.UI;
using System.ServiceModel;
using System.Web.Security;
using Alrovel;
using Rvn.Service;

public partial class Observation : System.Web.UI.Page
{
	protected ProfileCommon Profile
	{
		get
		{
			return (ProfileCommon)Context.Profile;
		}
	}

	protected ASP.global_asax ApplicationInstance
	{
		get
		{
			return (ASP.global_asax)this.Context.ApplicationInstance;
		}
	}
    protected void Page_Load(object sender, EventArgs e)
    {
        // A past expiry plus no-store keeps browsers and proxies from holding a copy, so every
        // visit reaches the server and the sign-in check.
        Response.Cache.SetExpires(DateTime.UtcNow.AddDays(-1));
        Response.Cache.SetValidUntilExpires(false);
        Response.Cache.SetRevalidation(HttpCacheRevalidation.AllCaches);
        Response.Cache.SetCacheability(HttpCacheability.NoCache);
        Response.Cache.SetNoStore();


        if (!User.Identity.IsAuthenticated)
        {
            // Redirect ends the response, so nothing below runs for an anonymous user.
            Response.Redirect("../../");
        }
        // Event subscriptions do not survive between requests, so the handler is attached on every
        // load, before postback events fire.
        this.PageSelector1.Logout += new EventHandler(PageSelector1_Logout);

        try
        {
            // Refresh video source list of observation
            _userSubProfile = Profile.GetSubProfile(Request);

            // That page mode visited
            _userSubProfile.ModeLast = Pages.Observation;

            // Dynamic design pages keep their current observation profile on postback.
            if (_userSubProfile.PageDesign == PageDesign.Dynamic && IsPostBack == true)
            {
                // Returning here also skips rewriting ObservationProfile.
                return;
            }

            using (RvnWcfServiceClient rvnModuleBothService = new RvnWcfServiceClient())
            {
                string userName = Profile.UserName;
                string password = Profile.Password;

                // The ASP.NET session ID keys the remote session; logout closes it with the same
                // ID.
                var videoSources = rvnModuleBothService.GetVideoSourceList(HttpContext.Current.Session.SessionID, userName, password);
                _userSubProfile.Observation.RefreshSourceList(videoSources);

            }
        }
        catch (System.ServiceModel.CommunicationException)
        {
        }

        // Refresh observation profile client-side control
        this.ObservationProfile.Value = _userSubProfile.Observation.ToXElement().ToString();       
    }

	private void PageSelector1_Logout(object sender, EventArgs e)
	{
		// Any service failure is ignored so the local sign-out always proceeds.
		try
		{
			using (RvnWcfServiceClient rvnModuleBothService = new RvnWcfServiceClient())
			{
				string userName = Profile.UserName;
				string password = Profile.Password;
				rvnModuleBothService.CloseSession(HttpContext.Current.Session.SessionID, userName, password);
			}
		}
		catch (Exception)
		{
		}

		Session.Abandon();
		FormsAuthentication.SignOut();
		Response.Redirect(FormsAuthentication.DefaultUrl);
	}

	private Alrovel.SubProfile _userSubProfile;

  	public string SelectedListName
	{
		get
		{
			return _userSubProfile.Observation.SelectedListName;
		}
	}

	public int PresetNumber
	{
		get
		{
			return _userSubProfile.Observation.TelemetryPresetNumber;
		}
	}
	public bool IsCameraTitleVisible
	{
		get
		{
			return _userSubProfile.IsCameraTitleVisible;
		}
	}

	public int TelemetryMode
	{
		get
		{
			return (int)_userSubProfile.Observation.TelemetryMode;		
		}
	}
}
