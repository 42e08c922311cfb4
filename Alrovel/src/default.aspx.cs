/*
 * Sends each request on to the mobile or PC version of the site. Device detection sets the
 * default, and a signed-in user's sub-profile page design can override it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Web.Profile;
using Alrovel;

public class _Default : Page, IRequiresSessionState {
    /// <summary>
    /// Gives the typed profile that GetSubProfile reads the user's page design from.
    /// </summary>
    protected new ProfileCommon Profile {
        get {
            return (ProfileCommon)Context.Profile;
        }
    }

    protected new global::ASP.global_asax ApplicationInstance {
        get {
            return (global::ASP.global_asax)Context.ApplicationInstance;
        }
    }

    protected void Page_Load(object sender, System.EventArgs e)
    {
        bool isMobileRequest = MobileDeviceDetector.IsMobileDeviceRequest(Request);
        // Only signed-in users can override detection; anonymous requests keep the detected
        // result.
        if (User.Identity.IsAuthenticated)
        {
            Alrovel.SubProfile subProfile = Alrovel.SubProfileUtils.GetSubProfile(Profile, Request);
            // Any page design other than the four checked leaves the detected value unchanged.
            if (subProfile.PageDesign == Alrovel.PageDesign.Pc)
            {
                isMobileRequest = false;
            }
            else if ((subProfile.PageDesign == Alrovel.PageDesign.Mobile) || (subProfile.PageDesign == Alrovel.PageDesign.MobileLandscape) || (subProfile.PageDesign == Alrovel.PageDesign.MobilePortrait))
            {
                isMobileRequest = true;
            }
        }

        // リダイレクト
        if (isMobileRequest)
        {
            // Relative path, resolved against this page's folder; Redirect ends the response here.
            Response.Redirect("mobile/default.aspx");
        }
        else
        {
            Response.Redirect("pc/default.aspx");
        }
    }
}
