using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Alrovel;
using Alrovel.Service;

/// <summary>
/// This webform provides the user interface to change the userprofile properties.
/// </summary>
public class UserSettings : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected HiddenField OverwriteSettingsField;
    protected PageSelector PageSelector1;
    protected Label TitleLabel;
    protected Label StartPageLabel;
    protected RadioButtonList ModeFirstRadioButtonList;
    protected Label ELRowCountTitle;
    protected DropDownList ELRowCountList;
    protected Label Label1;
    protected CheckBox UseIndividualSettingsCheckBox;
    protected Label DesignLabel;
    protected DropDownList DesignSelectorDropDownList;
    protected Label Label2;
    protected CheckBox IsCameraTitleVisibleCheckBox;
    protected Button DefaultsButton;
    protected Button SaveButton;
    protected HiddenField HiddenField1;
    protected HtmlForm form1;

    /// <summary>
    /// This property exposes the UserProfile object of the applications (HttpContect.Current.Profile).
    /// This is shortcut to avoid hard typing to "ProfileCommon" - names all over the code.
    /// </summary>
    protected ProfileCommon Profile
    {
        get
        {
            return (ProfileCommon)this.Context.Profile;
        }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)this.Context.ApplicationInstance;
        }
    }

    private Alrovel.SubProfile _userGenericSubProfile = null;

    /* This property indicates whether or not the form contains unsaved changes. This can be
     * queried by the frameset-page using the "contentWindow.TheForm.IsDirty" hack.
     */
    public bool IsDirty { get; set; }


    protected void Page_Load(object sender, EventArgs e)
    {
        // Expire the page in the past and forbid any caching or storing, so every visit is fetched
        // again from the server and never shows stale profile values.
        Response.Cache.SetExpires(DateTime.UtcNow.AddDays(-1));
        Response.Cache.SetValidUntilExpires(false);
        Response.Cache.SetRevalidation(HttpCacheRevalidation.AllCaches);
        Response.Cache.SetCacheability(HttpCacheability.NoCache);
        Response.Cache.SetNoStore();

        if (!User.Identity.IsAuthenticated)
        {
            // Response.Redirect with one argument ends the response, so nothing below runs for a
            // user who is not signed in.
            Response.Redirect("../../");
        }

        this._userGenericSubProfile = SubProfileUtils.GetGenericSubProfile(this.Profile, this.Request);
        Alrovel.SubProfile userSubProfile = SubProfileUtils.GetSubProfile(this.Profile, this.Request);
        
        // Event handlers are not kept between requests, so the logout handler is attached on every
        // load, before control events are raised.
        PageSelector1.Logout += new System.EventHandler(this.PageSelector1_Logout);

        // Mark the form as dirty (has changes) whenever an item was selected, to ensure a save upon leaving the page.
        ELRowCountList.Attributes.Add("onchange", "isDirty = true;");
        ModeFirstRadioButtonList.Attributes.Add("onchange", "isDirty = true;");
        DesignSelectorDropDownList.Attributes.Add("onchange", "isDirty = true;");

        if (!IsPostBack)
        {
            // upon first visit (NOT a post-back), indicate that everything is ok and nothing has been
            // changed (so far).
            IsDirty = false;

            // Fill the form's fields with the values of the user's profile... 
            ELRowCountList.SelectedValue = userSubProfile.EventJournal.PageSize.ToString();
            ModeFirstRadioButtonList.SelectedValue = userSubProfile.StartPage.ToString();
            DesignSelectorDropDownList.SelectedValue = userSubProfile.PageDesign.ToString();
            IsCameraTitleVisibleCheckBox.Checked = userSubProfile.IsCameraTitleVisible;

            // The checkbox is the inverse of the stored flag: checked means individual settings,
            // stored as UseGeneralSettings false.
            UseIndividualSettingsCheckBox.Checked = !_userGenericSubProfile.UseGeneralSettings;

        }
    }

    private void PageSelector1_Logout(object sender, EventArgs e)
    {
        // Any failure while closing the remote session is swallowed, so the local sign-out below
        // still always happens.
        try
        {
            // Log Off WCF Service as well...
            using (AlrovelWcfServiceClient rwsc = new AlrovelWcfServiceClient())
            {
                string userName = Profile.UserName;
                string password = Profile.Password;

                // The session ID is read here, before the session is abandoned below.
                rwsc.CloseSession(HttpContext.Current.Session.SessionID, userName, password);

            }
        }
        catch (Exception)
        {
        }


        Session.Abandon();
        FormsAuthentication.SignOut();
        // Redirect ends the response, so it must stay the last step.
        Response.Redirect(FormsAuthentication.DefaultUrl);
    }
    
    protected void SaveButton_Click(object sender, EventArgs e)
    {
        string redirectTo = string.Empty;

        Alrovel.SubProfile userSubProfile = SubProfileUtils.GetSubProfile(Profile, Request);

        // Keep the design from before this save, to detect a design change further down.
        PageDesign oldDesign = userSubProfile.PageDesign;

        // Retrieve values from page...
        PageDesign newDesign = (PageDesign)System.Enum.Parse(typeof(PageDesign), DesignSelectorDropDownList.SelectedValue);
        // bool.Parse throws on an empty or non-boolean value, so the client must fill this field
        // with "true" or "false" before posting.
        bool overwriteSettings = bool.Parse(OverwriteSettingsField.Value);
        Pages startPage = (Pages)System.Enum.Parse(typeof(Pages), ModeFirstRadioButtonList.SelectedValue);
        // int.Parse throws unless the selected list value is a whole number.
        int rowsPerPage = int.Parse(ELRowCountList.SelectedValue);
        bool isCameraTitleVisible = IsCameraTitleVisibleCheckBox.Checked;

        // This flag is updated whether or not the other settings are overwritten.
        this._userGenericSubProfile.UseGeneralSettings = !UseIndividualSettingsCheckBox.Checked;

        // When not overwriting, the page's edits are discarded and the controls are reset from the
        // profile.
        if (overwriteSettings)
        {
            // Retrieve profile...
            userSubProfile = SubProfileUtils.GetSubProfile(Profile, Request);

            // ... overwrite data...
            userSubProfile.StartPage = startPage;
            userSubProfile.EventJournal.PageSize = rowsPerPage;
            userSubProfile.PageDesign = newDesign;
            userSubProfile.IsCameraTitleVisible = isCameraTitleVisible;
        }
        else
        {
            // ... or retrieve profile values and populate page.
            ELRowCountList.SelectedValue = userSubProfile.EventJournal.PageSize.ToString();
            ModeFirstRadioButtonList.SelectedValue = userSubProfile.StartPage.ToString();
            DesignSelectorDropDownList.SelectedValue = userSubProfile.PageDesign.ToString();
            IsCameraTitleVisibleCheckBox.Checked = userSubProfile.IsCameraTitleVisible;
        }

        // I guess we're done here...
        IsDirty = false;

        // Check for re-direction...
        redirectTo = HiddenField1.Value;

        if (string.IsNullOrEmpty(redirectTo))
        {
            // A design change with no target reloads this page under the matching design folder.
            if (oldDesign != newDesign)
            {
                redirectTo = "UserSettings.aspx";
            }
        }

        if (!string.IsNullOrEmpty(redirectTo))
        {
            bool isMobile = MobileDeviceDetector.IsMobileDeviceRequest(this.Request);

            // An explicit design overrides device detection; any other design keeps the detected
            // result.
            if (userSubProfile.PageDesign == PageDesign.Pc)
            {
                isMobile = false;
            }
            else if (userSubProfile.PageDesign == PageDesign.Mobile ||
                    userSubProfile.PageDesign == PageDesign.MobileLandscape ||
                    userSubProfile.PageDesign == PageDesign.MobilePortrait)
            {
                isMobile = true;
            }


            if (isMobile)
            {
                Response.Redirect("../mobile/" + redirectTo);
            }
            else
            {
                Response.Redirect("../pc/" + redirectTo);
            }
        }
    }

}
