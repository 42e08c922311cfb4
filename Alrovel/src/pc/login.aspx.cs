/*
 * Serves the PC login page built around the Login2 control. Page_Load marks the response
 * uncacheable, issues a one-year ComputerCookie when none exists, shows startup errors, pre-fills
 * the last user name and applies a delay once the session's wrong-password counter passes 2.
 * Login2_Authenticate1 checks the frames folder, then delegates to LoginCommandHandler with the
 * session. Login2_LoggedIn1 stores the credentials in the profile, sets the forms cookie and
 * redirects by device and page design. On success and on failure, the user name is kept in the
 * LastUserName2 cookie.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Alrovel;
using System.IO;
using System.Security.Cryptography;
using System.Web.Hosting;
using System.Web.Profile;

public partial class Login : System.Web.UI.Page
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
    
    public string FailurePanelId
    {
    	get
    	{
    		Panel failurePanel = (Panel)Login2.FindControl("FailurePanel");
    		return failurePanel.ClientID;
    	}
    }
    
    /// <summary>
    /// Reads ErrorLiteral's current text, so it is true after ShowError has run in this request or
    /// when the literal already holds text.
    /// </summary>
    public bool FailMessageExist
    {
    	get
    	{
    		Literal literal = (Literal)Login2.FindControl("ErrorLiteral");
    		return !string.IsNullOrEmpty(literal.Text);
    	}
    }
    
    protected void Page_Load(object sender, EventArgs e)
    {
    	// Expiry in the past together with no-cache and no-store makes browsers and proxies fetch
    	// the login page again instead of reusing a copy.
    	Response.Cache.SetExpires(DateTime.UtcNow.AddDays(-1));
		Response.Cache.SetValidUntilExpires(false);
		Response.Cache.SetRevalidation(HttpCacheRevalidation.AllCaches);
		Response.Cache.SetCacheability(HttpCacheability.NoCache);
		Response.Cache.SetNoStore();
       
       	// An existing ComputerCookie is left as is and not renewed; a new one holds a braced GUID
       	// ("B" format).
       	string compCookie = Alrovel.SubProfileUtils.GetComputerCookie(Request);
		if(string.IsNullOrEmpty(compCookie))
		{
			HttpCookie cookie = new HttpCookie("ComputerCookie", Guid.NewGuid().ToString("B"));
			cookie.Expires = DateTime.Now + new TimeSpan(365, 0, 0, 0);
			Response.Cookies.Add(cookie);
		}
       
		// On a first request a missing frames folder only shows an error; postbacks check it again
		// in Login2_Authenticate1.
		string framesPath = Server.MapPath("~/frames");		
		if(!IsPostBack && !Directory.Exists(framesPath))
		{
			ShowError(Resources.Resources.Login_FramesFolderDidntFound);
		}

        // The message can come from the query string or a form field, so it is HTML-encoded before
        // it is written into the literal.
        string message = Request.Params["errormessage"];
		if(!IsPostBack && !string.IsNullOrEmpty(message))
		{
			ShowError(HttpUtility.HtmlEncode(message));
		}
		
		if(!IsPostBack)
		{
			Login2.UserName = GetLastUserName();
		}
		
		if(Session["WrongPassword_Count"] == null)
		{
			Session["WrongPassword_Count"] = 0;
		}
		else
		{
			// Values 3 and above trigger the 10-second wait, after which the counter restarts at
			// 0.
			if((int)Session["WrongPassword_Count"] > 2)
			{
				System.Threading.Thread.Sleep(10000); //10 seconds delay for scribes
				Session["WrongPassword_Count"] = 0;
			}
		}
    }
    
    /// <summary>
    /// Returns the URL-decoded name written by SaveUserName, or an empty string when the cookie is
    /// missing or empty.
    /// </summary>
    private string GetLastUserName()
    {
    	var lastUsernameCookie = Request.Cookies["LastUserName2"];
		if(lastUsernameCookie != null && !string.IsNullOrEmpty(lastUsernameCookie.Value))
		{
			return HttpUtility.UrlDecode(lastUsernameCookie.Value);
		}
    	
    	return string.Empty;
    }

    protected void Login2_Authenticate1(object sender, AuthenticateEventArgs e)
    {
    	try
    	{
	    	string framesPath = Server.MapPath("~/frames");		
			if(!Directory.Exists(framesPath))
			{
				ShowError(Resources.Resources.Observation_aspx_ErrorMessage + "! " + Resources.Resources.Login_FramesFolderDidntFound);
				e.Authenticated = false;
				return;
			}
    		e.Authenticated = LoginCommandHandler.Authenticate(Login2.UserName, Login2.Password, Session);
    	}
    	catch(Exception ex)
    	{
    		e.Authenticated = false;
			ShowError(HttpUtility.HtmlEncode(ex.Message));
    	}
    }
    
    private void ShowError(string message)
	{
		Literal literal = (Literal)Login2.FindControl("ErrorLiteral");
		literal.Text = message;
	}

    protected void Login2_LoggedIn1(object sender, EventArgs e)
    {
    	ProfileCommon profile = this.Profile.GetProfile(Login2.UserName);

    	profile.UserName = Login2.UserName;
		profile.Password = Login2.Password;

		profile.Save();
		SaveUserName();
		System.Web.Security.FormsAuthentication.SetAuthCookie(Login2.UserName, Login2.RememberMeSet);
    
    	var isMobile = MobileDeviceDetector.IsMobileDeviceRequest(Request);
    	Alrovel.SubProfile subProfile = Alrovel.SubProfileUtils.GetSubProfile(profile, Request);
    	// Auto goes to default.aspx; Redirect(string) ends the response, so the device branches
    	// below are not reached. Example: a phone with Pc design gets isMobile false and lands on
    	// ../pc/default.aspx.
    	if(subProfile.PageDesign == Alrovel.PageDesign.Auto)
    	{
    		Response.Redirect("default.aspx");
    	}
    	else if(subProfile.PageDesign == Alrovel.PageDesign.Pc)
    	{
    		isMobile = false;
    	}
    	else if(subProfile.PageDesign == Alrovel.PageDesign.Mobile ||
    	        subProfile.PageDesign == Alrovel.PageDesign.MobileLandscape ||
    	        subProfile.PageDesign == Alrovel.PageDesign.MobilePortrait)
    	{
    		isMobile = true;
    	}
    	
    	if(isMobile)
    	{
    		Response.Redirect("../mobile/default.aspx");
    	}
    	else
    	{
    		Response.Redirect("../pc/default.aspx");
    	}
    }

    protected void Login2_LoginError1(object sender, EventArgs e)
    {
		SaveUserName();
    }
    
    private void SaveUserName()
    {
    	if(Response.Cookies["LastUserName2"] != null)
		{
    		// The name is URL-encoded here and decoded in GetLastUserName, and each save extends
    		// it to one year.
    		Response.Cookies["LastUserName2"].Value = HttpUtility.UrlEncode(Login2.UserName);
    		Response.Cookies["LastUserName2"].Expires = DateTime.Now + new TimeSpan(365, 0, 0, 0);
		}
		else
		{
			HttpCookie cookie = new HttpCookie("LastUserName2", HttpUtility.UrlEncode(Login2.UserName));
			cookie.Expires = DateTime.Now + new TimeSpan(365, 0, 0, 0);
			Response.Cookies.Add(cookie);
		}
    }
    
}
