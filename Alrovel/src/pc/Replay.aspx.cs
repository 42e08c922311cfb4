/*
 * Serves the replay page for a signed-in user. Each load turns off caching and reads the user's
 * sub-profile. It then records replay as the last mode, copies the replay date into the three date
 * pickers and puts any camera named in the request into the first camera slot. Last, it writes the
 * replay settings as XML into a hidden field. The sub-profile read in Page_Load is shared with
 * IsCameraTitleVisible, so that property relies on Page_Load having run. Logout closes the service
 * session, abandons the ASP.NET session and signs out of forms authentication before redirecting.
 */
using System;
using System.Web;
using System.Web.SessionState;
using Alrovel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public class Replay : System.Web.UI.Page, IRequiresSessionState
{
	protected HiddenField ReplayProfile;
	protected PageSelector PageSelector1;
	protected VideoGridControl VideoGridControl1;
	protected DateTimeControl DateTimeControl12;
	protected Button RightGoButton;
	protected HtmlImage Img1;
	protected HtmlImage PlayButtonRightToolbarImage;
	protected HtmlImage StopButtonRightToolbarImage;
	protected HtmlImage Img2;
	protected Label Label7;
	protected Label Label1;
	protected DropDownList QualityRightToolbarCombobox;
	protected Label Label2;
	protected DropDownList FpsRightToolbarCombobox;
	protected Button Button2;
	protected HtmlImage Img9;
	protected HtmlImage PlayButtonPortraitFooterToolbarImage;
	protected HtmlImage StopButtonPortraitFooterToolbarImage;
	protected HtmlImage Img12;
	protected Label Label6;
	protected DateTimeControl DateTimeControl2;
	protected Button PortraitFooterGoButton;
	protected Label QualityOptionLabel;
	protected DropDownList QualityPortraitFooterToolbarCombobox;
	protected Label RateLimitationLabel;
	protected DropDownList FpsPortraitFooterToolbarCombobox;
	protected Button ButtonApply0;
	protected HtmlImage Img4;
	protected HtmlImage PlayButtonFooterToolbarImage;
	protected HtmlImage StopButtonFooterToolbarImage;
	protected HtmlImage Img7;
	protected Label Label5;
	protected DateTimeControl DateTimeControl1;
	protected Button GoButton;
	protected Label Label3;
	protected DropDownList QualityFooterToolbarCombobox;
	protected Label Label4;
	protected DropDownList FpsFooterToolbarCombobox;
	protected Button Button1;
	protected HtmlForm form2;

	/// <summary>
	/// Set only in Page_Load and null until then, so IsCameraTitleVisible must not be read before
	/// the page loads.
	/// </summary>
	private SubProfile _userSubProfile;

	protected ProfileCommon Profile
	{
		get
		{
			return (ProfileCommon)Context.Profile;
		}
	}

	protected new ASP.global_asax ApplicationInstance
	{
		get
		{
			return (ASP.global_asax)Context.ApplicationInstance;
		}
	}

    public bool IsCameraTitleVisible
    {
        get
        {
            return _userSubProfile.IsCameraTitleVisible;
        }
    }

	protected void Page_Load(object sender, EventArgs e)
	{
        // A past expiry together with no-cache and no-store stops browsers and proxies from
        // showing a stale replay state when the user navigates back.
        Response.Cache.SetExpires(DateTime.UtcNow.AddDays(-1));
        Response.Cache.SetValidUntilExpires(false);
        Response.Cache.SetRevalidation(HttpCacheRevalidation.AllCaches);
        Response.Cache.SetCacheability(HttpCacheability.NoCache);
        Response.Cache.SetNoStore();

        // Response.Redirect(string) ends the request, so the profile code below never runs for an
        // anonymous user.
        if (!this.User.Identity.IsAuthenticated)
			Response.Redirect("../../");

		_userSubProfile = SubProfileUtils.GetSubProfile(Profile, Request);
		_userSubProfile.ModeLast = Pages.Replay;

		PageSelector1.Logout += PageSelector1_Logout;

		// An empty layout name falls back to "1x1".
		if (string.IsNullOrEmpty(_userSubProfile.Replay.SourceList.Name))
			_userSubProfile.Replay.SourceList.Name = "1x1";

        DateTimeControl1.SelectedTime = _userSubProfile.Replay.ReplayDate;
        DateTimeControl2.SelectedTime = _userSubProfile.Replay.ReplayDate;
        DateTimeControl12.SelectedTime = _userSubProfile.Replay.ReplayDate;

		// A camera in the request replaces only the first entry, and a default entry is created if
		// the list is empty. Any other cameras in the list are kept.
		Source camera = SourceUtils.GetCamera(Request);
		if (camera != null && !camera.IsEmpty)
		{
			if (_userSubProfile.Replay.SourceList.CameraList.Count == 0)
			{
				CameraSettings csCam = CameraSettings.Default;
				csCam.Camera = camera;
				_userSubProfile.Replay.SourceList.CameraList.Add(csCam);
			}
			else
			{
				_userSubProfile.Replay.SourceList.CameraList[0].Camera = camera;
			}

			// A negative window number is set to 0 so the requested camera is shown in the first
			// grid window.
			if (_userSubProfile.Replay.SourceList.CameraList[0].WindowNumber < 0)
				_userSubProfile.Replay.SourceList.CameraList[0].WindowNumber = 0;
		}

        // Client script reads the replay settings from this field as XML text.
        ReplayProfile.Value = _userSubProfile.Replay.ToXElement().ToString();
	}

	private void PageSelector1_Logout(object sender, EventArgs e)
	{
		// Errors from closing the remote session are swallowed so that the local session is still
		// abandoned and the user signed out below.
		try
		{
			using (var rvnWebSvc = new Alrovel.Service.AlrovelWcfServiceClient())
			{
				string login = Profile.UserName;
				string pwd = Profile.Password;
				rvnWebSvc.CloseSession(HttpContext.Current.Session.SessionID, login, pwd);
			}
		}
		catch (Exception)
		{ }
		Session.Abandon();
		System.Web.Security.FormsAuthentication.SignOut();
		// The redirect comes last because it ends the response.
		Response.Redirect(System.Web.Security.FormsAuthentication.DefaultUrl);
	}
}
